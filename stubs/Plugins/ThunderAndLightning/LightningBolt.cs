// Stand-in for the Thunder & Lightning asset's bolt scripts and helpers: a strike is recorded (count and points), nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DigitalRuby.ThunderAndLightning
{
    [Serializable]
    public struct RangeOfFloats
    {
        public float Minimum;
        public float Maximum;

        public float Random()
        {
            return UnityEngine.Random.Range(Minimum, Maximum);
        }
    }

    public class SingleLineAttribute : PropertyAttribute
    {
        public string Tooltip { get; private set; }

        public SingleLineAttribute(string tooltip)
        {
            Tooltip = tooltip;
        }
    }

    public class LightningBoltPrefabScriptBase : MonoBehaviour
    {
        public RangeOfFloats DurationRange;
        public RangeOfFloats TrunkWidthRange;
        public float Forkedness;
        public bool ManualMode;

        // Host-facing: strikes so far and the points of the last one.
        public int StrikeCount { get; private set; }
        public Vector3[] LastStrike { get; private set; }

        protected void RecordStrike(Vector3[] points)
        {
            StrikeCount++;
            LastStrike = points;
        }

        // Without explicit points the bolt runs from and to this object.
        public virtual void Trigger()
        {
            Trigger(null, null);
        }

        public void Trigger(Vector3? start, Vector3? end)
        {
            RecordStrike(new[] { start ?? transform.position, end ?? transform.position });
        }
    }

    public class LightningBoltPrefabScript : LightningBoltPrefabScriptBase
    {
    }

    public class LightningSplineScript : LightningBoltPrefabScriptBase
    {
        public void Trigger(List<Vector3> points, bool spline)
        {
            RecordStrike(points.ToArray());
        }
    }

    public static class DemoScript
    {
        public static void ReloadCurrentScene()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
