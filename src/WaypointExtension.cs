/*
 * Builds a debug string for a waypoint route by appending each node's value, with no separator,
 * from a given node to the end.
 */
using System.Collections.Generic;

public static class WaypointExtension
{
	/*
	 * Extension methods for LinkedList
	 */
	public static string AsString(this LinkedList<Waypoint> route) {
		// An empty list gives just the prefix, because First is null and the extension's loop then
		// runs zero times.
		return "0 -> " + route.First.RouteAsString ();
	}

	public static string RouteAsString(this LinkedListNode<Waypoint> listNode) {
		var currNode = listNode;
		var output = string.Empty;
		while (currNode != null) {
			output += currNode.Value;
			currNode = currNode.Next;
		}
		return output;
	}
}
