/*
 * Marks a spot the camera can be placed at or moved to, and can also put the character at a fixed
 * parameter on a spline. In play mode the work goes to the MoveCameraTo component on the camera,
 * which either sets the camera at once or starts a smooth move. In the editor the target's
 * position is copied onto the camera, and SetTargetPosition copies it the other way. The character
 * mover is found lazily by the "Character" tag and found again when the game controller announces
 * a character change.
 */
using UnityEngine;

public class CameraTarget : PoolActive<CameraTarget>
{
    public Spline characterSpline;
    [Range(0, 1)]
    public float splineParameter = 0.5f;
    [Button("SetCameraPosition")]
    public ButtonCallback setCameraPosition;
    [Button("SetTargetPosition")]
    public ButtonCallback setTargetPosition;
    public bool logTime = true;

    private MoveOnSpline _characterMover;

    /// <summary>
    /// At runtime this is the MainCamera singleton; in the editor it falls back to Camera.main.
    /// </summary>
    protected Camera camera
    {
        get
        {
            return Application.isPlaying ? MainCamera.Instance : Camera.main;
        }
    }

    private MoveOnSpline CharacterMover
    {
        get
        {
            // The listener is subscribed on the same access as the first lookup, so from then on
            // OnCharacterChanged keeps the cached mover current.
            if (_characterMover == null)
            {
                _characterMover = GameObject.FindWithTag("Character").GetComponent<MoveOnSpline>();
                GameController.Instance.characterChanged.AddListener(OnCharacterChanged);
            }
            return _characterMover;
        }
    }

    public void SetCameraPosition()
    {
        if (camera != null)
            SetCamera(false, false);
    }

    public void JumpTo()
    {
        // Moves the character as well and forces a smooth camera move with duration 1.
        SetCamera(true, true, 1);
    }

    public void MoveCameraSmoothly(float duration)
    {
        SetCamera(false, true, duration);
    }

    public void MoveCameraSmoothlyKeepCharacterWalking(float duration)
    {
        // The walk target is read before the camera move and re-issued with MoveTo afterwards, so
        // the character keeps heading to the same waypoint.
        var targetWaypoint = CharacterMover.Target;
        MoveCameraSmoothly(duration);
        CharacterMover.MoveTo(targetWaypoint, true);
    }

    /// <summary>
    /// overrideDuration is used only with smoothCamera and only when it is positive; the default -1
    /// keeps MoveCameraTo's current Duration. A value that is set stays on the component for later
    /// moves.
    /// </summary>
    public void SetCamera(bool moveCharacter, bool smoothCamera, float overrideDuration = -1)
    {
        if (Application.isPlaying)
        {
            var moveCameraTo = camera.GetComponent<MoveCameraTo>();
            // Without a MoveCameraTo nothing happens at all, not even the character placement.
            if (moveCameraTo == null) return;

            if (smoothCamera)
            {
                if (overrideDuration > 0)
                {
                    moveCameraTo.Duration = overrideDuration;
                }
                moveCameraTo.StartMove(this);
            }
            else
            {
                moveCameraTo.Set(this);
            }

            // The character is placed only when a spline is assigned, and its animator is forced
            // back to "Idle".
            if (moveCharacter && characterSpline != null)
            {
                CharacterMover.Set(characterSpline, splineParameter);
                var animator = CharacterMover.GetComponent<Animator>();
                if (animator != null)
                {
                    animator.Play("Idle");
                }
            }
        }
        else
        {
            SetCameraTransform();
        }
    }

    /// <summary>
    /// Virtual, so subclasses can change how the editor-mode placement is done.
    /// </summary>
    protected virtual void SetCameraTransform()
    {
        camera.transform.position = transform.position;
    }

    public void SetTargetPosition()
    {
        if (camera != null)
            transform.position = camera.transform.position;
    }

    private void OnCharacterChanged()
    {
        _characterMover = GameObject.FindGameObjectWithTag("Character").GetComponent<MoveOnSpline>();
    }
}
