/*
 * Rotates a camera to match this target's rotation and pairs it with another two-sided target.
 * Editor buttons let you align this target with its partner or move the camera to the other side.
 * The buttons are only available in the inspector while other is assigned. AlignWithOther copies
 * the partner's x and y and keeps this target's own depth; if both share a parent, the parent
 * moves too, without displacing either child.
 */
using UnityEngine;

public class CameraTargetTwoSided : CameraTarget
{
    public CameraTargetTwoSided other;

    [Button("AlignWithOther")]
    public ButtonCallback alignWithOther;

    [Button("ToggleCamera")]
    public ButtonCallback toggleCamera;

    protected void OnValidate() {
        alignWithOther.available = other != null;
        toggleCamera.available = other != null;
    }

    protected override void SetCameraTransform ()
    {
        base.SetCameraTransform();
        // Besides placing the camera through the base class, this copies this target's
        // orientation, so each side can face its own way.
        camera.transform.rotation = this.transform.rotation;
    }

    public void AlignWithOther ()
    {
        var pos = other.transform.position;
        // Only x and y are taken from the other side, so this side keeps its own depth.
        pos.z = this.transform.position.z;
        this.transform.position = pos;

        // Prevent the parent from changing the other side
        if (transform.parent != null && transform.parent == other.transform.parent){
            // Move self and other to right z
            Vector3 backupSelf = this.transform.position;
            Vector3 backupOther = other.transform.position;
            // The parent goes to the other side's x and y at its own z. Restoring both children
            // afterwards changes only their local offsets, not their world positions.
            pos.z = this.transform.parent.position.z;
            this.transform.parent.position = pos;
            // Move self and other back in local space
            this.transform.position = backupSelf;
            other.transform.position = backupOther;
        }
    }

    public void ToggleCamera()
    {
        // If the camera sits exactly at this target, it jumps to the other side; otherwise it
        // comes here, so repeated calls alternate between the two.
        CameraTargetTwoSided target = camera.transform.position == this.transform.position ? other : this;
        target.SetCameraPosition();
    }
}
