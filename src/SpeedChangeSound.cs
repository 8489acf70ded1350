/*
 * Fires audio and onPlay once each time a float property crosses playThreshold after first
 * reaching activateThreshold. The threshold order sets the direction: with activateThreshold 1 and
 * playThreshold 5, the value must drop to 1 or below and then rise above 5. Swapping the two makes
 * it fire on slowing down instead.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;

public class SpeedChangeSound : MonoBehaviour
{
    public PropertyFloat reference;
    public UnityEvent onPlay;

    public float activateThreshold = 1f;
    [FormerlySerializedAs("brakeThreshold")] 
    public float playThreshold = 5f;

    private bool PlayWhenAccelerating
    {
        get
        {
            return this.activateThreshold <= this.playThreshold;
        }
    }

    private bool Play
    {
        get
        {
            return this.PlayWhenAccelerating ? this.reference.Value > this.playThreshold : this.reference.Value < this.playThreshold;
        }
    }

    private bool Activate
    {
        get
        {
            return this.PlayWhenAccelerating ? this.reference.Value <= this.activateThreshold : this.reference.Value >= this.activateThreshold;
        }
    }

    private bool activated;

    private void Update()
    {
        if (this.activated)
        {
            if (this.Play)
            {
                // Cleared before playing, so the sound fires once per crossing until the value
                // again reaches activateThreshold.
                this.activated = false;
                gameObject.StartAudio();
                if (this.onPlay != null)
                {
                    this.onPlay.Invoke();
                }
            }
        }
        else if (this.Activate)
        {
            this.activated = true;
        }
    }
}
