// Stand-in for UnityEngine.MonoBehaviour (plain engine stand-in): the script life cycle (Awake,
// OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, found by reflection),
// coroutines and Invoke, driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message) { Debug.Log(message); }

        #region Life cycle
        internal static MethodInfo FindMethod(Type type, string methodName)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, methodName), out MethodInfo found)) return found;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == methodName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                    if (found != null) break;
                }
                methodCache[(type, methodName)] = found;
                return found;
            }
        }

        /// <summary>Calls a life-cycle message if the script declares it; an IEnumerator result runs as a coroutine.</summary>
        internal void Call(string message)
        {
            MethodInfo method = FindMethod(GetType(), message);
            if (method == null || method.GetParameters().Length != 0) return;
            try
            {
                object result = method.Invoke(this, null);
                // Any message that returns an IEnumerator is run as a coroutine here, including
                // Awake, OnEnable, Update and OnDestroy, whereas Unity lets Start be a coroutine
                // but not Awake or Update.
                if (result is IEnumerator routine) StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal override void OnAwake()
        {
            live.Add(this);
            Call("Awake");
        }

        internal override void OnBecameEnabled() { Call("OnEnable"); }
        internal override void OnBecameDisabled() { Call("OnDisable"); }

        internal override void OnDestroyed()
        {
            StopAllCoroutines();
            CancelInvoke();
            Call("OnDestroy");
            live.Remove(this);
        }
        #endregion

        #region Coroutines
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var coroutine = new Coroutine(this, routine);
            // On an inactive object this stub logs Unity's error but returns a Coroutine already
            // marked finished, where Unity's StartCoroutine returns null, so a caller checking the
            // result for null sees a difference.
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                coroutine.finished = true;
                return coroutine;
            }
            coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.finished = true;
            coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.Where(c => c.Runs(routine)).ToArray()) StopCoroutine(c);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.finished = true;
            coroutines.Clear();
        }
        #endregion

        #region Invoke
        /// <summary>
        /// Unity's MonoBehaviour also has InvokeRepeating, IsInvoking, StartCoroutine and
        /// StopCoroutine taking a method name string, and useGUILayout; this stub has only these
        /// three Invoke members and the coroutine calls above.
        /// </summary>
        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time); }
        public void CancelInvoke() { EngineLoop.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }
        #endregion
    }
}
