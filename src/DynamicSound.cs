/*
 * Drives one AudioSource parameter (volume, pitch, pan or spatial blend) toward targets mapped
 * from input values, limited in speed by the attack and release times. OnEnable wires the play,
 * full-play, update and stop subscriptions to methods that end in StartSound or StopSound. Each
 * target change starts UpdateParameterValue, a coroutine stepping on FixedUpdate. Only one ramp
 * loop runs at a time, guarded by inProgress, and later calls just move the shared target.
 * Stopping with release > 0 first ramps to the neutral value and then ends the audio.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class DynamicSound : MonoBehaviour
{
	[SerializeField]
	SoundParameter parameter = default(SoundParameter);

	[SerializeField]
	[Tooltip("The time [s] it takes the parameter to get from Mapping.To[0] to Mapping.To[1]")]
	float attack;

	[SerializeField]
	[Tooltip("The time [s] it takes the parameter to get from Mapping.To[1] to Mapping.To[0]")]
	float release;

	/// <summary>
	/// If &gt;= 0 a sound can be started multiple times after it played for replayTimeout [s]
	/// </summary>
	[Tooltip("If >= 0 a sound can be started multiple times after it played for replayTimeout [s]")]
	public float replayTimeout = -1;
	// assume neutral parameter values are this
	float[] neutralValues = new float[]{0.0f, 1.0f, 0.0f, 1.0f};

	float parameterTargetValue = 0;
	bool inProgress = false;
	Coroutine stopCoroutine;

	public MapFloat mapping = new MapFloat(1, 20, 0, 1);

	[Tooltip("Check to kickstart sound with update event or restart oneshot if done playing")]
	public bool autoPlay;

	public Events events;

	#region Properties

	/// <summary>
	/// Assigning any value, even true, cancels a running stop coroutine.
	/// </summary>
	bool IsStopping
	{
		get { return stopCoroutine != null; }
		set
		{
			if (stopCoroutine != null)
			{
				StopCoroutine(stopCoroutine);
				stopCoroutine = null;
			}
		}
	}

	public float Attack
	{
		get { return attack; }
		set
		{
			attack = value;
			// For example, Upper 1, Lower 0 and attack 2 give 0.5 units per second. An attack of 0
			// divides to infinity, so the change lands in a single step.
			maxAttackSpeed = (mapping.Upper - mapping.Lower) / attack;
		}
	}

	public float Release
	{
		get { return release; }
		set
		{
			release = value;
			// This speed is negative because release moves the opposite way. For example, release
			// 4 with Upper 1 and Lower 0 gives -0.25 per second.
			maxReleaseSpeed = (mapping.Lower - mapping.Upper) / release;
		}
	}

	float maxAttackSpeed = float.PositiveInfinity;
	float maxReleaseSpeed = float.NegativeInfinity;

	public SoundParameter Type
	{
		get { return parameter; }
		set
		{
			parameter = value;
			// The lambdas read the source field when called, so Awake sets source before anything
			// uses them.
			switch (parameter)
			{
				case SoundParameter.volume:
					GetParameterValue = () => { return source.volume; };
					SetParameterValue = (volume) => { source.volume = volume; };
					break;
				case SoundParameter.pitch:
					GetParameterValue = () => { return source.pitch; };
					SetParameterValue = (pitch) => { source.pitch = pitch; };
					break;
				case SoundParameter.panStereo:
					GetParameterValue = () => { return source.panStereo; };
					SetParameterValue = (panStereo) => { source.panStereo = panStereo; };
					break;
				case SoundParameter.spatialBlend:
					GetParameterValue = () => { return source.spatialBlend; };
					SetParameterValue = (spatialBlend) => { source.spatialBlend = spatialBlend; };
					break;
			}
		}
	}

	float lastChange = float.NegativeInfinity;
	int mappingDirection = 1;
	/// <summary>
	/// The assigned value is only a target. The coroutine started here moves the parameter toward
	/// it from the next fixed step onward.
	/// </summary>
	float ParameterValue
	{
		set
		{
			// wait for the current update call to be finished
			StartCoroutine(UpdateParameterValue(value));
		}
	}

	#endregion

	delegate float ParameterGetter();
	ParameterGetter GetParameterValue;

	delegate void ParameterSetter(float value);
	ParameterSetter SetParameterValue;

	void OnEnable()
	{
		if (events.play == null)
			events.play = new SubscriptionFloat();

		if (events.playFull == null)
			events.playFull = new Subscription();

		if (events.update == null)
			events.update = new SubscriptionFloat();

		if (events.stop == null)
			events.stop = new Subscription();

		events.play.Action      = Play;
		events.playFull.Action   = PlayFull;
		events.update.Action    = UpdateFromValue;
		events.stop.Action      = Stop;
	}

	void OnDisable()
	{
		events.play.Action = null;
		events.playFull.Action = null;
		events.update.Action = null;
		events.stop.Action = null;
	}

	AudioSource source;
	// Use this for initialization
	void Awake()
	{
		source = GetComponent<AudioSource>();

		// do it anyways, in case playmode changed and this instance kept the data
		Type = parameter;
	}

	void Start()
	{
		// The inspector writes attack and release without going through the setters, so running
		// them here computes the maximum speeds.
		Attack = attack;
		Release = release;

		// This is +1 when the mapping rises and -1 when it falls. A change in the same direction
		// uses the attack speed, and any other change uses the release speed.
		mappingDirection = System.Math.Sign(mapping.Upper - mapping.Lower);
	}

	#region "events"

	public void Play(float from)
	{
		if (CanPlay)
			StartSound(mapping.Map(from));
	}

	public void PlayFull()
	{
		if (CanPlay)
		{
			// With atCurrentVolume, the parameter keeps its current value. Otherwise the target
			// jumps to the top of the mapping's output range.
			if (events.atCurrentVolume)
				StartSound();
			else
				StartSound(mapping.to[1]);
		}
	}

	public void UpdateFromValue(float from)
	{
		// With autoPlay, an update may also start or restart the sound. Otherwise it only moves
		// the target.
		if (autoPlay && CanPlay)
			StartSound(mapping.Map(from));
		else
			ParameterValue = mapping.Map(from);
	}

	/// <summary>
	/// Determines if the sound should be updated in current frame.
	/// Thus if sound is over it or "replayTimeout" is over
	/// </summary>
	/// <value><c>true</c> if this instance can play; otherwise, <c>false</c>.</value>
	bool CanPlay
	{
		// For example, with replayTimeout 0.5 and the last play at t=3, a call at t=3.4 gives 0.4
		// and returns false, while one at t=3.6 returns true. A negative replayTimeout never
		// restarts a playing sound unless a stop is pending.
		get
		{
			// if stopping, always restart/update
			if (IsStopping || !source.isPlaying)
				return true;
			else if (replayTimeout >= 0)
				return PlayedLast >= replayTimeout;

			return false;
		}
	}

	/// <summary>
	/// Starting at float.MinValue makes PlayedLast huge before the first play, so the timeout check
	/// passes.
	/// </summary>
	float lastPlay = float.MinValue;
	float PlayedLast
	{
		get { return Time.time - lastPlay; }
	}

	public void Stop()
	{
		if (source.isPlaying)
			StopSound();
	}
	#endregion

	void StartSound(float startValue)
	{
		// Cancels any pending release so it cannot end the sound being started.
		IsStopping = false;

		// Before a ramped first start, the parameter is set to its neutral value (volume 0, pitch
		// 1, pan 0, spatial blend 1) so the attack ramp starts there.
		if (attack > 0 && !source.isPlaying)
        {
			// init lastChange
			lastChange = time;
			// start "invisibly"
			SetParameterValue(neutralValues[(int)parameter]);
		}

		ParameterValue = startValue;
		StartSound();
	}

	void StartSound()
	{
		source.gameObject.StartAudio();
		lastPlay = Time.time;
	}

	/// <summary>
	/// Stop the sound after reducing all parameters to "neutral"
	/// If release &lt;= 0 sound just stops
	/// </summary>
	void StopSound()
	{
		if (release > 0)
		{
			if (!IsStopping)
				stopCoroutine = StartCoroutine(WaitForStop());
		}
		else
		{
			source.gameObject.EndAudio();
		}
	}

	IEnumerator WaitForStop()
	{
		// init lastChange
		lastChange = time;

		// This runs inside StartCoroutine before stopCoroutine is assigned, so the
		// UpdateParameterValue started here still sees IsStopping as false and accepts the neutral
		// target.
		ParameterValue = neutralValues[(int)parameter];

		// Waits until the ramp loop finishes before ending the audio.
		while (inProgress)
			yield return NextStep;

		// finally end it
		source.gameObject.EndAudio();

		stopCoroutine = null;
	}

	IEnumerator UpdateParameterValue(float value)
	{
		// While a stop is pending, new targets are dropped so the release ramp is not overridden.
		if (IsStopping)
			yield break;

		parameterTargetValue = value;

		// A loop that is already running picks up the new target on its next step.
		if (inProgress)
			yield break;

		if (lastChange < 0)
			lastChange = time;

		int count = 0;
		inProgress = true;

		while (true) // lerp until result is "close enough"
		{
			yield return NextStep;
			count++;

			var deltaTime = time - lastChange;
			lastChange = time;

			// Skips a pass in which fixed time has not advanced, so no change is applied for a
			// zero interval.
			if (deltaTime <= 0)
				continue;

			var currentValue = GetParameterValue();

			var valueDiff = parameterTargetValue - currentValue;
			
			var diffDirection = System.Math.Sign(valueDiff); // -1 : lower , 0 : equal, 1 : higher

			// noting to do if currentparametervalue is target parametervalue
			if (diffDirection == 0)
				break;

			// For example, at volume 0.2 with target 0.8, a rising mapping and attack speed 0.5/s,
			// a 0.02 s step allows 0.01 and gives 0.21. Once the remaining difference is smaller
			// than the step, valueChange equals valueDiff and the loop ends.
			var maxChangePerSec = mappingDirection == diffDirection ? maxAttackSpeed : maxReleaseSpeed;

			var maxChange = maxChangePerSec * deltaTime;
			var valueChange = diffDirection < 0 ? System.Math.Max(valueDiff, maxChange) : System.Math.Min(valueDiff, maxChange);

			var updatedParameterValue = currentValue + valueChange;

			SetParameterValue(updatedParameterValue);
			// done if diff was consumed
			if (valueChange == valueDiff)
				break;
		}

		inProgress = false;
	}

	/// <summary>
	/// Time is read from the fixed clock and each step waits for FixedUpdate, so deltaTime matches
	/// the physics step.
	/// </summary>
	float time { get { return Time.fixedTime; } }
	YieldInstruction NextStep { get { return new WaitForFixedUpdate(); } }
	#region Events subclass

	/// <summary>
	/// OnEnable fills any of these subscriptions that are null.
	/// </summary>
	[System.Serializable]
	public struct Events
	{
		public SubscriptionFloat play;
		public Subscription playFull;
		public bool atCurrentVolume;
		public SubscriptionFloat update;
		public Subscription stop;
	}

	#endregion

	/// <summary>
	/// The numeric order of these members indexes neutralValues, so adding or reordering members
	/// requires that array to change too.
	/// </summary>
	public enum SoundParameter
	{
		volume,
		pitch,
		panStereo,
		spatialBlend
	}
}
