namespace DigitalRuby.ThunderAndLightning
{
    using UnityEngine;

    public class DemoScript2D : MonoBehaviour
    {
        public GameObject spriteToRotate;

        // Use this for initialization
        void Start()
        {
        }
        // Update is called once per frame
        void Update()
        {
            // Rotates 10 degrees per second about Z, independent of frame rate.
            spriteToRotate.transform.Rotate(0.0f, 0.0f, 10.0f * Time.deltaTime);
        }
    }
}
