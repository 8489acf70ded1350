/*
 * Exposes the native file helpers under the Platform namespace by plain inheritance, adding
 * nothing.
 */
using UnityEngine;

namespace Platform {
    public class File : Platform.Native.File {}
}
