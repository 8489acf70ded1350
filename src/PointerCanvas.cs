/*
 * Singleton canvas that creates Pointer instances as its children from a prefab and exposes the
 * gyro calibration UI.
 */
using UnityEngine;
using UnityEngine.Serialization;


public class PointerCanvas : SingletonBehavior<PointerCanvas>
{
    [SerializeField] private Pointer pointerPrefab;
    [SerializeField] [FormerlySerializedAs("GyroCalibrationUI")]
    private GameObject gyroCalibrationPrefab;
    private GyroCalibrationUI gyroCalibrationUI;

    private void OnValidate()
    {
    }

    public Pointer GetNewPointer()
    {
        GameObject pointerObject = null;

        if (pointerPrefab != null)
        {
            pointerObject = Instantiate(pointerPrefab.gameObject, transform);
        }

        // Returns null when no prefab is assigned.
        return pointerObject == null ? null : pointerObject.GetComponent<Pointer>();
    }

    void Awake()
    {
    }

    public bool GyroCalibrationInProgress
    {
        get
        {
            // True only while a calibration UI exists and reports itself unavailable; with no UI
            // it is false.
            return ((gyroCalibrationUI != null) && (!gyroCalibrationUI.IsAvailable));
        }
    }

    public GyroCalibrationUI GyroCalibrationUI
    {
        get {return gyroCalibrationUI;}
    }
}
