/*
 * Loads the menu scene through the named transition, and does nothing while Transitions does not
 * allow a new one.
 */
using UnityEngine;

using Solnelix;

public class MainMenuButton : MonoBehaviour
{
    [SerializeField] private string menuSceneName = "MainMenu";
    [SerializeField] private string transitionType = "DefaultTransition";
    
    public void GoToMainMenu()
    {
        if (Transitions.AllowNewTransition)
        {
            Transitions.LoadSceneWithTransition<SceneTransition>(transitionType, menuSceneName);
        }
    }
}
