using UnityEngine;

/// <summary>
/// Base of components that keep their object only under some condition (platform, resolution...).
/// Awake asks the subclass to check its condition; CheckPlatform then sets the object active or
/// inactive as action says.
/// </summary>
public class Specific : MonoBehaviour
{
    public enum Action
    {
        Activate,
        Deactivate,
    }

    /// <summary>
    /// What happens to the object when the condition holds.
    /// </summary>
    public Action action = Action.Activate;

    /// <summary>
    /// True when the action deactivates; set by the subclass's check.
    /// </summary>
    protected bool negate;

    void Awake()
    {
        CheckPlatform();
    }

    protected virtual void CheckPlatform()
    {
    }
}
