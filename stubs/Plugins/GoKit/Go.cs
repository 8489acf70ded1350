// Stand-in for the GoKit tween library's manager (Go): keeps the live tweens and advances them each frame on the simulated clock.
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
    private static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();
    private static GoUpdater updater;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    public static void addTween(AbstractGoTween tween)
    {
        // A fresh updater means the engine was reset, so tweens of the old objects are dropped.
        if (updater == null)
        {
            tweens.Clear();
            var host = new GameObject("GoUpdater");
            Object.DontDestroyOnLoad(host);
            updater = host.AddComponent<GoUpdater>();
        }
        if (tween.state != GoTweenState.Destroyed && !tweens.Contains(tween))
        {
            tweens.Add(tween);
        }
    }

    public static bool removeTween(AbstractGoTween tween)
    {
        return tweens.Remove(tween);
    }

    internal static void update(float deltaTime)
    {
        // Handlers may add or remove tweens, so a copy is walked.
        foreach (var tween in tweens.ToArray())
        {
            if (!tweens.Contains(tween))
            {
                continue;
            }
            if (tween.state == GoTweenState.Running)
            {
                tween.update(deltaTime);
            }
            if (tween.state == GoTweenState.Complete || tween.state == GoTweenState.Destroyed)
            {
                tweens.Remove(tween);
            }
        }
    }
}

// Hidden driver on a DontDestroyOnLoad object: advances every live tween by the scaled frame time.
internal class GoUpdater : MonoBehaviour
{
    private void Update()
    {
        Go.update(Time.deltaTime);
    }
}
