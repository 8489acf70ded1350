using UnityEngine;
using UnityDebugger;
using System;
using System.IO;

namespace Platform.Native {
    public class File {
		public File() {
        }

        public static bool Exists(string path) {
            return System.IO.File.Exists(path);
        }

        /// <summary>
        /// Returns null on any failure after logging a warning, so callers must check for null as
        /// well as for an empty string.
        /// </summary>
        public static string ReadFile(string path) {
            FileStream inStream = null;
            string content = null;
            try {
                // Opening with FileMode.Open throws when the file is missing, which ends in the
                // null return.
                inStream = System.IO.File.Open(path, FileMode.Open);
                StreamReader streamReader = new StreamReader(inStream);
                content = streamReader.ReadToEnd();
            }
            catch(Exception exception) {
                Debugger.LogWarning("Load Game: " + exception.Message);
            }
            finally {
                // Closes the stream even when reading failed; the reader itself is never closed on
                // its own.
                inStream?.Close();
            }

            return content;
        }

        /// <summary>
        /// Failures are only logged, so the caller cannot tell whether the save succeeded; a failed
        /// write leaves the last complete file in place.
        /// </summary>
        public static void WriteFile(string path, string content) {
            FileStream outStream = null;
            try {
                // The text goes to a temporary file that replaces the save only once it is
                // complete, so a failed write cannot leave an empty or partial save.
                outStream = System.IO.File.Create(path + ".tmp");
                StreamWriter streamWriter = new StreamWriter(outStream);
                streamWriter.Write(content);
                // Closing the writer flushes the buffered text; without it the content may never
                // reach disk.
                streamWriter.Close();
                System.IO.File.Move(path + ".tmp", path, true);
            }
            catch(Exception exception) {
                Debugger.LogWarning("Save Game: " + exception.Message);
            }
            finally {
                outStream?.Close();
            }
        }

        public static void DeleteFile(string path) {
            // Not wrapped in a try, so unlike read and write, any exception reaches the caller.
            System.IO.File.Delete(path);
        }
    }
}
