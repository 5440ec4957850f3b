// Stand-in for UnityEngine.Object (plain engine stand-in): names, instance ids, destruction at the
// end of the frame, Instantiate that clones a hierarchy, finding objects, and Unity's rule that a
// destroyed object compares equal to null.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId = 1;
        int instanceId = nextId++;
        string objectName = "";
        internal bool destroyed;
        internal bool destroyQueued;

        /// <summary>
        /// A destroyed object still reads and sets its stored name in this stub, while Unity throws
        /// a MissingReferenceException when the name of a destroyed object is read.
        /// </summary>
        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = IsAlive(a), aliveB = IsAlive(b);
            if (!aliveA || !aliveB) return aliveA == aliveB;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return IsAlive(o); }

        #region Destruction
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        /// <summary>Destroys the object at the end of the frame, or once _delay seconds of scaled time passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj) || obj.destroyQueued) return;
            if (t > 0f) { EngineLoop.Schedule(Time.time + t, () => Destroy(obj)); return; }
            obj.destroyQueued = true;
            EngineLoop.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, so any live object is
        /// destroyed at once; Unity refuses to destroy an asset unless the argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsAlive(obj)) obj.DestroyNow();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
        }

        internal virtual void DestroyNow() { destroyed = true; }
        #endregion

        #region Instantiate
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        public static Object Instantiate(Object original) { return Instantiate(original, null, false); }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace = false)
        {
            return CloneWith(original, clone =>
            {
                if (parent != null) clone.transform.SetParent(parent, instantiateInWorldSpace);
            });
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, position, rotation, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return CloneWith(original, clone =>
            {
                if (parent != null) clone.transform.SetParent(parent, false);
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            });
        }

        static Object CloneWith(Object original, Action<GameObject> place)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                Object copy = ObjectCloner.CloneAsset(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = ObjectCloner.CloneHierarchy(sourceObject, map);
            clone.name = sourceObject.name + "(Clone)";
            place(clone);
            clone.ActivateTree();
            return original is GameObject ? clone : map[original];
        }
        #endregion

        #region Finding
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (!IsAlive(go) || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && IsAlive(c)) found.Add(c);
            }
            foreach (Object asset in ScriptableObject.all)
                if (type.IsInstanceOfType(asset) && IsAlive(asset)) found.Add(asset);
            return found.ToArray();
        }
        #endregion
    }
}
