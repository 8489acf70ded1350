/*
 * Swaps the spring strength and angle limits of the listed hinge joints to alternate values while
 * the spline this object stays on is being shaped, then restores the values captured in Start when
 * shaping stops. Start finds the spline's SplineEvents and records the original values. Becoming
 * visible subscribes the start and stop handlers, and becoming invisible unsubscribes them. A
 * shared shaping flag lets unsubscribing restore the joints mid-shape.
 */
using UnityEngine;

[RequireComponent(typeof(StayOnSpline))]
public class AdaptJointsOnShaping : PooledBypassable
{
    private SplineEvents shapeEvents;
    /// <summary>
    /// True from a shaping-started call until shaping stops, so Unsubscribe knows the joints still
    /// hold the shaping values.
    /// </summary>
    private bool shaping;

    public ChangeJoint[] joints;

    [System.Serializable]
    public class ChangeJoint
    {
        public HingeJoint joint;
        public float spring;
        /// <summary>
        /// Original spring strength, captured in Start and written back when shaping stops.
        /// </summary>
        [HideInInspector]
        public float springOld;

        public Vector2 limits;
        [HideInInspector]
        public Vector2 limitsOld;
    }

    private void Start ()
    {
        StayOnSpline stayOnSpline = GetComponent<StayOnSpline>();
        if(stayOnSpline && stayOnSpline.Spline != null)
        {
            shapeEvents = GetComponent<StayOnSpline>().Spline.GetComponent<SplineEvents>();
        }

        foreach(ChangeJoint changeJoint in joints)
        {
            if (changeJoint == null || changeJoint.joint == null)
                continue;

            changeJoint.springOld = changeJoint.joint.spring.spring;
            changeJoint.limitsOld = new Vector2(changeJoint.joint.limits.min, changeJoint.joint.limits.max);
        }
    }

    private void OnBecameVisible()
    {
        if(shapeEvents != null)
        {
            shapeEvents.AddShapingStarted(OnShapingStarted);
            shapeEvents.AddShapingStopped(OnShapingStopped);
        }
    }

    private void OnBecameInvisible ()
    {
        Unsubscribe();
    }

    private void Unsubscribe()
    {
        // Restore the originals first, since no stop event can reach this object after it
        // unsubscribes.
        if (shaping)
            OnShapingStopped();

        if (shapeEvents != null)
        {
            shapeEvents.RemoveShapingStarted(OnShapingStarted);
            shapeEvents.RemoveShapingStopped(OnShapingStopped);
        }
    }

    private void OnShapingStarted ()
    {
        shaping = true;
        foreach(ChangeJoint changeJoint in joints)
        {
            AdaptJoint(changeJoint.joint, changeJoint.spring, changeJoint.limits);
        }
    }

    private void OnShapingStopped ()
    {
        foreach (ChangeJoint changeJoint in joints)
        {
            AdaptJoint(changeJoint.joint, changeJoint.springOld, changeJoint.limitsOld);
        }
        shaping = false;
    }

    private void AdaptJoint(HingeJoint joint, float springNew, Vector2 limitsNew)
    {
        if (bypass)
            return;
        if(joint != null)
        {
            // JointSpring and JointLimits are structs, so each one is copied, edited and then
            // assigned back to take effect.
            JointSpring tempJointSpring = joint.spring;            
            tempJointSpring.spring = springNew;
            joint.spring = tempJointSpring;

            JointLimits tempJointLimits = joint.limits;            
            // Limits may be entered in either order: (30, -10) becomes min -10, max 30.
            tempJointLimits.min = Mathf.Min(limitsNew.x, limitsNew.y);
            tempJointLimits.max = Mathf.Max(limitsNew.x, limitsNew.y);
            joint.limits = tempJointLimits;
        }
    }
}
