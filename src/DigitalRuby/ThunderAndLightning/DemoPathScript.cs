/*
 * Gives the assigned crate's rigidbody a fixed spin once, when the component starts.
 */
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public class DemoPathScript : MonoBehaviour
    {

        public GameObject Crate;

        // Use this for initialization
        void Start()
        {
            // Crate must be assigned and carry a Rigidbody, or Start throws.
            Crate.GetComponent<Rigidbody>().angularVelocity = new Vector3(0.2f, 0.3f, 0.4f);
        }
    }
}
