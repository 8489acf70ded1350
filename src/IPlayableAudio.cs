/// <summary>
/// A sound component that can be started and stopped as one unit; AudioObject hands its calls to the
/// first enabled one on its object.
/// </summary>
public interface IPlayableAudio
{
	bool enabled { get; }

	bool isPlaying { get; }

	/// <summary>
	/// Seconds until the sound ends, 0 when it is not playing.
	/// </summary>
	float timeLeft { get; }

	void Play();

	void Stop();
}
