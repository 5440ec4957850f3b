/*
 * Finds every place in the open scenes that points at a given object: serialized-looking fields,
 * persistent UnityEvent targets and collection entries. Scan seeds a ReferenceQueue with every
 * component of every scene GameObject, then walks outward breadth-first. For each popped object it
 * reads public or SerializeField fields by reflection, UnityEvent targets and ICollection items,
 * records those equal to the target and enqueues each value it reaches. The queue remembers every
 * object it has accepted, so each is visited at most once, and IsValid filters out primitives,
 * destroyed or hidden Unity objects and a fixed list of excluded types. ScanGameObject repeats the
 * whole scan for the GameObject and for each of its components and concatenates the results.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Solnelix.Reflection;
using Solnelix.Utils;

namespace Solnelix
{
    public class ReferenceFinder
    {
        ///<summary>Finds references to a GameObject and its components.</summary>
        ///<param name="_go">The GameObject to look for references to, its components are scanned as well.</param>
        ///<param name="_prettySort">Makes the list look easier to read by grouping by component, slow when dealing with many references.</param>
        public static List<Reference> ScanGameObject(GameObject _go, bool _prettySort = true)
        {
            // A null GameObject gives null, not an empty list.
            if (_go == null) { return null; }

            List<Reference> result = new List<Reference>();
            List<Reference> foundRefs;

            //Scan gameobject
            foundRefs = Scan(_go);
            if (foundRefs != null)
            {
                result.AddRange(foundRefs);
            }

            //Cycle through the components and scan them
            Component[] components = _go.GetComponents<Component>();
            foreach (Component c in components)
            {
                foundRefs = Scan(c);
                if (foundRefs != null)
                {
                    result.AddRange(foundRefs);
                }
            }

            //Sort them a little nicer for viewing in inspector
            if (_prettySort) { result = result.OrderBy(x => x.component.ToString()).ThenBy(x => x.parent.ToString()).ToList(); }

            return result;
        }

        //Scans the scene for references to an object
        public static List<Reference> Scan(object _object)
        {
            // A null target gives null rather than an empty list.
            if (_object == null) { return null; }

            List<Reference> result = new List<Reference>();

            // Each component is seeded as its own reference and its own root component, with the
            // GameObject as parent.
            List<GameObject> allObjects = SceneUtil.GetAllSceneGameObjects();
            ReferenceQueue queue = new ReferenceQueue();
            foreach (GameObject go in allObjects)
            {
                Component[] components = go.GetComponents<Component>();
                foreach (Component c in components)
                {
                    // Components whose script is missing come back as null and are skipped.
                    if (c == null) { continue; }
                    queue.TryAdd(Reference.Generate(c, go, c.name, c, ReferenceType.Field));
                }
            }

            queue.Sort();

            System.Type currentType = null;
            FieldInfo[] infos = null;

            while (queue.Count > 0)
            {
                Reference r = queue.Pop();
                object o = r.reference;
                if (o == null) { continue; }
                // The filtered field list is cached and rebuilt only when the popped object's
                // runtime type differs from the previous one.
                if (currentType != o.GetType())
                {
                    currentType = o.GetType();
                    infos = currentType.GetFields(ReflectionExtensions.All);
                    // Keeps fields that are public or carry SerializeField, with inherited
                    // attributes included.
                    infos = infos.Where(x => x.IsPublic || x.GetCustomAttribute<SerializeField>(_inherit: true) != null).ToArray();
                }

                foreach (FieldInfo f in infos)
                {
                    object parent = f.GetValue(o);

                    if (parent == null) { continue; }

                    // The child keeps the root component of the object being walked, so a match
                    // found deep in nested data is reported against that component.
                    Reference child = Reference.Generate(parent, f, f.Name, r.component, ReferenceType.Field);

                    // The == here compares object references; UnityEngine.Object's equality
                    // overload is not used.
                    if (parent == _object)
                    {
                        result.Add(child);
                    }

                    // Matches are enqueued as well, so their own fields get searched too; TryAdd
                    // drops invalid or already-seen values.
                    queue.TryAdd(child);
                }

                if (o is UnityEngine.Events.UnityEventBase)
                {
                    UnityEngine.Events.UnityEventBase e = o as UnityEngine.Events.UnityEventBase;
                    for (int i = 0; i < e.GetPersistentEventCount(); i++)
                    {
                        string methodName = e.GetPersistentMethodName(i);
                        Object method = e.GetPersistentTarget(i);
                        // The child keeps the event's field name plus the method name and listener
                        // index i.
                        Reference child = Reference.Generate(method, o, r.parentFieldName, r.component, ReferenceType.UnityEvent, methodName, i);
                        // The cast to object forces a reference comparison instead of
                        // UnityEngine.Object's overloaded ==.
                        if ((object)method == _object)
                        {
                            result.Add(child);
                        }

                        queue.TryAdd(child);
                    }
                }

                // Arrays and lists are reached here; i counts enumeration position and is stored
                // as the element index.
                if (o is System.Collections.ICollection)
                {
                    System.Collections.ICollection collection = o as System.Collections.ICollection;
                    if (collection != null)
                    {
                        int i = 0;
                        foreach (object item in collection)
                        {
                            Reference child = Reference.Generate(item, o, r.parentFieldName, r.component, ReferenceType.Container, "", i);
                            if (item == _object)
                            {
                                result.Add(child);
                            }

                            queue.TryAdd(child);
                            i++;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// IsValid decides whether a value may enter the queue at all.
        /// </summary>
        private static bool IsValid(object _object)
        {
            //Some stuff just always has references, better to ignore it.
            if (_object is Transform || _object is GridObject || _object is Animator || _object is MeshFilter || _object is MeshRenderer || _object is Collider || _object is Light || _object is PathRemoveConnections || _object is IntVector2 || _object is FloatWrapper || _object is IntWrapper)
            {
                return false;
            }

            if (_object == null) { return false; }

            //Primitives are always invalid
            if (_object.GetType().IsPrimitive) { return false; }

            //Destroyed or flagged objects are invalid
            if (_object is Object)
            {
                Object o = _object as Object;
                // Unity's overloaded != reports destroyed objects as null, so those take the else
                // branch and are rejected.
                if (o != null)
                {
                    // Rejects the object if any HideAndDontSave or HideInInspector bit is set.
                    if ((((_object as Object).hideFlags & (HideFlags.HideAndDontSave | HideFlags.HideInInspector)) > 0))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public enum ReferenceType
        {
            Field,
            UnityEvent,
            Container
        }

        /// <summary>
        /// A FIFO list plus a set of every value ever accepted. The set never shrinks on Pop, so
        /// within one Scan an object is queued at most once.
        /// </summary>
        public class ReferenceQueue
        {
            private List<Reference> queue = new List<Reference>();
            private HashSet<object> all = new HashSet<object>();
            public void TryAdd(Reference _reference)
            {
                if (!IsValid(_reference.reference)) { return; }
                if (all.Contains(_reference.reference)) { return; }

                queue.Add(_reference);
                all.Add(_reference.reference);
            }

            public Reference Pop()
            {
                if (Count == 0) { return null; }
                Reference result = queue[0];
                // RemoveAt(0) shifts the whole list, so each pop costs time proportional to the
                // queue length.
                queue.RemoveAt(0);
                return result;
            }

            public void Sort()
            {
                //Sort by name
                queue = queue.OrderBy(x => x.GetType().FullName).ToList();
            }

            public int Count
            {
                get
                {
                    return queue.Count;
                }
            }
        }

        /// <summary>
        /// One found link: reference is the value found; parent is its holder (GameObject,
        /// FieldInfo, UnityEvent or collection); component is the root component the search started
        /// from.
        /// </summary>
        public class Reference
        {
            public object parent = null;

            public object reference;
            public string parentFieldName = string.Empty;
            public string method = string.Empty;
            public int element = -1;
            public ReferenceType type;
            public Component component;

            public string Path
            {
                get
                {
                    // Falls back from the component's path to the parent's text, then to the
                    // reference's own text.
                    if (component != null)
                    {
                        return component.transform.Path();
                    }
                    else if (parent != null)
                    {
                        return parent.ToString();
                    }
                    return reference.ToString();
                }
            }

            public string Field
            {
                get
                {
                    // Prefers the prettified field name, then the parent's text, then an empty
                    // string.
                    if (parentFieldName != string.Empty)
                    {
                        return parentFieldName.UnityPrettify();
                    }
                    else if (parent != null)
                    {
                        return parent.ToString();
                    }
                    return string.Empty;
                }
            }

            ///<summary>Logs a description of this reference to the console.</summary>
            public void OutputDebug()
            {
                // Container hits from Scan always carry an index of 0 or more, so they get the ",
                // element" prefix.
                string en = "<color=#ffffffff>" + element.ToString() + "</color>";

                string d = string.Empty;
                switch (type)
                {
                    case ReferenceType.Field:
                        d = "in the \"<color=#ffff00ff>" + Field + "</color>\" field";
                        break;
                    case ReferenceType.UnityEvent:
                        d = "in the UnityEvent \"<color=#ffff00ff>" + Field + "\"</color>, element " + en + ", calling the \"<color=#ffff00ff>" + method + "</color>\" function";
                        break;
                    case ReferenceType.Container:
                        if (element >= 0)
                        {
                            en = ", element " + en;
                        }
                        d = "in the container \"<color=#ffff00ff>" + Field + "\"</color>" + en;
                        break;
                }

                // Passing component as the log context lets the console entry highlight that
                // component when selected.
                Debug.Log("\"<color=#00ff00ff>" + reference.ToString() + "</color>\" is being referenced by \"<color=#ffa500ff>" + Path + "</color>\" " + d + ".", component);
            }

            /// <summary>
            /// Copies each argument onto a new Reference; plain field hits keep the defaults of ""
            /// for method and -1 for element.
            /// </summary>
            public static Reference Generate(object _object, object _parent, string _parentFieldName, Component _component, ReferenceType _type, string _method = "", int _element = -1)
            {
                Reference result = new Reference();
                result.reference = _object;
                result.parent = _parent;
                result.parentFieldName = _parentFieldName;
                result.type = _type;
                result.component = _component;
                result.method = _method;
                result.element = _element;

                return result;
            }
        }
    }
}
