/*
 * Maps a value from an input range to an output range in three steps: normalize to a parameter
 * against from, optionally reshape it with curve, then interpolate across to. Subclasses define
 * Normalize and Lerp for their types. CopyFrom copies another mapping's settings into this one.
 */
using System;
using UnityEngine;

public abstract class Mapping<TFrom, TTo>
{
    [Tooltip("Input range in which parameter will be normalized")]
    public TFrom[] from = new TFrom[2];
    [Tooltip("Output range to which parameter will be mapped")]
    public TTo[] to = new TTo[2];

    [Tooltip("Clamp parameter to input range?")]
    public bool clamp = true;

    [Tooltip("Use a range mapping curve?")]
    public bool applyCurve;
    [Tooltip("The mapping curve for the parameter")]
    public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    public TTo Lower { get { return this.to[0]; } }
    public TTo Upper { get { return this.to[1]; } }

    public abstract float Normalize(TFrom value, bool clamp = true);
    public abstract TTo Lerp(float t);

    public TTo Map(TFrom value)
    {
        // The field value, not the parameter default, decides clamping.
        float t = this.Normalize(value, this.clamp);
        if (this.applyCurve)
        {
            // The default curve is the identity on 0 to 1, so enabling applyCurve without editing
            // it leaves t unchanged.
            t = this.curve.Evaluate(t);
        }
        return this.Lerp(t);
    }

    public Mapping<TFrom, TTo> CopyFrom(Mapping<TFrom, TTo> original)
    {
        // Clone gives this mapping its own arrays, though elements of reference types are still
        // shared.
        this.from = (TFrom[])original.from.Clone();
        this.to = (TTo[])original.to.Clone();
        this.clamp = original.clamp;
        this.applyCurve = original.applyCurve;
        // Keys are copied into this mapping's own curve instead of sharing the original curve
        // object; returning this allows chaining.
        this.curve.keys = (Keyframe[])original.curve.keys.Clone();
        return this;
    }
}
