/*
 * A component without behaviour that only stores a speed factor and a route-cost factor.
 */
using UnityEngine;

public class ChangeSpeed : MonoBehaviour
{
    [Tooltip("Ac/Deceleration factor for how fast objects can move on this")]
    public float speedFactor = 1;

    [Tooltip("Factor for route finding on how 'expensive' this section is")]
    public float costFactor = 1;
}
