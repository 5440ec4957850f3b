/*
 * Loads sceneToLoad in the background as soon as the component starts, and hands the same
 * coroutine to Transitions with the named transition type. Scene activation is held back until
 * ActivateSceneLoad is set true, and onAssetsLoaded fires once loading has reached that waiting
 * point.
 */
using System.Collections;
using Solnelix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class AsynchronousLoad : MonoBehaviour
{
    public string transitionType = "DefaultTransition";
    public string sceneToLoad = string.Empty;
    private bool activateEndOfLoad;
    public UnityEvent onAssetsLoaded;

    public bool ActivateSceneLoad
    {
        get
        {
            return activateEndOfLoad;
        }
        set
        {
            activateEndOfLoad = value;
        }
    }

    private void Start()
    {
        LoadSceneAsync();
    }

    private void Update()
    {
    }

    public void LoadSceneAsync()
    {
        var ienumerator = AsyncLoad();
        StartCoroutine(ienumerator);
        Transitions.LoadSceneWithTransition<SceneTransition>(transitionType, ienumerator, null);
    }

    private IEnumerator AsyncLoad()
    {
        var operation = SceneManager.LoadSceneAsync(sceneToLoad);
        operation.allowSceneActivation = activateEndOfLoad;
        // Unity halts progress at 0.9 while activation is blocked, so this loop exits once the
        // data is loaded but before the scene switches.
        while (operation.progress < 0.9f)
        {
            yield return null;
        }
        onAssetsLoaded.Invoke();
        // Polled every frame until ActivateSceneLoad is set true.
        while (!activateEndOfLoad)
        {
            yield return null;
        }
        operation.allowSceneActivation = true;
        while (!operation.isDone)
        {
            yield return null;
        }
    }
}
