namespace DigitalRuby.ThunderAndLightning
{
    using UnityEngine;

    public class DemoScriptRotate : MonoBehaviour
    {
        public Vector3 Rotation;

        // Update is called once per frame
        private void Update()
        {
            // Rotation is in degrees per second per axis, scaled by frame time.
            gameObject.transform.Rotate(Rotation * Time.deltaTime);
        }
    }
}
