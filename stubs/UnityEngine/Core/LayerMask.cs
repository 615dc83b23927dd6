// Stand-in for UnityEngine.LayerMask (not Unity's code): written from the project's calls.
using System;

namespace UnityEngine
{
    /// <summary>The project's layer names, a fixed table.</summary>
    public struct LayerMask
    {
        private static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Ground", "Street", "Container", "Rack", "Vehicle", "NPC"
        };

        /// <summary>-1 for an unknown name.</summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        }

        /// <summary>"" for a layer without a name.</summary>
        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Length ? names[layer] : string.Empty;
        }
    }
}
