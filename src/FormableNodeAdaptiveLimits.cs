/*
 * Recomputes the node's limits from two marker transforms whenever the subscribed signal fires,
 * instead of keeping the collider-based bounds.
 */
using UnityEngine;

public class FormableNodeAdaptiveLimits : FormableNode
{
    public Transform limitsMin;
    public Transform limitsMax;

    public Subscription updateLimitsOn;

	protected override void Start ()
    {
        base.Start();
        
		updateLimitsOn.Action = UpdateLimits;
    }

    void UpdateLimits()
    {
        // The min marker's local x is zeroed before it is read. The rectangle's size is then max
        // minus min in world space, with z dropped.
        var pos = limitsMin.localPosition; pos.x = 0; limitsMin.localPosition = pos;

        limits = new Rect(limitsMin.position, limitsMax.position - limitsMin.position);
    }
}
