/*
 * Gathers the CameraTarget children at Start and lets callers jump to one by index. Before the
 * jump it forces a StreamManager to activate everything, then it unlocks game input and raises
 * onJump.
 */
using UnityEngine;
using UnityEngine.Events;

public class CameraTargetJump : SingletonBehavior<CameraTargetJump>
{
    [Button("SetToFirst")]
    public ButtonCallback setToFirst;
    public UnityEvent onJump;
    private CameraTarget[] cameraTargets;
    private int boold;
    private StreamManager streamer;
    private bool activatedAllStreamables;


    public CameraTarget[] CameraTargets
    {
        // Returns a copy of the array, so callers cannot replace or reorder the cached entries;
        // the targets themselves are shared.
        get { return (CameraTarget[])cameraTargets.Clone(); }
    }

    private void Start()
    {
        cameraTargets = GetComponentsInChildren<CameraTarget>();
        streamer = FindObjectOfType<StreamManager>();
    }

    void Update()
    {

    }

    public void SetToFirst()
    {
        // Queries the children itself and does not rely on the array filled in Start.
        var targets = GetComponentsInChildren<CameraTarget>();
        if (targets.Length > 0)
        {
            targets[0].SetCamera(false, false);
        }
    }

    public void JumpTo(int index, bool moveCharacter, bool smooth)
    {
        // Only the upper bound is checked, so index must not be negative.
        if (index < cameraTargets.Length)
        {
            if (!activatedAllStreamables && streamer != null)
            {
                streamer.ForceActivateAll();
            }
            // A duration of -1 keeps MoveCameraTo's configured duration.
            cameraTargets[index].SetCamera(moveCharacter, smooth, -1);
            GameController.Instance.LockInput = false;
            SendOnJump();
        }
    }

    public void SendOnJump()
    {
        onJump.Invoke();
    }
}
