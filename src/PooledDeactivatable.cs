using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An active pooled object that can be deactivated.
/// </summary>
public class PooledDeactivatable : PoolActive<PooledDeactivatable>
{
    /// <summary>
    /// Disables all active deactivatables.
    /// </summary>
    public static void DisableAll() {
		// Loops on Count instead of iterating, because each disable removes the object from the
		// live pool.
		while(Count > 0)
		{
			GetFirst().enabled = false;
		}
    }


}
