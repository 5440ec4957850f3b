// The stand-in engine's frame loop (plain engine stand-in, no Unity counterpart): the host (the
// example or a test) calls EngineLoop.Step once a frame. A frame runs pending scene loads, Start,
// FixedUpdate, the mouse's OnMouseDown, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines and destruction.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<(float due, Action action)> scheduled = new List<(float, Action)>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static float fixedAccumulator;

        /// <summary>Raised at the end of each frame, after destruction; hosts print from here.</summary>
        public static event Action FrameEnded;

        /// <summary>Advances the engine by one frame of _deltaTime unscaled seconds.</summary>
        public static void Step(float _deltaTime = 1f / 60f)
        {
            Time.Advance(_deltaTime);
            Input.BeginFrame();
            SceneManager.ProcessPendingLoads();

            foreach (MonoBehaviour mb in Snapshot())
            {
                if (mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                mb.Call("Start");
            }

            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                foreach (MonoBehaviour mb in Snapshot()) if (mb.started && mb.isActiveAndEnabled) mb.Call("FixedUpdate");
                Physics.UpdateTriggers();
            }

            // As the engine does: a left press on a collider under the mouse (through the main camera) sends it OnMouseDown.
            if (Input.GetMouseButtonDown(0) && Camera.main != null && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit pressed))
                pressed.collider.gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);

            // A behaviour switched on during this pass gets its first Update on the next frame.
            foreach (MonoBehaviour mb in Snapshot().Where(m => m.started && m.isActiveAndEnabled).ToArray()) if (mb.isActiveAndEnabled) mb.Call("Update");
            RunScheduled();
            RunInvokes();
            StepCoroutines(false);
            foreach (MonoBehaviour mb in Snapshot()) if (mb.started && mb.isActiveAndEnabled) mb.Call("LateUpdate");
            Renderer.UpdateVisibility();
            StepCoroutines(true);
            FlushDestroyed();
            Input.EndFrame();
            FrameEnded?.Invoke();
        }

        /// <summary>Steps _frames frames of _deltaTime each.</summary>
        public static void Run(int _frames, float _deltaTime = 1f / 60f)
        {
            for (int i = 0; i < _frames; i++) Step(_deltaTime);
        }

        /// <summary>Destroys every object and clears the engine's state (tests call this between cases).</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            invocations.Clear();
            scheduled.Clear();
            destroyQueue.Clear();
            MonoBehaviour.live.Clear();
            ScriptableObject.all.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Application.ResetQuit();
            fixedAccumulator = 0f;
        }

        /// <summary>Imports a movie asset (Unity makes movies only from imported files): a blank movie of _seconds.</summary>
        public static MovieTexture NewMovie(string _name, float _seconds)
        {
            return new MovieTexture { name = _name, duration = _seconds };
        }

        /// <summary>Creates a prefab: an object that stays out of every scene and never runs its scripts; Instantiate makes live copies.</summary>
        public static GameObject NewPrefab(string _name)
        {
            var prefab = new GameObject(_name) { isPrefab = true };
            SceneManager.MoveToDontDestroyOnLoad(prefab);
            return prefab;
        }

        static MonoBehaviour[] Snapshot() { return MonoBehaviour.live.ToArray(); }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour mb in Snapshot())
            {
                if (!Object.IsAlive(mb)) continue;
                foreach (Coroutine c in mb.coroutines.ToArray())
                {
                    if (c.finished || c.Waiting(endOfFrame)) continue;
                    c.Advance();
                }
            }
        }

        internal static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) if (Object.IsAlive(o)) o.DestroyNow();
            }
        }

        internal static void QueueDestroy(Object o) { destroyQueue.Add(o); }

        internal static void Schedule(float due, Action action) { scheduled.Add((due, action)); }

        static void RunScheduled()
        {
            foreach (var item in scheduled.Where(s => s.due <= Time.time).ToArray())
            {
                scheduled.Remove(item);
                item.action();
            }
        }

        #region Invoke
        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invocations.Add(new Invocation { target = target, method = method, due = Time.time + Math.Max(0f, time) });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            invocations.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invocations.ToArray())
            {
                if (!Object.IsAlive(inv.target)) { invocations.Remove(inv); continue; }
                if (inv.due > Time.time || !invocations.Contains(inv)) continue;
                invocations.Remove(inv);
                var method = MonoBehaviour.FindMethod(inv.target.GetType(), inv.method);
                if (method == null) { Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called."); continue; }
                try { method.Invoke(inv.target, null); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
        #endregion
    }
}
