/*
 * Turns rumble patterns into one-shot haptic feedback through the iOSHapticFeedback singleton,
 * using a fixed table from pattern to feedback type. Nothing plays when the singleton is missing
 * or the pattern has no entry in the table. Pointer ids are ignored, and the stop methods do
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Platform.IOS {
    public class RumbleController {
        /// <summary>
        /// Several patterns share a feedback type: both horns and the target marker give a soft
        /// impact, and thunder gives the error notification.
        /// </summary>
        private static Dictionary<RumblePattern, iOSHapticFeedback.iOSFeedbackType> feedbackMapping =
            new Dictionary<RumblePattern, iOSHapticFeedback.iOSFeedbackType> {
                {RumblePattern.Soft, iOSHapticFeedback.iOSFeedbackType.Impact_Soft},
                {RumblePattern.Medium, iOSHapticFeedback.iOSFeedbackType.Impact_Medium},
                {RumblePattern.Strong, iOSHapticFeedback.iOSFeedbackType.Impact_Strong},
                {RumblePattern.Succeed, iOSHapticFeedback.iOSFeedbackType.Notification_Success},
                {RumblePattern.Warn, iOSHapticFeedback.iOSFeedbackType.Notification_Warning},
                {RumblePattern.Fail, iOSHapticFeedback.iOSFeedbackType.Notification_Error},
                {RumblePattern.TruckHorn, iOSHapticFeedback.iOSFeedbackType.Impact_Soft},
                {RumblePattern.CitroenHorn, iOSHapticFeedback.iOSFeedbackType.Impact_Soft},
                {RumblePattern.Thunder, iOSHapticFeedback.iOSFeedbackType.Notification_Error},
                {RumblePattern.TargetMarker, iOSHapticFeedback.iOSFeedbackType.Impact_Soft}
            };

        public static void StartRumble(RumblePattern pattern) {
            iOSHapticFeedback.iOSFeedbackType feedbackType;
            // Both checks must pass, so a pattern absent from the table is skipped without an
            // error instead of throwing from the dictionary.
            if (iOSHapticFeedback.Instance != null && feedbackMapping.TryGetValue(pattern, out feedbackType)) {
                iOSHapticFeedback.Instance.Trigger(feedbackType);
            }
        }

        /// <summary>
        /// The pointer id is dropped, so every pointer gets the same feedback as the plain
        /// overload.
        /// </summary>
        public static void StartRumble(RumblePattern pattern, int pointerId) {
            StartRumble(pattern);
        }

        public static void StopRumble() {
        }

        public static void StopRumble(int pointerId) {
            StopRumble();
        }
    }
}
