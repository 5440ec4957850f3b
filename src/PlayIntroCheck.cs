/*
 * Runs one of two UnityEvents depending on a static flag. When playIntro is set, the flag is
 * cleared and onPlayed fires, so each setting plays the intro once; otherwise onNotPlayed fires.
 * The check runs in Awake unless triggerOnAwake is off.
 */
using Solnelix;
using UnityEngine;
using UnityEngine.Events;

public class PlayIntroCheck : SolnelixBehaviour
{
    // Values
    public static bool playIntro;
    public UnityEvent onPlayed;
    public UnityEvent onNotPlayed;
    public bool triggerOnAwake = true;

    // Methods
    private void Awake()
    {
        if (triggerOnAwake)
            TestPlayCutscene();
    }
    public void TestPlayCutscene()
    {
        if (playIntro)
        {
            Debug.Log("Playing cutscene");
            playIntro = false;
            onPlayed.Invoke();
        }
        else
        {
            Debug.Log("Disabling cutscene via intro");
            onNotPlayed.Invoke();
        }
    }
}
