using UnityEngine;
using UnityEngine.Video;



namespace Platform
{
#if !UNITY_SWITCH
    /// <summary>
    /// Movie player.
    /// </summary>
    public class VideoPlayerPlatform : MonoBehaviour
    {
        /// <summary>
        /// Video prepared callback.
        /// </summary>
        public delegate void EventHandler(VideoPlayerPlatform source);

        /// <summary>
        /// Implements <see cref="Update"/>.
        /// </summary>
        internal delegate void UpdateHandler();

        /// <summary>
        /// The instance.
        /// </summary>
        public static VideoPlayerPlatform Instance { get; private set; }
        /// <summary>
        /// The path of the movie to play.
        /// </summary>
        public string moviePath;
        /// <summary>
        /// Whether to loop.
        /// </summary>
        public bool loop;
        /// <summary>
        /// The material overridden by the first texture of the video.
        /// </summary>
        public Material videoMaterial;
        /// <summary>
        /// The core video player object.
        /// </summary>
        private VideoPlayer _videoPlayer;
        /// <summary>
        /// Raised when preparing is completed.
        /// </summary>
        public EventHandler prepareCompleted;
        /// <summary>
        /// Raised in Update().
        /// </summary>
        internal UpdateHandler onUpdate;

        /// <summary>
        /// Construct.
        /// </summary>
        public VideoPlayerPlatform()
        {
            if (Instance != null) UnityEngine.Debug.LogWarning ("Old VideoPlayer still active!");
            Instance = this;
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            if (_videoPlayer != null)
            {
                _videoPlayer.Dispose();
                _videoPlayer = null;
            }

            Instance = null;
        }

        /// <summary>
        /// The wrapped video player.
        /// </summary>
        VideoPlayer videoPlayer
        {
            get
            {
                if (_videoPlayer == null)
                {
                    _videoPlayer = GetComponent<VideoPlayer>();
                    if (this.moviePath != null && !this.moviePath.Equals (string.Empty))
                    {
                        _videoPlayer.url = Application.streamingAssetsPath + "/" + this.moviePath;
                    }
                    Debug.Log ("VideoPlayer URL: " + _videoPlayer.url);
                    _videoPlayer.isLooping = loop;
                    _videoPlayer.prepareCompleted += this.PrepareCompleted;
                }

                return _videoPlayer;
            }
        }

        void OnValidate()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (this.onUpdate != null)
            {
                onUpdate();
            }
        }

        /// <summary>
        /// Prepare the video player.
        /// </summary>
        public void Prepare()
        {
            videoPlayer.Prepare();
        }

        /// <summary>
        /// Whether the video player is prepared.
        /// </summary>
        public bool isPrepared
        {
            get => videoPlayer.isPrepared;
        }

        /// <summary>
        /// Play the movie.
        /// </summary>
        public void Play()
        {
            videoPlayer.Play();
        }

        /// <summary>
        /// Whether the video player is playing a movie.
        /// </summary>
        public bool isPlaying
        {
            get => videoPlayer.isPlaying;
        }

        /// <summary>
        /// Whether to loop.
        /// </summary>
        public bool isLooping
        {
            get => videoPlayer.isLooping;
            set { videoPlayer.isLooping = value; }
        }

        /// <summary>
        /// Stop the movie.
        /// </summary>
        public void Stop()
        {
            if (_videoPlayer != null)
            {
                _videoPlayer.Stop();
            }
        }

        /// <summary>
        /// Get the time.
        /// </summary>
        public double time
        {
            get => videoPlayer.time;
        }

        /// <summary>
        /// Video player prepared.
        /// </summary>
        /// <param name="source">Source.</param>
        void PrepareCompleted(VideoPlayer source)
        {
            if (this.prepareCompleted != null)
            {
                this.prepareCompleted(this);
            }
        }
    }
#endif
}
