// Stand-in for UnityEngine.GameObject (plain engine stand-in): components, active state, tag,
// layer, scene, finding by name and tag, and SendMessage / BroadcastMessage by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfValue = true;
        internal Scene sceneValue;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneValue = SceneManager.TargetScene;
            all.Add(this);
            AddComponentInternal(typeof(Transform), false);
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            sceneValue = SceneManager.TargetScene;
            all.Add(this);
            AddComponentInternal(rectTransform ? typeof(RectTransform) : typeof(Transform), false);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is taken as a tag in this stub, while Unity throws when the tag is not
        /// defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here, while Unity accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>The scene of the root object; a prefab asset belongs to no scene (an invalid Scene), as in Unity.</summary>
        public Scene scene { get { GameObject root = transform.root.gameObject; return root.isPrefab ? default(Scene) : root.sceneValue; } }
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfValue || t.gameObject.isPrefab) return false;
                return true;
            }
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        internal void SetActiveRaw(bool value) { activeSelfValue = value; }
        internal bool isPrefab;

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // Every primitive gets a BoxCollider and no mesh in this stub, while Unity gives each
            // primitive its mesh, a sphere a SphereCollider, a capsule or cylinder a
            // CapsuleCollider, and a plane or quad a MeshCollider.
            go.AddComponent<BoxCollider>();
            return go;
        }

        #region Activation
        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            bool isActive = activeInHierarchy;
            if (wasActive == isActive) return;
            if (isActive) ActivateTree();
            else DeactivateTree();
        }

        /// <summary>Runs Awake and OnEnable on the behaviours of this object and its active children.</summary>
        internal void ActivateTree()
        {
            if (!activeInHierarchy) return;
            foreach (GameObject go in ActiveTree().ToList()) foreach (Component c in go.components.ToArray()) (c as Behaviour)?.Activate();
        }

        internal void DeactivateTree()
        {
            foreach (GameObject go in SelfAndDescendants())
            {
                foreach (Component c in go.components.ToArray()) (c as Behaviour)?.Deactivate();
                foreach (Component c in go.components) (c as MonoBehaviour)?.StopAllCoroutines();
            }
        }

        IEnumerable<GameObject> ActiveTree()
        {
            if (!activeSelfValue) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject go in child.gameObject.ActiveTree()) yield return go;
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject go in child.gameObject.SelfAndDescendants()) yield return go;
        }
        #endregion

        #region Components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(transform is RectTransform))
            {
                Transform old = transform;
                var rect = new RectTransform();
                rect.Bind(this);
                rect.CopyFrom(old);
                components[0] = rect;
                return rect;
            }
            Component c = AddComponentInternal(componentType, true);
            return c;
        }

        internal Component AddComponentInternal(Type componentType, bool activate)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            var c = (Component)Activator.CreateInstance(componentType, true);
            ObjectCloner.FillSerializedDefaults(c);
            c.Bind(this);
            components.Add(c);
            if (activate && activeInHierarchy) (c as Behaviour)?.Activate();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && IsAlive(c)) return c;
            return null;
        }
        /// <summary>By the script's class name, plain or with its namespace (as a save names it).</summary>
        public Component GetComponent(string type)
        {
            foreach (Component c in components) if ((c.GetType().Name == type || c.GetType().FullName == type) && IsAlive(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && IsAlive(c)).ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            Collect(this, type, includeInactive, found);
            return found.ToArray();
        }

        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents(type));
            foreach (Transform child in go.transform.children) Collect(child.gameObject, type, includeInactive, found);
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents(type));
            return found.ToArray();
        }
        #endregion

        #region Messages
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            // In this stub the message reaches the object even while it is inactive, while Unity
            // sends no messages to inactive objects.
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in ActiveTree().ToArray()) received |= go.Deliver(methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        bool Deliver(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !IsAlive(mb)) continue;
                MethodInfo method = MonoBehaviour.FindMethod(c.GetType(), methodName);
                if (method == null) continue;
                ParameterInfo[] parameters = method.GetParameters();
                received = true;
                try
                {
                    object result = method.Invoke(c, parameters.Length == 0 ? null : new[] { value });
                    if (result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
            return received;
        }
        #endregion

        #region Finding
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in all.Where(g => IsAlive(g) && g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]))
                {
                    Transform found = root.transform.Find(parts[1]);
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return all.FirstOrDefault(g => IsAlive(g) && g.activeInHierarchy && g.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, while Unity throws a
            // UnityException.
            return all.Where(g => IsAlive(g) && g.activeInHierarchy && g.tag == tag).ToArray();
        }
        #endregion

        internal bool destroying;

        internal override void DestroyNow()
        {
            if (destroyed || destroying) return;
            destroying = true;
            Transform t = transform;
            if (activeInHierarchy) DeactivateTree();
            foreach (Transform child in t.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray()) if (c != t) c.DestroyNow();
            t.SetParentRaw(null);
            t.destroyed = true;
            all.Remove(this);
            destroyed = true;
        }
    }
}
