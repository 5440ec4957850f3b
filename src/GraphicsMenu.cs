/*
 * Opens and closes the graphics options menu and reports, through one of two scene events, whether
 * GraphicsOptions has changes that need saving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Solnelix.Options;

public class GraphicsMenu : MonoBehaviour
{
    [SerializeField] private UnityEvent onEnter;
    [SerializeField] private UnityEvent onNeedsSaving;
    [SerializeField] private UnityEvent onNotNeedsSaving;
    [SerializeField] private UnityEvent onQuit;

    public void DoSavingTest()
    {
        if (GraphicsOptions.needsSaved == true)
        {
            onNeedsSaving.Invoke();
        }

        else
        {
            onNotNeedsSaving.Invoke();
        }
    }
        
    public void EnterMenu()
    {
        gameObject.SetActive(true);
        Options.gfx.onOpenGraphicsMenu.Invoke();
        // Cleared after the open event has run, so a flag raised by its handlers is reset and the
        // menu opens with nothing pending.
        GraphicsOptions.needsSaved = false;  
        StartCoroutine(ResetBar());
    }

    /// <summary>
    /// onEnter fires two frames after opening rather than at once. The coroutine runs on this
    /// object, which EnterMenu has just activated.
    /// </summary>
    IEnumerator ResetBar()  // waits 2 frames
    {
        for (int x = 0; x < 2; x++)
        {
            yield return null;
        }

        onEnter.Invoke();
    }

    public void ExitMenu()
    {
        gameObject.SetActive(false);
        onQuit.Invoke();
    }

}
