/*
 * Schedules lightning strikes and drives a lightning bolt script, an optional full-screen flash
 * and delayed thunder audio for each one. Strikes come from Update at random intervals, or only
 * from outside calls to Strike when manualMode is set. Each strike draws one intensity, from 0.8
 * to 1 if intense and from 0 to 0.8 otherwise. That intensity sets bolt length, forkedness, trunk
 * width, thunder delay and thunder volume by interpolating across the configured ranges. Strike
 * overrides the bolt script's trunk width and duration ranges only around its Trigger call, and a
 * coroutine plays the thunder later through the AudioSource that Start sets up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public class ThunderAndLightning : MonoBehaviour
    {
        [Tooltip("Lightning bolt script - optional, leave null if you don't want lightning bolts")]
        public LightningBoltPrefabScriptBase LightningBoltScript;

        [Tooltip("Fullscreen Flash - optional, leave null if you don't want it")]
        public ParticleSystem FullScreenFlash;

        [Tooltip("start point. z value of this is the closest a ligthning can be to the camera, e.g. when it is intense")]
        public Transform startPoint;
        public Transform endPoint;

        [Tooltip("Sounds to play for normal thunder. One will be chosen at random for each lightning strike. Depending on intensity, some normal lightning may not play a thunder sound.")]
        public AudioClip[] ThunderSoundsNormal;

        [Tooltip("Sounds to play for intense thunder. One will be chosen at random for each lightning strike.")]
        public AudioClip[] ThunderSoundsIntense;

        /// <summary>
        /// Absolute Time.time at which Update fires the next automatic strike; written only by
        /// CalculateNextLightningTime.
        /// </summary>
        private float nextLightningTime;
        private bool lightningInProgress;
        private AudioSource audioSourceThunder;
        /// <summary>
        /// Clip played by the previous thunder, whichever array it came from, so the next pick can
        /// avoid repeating it.
        /// </summary>
        private AudioClip lastThunderSound;

        /// <summary>
        /// When true, Update never strikes, and lightning happens only through calls to Strike.
        /// </summary>
        public bool manualMode = false;

        /// <summary>
        /// Probability that lightning is intense.
        /// </summary>
        [Tooltip("Probability (0-1) of an intense lightning bolt that hits really close. Intense lightning has increased brightness and louder thunder compared to normal lightning, and the thunder sounds plays a lot sooner.")]
        [Range(0.0f, 1.0f)]
        public float LightningIntenseProbability = 0.2f;

        /// <summary>
        /// Probability that, for normal lightning, the lightning bolt will originate somwhere on the screen and not the start point
        /// </summary>
        [Tooltip("Probability that a lightning, that is not intense, will appear anywhere on screen (horizontaly) and not at the start point.")]
        [Range(0.0f, 1.0f)]
        public float AnywhereOnScreenProbability = 0.3f;

        /// <summary>
        /// Each lightning strike is spread apart this number of seconds randomly.
        /// </summary>
        [SingleLine("Random interval between strikes.")]
        public RangeOfFloats LightningIntervalTimeRange = new RangeOfFloats { Minimum = 10.0f, Maximum = 25.0f };

        /// <summary>
        /// The max z distance a less intense lightning can be from start point
        /// </summary>
        [Tooltip("How far less intense lightnings will be from the start point")]
        public float maxZDistance = 20.0f;

        /// <summary>
        /// The min length of the lightning trunk as a percentage from (end - start).magnitude
        /// </summary>
        [Tooltip("less intense lightnings are shorter. in percentage of (end-start).magnitude.")]
        public float minLength = 0.5f;

        [Tooltip("Forkedness of lightning determined by intensity. Will overwrite value in LightningBoltScript")]
        public RangeOfFloats forkedness = new RangeOfFloats { Minimum = 0.5f, Maximum = 1.0f };

        [Tooltip("Forkedness of lightning determined by intensity. Will be multiplied with values of LightningBoltScript")]
        public RangeOfFloats trunkWidthFactor = new RangeOfFloats { Minimum = 0.5f, Maximum = 1.0f };

        [Tooltip("How late after a lightning a thunder is played. Determined by intensity. Intense lighnings will play thunder sooner (that is at Minimum of range)")]
        public RangeOfFloats thunderDelay = new RangeOfFloats { Minimum = .2f, Maximum = .8f };

        [Tooltip("Volume of thunder determined by intensity")]
        public RangeOfFloats thunderVolume = new RangeOfFloats { Minimum = 0.2f, Maximum = 1.0f };

        void Start()
        {
            // Reuses an AudioSource already on this object and adds one only if none exists.
            audioSourceThunder = gameObject.GetComponent<AudioSource>();
            if (audioSourceThunder == null)
            {
                audioSourceThunder = gameObject.AddComponent<AudioSource>();
            }
            // Schedules the first automatic strike one random interval after start.
            CalculateNextLightningTime();
        }

        void Update()
        {
            // Rescheduling after the strike measures the next interval from now; with the default
            // 10 to 25 s range, a strike at t=30 gives the next one between t=40 and t=55.
            if(!manualMode && Time.time >= nextLightningTime) {
                Strike();
                CalculateNextLightningTime();
            }
        }

        public void Strike() {
            // intensity from 0 (less intense) to 1 (most intense)
            var intense = UnityEngine.Random.value < LightningIntenseProbability;
            // Intensities at or above this split count as intense; it is passed to
            // PlayThunderSound so the coroutine can classify by value alone.
            var intenseThreshold = 0.8f;
            var intensity = intense ? UnityEngine.Random.Range(intenseThreshold, 1.0f) : UnityEngine.Random.Range(0f, intenseThreshold);
            var start = startPoint.position;
            // The direction is taken from the original start point before start may be moved, so a
            // shifted bolt keeps the same heading and base span.
            Vector3 dir = endPoint.position - start;

            // a less intense lightning might not hit the ground, but has a random x position
            if(!intense) {
                // Normal bolts keep the start's screen height but take a random pixel column, use
                // the world z gap between start and camera as screen depth, and are then pushed
                // maxZDistance farther along world z.
                var camStart = Camera.main.WorldToScreenPoint(start);
                camStart.x = UnityEngine.Random.Range(0, Camera.main.pixelWidth);
                camStart.z = start.z - Camera.main.transform.position.z;
                start = Camera.main.ScreenToWorldPoint(camStart);
                start.z += maxZDistance;

            } else if (FullScreenFlash != null) {
                FullScreenFlash.Play();
            }

            // Length scales from minLength to the full span; with minLength 0.5 and intensity 0.4
            // the bolt covers 0.7 of the start-to-end distance.
            var end = start + dir.normalized * dir.magnitude * Mathf.Lerp(minLength, 1.0f, intensity);
            // Forkedness is assigned outright and is not restored afterwards, unlike trunk width
            // and duration.
            LightningBoltScript.Forkedness = Mathf.Lerp(forkedness.Minimum, forkedness.Maximum, intensity);
            // more intense = thicker trunk
            var origTrunkRange = LightningBoltScript.TrunkWidthRange;
            RangeOfFloats newTrunkRange;
            if (intense) {
                // Intense bolts pin both ends of the width range to the original maximum, so each
                // one gets the thickest trunk.
                newTrunkRange = new RangeOfFloats { Minimum = origTrunkRange.Maximum, Maximum = origTrunkRange.Maximum };
            } else {
                // With factor range 0.5 to 1 and intensity 0.4 the factor is 0.7, so an original
                // width range of 2 to 4 becomes 1.4 to 2.8.
                var factor = Mathf.Lerp(trunkWidthFactor.Minimum, trunkWidthFactor.Maximum, intensity);
                newTrunkRange = new RangeOfFloats { Minimum = origTrunkRange.Minimum * factor, Maximum = origTrunkRange.Maximum * factor };
            }

            LightningBoltScript.TrunkWidthRange = newTrunkRange;

            // more intense = longer light show
            var origDurationRange = LightningBoltScript.DurationRange;
            if (intense) {
                // Intense bolts always use the longest duration; normal bolts keep the original
                // range unchanged.
                var newDurationRange = new RangeOfFloats { Minimum = origDurationRange.Maximum, Maximum = origDurationRange.Maximum };
                LightningBoltScript.DurationRange = newDurationRange;
            }

            // The overridden ranges exist only during this call, because both are put back
            // straight after it.
            LightningBoltScript.Trigger(start, end);
            StartCoroutine(PlayThunderSound(intensity, intenseThreshold));

            // restore states to defaults
            LightningBoltScript.TrunkWidthRange = origTrunkRange;
            LightningBoltScript.DurationRange = origDurationRange;
        }

        void CalculateNextLightningTime() {
            // Adds a random interval drawn from LightningIntervalTimeRange to the current time.
            nextLightningTime = Time.time + LightningIntervalTimeRange.Random();
        }

        IEnumerator PlayThunderSound(float intensity, float intenseThreshold) {
            // more intense = faster thunder
            var delay = Mathf.Lerp(thunderDelay.Minimum, thunderDelay.Maximum, 1.0f - intensity);
            AudioClip[] sounds;

            // Classifies by value; the intense branch starts the thunder rumble at once, before
            // the delay, and even if no intense clips are set.
            if (intensity >= intenseThreshold) {
                sounds = ThunderSoundsIntense;
                Platform.Android.RumbleController.StartRumble(Platform.RumblePattern.Thunder);
            } else {
                sounds = ThunderSoundsNormal;
            }

            // With a null or empty array no sound plays, and the coroutine ends without waiting.
            if (sounds == null || sounds.Length == 0) {
                yield break;
            }

            // More intensity means a shorter wait; intensity 0.9 gives Lerp(0.2, 0.8, 0.1) = 0.26
            // s with the default range.
            yield return new WaitForSeconds(delay);

            // random value
            AudioClip clip = null;
            // Redraws until the clip differs from the last one played; with a single clip, one
            // draw ends the loop.
            do {
                clip = sounds[UnityEngine.Random.Range(0, sounds.Length)];
            } while (sounds.Length > 1 && clip == lastThunderSound);

            lastThunderSound = clip;

            // Volume rises with intensity; 0.9 gives 0.2 + 0.8 × 0.9 = 0.92 with the default
            // range.
            audioSourceThunder.PlayOneShot(clip, Mathf.Lerp(thunderVolume.Minimum, thunderVolume.Maximum, intensity));
        }
    }
}
