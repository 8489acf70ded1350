// Stand-in for the Amplify Color post effect: holds the blend amount the game sets; renders nothing.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    public float BlendAmount;
}
