/*
 * Shows or hides this menu object and then fires the matching scene-assigned event, so listeners
 * see the object already active or inactive.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameplayMenu : MonoBehaviour
{
    [SerializeField] private UnityEvent onEnter;
    [SerializeField] private UnityEvent onQuit;

    public void EnterMenu()
    {
        gameObject.SetActive(true);
        onEnter.Invoke();
    }

    public void ExitMenu()
    {
        gameObject.SetActive(false);
        onQuit.Invoke();
    }
}
