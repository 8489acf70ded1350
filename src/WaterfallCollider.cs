using UnityEngine;

/// <summary>
/// Marks a rock that the water of a WaterfallGPUInteractable flows around: a world-space rectangle
/// of Size, centred at the transform's position plus PositionOffset.
/// </summary>
public class WaterfallCollider : MonoBehaviour
{
    public Vector2 PositionOffset = Vector2.zero;
    public Vector2 Size = Vector2.one;
}
