/*
 * Helpers for finding components on a GameObject and its hierarchy, and for copying a component's
 * fields onto another object. Lookups either filter Unity's own component queries (by cast, by
 * tag, or by a second component type on the same object) or walk the transform chain by hand.
 * Methods that take a result list append to it or rebuild it in place, while the others return a
 * new list or a single match. CopyTo with a GameObject adds a component of the same runtime type
 * and then hands off to the reflection-based CopyTo overload.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Solnelix
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Appends every component on _go that can be cast to T, so T may be an interface that
        /// Unity's generic component queries cannot take directly. _output is not cleared first,
        /// and a null _go or _output does nothing.
        /// </summary>
        public static void GetInterface<T>( this GameObject _go, List<T> _output ) where T : class
        {
            if (_go != null && _output != null)
            {
                var components = new List<Component>();
                _go.GetComponents<Component>(components);

                for (int i = 0; i < components.Count; i++)
                {
                    if (components[i] as T != null)
                    {
                        _output.Add(components[i] as T);
                    }
                }
            }
        }

        // Converts from one component type to an entirely unrelated component type.
        public static void SwitchComponent <T1, T2>( this List<T1> _list, List<T2> _result)
            where T1 : Component
            where T2 : Component
        {
            if (_result != null)
            {
                // Each non-null entry is looked up for T2 on its own GameObject; entries without a
                // T2 add nothing, so _result can end up shorter than _list, and it is appended to,
                // not cleared.
                for (int i = 0; i < _list.Count; i++)
                {
                    if (_list[i] != null)
                    {
                        var component = _list[i].GetComponent<T2>();
                        if (component != null)
                        {
                            _result.Add(component);
                        }
                    }
                }
            }
        }

        public static List<T> GetComponentsInChildrenWithTag <T>( this GameObject _go, string _tag, bool _includeInactive = false) where T : Component
        {
            var list = new List<T>();
            GetComponentsInChildrenWithTag<T>(_go, list, _tag, _includeInactive);
            return list;
        }

        public static void GetComponentsInChildrenWithTag<T>(this GameObject _go, List<T> _result, string _tag, bool _includeInactive = false) where T : Component
        {
            // GetComponentsInChildren also searches _go itself, so a matching component on the
            // root is kept if its tag matches.
            _go.GetComponentsInChildren<T>(_includeInactive, _result);

            if (_result != null)
            {
                // FindAll builds a separate list before Clear, so the filtered elements survive
                // the list being emptied and refilled.
                var gc = _result.FindAll( obj => obj.CompareTag(_tag) );
                _result.Clear();
                _result.AddRange(gc);
            }
        }

        public static T GetComponentInChildrenWithTag<T>(this GameObject _go, string _tag) where T : Component
        {
            var comps = new List<T>();
            // Inactive children are always searched here, and Find returns the first tagged match
            // in hierarchy order, or null if none.
            _go.GetComponentsInChildren<T>(true, comps);

            if (comps != null)
            {
                return comps.Find( obj => obj.CompareTag(_tag) );
            }

            return null;
        }

        public static T GetComponentInParent<T>(this GameObject _go, bool _allowInactive) where T : Component
        {
            T result = null;

            if (_go == null)
            {
                return null;
            }

            // The manual walk covers inactive objects, which the engine's single-argument
            // GetComponentInParent in the else branch does not search.
            if (_allowInactive == true)
            {
                Transform trans = _go.transform;

                // The do-while checks _go itself before any parent, and stops at the first match
                // or after the root, whose parent is null.
                do
                {
                    result = trans.GetComponent<T>();
                    trans = trans.parent;
                }
                while(trans != null && result == null);
            }
            else
            {
                result = _go.GetComponentInParent<T>();
            }

            return result;
        }

        public static List<T> GetAllGameObjectsOfType<T>(bool _includeInactive = true)
        {
            List<T> newElements = new List<T>();

            // Only root transforms are kept, so each object is reached once through its root's
            // child search instead of once per ancestor.
            var elements = UnityEngine.Object.FindObjectsOfType<Transform>().ToList().FindAll(x => x.parent == null);
            
            foreach (Transform go in elements)
            {
                newElements.AddRange(go.GetComponentsInChildren<T>(_includeInactive));
            }

            for (int i = 0; i < newElements.Count; i++) {

                if(newElements[i] == null)
                {
                    // Decrementing i after RemoveAt re-checks the element that shifted into this
                    // slot.
                    newElements.RemoveAt(i);
                    i--;
                }
            }

            return newElements;
        }

        /// <summary>
        /// Returns true if the gameObject is a prefab asset which has not been instantiated or dragged into a scene.
        /// </summary>
        /// <param name="_this">The GameObject to check.</param>
        public static bool IsPrefab(this GameObject _this)
        {
            // A prefab asset that is not in any scene reports an invalid scene, which is what this
            // test relies on.
            return _this.scene.IsValid() == false;
        }

        public static Component CopyTo(this Component _this, GameObject _target)
        {
            if (_this == null) { return null; }
            // The new component has _this's runtime type, so the field copy below matches field
            // for field.
            Component component = _target.AddComponent(_this.GetType());

            if (component == null) { return null; }
            _this.CopyTo(component);

            return component;
        }

        public static void CopyTo(this Component _this, Component _target)
        {
            System.Type type = _this.GetType();
            // GetFields with NonPublic returns private fields declared on this type but not
            // private fields of base classes, so those are left at the target's defaults. _target
            // must be of this type or derived from it, or SetValue throws.
            FieldInfo[] myObjectFields = type.GetFields(
              BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            for (int i = 0; i < myObjectFields.Length; i++)
            {
                object fieldValue = myObjectFields[i].GetValue(_this);
                myObjectFields[i].SetValue(_target, fieldValue);
            }
        }
    }
}
