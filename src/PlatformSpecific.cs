/*
 * Sets the game object's active state from the action and selected platform: only Android and
 * iOSAndroid keep the first state, while every other platform inverts it.
 */
using UnityEngine;


public class PlatformSpecific : Specific
{
    public enum Platforms
    {
        iOS, Android, iOSAndroid, Standalone, iOSHaptic,
        iPhoneX, Switch, StandaloneConsoles,
    };
    public Platforms platform = Platforms.iOS;

    protected override void CheckPlatform()
    {
        negate = action == Action.Deactivate;
        gameObject.SetActive(!negate);

        // Example: Deactivate with Standalone first hides the object, then this branch shows it
        // again.
        if (platform != Platforms.Android && platform != Platforms.iOSAndroid)
        {
            gameObject.SetActive(negate);
        }
    }

    private bool SupportsHapticFeedback()
    {
        return false;
    }
}
