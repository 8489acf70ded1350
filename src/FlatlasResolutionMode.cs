/// <summary>
/// A fixed set of four resolution tiers, each named by a folder path. MODES orders them from lowest
/// to highest, which Downgrade relies on. The private constructor means only these four instances
/// exist, so tiers are compared by reference.
/// </summary>
public class FlatlasResolutionMode
{

	public static readonly FlatlasResolutionMode RESOLUTION_SD = new FlatlasResolutionMode("50");

	public static readonly FlatlasResolutionMode RESOLUTION_MD = new FlatlasResolutionMode("100");

	public static readonly FlatlasResolutionMode RESOLUTION_HD = new FlatlasResolutionMode("150");

	public static readonly FlatlasResolutionMode RESOLUTION_4K = new FlatlasResolutionMode("200");

	public static readonly FlatlasResolutionMode[] MODES = new FlatlasResolutionMode[] { RESOLUTION_SD, RESOLUTION_MD, RESOLUTION_HD, RESOLUTION_4K };

	public readonly string Path;

	private FlatlasResolutionMode(string path)
	{
		Path = path;

	}

	public static FlatlasResolutionMode GetResolution(string resolution)
	{
		foreach (FlatlasResolutionMode mode in MODES) {
			if (mode.Path == resolution)
				return mode;
		}

		// An unknown folder name gives null.
		return null;
	}

	public static FlatlasResolutionMode Downgrade(FlatlasResolutionMode resolution)
	{
		// The loop stops at index 1, so SD has no lower tier and gives null; "200" gives "150".
		for (int ind = MODES.Length - 1; ind > 0; ind--) {
			if (resolution == MODES[ind])
				return MODES[ind - 1];
		}

		return null;
	}
}
