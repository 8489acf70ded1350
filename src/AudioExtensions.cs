/*
 * Timing helpers for clips and sources, plus conversion between linear gain and decibels.
 */
using System;

public static class AudioExtensions
{
	public static double lengthDouble(this UnityEngine.AudioClip clip)
	{
		return (double)clip.samples / clip.frequency;
	}

	/// <summary>
	/// Converts the samples left in the clip to seconds and adds them to the DSP clock, giving the
	/// DSP time at which the clip would end. Pitch is not taken into account.
	/// </summary>
	public static double endTime(this UnityEngine.AudioSource source){
		
		int restSamples = source.clip.samples - source.timeSamples;
		double restTime = (double)restSamples / source.clip.frequency;
		
		return UnityEngine.AudioSettings.dspTime + restTime;
	}

	public static float Duration(this UnityEngine.AudioSource source)
	{
		return source.clip.length / source.pitch;
	}

	public static float RestDuration(this UnityEngine.AudioSource source)
	{
		return (source.clip.length - source.time) / source.pitch;
	}

	public static float LinearToDecibel(this float linear)
    {
        // Zero maps to -80 dB instead of negative infinity. For example, 0.5 gives about -6.02 dB
        // and 1 gives 0.
        return linear == 0.0f ? -80.0f : (float)(20.0 * Math.Log10(linear));
    }
    
    public static float LinearToDecibel(this float linear, float factor)
    {
        return linear == 0 ? -80 : (float)(factor * Math.Log10(linear));
    }
    
    public static float DecibelToLinear(this float dB)
    {
        return (float)Math.Pow(10, dB / 20.0);
    }
}
