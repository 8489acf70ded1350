/*
 * Each frame while the video plays, calls StartAudio when the position moves across playTime.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MPMPSound : MonoBehaviour {
	public monoflow.MPMP video;
	public float playTime;
	private float lastTime;

	private void Update(){
		if (!video.IsPlaying())
			return;

		float time = (float)video.GetCurrentPosition();

		bool looped = time < lastTime;
		// A backward position jump means the video looped, which flips the crossing test.
		if (playTime.isBetween(lastTime, time) != looped && lastTime != playTime)
			this.gameObject.StartAudio();

		lastTime = time;
	}
}
