/*
 * Wraps the scene camera as a singleton and reports size changes. The pixel size recorded on
 * enable is compared in every OnPreRender. On a change it calls onResolutionChange with the new
 * size, and onPreRender then runs on every render.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MainCamera : SingletonBehavior<MainCamera>
{
    public delegate void UpdateHandler();
    public delegate void ResolutionChanged(int newWidth, int newHeigt);
    public UpdateHandler onPreRender;
    public ResolutionChanged onResolutionChange;

    public static MainCamera Behaviour
    {
        get { return SingletonBehavior<MainCamera>.Instance; }
    }

    public static Camera Instance
    {
        // Gives the Camera itself, or null when no MainCamera is registered.
        get { return SingletonBehavior<MainCamera>.Instance == null ? null : SingletonBehavior<MainCamera>.Instance.camera; }
    }

    /// <summary>
    /// Hides Component.camera and is filled in OnEnable.
    /// </summary>
    public new Camera camera { get; private set; }
    public int pixelWidth { get; private set; }
    public int pixelHeight { get; private set; }

    protected override void OnEnable()
    {
        this.camera = this.GetComponent<Camera>();
        // Recording the size here means the first OnPreRender reports only changes made after
        // enabling.
        this.pixelWidth = this.camera.pixelWidth;
        this.pixelHeight = this.camera.pixelHeight;
        base.OnEnable();
    }

    void OnPreRender()
    {
        // Changing from 1920x1080 to 1280x720 updates the stored size and fires the callback once
        // with (1280, 720).
        if ((this.camera.pixelWidth != this.pixelWidth) || (this.camera.pixelHeight != this.pixelHeight))
        {
            this.pixelWidth = this.camera.pixelWidth;
            this.pixelHeight = this.camera.pixelHeight;
            if (this.onResolutionChange != null)
            {
                this.onResolutionChange(this.pixelWidth, this.pixelHeight);
            }
        }
        if (this.onPreRender != null)
        {
            this.onPreRender();
        }
    }
}
