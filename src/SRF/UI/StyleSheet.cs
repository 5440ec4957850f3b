/*
 * Asset that maps keys to Styles through two parallel lists, where key i names style i, falling
 * back to a parent sheet on a miss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SRF.UI
{
    [Serializable]
    public class StyleSheet : ScriptableObject
    {
        [SerializeField]
        public StyleSheet Parent;

        [SerializeField]
        private List<String> _keys = new List<string>();

        [SerializeField]
        private List<Style> _styles = new List<Style>();

        public Style GetStyle(string key, bool searchParent = true)
        {
            int i = _keys.IndexOf(key);
            if (i < 0)
            {
                if (searchParent && Parent != null)
                {
                    // No searchParent is passed, so it defaults to true and the lookup continues
                    // up the whole parent chain.
                    return Parent.GetStyle(key);
                }
                return null;
            }

            return _styles[i];
        }
    }
}
