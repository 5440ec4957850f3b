/*
 * Static entry point for scene transitions. Create looks up the Transitions singleton's prefab
 * list, instantiates the prefab whose type string and class match, marks it persistent and records
 * it in current. The overloads then set its processing coroutine, either supplied by the caller or
 * the transition's own LoadLevel. LoadSceneWithTransition runs an optional setup callback, then
 * Begin. For a scene-name load with no usable transition, it loads the scene directly through
 * SceneLoader instead. The current list is pruned of destroyed or finished transitions whenever it
 * is queried.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Solnelix
{
    public class Transitions : MonoBehaviour
    {
        /// <summary>
        /// Entries leave only through UpdateCurrent, which drops destroyed transitions and those
        /// whose IsTransitioning is false.
        /// </summary>
        public static List<SceneTransition> current = new List<SceneTransition>();

        public const string defaultTransition = "DefaultTransition";

        [SerializeField]
        List<SceneTransition> transitionTypes;

        static T1 Create<T1>(string _type) where T1 : SceneTransition
        {
            Transitions currentTransitions = Singleton.GetSingletonOfType<Transitions>();
            // Returns null when no Transitions singleton is found or no prefab matches.
            if (currentTransitions == null) { return null; }
            T1 transition = currentTransitions.GetTransitionPrefab<T1>(_type);
            if (transition == null) { return null; }

            transition = Instantiate(transition, Vector3.zero, Quaternion.identity, null);
            DontDestroyOnLoad(transition);

            // Prunes stale entries before listing the new one.
            UpdateCurrent();
            current.Add(transition);

            return transition;
        }

        public static T1 Create<T1>(string _type, IEnumerator _processingCo) where T1 : SceneTransition
        {
            T1 transition = Create<T1>(_type);
            if (transition == null) { return null; }
            // Set before Begin runs, since BeginCo reads it after TransitionIn.
            transition.processingCo = _processingCo;
            return transition;
        }

        public static T1 Create<T1>(string _type, string _loadScene, System.Action _onProcess) where T1 : SceneTransition
        {
            T1 transition = Create<T1>(_type);
            if (transition == null) { return null; }
            // LoadLevel is an iterator, so none of its body, including _onProcess, runs until the
            // coroutine is started in BeginCo.
            transition.processingCo = transition.LoadLevel(_loadScene, _onProcess);
            return transition;
        }

        public static T LoadSceneWithTransition<T>(string _type, IEnumerator _processingCo, System.Action<T> _onTransitionStart = null) where T : SceneTransition
        {
            T result = Create<T>(_type, _processingCo);
            if (result != null)
            {
                // The callback runs before Begin, so it can configure the transition before
                // onBegin fires.
                if (_onTransitionStart != null) { _onTransitionStart.Invoke(result); }
                result.Begin();
            }
            return result;
        }

        public static T LoadSceneWithTransition<T>(string _type, string _loadScene, System.Action<T> _onTransitionStart = null, System.Action _onProcess = null) where T : SceneTransition
        {
            T result = Create<T>(_type, _loadScene, _onProcess);
            if (result != null)
            {
                if (_onTransitionStart != null) { _onTransitionStart.Invoke(result); }
                result.Begin();
            }
            else
            {
                // On fallback the method still returns null, but _onProcess runs and the scene
                // load still starts.
                FallBackSceneLoad(_loadScene, _onProcess);
            }
            return result;
        }

        static void FallBackSceneLoad(string _sceneName, System.Action _onProcess)
        {
            if (_onProcess != null) { _onProcess.Invoke(); }

            if (_sceneName != string.Empty)
            {
                SceneLoader.LoadSceneASync(_sceneName);
            }
        }

        public static bool IsTransitioning
        {
            get
            {
                UpdateCurrent();
                if (current.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public static bool AllowNewTransition
        {
            get
            {
                UpdateCurrent();
                // True when every current transition has finished its in phase and its processing;
                // with none current, Exists is false, so this is true.
                if (!current.Exists(x => !x.HasTransitionedIn || !x.HasProcessed))
                {
                    return true;
                }
                return false;
            }
        }

        static void UpdateCurrent()
        {
            if (current == null) { return; }
            // The x == null test uses Unity's overload, so destroyed transitions are removed too.
            current.RemoveAll(x => x == null || !x.IsTransitioning);
        }

        public T GetTransitionPrefab<T>(string _type) where T : SceneTransition
        {
            // Casts each prefab to T, drops those of other classes and returns the first whose
            // type string equals _type, or null.
            return transitionTypes.ConvertAll(x => x as T).FindAll(x => x != null).Find(x => x.type == _type);
        }
    }
}
