// Stand-in for the engine's LayerMask (UnityEngine): layer indices and bit masks, with the project's layer names at fixed indices.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The engine's built-in layers, then the names the game's scripts use (user layers start at 8).
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Hill", 8 }, { "Block", 9 }, { "Character", 10 }, { "Character Switch", 11 }, { "Rock", 12 },
            { "Dynamic", 13 }, { "Static", 14 }, { "Sheep", 15 }, { "Interactive", 16 }, { "Interaction Block", 17 },
            { "Draggable", 18 }, { "Boat", 19 }
        };

        public static int NameToLayer(string layerName) => layerName != null && layers.TryGetValue(layerName, out int layer) ? layer : -1;

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
