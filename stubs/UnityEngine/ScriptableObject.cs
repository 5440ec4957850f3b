// Stand-in for UnityEngine.ScriptableObject (plain engine stand-in): a data object outside any
// scene; CreateInstance runs Awake and OnEnable as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> all = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            // An abstract type makes Activator throw here, where Unity's CreateInstance logs an
            // error and returns null.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            ObjectCloner.FillSerializedDefaults(so);
            all.Add(so);
            Call(so, "Awake");
            Call(so, "OnEnable");
            return so;
        }

        static void Call(ScriptableObject so, string message)
        {
            var method = so.GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            method?.Invoke(so, null);
        }
    }
}
