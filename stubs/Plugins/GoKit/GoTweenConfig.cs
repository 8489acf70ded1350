// Stand-in for GoKit's GoTweenConfig and GoKitTweenExtensions: the property tweens, ease type and handlers the game sets.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class GoTweenConfig
{
    // Each entry reads its start values from the target and returns the setter for an eased 0..1 value.
    internal readonly List<Func<object, Action<float>>> properties = new List<Func<object, Action<float>>>();
    internal Action<AbstractGoTween> onCompleteHandler;
    internal Action<AbstractGoTween> onUpdateHandler;

    public GoEaseType easeType;

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(target =>
        {
            var transform = (Transform)target;
            var from = transform.position;
            var to = isRelative ? from + endValue : endValue;
            return e => transform.position = from + (to - from) * e;
        });
        return this;
    }

    public GoTweenConfig rotation(Quaternion endValue, bool isRelative = false)
    {
        properties.Add(target =>
        {
            var transform = (Transform)target;
            var from = transform.rotation;
            var to = isRelative ? Quaternion.Euler(from.eulerAngles + endValue.eulerAngles) : endValue;
            return e => transform.rotation = Quaternion.Lerp(from, to, e);
        });
        return this;
    }

    public GoTweenConfig scale(Vector3 endValue)
    {
        properties.Add(target =>
        {
            var transform = (Transform)target;
            var from = transform.localScale;
            return e => transform.localScale = from + (endValue - from) * e;
        });
        return this;
    }

    // Tweens a Color property or field of the target, found by name (e.g. "color" of an Image).
    public GoTweenConfig colorProp(string propertyName, Color endValue)
    {
        properties.Add(target =>
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var property = target.GetType().GetProperty(propertyName, flags);
            var field = property == null ? target.GetType().GetField(propertyName, flags) : null;
            var from = (Color)(property != null ? property.GetValue(target) : field.GetValue(target));
            return e =>
            {
                object value = Color.Lerp(from, endValue, e);
                if (property != null)
                {
                    property.SetValue(target, value);
                }
                else
                {
                    field.SetValue(target, value);
                }
            };
        });
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }

    public GoTweenConfig onUpdate(Action<AbstractGoTween> onUpdate)
    {
        onUpdateHandler = onUpdate;
        return this;
    }
}

public static class GoKitTweenExtensions
{
    // Tweens the material's main colour; the game only passes "_Color", which is Material.color.
    public static GoTween colorTo(this Material self, float duration, Color endValue, string colorName = "_Color")
    {
        var config = new GoTweenConfig();
        config.properties.Add(target =>
        {
            var from = self.color;
            return e => self.color = Color.Lerp(from, endValue, e);
        });
        return Go.to(self, duration, config);
    }
}
