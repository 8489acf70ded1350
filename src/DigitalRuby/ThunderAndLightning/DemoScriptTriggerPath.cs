/*
 * Demo that builds a lightning path from mouse drags. While the left button is held away from the
 * UI, it appends the cursor's world point whenever that point lies more than 8 units from the last
 * one, then retriggers the spline with all points so far. Escape reloads the scene.
 */
namespace DigitalRuby.ThunderAndLightning
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class DemoScriptTriggerPath : MonoBehaviour
    {
        public LightningSplineScript Script;
        public Toggle SplineToggle;

        private readonly List<Vector3> points = new List<Vector3>();

        // Use this for initialization
        private void Start()
        {
            // Tell the splin script we are going to manage when to trigger
            Script.ManualMode = true;
        }

        // Update is called once per frame
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                DemoScript.ReloadCurrentScene();
            }
            else if (Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject())
            {
                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // With an orthographic camera, points are placed on the z = 0 plane.
                if (Camera.main.orthographic)
                {
                    pos.z = 0.0f;
                }
                // The first point is always added.
                if (points.Count == 0 || (points[points.Count - 1] - pos).magnitude > 8.0f)
                {
                    points.Add(pos);
                    Script.Trigger(points, SplineToggle.isOn);
                }
            }
        }
    }
}
