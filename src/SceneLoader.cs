/*
 * Static scene-load wrappers that first raise the shared onSceneQuit event, so listeners run
 * before SceneManager starts replacing the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class SceneLoader
{
    public static UnityEvent onSceneQuit = new UnityEvent();

    public static void LoadScene(string _sceneName)
    {
        PreLoad();
        SceneManager.LoadScene(_sceneName);
    }

    public static AsyncOperation LoadSceneASync(string _sceneName)
    {
        PreLoad();
        return SceneManager.LoadSceneAsync(_sceneName);
    }

    static void PreLoad()
    {
        // Runs synchronously before both the blocking and the async load calls.
        onSceneQuit.Invoke();
    }
}
