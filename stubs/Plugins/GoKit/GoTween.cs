// Stand-in for the GoKit tween types (AbstractGoTween, GoTween, GoTweenChain, GoTweenFlow, GoTweenState, GoEaseType): tweens really change their properties over simulated time.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GoTweenState
{
    Running,
    Paused,
    Complete,
    Destroyed
}

/// <summary>
/// Only these six eases exist here, and Ease treats any other value as Linear. GoKit itself has
/// many more, such as quad, expo, elastic and bounce in their in, out and in-out forms.
/// </summary>
public enum GoEaseType
{
    Linear,
    SineOut,
    CubicIn,
    CubicOut,
    CircOut,
    BackOut
}

public abstract class AbstractGoTween
{
    protected float elapsed;
    protected Action<AbstractGoTween> onCompleteHandler;
    protected Action<AbstractGoTween> onUpdateHandler;

    public GoTweenState state { get; internal set; }
    public float duration { get; protected set; }

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
    }

    public virtual void play()
    {
        if (state == GoTweenState.Destroyed)
        {
            return;
        }
        // A finished tween starts again from its start values.
        if (state == GoTweenState.Complete)
        {
            elapsed = 0f;
            applyStart();
        }
        state = GoTweenState.Running;
    }

    public virtual void pause()
    {
        if (state == GoTweenState.Running)
        {
            state = GoTweenState.Paused;
        }
    }

    // Back to the start values, paused.
    public virtual void rewind(bool skipDelay)
    {
        // skipDelay is ignored, because tweens here have no start delay. In GoKit it decides
        // whether the delay is played again after rewinding.
        if (state == GoTweenState.Destroyed)
        {
            return;
        }
        elapsed = 0f;
        applyStart();
        state = GoTweenState.Paused;
    }

    // Jumps to the end values and fires the completion handler (once).
    public virtual void complete()
    {
        if (state == GoTweenState.Complete || state == GoTweenState.Destroyed)
        {
            return;
        }
        setTime(duration);
    }

    public virtual void destroy()
    {
        state = GoTweenState.Destroyed;
        Go.removeTween(this);
    }

    internal void update(float deltaTime)
    {
        setTime(elapsed + deltaTime);
    }

    // Sets the tween's own time, applies the properties, fires onUpdate and, at the end, onComplete.
    internal abstract void setTime(float time);

    internal abstract void applyStart();

    protected void finishStep(float time)
    {
        onUpdateHandler?.Invoke(this);
        // A tween completes the first time its time reaches its duration, because this stub has no
        // iterations or loop types. GoKit can repeat a tween or ping-pong it before completing.
        if (time >= duration && state != GoTweenState.Destroyed)
        {
            state = GoTweenState.Complete;
            onCompleteHandler?.Invoke(this);
        }
    }
}

public class GoTween : AbstractGoTween
{
    private readonly object target;
    private readonly GoTweenConfig config;
    private List<Action<float>> appliers;

    public GoEaseType easeType { get; set; }

    public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
        easeType = config.easeType;
        onUpdateHandler = config.onUpdateHandler;
        onCompleteHandler = onComplete ?? config.onCompleteHandler;
    }

    internal override void setTime(float time)
    {
        if (target == null || (target is UnityEngine.Object unityTarget && unityTarget == null))
        {
            state = GoTweenState.Destroyed;
            return;
        }
        // Start values are read when the tween first runs.
        if (appliers == null)
        {
            appliers = new List<Action<float>>();
            foreach (var property in config.properties)
            {
                appliers.Add(property(target));
            }
        }
        elapsed = Math.Min(time, duration);
        float eased = Ease(easeType, duration > 0f ? elapsed / duration : 1f);
        foreach (var apply in appliers)
        {
            apply(eased);
        }
        finishStep(time);
    }

    internal override void applyStart()
    {
        if (appliers != null)
        {
            foreach (var apply in appliers)
            {
                apply(0f);
            }
        }
    }

    internal static float Ease(GoEaseType type, float t)
    {
        switch (type)
        {
            case GoEaseType.SineOut:
                return (float)Math.Sin(t * Math.PI / 2.0);
            case GoEaseType.CubicIn:
                return t * t * t;
            case GoEaseType.CubicOut:
                t -= 1f;
                return t * t * t + 1f;
            case GoEaseType.CircOut:
                t -= 1f;
                return (float)Math.Sqrt(1f - t * t);
            case GoEaseType.BackOut:
                const float s = 1.70158f;
                t -= 1f;
                return t * t * ((s + 1f) * t + s) + 1f;
            default:
                return t;
        }
    }
}

// Shared part of chains and flows: items start at fixed times on the collection's own clock.
// A collection runs as soon as it is made (play() resumes it after pause()); its items are driven
// by it and are taken out of Go's list.
public abstract class AbstractGoTweenCollection : AbstractGoTween
{
    private readonly List<KeyValuePair<float, AbstractGoTween>> items = new List<KeyValuePair<float, AbstractGoTween>>();

    protected AbstractGoTweenCollection()
    {
        Go.addTween(this);
    }

    protected void add(float startTime, AbstractGoTween tween)
    {
        int index = items.Count;
        while (index > 0 && items[index - 1].Key > startTime)
        {
            index--;
        }
        items.Insert(index, new KeyValuePair<float, AbstractGoTween>(startTime, tween));
        duration = Math.Max(duration, startTime + tween.duration);
        Go.removeTween(tween);
        tween.play();
    }

    internal override void setTime(float time)
    {
        elapsed = Math.Min(time, duration);
        foreach (var item in items)
        {
            var tween = item.Value;
            if (time >= item.Key && tween.state != GoTweenState.Complete && tween.state != GoTweenState.Destroyed)
            {
                tween.setTime(time - item.Key);
            }
        }
        finishStep(time);
    }

    internal override void applyStart()
    {
        for (int i = items.Count - 1; i >= 0; i--)
        {
            items[i].Value.rewind(true);
        }
    }
}

public class GoTweenChain : AbstractGoTweenCollection
{
    public GoTweenChain append(AbstractGoTween tween)
    {
        add(duration, tween);
        return this;
    }

    public GoTweenChain appendDelay(float delay)
    {
        duration += delay;
        return this;
    }
}

public class GoTweenFlow : AbstractGoTweenCollection
{
    public GoTweenFlow insert(float startTime, AbstractGoTween tween)
    {
        add(startTime, tween);
        return this;
    }
}
