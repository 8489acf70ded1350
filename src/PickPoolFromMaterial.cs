/*
 * Matches the SoundPoolMulti on this object to the SplineMaterial of moveOnSpline's current
 * spline, checking once at start and again on each switch.
 */
using UnityEngine;

[RequireComponent (typeof (SoundPoolMulti))]
public class PickPoolFromMaterial : MonoBehaviour
{
	public MoveOnSpline moveOnSpline;
    SoundPoolMulti soundPool;

    private void Awake()
    {
        soundPool = GetComponent<SoundPoolMulti>();
    }

    private void Start ()
	{
		if (moveOnSpline != null)
		{
			moveOnSpline.switched.AddListener (OnSwitched);
			OnSwitched ();
		}
	}

    private void OnSwitched ()
    {
        SplineMaterial splineMaterial = moveOnSpline.Spline == null ? null : moveOnSpline.Spline.GetComponent<SplineMaterial> ();

        // Falls back to the default pool when there is no spline or the spline has no
        // SplineMaterial.
        if (splineMaterial == null) {
            soundPool.SetDefaultPool();
            return;
        }

        soundPool.SetPool(splineMaterial.material);
    }
}
