/*
 * On start, invokes onEnter only when both filters pass: previousScene is empty or equals
 * LoadSceneByName.lastLoadedScene, and exitType is empty or equals lastExitType. For example,
 * previousScene Menu with an empty exitType fires on any arrival from Menu.
 */
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;
using UnityEngine.SceneManagement;

public class SceneEnterEvent : MonoBehaviour
{
    // ================================================================================

    [Inspect]
    public UnityEvent onEnter;

    [Inspect]
    public string previousScene = string.Empty;

    [Inspect]
    public string exitType = string.Empty;


    // ================================================================================

    void Start()
    {
        if (previousScene == string.Empty ||
            previousScene == LoadSceneByName.lastLoadedScene)
        {
            if (exitType == string.Empty ||
                exitType == LoadSceneByName.lastExitType)
            {
                onEnter.Invoke();
            }
        }
    }
}
