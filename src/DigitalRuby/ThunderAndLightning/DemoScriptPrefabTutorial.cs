namespace DigitalRuby.ThunderAndLightning
{
    using UnityEngine;

    public class DemoScriptPrefabTutorial : MonoBehaviour
    {
        // This is used in the Prefabs tutorial, drag the Lightning Bolt Prefab with the Script on it
        public LightningBoltPrefabScript LightningScript;

        // Use this for initialization
        private void Start()
        {
        }

        // This example shows how you can cause a lightning strike in direct response to some stimulus like a key press or
        // any other event
        private void Update()
        {
            // GetKey stays true while Space is held, so holding it triggers a strike every frame.
            if (Input.GetKey(KeyCode.Space))
            {
                LightningScript.Trigger();
            }
        }
    }
}
