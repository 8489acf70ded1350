/*
 * Gives Unity's persistent data folder as the directory for save files.
 */
using UnityEngine;

namespace Platform.Native {
	public class FileSystem {
		public FileSystem() {
        }


        public static string SavePath {
            get { 
                return Application.persistentDataPath;
            }
        }
	}
}
