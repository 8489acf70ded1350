/*
 * Converts a string set to one comma-joined string and back.
 */
using System.Collections.Generic;
using System.Text;

public static class FlatlasListConverter
{

	private const char Seperator = ',';
	public static string IntoString(this HashSet<string> list)
	{
		StringBuilder sb = new StringBuilder();
		foreach (string s in list) {
			sb.Append(s);
			sb.Append(Seperator);
		}

		// Drops the trailing comma; an empty set gives "".
		if (sb.Length > 0)
			sb.Remove(sb.Length - 1, 1);

		return sb.ToString();
	}

	public static HashSet<string> ToSet(this string listString)
	{
		// An empty string gives a set holding one empty string.
		return new HashSet<string>(listString.Split(Seperator));
	}

}
