/*
 * Plays and stops sound through the first enabled handler found on the GameObject, tried in the
 * order MusicAligned, TransitionedLoop, SoundPool, with the plain AudioSource as the fallback. The
 * lookup is lazy: the first read of managed or source runs Initialize once, and components added
 * or enabled after that are not picked up.
 */
using UnityEngine;
using UnityDebugger;

[RequireComponent(typeof(AudioSource))]
public class AudioObject : MonoBehaviour, IPlayableAudio
{
	IPlayableAudio _managed;
	AudioSource _source;

	bool initialized;

	IPlayableAudio managed
	{
		get
		{
			if(!initialized)
				Initialize();
			
			return _managed;
		}
	}

	public bool IsManaged
	{
		get
		{
			return managed != null;
		}
	}

	AudioSource source
	{
		get
		{
			if(!initialized)
				Initialize();
			
			return _source;
		}
	}

	void Initialize()
	{
		if(CheckUsable(gameObject.GetComponent<MusicAligned>()))
		{
			// do nothing
		}
		else if(CheckUsable(gameObject.GetComponent<TransitionedLoop>()))
		{
			// do nothing
		}
		else if(CheckUsable(gameObject.GetComponent<SoundPool>()))
		{
			// do nothing
		}
		else if(CheckUsable(gameObject.GetComponent<AudioSource>()))
		{
			// do nothing
		}
		else
		{
			Debugger.LogError("Can't find managable IPlayableAudio component", gameObject);
		}

		initialized = true;
	}

	bool CheckUsable(IPlayableAudio playableAudio)
	{
		if(playableAudio == null || !playableAudio.enabled)
			return false;
		
		_managed = playableAudio;
	
		return true;
	}

	/// <summary>
	/// This overload only stores the source and does not check whether it is enabled. Play
	/// therefore tests isActiveAndEnabled itself.
	/// </summary>
	bool CheckUsable(AudioSource audioSource)
	{
		_source = audioSource;

		return _source != null;
	}

	public void Play()
	{
		if(IsManaged)
			managed.Play();
		else if(source.isActiveAndEnabled)
			source.Play();
	}
	
	public void Stop()
	{
		if(IsManaged)
			managed.Stop();
		else
			source.Stop();
	}

	public bool isPlaying
	{
		get
		{
            return IsManaged ? managed.isPlaying : source.isPlaying;
		}
	}

	public float timeLeft
	{
		get
		{
			// Without a managed handler, a playing source reports its remaining clip time divided
			// by pitch, and a stopped one reports 0.
			return IsManaged ? managed.timeLeft : source.isPlaying ? source.RestDuration() : 0f;
		}
    }
    
    bool IPlayableAudio.enabled
    {
        get
        {
            return this.enabled;
        }
    }
}
