/*
 * Exposes the native save path under the Platform namespace by inheriting it unchanged.
 */
using UnityEngine;

namespace Platform {
    public class FileSystem : Platform.Native.FileSystem {
    }
}
