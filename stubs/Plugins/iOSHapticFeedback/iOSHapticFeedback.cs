// Stand-in for the iOS haptic feedback plug-in: no device here; each feedback is recorded and logged.
using System.Collections.Generic;
using UnityEngine;

public class iOSHapticFeedback
{
    public enum iOSFeedbackType
    {
        Impact_Soft,
        Impact_Medium,
        Impact_Strong,
        Notification_Success,
        Notification_Warning,
        Notification_Error
    }

    public static iOSHapticFeedback Instance { get; } = new iOSHapticFeedback();

    public bool useHaptic = true;

    // Host-facing: the feedback triggered so far.
    public readonly List<iOSFeedbackType> Triggered = new List<iOSFeedbackType>();

    public void Trigger(iOSFeedbackType feedbackType)
    {
        if (!useHaptic)
        {
            return;
        }
        Triggered.Add(feedbackType);
        Debug.Log("iOSHapticFeedback: " + feedbackType);
    }
}
