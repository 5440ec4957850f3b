/*
 * Extension and helper methods for searching, resetting and comparing transforms in a hierarchy.
 * Search and FindDescendant scan a transform together with all its descendants, inactive ones
 * included. FindChildOrCreate and the reset helpers place a transform under a parent with an
 * identity local pose. Path, GetAncestry and HasAncestor walk parent links, and TransformSortOrder
 * orders two transforms by the sibling indices at the point where their ancestries split.
 */
namespace Solnelix
{
    using System.Collections.Generic;
    using UnityEngine;
    using System;
    
    /** A collection of extension functions to enhance Unity Transform functionality */
    public static class TransformExtensions
    {
        /// <summary>
        /// Shared buffer for Search; each call clears it, so the results of an earlier call are
        /// overwritten.
        /// </summary>
        private static List<Transform> trans = new List<Transform>();

        public static Transform Search(this Transform _target, string _name)  
        {        
            // GetComponentsInChildren includes the target as well, so this check only skips
            // building and walking the list.
            if (_target.name == _name) return _target;

            trans.Clear();
            _target.GetComponentsInChildren<Transform>(true, trans);

            return trans.Find(x => x.name == _name);
        }

        public static Transform FindChildOrCreate(this Transform _trans, string _childName)
        {
            Transform child = _trans.FindChild(_childName);
            if(child == null)
            {
                // The new object gets the child name and, through Reset, is parented with zero
                // position, identity rotation and unit scale.
                GameObject go = new GameObject(_childName);
                go.transform.Reset(_trans);

                return go.transform;
            }
            return child;
        }

        public static Transform FindDescendant(this Transform _trans, string _childName)
        {
            // Unlike Search, this allocates a fresh list on each call and has no early check. The
            // root is still included, so a root named _childName is returned itself.
            List<Transform> children = new List<Transform>();
            _trans.GetComponentsInChildren<Transform>(true, children);

            return children.Find(x => x.name == _childName);
        }

        public static void Reset(this Transform _transform, Transform _parent = null)
        {
            if(_parent != null)
            {
                // With no parent given, only the local pose is reset and the current parent is
                // kept. SetParent keeps the world pose, which the next three lines then overwrite.
                _transform.SetParent(_parent);
            }

            _transform.localPosition = Vector3.zero;
            _transform.localRotation = Quaternion.identity;
            _transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Does the same as Reset, then stretches the anchors over the whole parent rect with zero
        /// offsets, so the rect fills its parent exactly.
        /// </summary>
        public static void ResetRectTransform(this RectTransform _transform, Transform _parent)
        {
            _transform.Reset(_parent);
            _transform.anchorMin = Vector2.zero;
            _transform.anchorMax = Vector2.one;
            _transform.offsetMin = Vector2.zero;
            _transform.offsetMax = Vector2.zero;
            _transform.anchoredPosition = Vector2.zero;            
        }

        /// <summary>
        /// Looks only at direct children, in sibling order, and returns the first one the predicate
        /// accepts, or null if none does.
        /// </summary>
        public static Transform FindChild(this Transform _trans, Predicate<Transform> _search)
        {
            foreach (Transform t in _trans)
            {
                if (_search(t))
                {
                    return t;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Example: a transform C under B under root A yields "A/B/C"; a root on its own yields
        /// just its name.
        /// </summary>
        public static string Path(this Transform _trans)
        {
            List<string> nameList = new List<string>();

            for (Transform t = _trans; t != null; t = t.parent)
            {
                nameList.Add(t.name);
            }

            nameList.Reverse();

            string path = string.Empty;

            for (int i = 0; i < nameList.Count; i++)
            {
                path += nameList[i];
                if (i < nameList.Count - 1)
                {
                    path += "/";
                }
            }

            return path;
        }

        public static bool HasAncestor(this Transform _trans, Transform _other)
        {
            // The starting transform counts as its own ancestor, so HasAncestor(t, t) is true.
            Transform tParent = _trans;

            while (tParent != null)
            {
                if (tParent == _other)
                {
                    return true;
                }

                tParent = tParent.parent;
            }

            return false;
        }

        public static List<Transform> GetCommonAncestors(Transform _one, Transform _two)
        {
            List<Transform> oneAncestors = _one.GetAncestry();
            List<Transform> twoAncestors = _two.GetAncestry();

            // The result keeps the first transform's root-first order, so its last entry is the
            // deepest shared ancestor; an empty list means the two have different roots.
            return oneAncestors.FindAll(x => twoAncestors.Contains(x));
        }

        public static List<Transform> GetAncestry(this Transform _trans)
        {
            List<Transform> ancestors = new List<Transform>();

            for (Transform t = _trans; t != null; t = t.parent)
            {
                ancestors.Add(t);
            }

            ancestors.Reverse();

            return ancestors;
        }

        public static int TransformSortOrder(Transform _one, Transform _two)
        {
            if (_one == null || _two == null)
            {
                return 0;
            }

            List<Transform> oneAncestors = _one.GetAncestry();
            List<Transform> twoAncestors = _two.GetAncestry();

            // Once the shared chain is removed, index 0 of each list is where the paths split: two
            // siblings under the deepest common ancestor, whose sibling indices give the order.
            List<Transform> commonAncestors = oneAncestors.FindAll(x => twoAncestors.Contains(x));

            oneAncestors.RemoveAll(x => commonAncestors.Contains(x));
            twoAncestors.RemoveAll(x => commonAncestors.Contains(x));

            // An empty remainder means one transform is an ancestor of the other, or both are the
            // same, and these cases count as equal. With different roots nothing is removed, and
            // the roots' own sibling indices are compared.
            if (oneAncestors.Count == 0 || twoAncestors.Count == 0)
            {
                return 0;
            }

            return oneAncestors[0].GetSiblingIndex() - twoAncestors[0].GetSiblingIndex();
        }
    }
}
