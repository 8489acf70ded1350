using UnityEngine;
using UnityDebugger;

/// <summary>
/// Plays or stops a specific Sound. 
/// If the get-object is a sound (GameObject with AudioObject comp) it will be played
/// If it is a Component it will get the GameObject and get/add an AudioObject to play the sound
/// </summary>
public class AnimationSound : MonoBehaviour
{
	/// <summary>
	/// Enum with specific name and "Sound" appended the child GameObject is retrieved from the component
	/// e.g. Step -> "Step Sound"
	/// Add a "Sound" word to the enum object(s) to map e.g. "React" -> React Sound
	/// </summary>
    public enum Sound
    {
        /// <summary>
        /// Values are what an animation event passes as intParameter. Zero or below never maps to a
        /// sound.
        /// </summary>
        None,
        Step = 1,
        Switch = 2,
		React = 10
    }

	[Tooltip("Prevent the sound from playing twice")]
	public bool checkPlaying;

	Animator animator;

	// Use this for initialization
	void Start ()
	{
		animator = GetComponent<Animator>();
	}

	#region GetObject
	/// <summary>
	/// Tries the object reference first, then a non-empty child name, then a positive Sound value.
	/// The first one set wins, otherwise it asserts and returns null.
	/// </summary>
	GameObject GetObject(AnimationEvent animationEvent)
	{
		if(animationEvent.objectReferenceParameter != null)
			return GetObject(animationEvent.objectReferenceParameter);

		if(animationEvent.stringParameter != null && animationEvent.stringParameter != string.Empty)
			return GetObject(animationEvent.stringParameter);

		if (animationEvent.intParameter > 0)
			return GetObject((Sound)animationEvent.intParameter);

		Debugger.AssertNotNull(null, "animationEvent", this);

		return null;
	}

	GameObject GetObject(UnityEngine.Object obj)
	{
		var component = (obj as Component);
		// A Component resolves to its GameObject. Anything else must itself be a GameObject.
		var gameObject = (component != null ? component.gameObject : obj as GameObject);
		
		Debugger.AssertNotNull(gameObject, "obj (has to be GameObject or Component)", this);

		return gameObject;
	}

	GameObject GetObject(Sound sound)
	{
		if (sound == Sound.None)
			return null;

		// The enum name plus " Sound" is the child name, so Sound.Step finds the child "Step
		// Sound".
		return GetObject(sound + " Sound");
	}

	GameObject GetObject(string child)
	{
		var transform = gameObject.transform.Find(child);

		Debugger.AssertNotNull(transform, "child with name " + child, this);

		return transform.gameObject;
	}

	#endregion

	#region Play
	public void PlayEvent(AnimationEvent playEvent)
	{
		// With an Animator, only events passing IsPrevailingAnimation play. Without one, every
		// event plays.
		if (animator != null && !playEvent.IsPrevailingAnimation(animator))
			return;

		PlayObject(GetObject(playEvent));
	}

	public void Play(Sound sound)
	{
		if (sound != Sound.None)
			PlayObject(GetObject(sound));
		
	}

	public void PlayChild(string child)
	{
		PlayObject(GetObject(child));
	}

	public void PlayObject(GameObject playObject)
	{
		// With checkPlaying set, StartAudio skips playback while this object is already playing.
		playObject.StartAudio(checkPlaying);
	}
	#endregion

	#region Stop
	public void StopEvent(AnimationEvent stopEvent)
	{
		if (animator != null && !stopEvent.IsPrevailingAnimation(animator))
			return;

		StopObject(GetObject(stopEvent));
	}

	public void Stop(Sound sound)
	{
		if (sound != Sound.None)
			StopObject(GetObject(sound));
	}

	public void StopChild(string child)
	{
		StopObject(GetObject(child));
	}

	public void StopObject(GameObject stopObject)
	{
		stopObject.EndAudio();
	}
	#endregion
}
