/*
 * Holds one saved int, float, bool and string, each marked GameSave, with the string starting
 * empty.
 */
using System;

namespace Solnelix{
    [Serializable]
    public class MultiData{
        [GameSave]
        public int dataInt;
        [GameSave]
        public float dataFloat;
        [GameSave]
        public bool dataBool;
        [GameSave]
        public string dataStr = string.Empty;
    }
}
