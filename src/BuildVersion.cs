/*
 * Builds a version string from the executing assembly's version. Its first two parts are replaced
 * by the major and minor parts of Application.version, and a build time is derived from its last
 * two parts. The Version and Time getters compute both lazily on first access. Start writes the
 * short form to a Text on the same object.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Linq;
using UnityEngine.UI;

public class BuildVersion : MonoBehaviour
{
	private static string version = null;
	private static DateTime dateTime;
	
	public static string Platform { get { return Application.platform.ToString(); } }
	
	public static string Version {
		get { 
			if (version == null)
				UpdateVersion();
			return version;
		}
	}
	
	public static DateTime Time {
		get { 
            if (version == null)
                UpdateVersion();
			return dateTime;
		}
	}

	public static string BuildString {
		get {
			// Cuts the version at its second dot, so "1.2.6543.12345" gives "v1.2".
			return "v" + Version.Substring(0, Version.IndexOf('.', Version.IndexOf('.') + 1)) + " (built: " + Time + " UTC)" ;
		}
	}

    private static void UpdateVersion() {
        version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        int[] values = version.Split('.').Select(int.Parse).ToArray();
        string[] unityValues = Application.version.Split('.');
        values[0] = int.Parse(unityValues[0]);
        values[1] = int.Parse(unityValues[1]);

        version = string.Join(".", values.Select(x => x.ToString()).ToArray());
        dateTime = new DateTime(2000, 1, 1);
        // Adds the third part as days and the fourth as two-second units to 2000-01-01;
        // ToUniversalTime treats that unspecified-kind value as local time.
        dateTime = dateTime.AddDays(values[2]).AddSeconds(values[3] * 2).ToUniversalTime();
    }

	// Use this for initialization
	void Start() {
        Text t = GetComponent<Text>();
        t.text = BuildString;
		Debug.Log("" + Version);	
	}

}
