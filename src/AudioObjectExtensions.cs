/*
 * Starts or stops audio on a GameObject through its AudioObject, adding one first if none is
 * present.
 */
using UnityEngine;

public static class AudioObjectExtensions
{
	public static AudioObject StartAudio(this GameObject gameObject, bool onlyOnce = false)
	{
		var audioObject = gameObject.GetComponent<AudioObject>();

		if(audioObject == null)
			audioObject = gameObject.AddComponent<AudioObject>();

		// With onlyOnce set, a sound that is already playing is left running instead of being
		// restarted.
		if(!onlyOnce || !audioObject.isPlaying)
			audioObject.Play();

		return audioObject;
	}

	public static AudioObject EndAudio(this GameObject gameObject)
	{
		var audioObject = gameObject.GetComponent<AudioObject>();
		
		if(audioObject == null)
			audioObject = gameObject.AddComponent<AudioObject>();

		audioObject.Stop();

		return audioObject;
	}
}
