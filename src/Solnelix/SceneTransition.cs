/*
 * A transition that outlives scene loads and runs fixed phases in order: onBegin, TransitionIn,
 * the optional processing coroutine, TransitionOut and onOutFinished, then it destroys its own
 * GameObject. Subclasses supply the visuals by overriding TransitionIn and TransitionOut, whose
 * default versions finish at once. The has-flags record each finished phase so other code can poll
 * progress. LoadLevel is a ready-made processing coroutine that loads a scene asynchronously,
 * exposes its progress and resets the time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Solnelix
{
    public class SceneTransition : MonoBehaviour
    {
        public string type;

        public UnityEvent onBegin;
        public UnityEvent onInFinished;
        public UnityEvent onProcessingFinished;
        public UnityEvent onOutFinished;

        /// <summary>
        /// Must be assigned before Begin; BeginCo reads it only after TransitionIn completes, and
        /// null skips straight to the processed state.
        /// </summary>
        public IEnumerator processingCo;
        bool isTransitioning = false;

        bool hasTransitionedIn = false;
        bool hasProcessed = false;
        bool hasTransitionedOut = false;

        AsyncOperation loadLevelAsync;

        public virtual void Begin()
        {
            Debug.Log("Beginning scene transition: " + type);
            // Keeps this object alive through the scene load it performs.
            DontDestroyOnLoad(gameObject);
            StartCoroutine(BeginCo());
        }

        IEnumerator BeginCo()
        {
            isTransitioning = true;
            onBegin.Invoke();

            yield return StartCoroutine(TransitionIn());
            hasTransitionedIn = true;
            onInFinished.Invoke();

            //Load game
            if (processingCo != null)
            {
                yield return StartCoroutine(processingCo);
            }
            hasProcessed = true;
            onProcessingFinished.Invoke();

            yield return StartCoroutine(TransitionOut());
            onOutFinished.Invoke();
            // onOutFinished is raised before this flag is set, so its listeners still see
            // HasTransitionedOut as false.
            hasTransitionedOut = true;

            // Cleared before Destroy; Transitions drops entries whose IsTransitioning is false.
            isTransitioning = false;

            Destroy(gameObject);
        }

        public IEnumerator LoadLevel(string _levelName, System.Action _onProcess)
        {
            // _onProcess runs first, even when no scene name is given.
            if (_onProcess != null) { _onProcess.Invoke(); }

            if (_levelName != string.Empty)
            {
                // Single mode unloads the open scenes; this object survives only through
                // DontDestroyOnLoad.
                loadLevelAsync = SceneManager.LoadSceneAsync(_levelName, LoadSceneMode.Single);

                while (!loadLevelAsync.isDone)
                {
                    yield return null;
                }

                int minTime = 2;
                // After the load reports done, the coroutine waits two more frames before
                // continuing.
                for (int i = 0; i < minTime; i++)
                {
                    yield return null;
                }
                // The time scale is reset to 1 only when a scene was actually loaded.
                Time.timeScale = 1;
            }
            else
            {
                yield break;
            }
        }

        public bool IsTransitioning
        {
            get
            {
                return isTransitioning;
            }
        }

        public bool HasTransitionedIn
        {
            get
            {
                return hasTransitionedIn;
            }
        }

        public bool HasProcessed
        {
            get
            {
                return hasProcessed;
            }
        }

        public bool HasTransitionedOut
        {
            get
            {
                return hasTransitionedOut;
            }
        }

        protected virtual IEnumerator TransitionIn()
        {
            yield break;
        }

        protected virtual IEnumerator TransitionOut()
        {
            yield break;
        }

        public virtual bool IsValid
        {
            get
            {
                return true;
            }
        }

        public float LoadingProgress
        {
            get
            {
                // Null before LoadLevel has started a load, and for the whole transition when no
                // scene name was given.
                if (loadLevelAsync == null)
                {
                    //If we aren't loading, we're done
                    return 1;
                }

                return loadLevelAsync.progress; //= 0.9 when done then we force it up to 1.0
            }
        }

        public float LoadingProgressPretty
        {
            get
            {
                // Stretches the 0–0.9 range to 0–1, for example 0.45 becomes 0.5 and 0.9 becomes
                // 1.
                return Mathf.Clamp(LoadingProgress / 0.9f, 0, 1);
            }
        }
    }
}
