/*
 * File operations that do nothing: Exists always reports false, ReadFile returns null, and
 * WriteFile discards the content.
 */
using UnityEngine;

namespace Platform.Dummy
{
	public class File
	{
		public static bool Exists (string path)
		{
			return false;
		}
		public static string ReadFile (string path)
		{
			return null;
		}
		public static void WriteFile (string path, string content)
		{
		}
	}
}
