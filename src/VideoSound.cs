using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class VideoSound : MonoBehaviour
{
    public Platform.VideoPlayerPlatform video;
    public float playTime;

    private float lastTime;

    void Update()
    {
        if (video == null)
            return;

        if (!video.isPlaying)
            return;

        float videoTime = (float)video.time;

        // Time going back means the video looped, so the crossing test is flipped for that frame.
        bool wrapped = videoTime < lastTime;
        //if crossed the playTime AND  
        if (playTime.isBetween(lastTime, videoTime) != wrapped && lastTime != playTime)     //Don't start sound if video is on playTime a the start
            gameObject.StartAudio(false);

        lastTime = videoTime;
    }
}
