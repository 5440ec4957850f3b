/*
 * Loads a scene through Transitions and records in static fields the scene being left and an exit
 * type string, which SceneEnterEvent reads in the next scene. onProcess is invoked from the
 * callback passed to the transition load, so Transitions decides when it runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Solnelix;
using UnityEngine.Events;

public class LoadSceneByName : MonoBehaviour
{
    // ================================================================================

    public static string lastLoadedScene = string.Empty;       // - used for showing which scene was loaded before this one
    public static string lastExitType = string.Empty;          // - used for showing the exit type of the previous scene

    public string sceneName;
    public UnityEvent onProcess;
    public string transitionType = "DefaultTransition";


    // ================================================================================
    // ----- CALLABLE EVENT -----
    // ================================================================================

    public void LoadScene()
    {
        // When no new transition is allowed, the call is dropped and lastLoadedScene stays
        // unchanged.
        if (Transitions.AllowNewTransition)
        {
            lastLoadedScene = SceneManager.GetActiveScene().name;
            Load(sceneName);
        }
    }

    public void LoadLastScene()
    {
        if (Transitions.AllowNewTransition)
        {
            // The target is read before lastLoadedScene is overwritten, so repeated calls toggle
            // between two scenes: going from Menu into Game leaves Menu stored, and calling this
            // in Game loads Menu and stores Game.
            string tempSceneName = lastLoadedScene;
            lastLoadedScene = SceneManager.GetActiveScene().name;

            Load(tempSceneName);
        }
    }

    void Load(string _sceneName)
    {
        Transitions.LoadSceneWithTransition<SceneTransition>(transitionType, _sceneName, null, () =>
        {
            Process();
        });
    }

    void Process()
    {
        onProcess.Invoke();
    }


    // ================================================================================
    // ----- SETTING -----
    // ================================================================================

    public void SetExitType(string _exitType)
    {
        // Static, so the value is shared by every instance and outlives the scene that set it.
        lastExitType = _exitType;
    }

    public void SetSceneName(string _name)
    {
        sceneName = _name;
    }
}
