// Stand-in for the engine's VideoPlayer (UnityEngine.Video): preparation and playback state over simulated time, no video.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        int prepareFrame = -1;

        public event EventHandler prepareCompleted;

        public string url { get; set; } = "";
        public bool isLooping { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; set; }

        // Completes on the first Update of a later frame, then fires prepareCompleted.
        public void Prepare()
        {
            // Preparing here never reads url and always completes; the engine loads the clip or
            // url and reports failures through errorReceived.
            if (!isPrepared && prepareFrame < 0)
            {
                prepareFrame = Time.frameCount;
            }
        }

        public void Play()
        {
            Prepare();
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
            prepareFrame = -1;
            time = 0;
        }

        void Update()
        {
            if (prepareFrame >= 0 && Time.frameCount > prepareFrame)
            {
                prepareFrame = -1;
                isPrepared = true;
                if (prepareCompleted != null)
                {
                    prepareCompleted(this);
                }
            }
            else if (isPlaying && isPrepared)
            {
                time += Time.deltaTime;
            }
        }
    }
}
