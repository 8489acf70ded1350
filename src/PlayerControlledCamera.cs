/*
 * Moves the camera from touch and mouse input, within configured limits. A two-finger pinch moves
 * z toward a clamped target and snaps x and y inside limits that shrink as the camera zooms out. A
 * held pointer eases x and y toward a target that follows the drag, and release pushes that target
 * further along the last frame's movement and tweens there. Pointer positions are divided by
 * screen size, so drag deltas are fractions of the screen. A press must come before a drag, since
 * it sets lastMousePos and targetXY, which later frames read.
 */
using UnityDebugger;
using UnityEngine;
using UnityEngine.Serialization;

public class PlayerControlledCamera : MonoBehaviour
{
    [FormerlySerializedAs("influence")]    // legacy support
    public float pixelToWorldUnits       = 1; // previously called 'influence'
    /// <summary>
    /// Share of the remaining gap to targetXY closed in each dragging frame, so 0.0166 moves about
    /// 1.7% of it per frame.
    /// </summary>
    public float dampFactor              = 0.0166f;
    public float flickFactor             = 3;

    public float tweenDuration           = .5f;
    public GoEaseType easeType           = GoEaseType.CubicOut;

    public Vector2 verticalLimits = new Vector2(-28.2f, 22.6f);

    public Vector2 horizontalLimits4_3 = new Vector2(-12.05f, 11.14f);

    [FormerlySerializedAs("horizontalLimits")]    // legacy support
    public Vector2 horizontalLimitsWide = new Vector2(-12.05f, 11.14f);

    public float zoomSpeed               = .5f;

    public Vector2 zoomLimits4_3         = new Vector2(-30, -5);
    public Vector2 zoomLimitsWide        = new Vector2(-30, -5);
    public float zoomDampFactor          = 1f;

    Vector2 lastMousePos;
    Vector2 targetXY;
    float targetZ;
    GoTween tween;

    bool pinchGesture;
    Vector2 zoomLimits;
    Vector3 horizontalLimits;

    /// <summary>
    /// Horizontal limits scaled by zoom progress. With zoom limits (-30, -5) and z = -17.5,
    /// progress is 0.5 and (-12.05, 11.14) becomes (-6.025, 5.57); at z = -30 the panning range is
    /// zero.
    /// </summary>
    Vector2 adaptedHorizontalLimits;

    void Start()
    {
        tween = null;
        zoomLimits = Camera.main.IsWideScreen() ? zoomLimitsWide : zoomLimits4_3;
        horizontalLimits = Camera.main.IsWideScreen() ? horizontalLimitsWide : horizontalLimits4_3;
        adaptedHorizontalLimits = horizontalLimits;
    }


