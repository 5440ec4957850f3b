// Stand-in for UnityEngine.Resources (plain engine stand-in): loads the assets the host registered
// under a Resources path; an unregistered path loads null, as a missing resource does in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>One registered asset, made by its factory on first load (and again once destroyed).</summary>
        sealed class Entry
        {
            internal string path;
            internal Object asset;
            internal Func<Object> factory;

            internal Object Get()
            {
                if (!Object.IsAlive(asset) && factory != null) asset = factory();
                return Object.IsAlive(asset) ? asset : null;
            }
        }

        static readonly List<Entry> entries = new List<Entry>();

        #region Host side
        /// <summary>Registers a factory under a Resources path ("Folder/Name", no extension); it makes the asset when it is first loaded.</summary>
        public static void Register(string path, Func<Object> factory)
        {
            entries.Add(new Entry { path = Normalize(path), factory = factory });
        }

        /// <summary>The assets loaded so far (JsonUtility resolves instance ids through them).</summary>
        internal static IEnumerable<Object> Loaded { get { return entries.Select(e => e.asset).Where(Object.IsAlive); } }
        #endregion

        #region Loading
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>The first asset registered at the path that is of the type; null if there is none.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = Normalize(path);
            foreach (Entry entry in entries)
            {
                if (!string.Equals(entry.path, key, StringComparison.OrdinalIgnoreCase)) continue;
                Object asset = entry.Get();
                if (asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }

        /// <summary>The assets of the type registered at the path or anywhere under that folder.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string key = Normalize(path);
            var found = new List<T>();
            foreach (Entry entry in entries)
            {
                bool inside = key.Length == 0
                    || string.Equals(entry.path, key, StringComparison.OrdinalIgnoreCase)
                    || entry.path.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase);
                if (inside && entry.Get() is T asset) found.Add(asset);
            }
            return found.ToArray();
        }
        #endregion

        static string Normalize(string path)
        {
            return (path ?? string.Empty).Replace('\\', '/').Trim('/');
        }
    }
}
