/*
 * Stands in for the native file system with a save path that is always an empty string.
 */
using Platform.Native;
using UnityEngine;

namespace Platform.Dummy {
public class FileSystem {
		public FileSystem() {
        }


        public static string SavePath {
            get { 
                return string.Empty;
            }
        }
}
}