    // Update is called once per frame
    void Update ()
    {

        if (Input.touchCount == 2)
        {
            // Seeding targetZ from the current z makes the pinch start where the camera is, not
            // from a stale target.
            if (Input.GetTouch(1).phase == TouchPhase.Began)
            {
                targetZ = transform.position.z;
                pinchGesture = true;
            }

            Touch touchOne = Input.GetTouch(0);
            Touch touchTwo = Input.GetTouch(1);

            // These two hold the current normalized positions; the prev... pair
            // subtracts this frame's delta.
            Vector2 touchOnePos = normalizeScreenPos(touchOne.position);
            Vector2 touchTwoPos = normalizeScreenPos(touchTwo.position);
            Vector2 prevTouchOnePos = touchOnePos - normalizeScreenPos(touchOne.deltaPosition);
            Vector2 prevTouchTwoPos = touchTwoPos - normalizeScreenPos(touchTwo.deltaPosition);


            float prevTouchDeltaMag = (prevTouchOnePos - prevTouchTwoPos).magnitude;
            float touchDeltaMag = (touchOnePos - touchTwoPos).magnitude;

            // Positive when the fingers move together, which raises targetZ toward zoomLimits.y.
            // For example, a gap shrinking from 0.5 to 0.4 adds 0.1 * 0.5 = 0.05.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            targetZ += deltaMagnitudeDiff * zoomSpeed;
            targetZ = Mathf.Clamp(targetZ, zoomLimits.x, zoomLimits.y);
            
            transform.PositionZ(transform.position.z + (targetZ - transform.position.z) * zoomDampFactor);

            float progress = Mathf.InverseLerp(zoomLimits.x, zoomLimits.y, transform.position.z);
            adaptedHorizontalLimits = horizontalLimits * progress;


            targetXY.x = Mathf.Clamp(targetXY.x, adaptedHorizontalLimits.x, adaptedHorizontalLimits.y);
            targetXY.y = Mathf.Clamp(targetXY.y, verticalLimits.x, verticalLimits.y);

            // During a pinch, x and y jump straight to the clamped target without damping.
            transform.PositionX(transform.position.x + (targetXY.x - transform.position.x));
            transform.PositionY(transform.position.y + (targetXY.y - transform.position.y));

        }
        else if (Input.GetMouseButtonDown(0))
        {
            lastMousePos = normalizeScreenPos(Input.mousePosition);
            targetXY = transform.position;
            // Removing the release tween keeps it from moving the camera while the user drags.
            if(tween != null)
            {
                Go.removeTween(tween);
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // When one finger is left after a pinch, the drag origin is reset so the stale
            // lastMousePos does not cause a jump.
            if(pinchGesture)
            {
                pinchGesture = false;
                lastMousePos = normalizeScreenPos(Input.mousePosition);
                targetXY = transform.position;
            }



            Vector2 mouseDelta = normalizeScreenPos(Input.mousePosition) - lastMousePos;
            lastMousePos = normalizeScreenPos(Input.mousePosition);
            targetXY += mouseDelta * pixelToWorldUnits;
            Debugger.Log("mouseDelta: " + mouseDelta + " targetXY: " + targetXY);

            targetXY.x = Mathf.Clamp(targetXY.x, adaptedHorizontalLimits.x, adaptedHorizontalLimits.y);
            targetXY.y = Mathf.Clamp(targetXY.y, verticalLimits.x, verticalLimits.y);
            Debugger.Log("clamped targetxy: " + targetXY);

            transform.PositionX(transform.position.x + (targetXY.x - transform.position.x) * dampFactor);
            transform.PositionY(transform.position.y + (targetXY.y - transform.position.y) * dampFactor);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            Vector2 mouseDelta = normalizeScreenPos(Input.mousePosition) - lastMousePos;
            lastMousePos = normalizeScreenPos(Input.mousePosition);
            targetXY += mouseDelta * pixelToWorldUnits * flickFactor;

            // Release clamps against the full horizontalLimits, not the zoom-scaled ones.
            targetXY.x = Mathf.Clamp(targetXY.x, horizontalLimits.x, horizontalLimits.y);
            targetXY.y = Mathf.Clamp(targetXY.y, verticalLimits.x, verticalLimits.y);
            Vector3 pos = targetXY;
            pos.z = transform.position.z;
            // The tween is stored so that the next press can remove it.
            tween = Go.to(transform, tweenDuration, new GoTweenConfig().position(pos).setEaseType(easeType));

        }

    }

    /// <summary>
    /// On the first enable this runs before Start, while the limit fields are still zero, so
    /// Start's assignment is what takes effect. Later re-enables rescale the limits from the
    /// current z.
    /// </summary>
    public void OnEnable()
    {
        float progress = Mathf.InverseLerp(zoomLimits.x, zoomLimits.y, transform.position.z);
        adaptedHorizontalLimits = horizontalLimits * progress;
    }


    /// <summary>
    /// Divides by screen size. For example, (960, 540) on a 1920x1080 screen gives (0.5, 0.5).
    /// </summary>
    Vector2 normalizeScreenPos(Vector2 screenPos)
    {
        Vector2 normalized = screenPos;
        normalized.x /= Screen.width;
        normalized.y /= Screen.height;
        return normalized;
    }


}
