using UnityEngine;

/// <summary>
/// The screen that guides a player through calibrating a Joy-Con's gyro. It is shown only while a
/// calibration runs, so it is available to the next one whenever it is hidden.
/// </summary>
public class GyroCalibrationUI : MonoBehaviour
{
    public bool IsAvailable
    {
        get { return !isActiveAndEnabled; }
    }
}
