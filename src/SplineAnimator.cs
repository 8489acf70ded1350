using UnityEngine;

/// <summary>
/// Moves this transform along a spline: after passedTime seconds it is at parameter
/// passedTime * speed, and it stays at the end once that reaches 1.
/// </summary>
[AddComponentMenu("SuperSplines/Animation/Spline Animator")]
public class SplineAnimator : MonoBehaviour
{
    public Spline spline;

    [Tooltip("Normalized parameter travelled per second")]
    public float speed = 1f;

    public float passedTime;

    void Update()
    {
        if (spline == null)
            return;

        passedTime += Time.deltaTime;
        transform.position = spline.GetPositionOnSpline(Mathf.Clamp01(passedTime * speed));
    }
}
