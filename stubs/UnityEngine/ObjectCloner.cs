// Part of the plain engine stand-in (no Unity counterpart): how Instantiate copies objects. A clone
// gets the serialized fields of each component (public or [SerializeField], not [NonSerialized];
// the stand-in's own engine components copy all their state), with references to objects inside
// the cloned hierarchy pointed at their clones, lists and [Serializable] classes copied by value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = Build(source, null, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            return clone;
        }

        static GameObject Build(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform) { tag = source.tag, layer = source.layer };
            clone.SetActiveRaw(source.activeSelf);
            map[source] = clone;
            map[source.transform] = clone.transform;
            CopyFields(source.transform, clone.transform, map);
            if (parent != null) clone.transform.SetParentRaw(parent);
            foreach (Component c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Bind(clone);
                clone.components.Add(copy);
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledRaw(b.enabled);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) Build(child.gameObject, clone.transform, map);
            return clone;
        }

        internal static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>());
            if (copy is ScriptableObject so) ScriptableObject.all.Add(so);
            return copy;
        }

        static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && t.Assembly == typeof(Object).Assembly && !t.Namespace.StartsWith("UnityEngine.VFXToolbox"); }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !engine) continue;
                    if (t == typeof(Transform) && f.FieldType != typeof(Vector3) && f.FieldType != typeof(Quaternion)) continue;
                    if (!engine && !IsSerialized(f)) continue;
                    f.SetValue(target, engine ? Remap(f.GetValue(source), map) : Copy(f.GetValue(source), map, 0));
                }
            }
        }

        /// <summary>
        /// Unity's serializer never leaves a serialized field of a [Serializable] class, a list or
        /// an array null on a new script: it fills them with new empty values (ten levels deep).
        /// </summary>
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            if (depth > 10) return;
            for (Type t = target.GetType(); t != null && !engineBases.Contains(t) && t != typeof(object); t = t.BaseType)
            {
                if (IsEngineType(t)) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.IsInitOnly || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !ft.IsAbstract && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsGenericTypeDefinition)
                    {
                        value = NewSerialized(ft);
                        FillSerializedDefaults(value, depth + 1);
                    }
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        /// <summary>A new object of a [Serializable] class; without a parameterless constructor the serializer makes it without running one.</summary>
        static object NewSerialized(Type _type)
        {
            return _type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(_type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(_type);
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            return value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value;
        }

        /// <summary>Copies a serialized value the way Unity's serializer does.</summary>
        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null in the copy here, while Unity's serializer gives a null
            // field of a [Serializable] class, list or array a new empty value.
            if (value == null) return null;
            if (value is Object o) return Remap(o, map);
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || depth > 10) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(Copy(item, map, depth + 1));
                return list;
            }
            // A value whose type is not [Serializable] here, such as a Dictionary in a public
            // field, is returned as is, so the clone shares the same instance with the original;
            // Unity's serializer does not copy fields of such types at all.
            if (!type.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(type)) return value;
            object clone = type.IsValueType ? value : NewSerialized(type);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) || (type.IsValueType && !f.IsStatic)) f.SetValue(clone, Copy(f.GetValue(value), map, depth + 1));
            return clone;
        }
    }
}
