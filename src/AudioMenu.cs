/*
 * Shows and hides an audio options panel through serialized UnityEvents: entering clears
 * AudioOptions.needsSaved and fires onEnter two frames later, DoSavingTest picks an event from
 * that flag, and exiting fires onQuit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Solnelix;
using Solnelix.Options;

public class AudioMenu : MonoBehaviour {

    [SerializeField] private UnityEvent onEnter;
    [SerializeField] private UnityEvent onNeedsSaving;
    [SerializeField] private UnityEvent onNotNeedsSaving;
    [SerializeField] private UnityEvent onQuit;

    public void DoSavingTest(){
        if(AudioOptions.needsSaved)
            onNeedsSaving.Invoke();
        else
            onNotNeedsSaving.Invoke();
    }
    public void EnterMenu(){
        // The object is activated first because Unity will not start a coroutine on an inactive
        // object.
        gameObject.SetActive(true);
        AudioOptions.needsSaved = false;
        StartCoroutine(ResetBar());
    }
    private IEnumerator ResetBar(){
        for(int i = 0; i < 2; i++){
            yield return null;
        }
        onEnter.Invoke();
    }
    public void ExitMenu(){
        // Deactivating stops a running ResetBar, so exiting within two frames of entering skips
        // onEnter.
        gameObject.SetActive(false);
        onQuit.Invoke();
    }

}
