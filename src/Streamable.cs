/*
 * Turns a hill object's spline mesh, optional track mesh and rope splines between updating and
 * frozen. Start caches these components and then calls Deactivate, so every instance begins frozen
 * unless keepActive is set. Activate and Deactivate only change update modes on the cached
 * references. Both do nothing while no SplineMeshHill sits on this object.
 */
using UnityEngine;

public class Streamable : MonoBehaviour
{
    private SplineMeshHill splineMeshHill;
    private SplineMeshHill splineMeshHillTrack;
    private Spline[] ropeSplines;
    public bool keepActive = false;

    private void Start()
    {
        splineMeshHill = gameObject.GetComponent<SplineMeshHill>();
        Transform splineTransformTrack = gameObject.transform.Find("Track Spline");
        splineMeshHillTrack = splineTransformTrack != null ? splineTransformTrack.GetComponent<SplineMeshHill>() : null;
        Rope[] ropes = GetComponentsInChildren<Rope>();
        ropeSplines = new Spline[ropes.Length];

        for (int i = 0; i < ropes.Length; i++)
        {
            Rope rope = ropes[i];

            // A rope with no parent gets a null entry, which SwitchOnRopes skips. The true
            // argument also finds a spline on an inactive child.
            ropeSplines[i] = rope.transform.parent == null ? null : rope.transform.parent.GetComponentInChildren<Spline>(true);
        }

        Deactivate();
    }

    private void SwitchOnRopes(bool on)
    {
        for (int i = 0; i < ropeSplines.Length; i++)
        {
            Spline spline = ropeSplines[i];

            if (spline != null)
            {
                spline.updateMode = on ? Spline.UpdateMode.Always : Spline.UpdateMode.DoNotUpdate;
            }
        }
    }

    public void Activate()
    {
        // Ropes and track are handled only inside this check, so without a hill mesh they keep
        // their current modes.
        if (splineMeshHill != null)
        {
            splineMeshHill.updateMode = SplineMeshHill.UpdateMode.UserInteractionOnly;

            if (splineMeshHillTrack != null)
            {
                splineMeshHillTrack.updateMode = SplineMeshHill.UpdateMode.WhenSplineChanged;
            }

            SwitchOnRopes(true);
        }
    }

    public void Deactivate()
    {
        // With keepActive set, this call does nothing, including the one made at the end of Start.
        if (!keepActive && splineMeshHill != null)
        {
            if (splineMeshHillTrack != null)
            {
                splineMeshHillTrack.updateMode = SplineMeshHill.UpdateMode.DontUpdate;
            }

            splineMeshHill.updateMode = SplineMeshHill.UpdateMode.DontUpdate;
            SwitchOnRopes(false);
        }
    }
}
