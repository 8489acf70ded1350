/// <summary>
/// Child event strings take the form "path*parameter". FormatAsChildEvent builds these strings and
/// ToChildEvent parses them. Each parsed result is cached under its full string, so repeated events
/// share one object.
/// </summary>
public class FlatlasChildEvent
{
	public string ObjectPath;
	public string Parameter;

	public FlatlasChildEvent(string objectPath, string parameter)
	{
		ObjectPath = objectPath;
		Parameter = parameter;
	}

}

public static class FlatlasChildEventExtensions
{
	private const char Seperator = '*';
	public static string FormatAsChildEvent(this string objectPath, string parameter)
	{
		// A null parameter gives just the path, with no separator.
		return objectPath + (parameter == null ? string.Empty : Seperator + parameter);
	}

	public static FlatlasChildEvent ToChildEvent(this string childEventString)
	{
		if (!events.ContainsKey(childEventString)) {
			string[] childEventSplit = childEventString.Split(Seperator);
			// Only the first two pieces are used, so "a*b*c" gives the parameter "b".
			FlatlasChildEvent childEvent = new FlatlasChildEvent(childEventSplit[0], childEventSplit.Length > 1 ? childEventSplit[1] : null);

			events.Add(childEventString, childEvent);
			return childEvent;
		}
		return events[childEventString];
	}

	/// <summary>
	/// Entries are never removed, and every caller shares the returned objects.
	/// </summary>
	private static System.Collections.Generic.Dictionary<string, FlatlasChildEvent> events = new System.Collections.Generic.Dictionary<string, FlatlasChildEvent>();
}
