/*
 * Plays feedback sounds for terraform shaping: one-shots for start, stop and revoke, a looping
 * shaping sound, and stepped click clips. Started, Stopped and Revoked are called from outside.
 * While shaping, Update measures how far the TerraformPoint's vertical limit factor moved since
 * the last frame and turns that into shapingAmount, which sets the loop volume through the curve
 * and selects click clips. Start must run first, since it creates both AudioSources and finds the
 * TerraformPoint.
 */
using UnityEngine;
using UnityEngine.Audio;

public class ShapingSound : MonoBehaviour
{
    public AudioMixerGroup mixerGroup;
    public AudioClip start, stop, revoke, shaping;
    public AudioClip[] clicks;

    [Range(0f, 1f)] public float startVolume = 1f;
    [Range(0f, 1f)] public float stopVolume = 1f;
    [Range(0f, 1f)] public float revokeVolume = 1f;
    [Range(0f, 1f)] public float shapingVolume = 1f;
    [Range(0f, 1f)] public float clicksVolume = 1f;

    [Tooltip("How fast the shaping sound will be at full volume when shaping")] public float shapingFadeInSpeed = 50f;
    [Tooltip("TIme it takes for the shaping sound to fade out when it was on it's full volume")] public float shapingFadeOutTime = 0.2f;
    [Tooltip("How shaping volume changes when spline if changed at constant speed. Stay in [0..1]")] public AnimationCurve shapingVolumeCourve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    [Tooltip("Use the shaping speed dependent volume courve for clicks as well?")] public bool clicksUseVolumeCourve = false;

    private AudioSource oneShot;
    private AudioSource loop;

    TerraformPoint terraform;
    private bool isShaping;

    private int clickIndex;
    private float vPosFactor;
    private float shapingAmount;

    void Start ()
    {
        this.oneShot = gameObject.AddComponent<AudioSource>();
        this.oneShot.outputAudioMixerGroup = this.mixerGroup;
        this.oneShot.loop = false;
        this.oneShot.playOnAwake = false;
        this.oneShot.spatialBlend = 0f;

        this.loop = gameObject.AddComponent<AudioSource>();
        this.loop.outputAudioMixerGroup = this.mixerGroup;
        this.loop.volume = this.shapingVolume;
        this.loop.loop = true;
        this.loop.playOnAwake = false;
        this.loop.spatialBlend = 0f;
        this.loop.clip = this.shaping;

        this.terraform = GetComponent<TerraformPoint>();

        this.isShaping = false;

        this.clickIndex = -1;
	}
	
	void Update ()
    {
		if (this.isShaping)
        {
            float vFactor = this.terraform.VerticalLimitFactor();
            // shapingAmount rises by the factor change times VerticalLimitSize, deltaTime and
            // shapingFadeInSpeed, clamped to 0..1. For example, a change of 0.01 with size 1,
            // speed 50 and a 0.02 s frame adds 0.01.
            this.shapingAmount = Mathf.Clamp01(this.shapingAmount + Mathf.Abs(vFactor - this.vPosFactor) * this.terraform.VerticalLimitSize() * Time.deltaTime * shapingFadeInSpeed);
            this.vPosFactor = vFactor;
            UpdateShapingSounds();

            // Decay comes after the volume update, so each frame's sound uses the raised value.
            // With a 0.2 s fade-out the amount falls by 5 per second, reaching zero from 1 in 0.2
            // s; the next frame's Clamp01 restores any negative value to the 0..1 range.
            this.shapingAmount -= (1f / shapingFadeOutTime) * Time.deltaTime;
        }
	}

    public void Started()
    {
        this.vPosFactor = this.terraform.VerticalLimitFactor();
        shapingAmount = 0f;
        PlayOneShot(this.start, startVolume);
        PlayLoop(true);
        this.isShaping = true;
        shapingAmount = 1;
    }

    public void Stopped()
    {
        if (!this.isShaping)
        {
            return;
        }
        PlayOneShot(this.stop, stopVolume);
        PlayLoop(false);
        this.isShaping = false;
    }

    public void Revoked()
    {
        PlayOneShot(this.revoke, revokeVolume);
        PlayLoop(false);
        this.isShaping = false;
    }

    private void PlayOneShot(AudioClip clip, float volume = 1f)
    {
        this.oneShot.PlayOneShot(clip, volume);
    }

    private void PlayLoop(bool play)
    {
        if (play)
        {
            this.loop.Play();
        }
        else
        {
            this.loop.Stop();
        }
    }

    private void UpdateShapingSounds()
    {
        float shapingVolumeMultiplier = this.shapingVolumeCourve.Evaluate(this.shapingAmount); 
        // The factor picks a click by position: with 4 clicks, a factor of 0.6 gives index 2. A
        // click plays only when the index changes, and clickIndex -1 from Start makes the first
        // update play one.
        int index = Mathf.Clamp((int)(this.vPosFactor * this.clicks.Length), 0, this.clicks.Length - 1);
        if (index != this.clickIndex)
        {
            this.PlayOneShot(this.clicks[index], this.clicksVolume * (this.clicksUseVolumeCourve ? shapingVolumeMultiplier : 1f));
            this.clickIndex = index;
        }
        this.loop.volume = shapingVolume * shapingVolumeMultiplier;
    }
}
