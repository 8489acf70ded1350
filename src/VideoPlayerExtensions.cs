/*
 * Adds a Dispose extension method with an empty body to VideoPlayer.
 */
using UnityEngine;
using UnityEngine.Video;

public static class VideoPlayerExtensions
{

    public static void Dispose(this VideoPlayer videoPlayer)
    {
    }

}
