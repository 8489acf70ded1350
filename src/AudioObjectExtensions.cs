using UnityEngine;

public static class AudioObjectExtensions
{
	/// <summary>
	/// Adds an AudioObject when missing, which also brings its required AudioSource. onlyOnce skips
	/// Play while already playing.
	/// </summary>
	public static AudioObject StartAudio(this GameObject gameObject, bool onlyOnce = false)
	{
		var observer = gameObject.GetComponent<AudioObject>();

		if(observer == null)
			observer = gameObject.AddComponent<AudioObject>();

		if(!onlyOnce || !observer.isPlaying)
			observer.Play();

		return observer;
	}

	public static AudioObject EndAudio(this GameObject gameObject)
	{
		var observer = gameObject.GetComponent<AudioObject>();
		
		if(observer == null)
			observer = gameObject.AddComponent<AudioObject>();

		observer.Stop();

		return observer;
	}
}
