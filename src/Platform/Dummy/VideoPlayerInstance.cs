/*
 * Mimics a video player without playing anything: each action only writes a log line, isPlaying
 * always reports false and time always reports 0, and Prepare completes at once.
 */
using UnityEngine;

namespace Platform.Dummy
{
	public class VideoPlayerInstance
	{
		public delegate void EventHandler(VideoPlayerInstance source);
		public EventHandler prepareCompleted;

		bool prepared = false;
		public bool isPrepared
		{
			get
			{
				return prepared;
			}
		}

		public bool isLooping
		{
			get;
			set;
		}

		public bool isPlaying
		{
			get
			{
				return false;
			}
		}

		public double time
		{
			get
			{
				return 0.0;
			}
		}

		public void Dispose()
		{
			Debug.Log("Platform.Dummy.VideoPlayerInstance: Dispose");
		}

		public void Prepare()
		{
			Debug.Log("Platform.Dummy.VideoPlayerInstance: Prepare Video");

			OnPrepared();
		}

		private void OnPrepared()
		{
			// prepared is set before prepareCompleted runs, so a handler that reads isPrepared
			// already sees true, all before Prepare returns.
			prepared = true;
			if (prepareCompleted != null)
			{
				prepareCompleted(this);
			}
		}

		public void Play()
		{
			Debug.Log("Platform.Dummy.VideoPlayerInstance: Play Video");
		}

		public void Stop()
		{
			Debug.Log("Platform.Dummy.VideoPlayerInstance: Stop Video");
		}
	}
}
