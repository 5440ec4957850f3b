// Stand-in for UnityEngine's LayerMask (plain engine stand-in: real math, no engine).
// The 32 layer names are a fixed table: Unity's built-in ones, plus any the host names with SetLayerName.
using System;

namespace UnityEngine
{
    /// <summary>A bit mask of layers: bit n set means layer n is in the mask.</summary>
    [Serializable]
    public struct LayerMask
    {
        public int value;

        private static readonly string[] layerNameTable = BuiltInNames();

        private static string[] BuiltInNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < names.Length; i++) names[i] = "";
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        /// <summary>For the host: gives layer 0..31 a name (as the project's tag manager would).</summary>
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 0 || layer >= 32) throw new ArgumentOutOfRangeException("layer", "Layers are 0..31.");
            layerNameTable[layer] = name ?? "";
        }

        /// <summary>The layer with that name, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < 32; i++) if (layerNameTable[i] == layerName) return i;
            return -1;
        }

        /// <summary>The mask of the named layers; unknown names are left out.</summary>
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException("layerNames");
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }

        public static implicit operator int(LayerMask mask) { return mask.value; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.value = intVal;
            return mask;
        }
    }
}
