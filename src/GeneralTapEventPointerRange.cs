/*
 * Accepts a tap only when the pointer id lies in the inclusive
 * minPointerIdAllowed..maxPointerIdAllowed range and the base screen-area check also passes.
 */
using UnityEngine;

public class GeneralTapEventPointerRange : GeneralTapEvent
{
    public int minPointerIdAllowed = -10;
    public int maxPointerIdAllowed = 100;

    protected override bool ValidPointerData(PointerData pointerData)
    {
        var validIdRange = minPointerIdAllowed <= pointerData.id && 
                           pointerData.id <= maxPointerIdAllowed;
        return validIdRange && base.ValidPointerData(pointerData);
    }
}
