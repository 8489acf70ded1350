/*
 * Turns a tempo and beats-per-bar into beat and bar lengths in seconds and in samples, and into
 * DSP clock times of upcoming beat, bar or sub-bar boundaries for scheduling audio. Setting BPM or
 * BeatsPerBar only marks the cached durations dirty. They are recomputed on the next BeatDuration
 * or BarDuration read, and right away in Awake and after inspector edits.
 */
using UnityEngine;

public class Metronome : SingletonBehavior<Metronome> {
    public double BeatDuration {
        get {
            UpdateTimingValues();
            return _beatDuration;
        }
    }

    public double BarDuration {
        get {
            UpdateTimingValues();
            return _barDuration;
        }
    }

    // These values are cached since they are needed quite often in audio clocks
    private double _beatDuration;
    private double _barDuration;
    /// <summary>
    /// True when bpm or beatsPerBar has changed since the durations were last computed.
    /// </summary>
    private bool dirty;

    [SerializeField]
    private float bpm = 120.0f;
    [SerializeField]
    private uint beatsPerBar = 4;

    void Awake() {
        dirty = true;
        UpdateTimingValues();
    }

    void OnValidate() {
        dirty = true;
        UpdateTimingValues();
    }

    public float BPM {
        get { return bpm; }
        set {
            bpm = value;
            dirty = true;
        }
    }

    public uint BeatsPerBar {
        get { return beatsPerBar; }
        set {
            beatsPerBar = value;
            dirty = true;
        }
    }

    public int GetBarSamples(int sampleRate, int numBars = 1) {
        // Adding 0.5 before truncating rounds to the nearest sample: at 44100 Hz, 120 bpm and 4
        // beats per bar, one bar is 2 s, or 88200 samples.
        return (int)(sampleRate * numBars * BarDuration + 0.5);
    }


    public int GetBeatSamples(int sampleRate, int numBeats = 1) {
        return (int)(sampleRate * numBeats * BeatDuration + 0.5);
    }

    private void UpdateTimingValues() {
        if (dirty) {
            // For example, 120 bpm gives a 0.5 s beat and, with 4 beats, a 2 s bar.
            _barDuration = beatsPerBar * 60.0 / bpm;
            _beatDuration = 60.0 / bpm;
            dirty = false;
        }
    }

    public double NextBeatClock { get { return NextUnitClock(BeatDuration, 1); } }

    public double NextBeatsClock(int numBeats) {
        return NextUnitClock(BeatDuration, numBeats);
    }

    public double NextBarClock { get { return NextUnitClock(BarDuration, 1); } }

    public double NextBarsClock(int numBars) {
        return NextUnitClock(BarDuration, numBars);
    }

    /**
     * e.g.: If fraction = 1.0/5.0, the clock will sync to the fifth
     * subdivision of the bar.
     */
    public double NextSubBarClock(double fraction) {
        return NextUnitClock(BarDuration * fraction, 1);
    }

    private double NextUnitClock(double unitDuration, int offsetFromCurrent) {
        // Floors the current dspTime to a whole count of units and adds the offset: dspTime 10.3
        // with 0.5 s beats is unit 20.6, floored to 20, plus 1 gives 21, so the result is 10.5.
        double currentUnit = AudioSettings.dspTime / unitDuration;
        ulong currentUnitCount = (ulong)currentUnit;
        return unitDuration * (ulong)((long)currentUnitCount + offsetFromCurrent);
    }
}
