/*
 * An empty MonoBehaviour component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public class DemoMeshScript : MonoBehaviour
    {



    }
}
