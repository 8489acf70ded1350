// Stand-in for the engine's audio mixer assets (UnityEngine.Audio): exposed float parameters kept as data.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        // Host-facing: mixers are assets in the engine; here the host makes them.
        public AudioMixer()
        {
        }

        public bool SetFloat(string name, float value)
        {
            floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return floats.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
    }
}
