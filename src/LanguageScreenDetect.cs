/*
 * At scene start, decides whether to show the language screen. After a 0.2 second wait it invokes
 * onSkip if the LANGUAGE_CHOSEN PlayerPrefs flag is 1; otherwise it clears the language keys and
 * invokes onShow. Holding Left Ctrl, Left Alt and L at start forces the show path.
 * MarkLanguageAsChosen sets the flag that makes later starts skip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Solnelix;

public class LanguageScreenDetect : MonoBehaviour
{
    // ================================================================================

    [SerializeField] private UnityEvent onShow;
    [SerializeField] private UnityEvent onSkip;
    [SerializeField] private bool forceShowLanguage = false;

    /// <summary>
    /// ResetLanguageChosen deletes this whole key, so the show path also discards anything else
    /// stored under it.
    /// </summary>
    public const string playerprefID_languageSelected = "OPTIONS:Gameplay"; //currently language is chosen in gameplay options menu
    public  const string playerprefID_languageChosen = "LANGUAGE_CHOSEN";


    // ================================================================================

    IEnumerator Start()
    {
        // The key combination is sampled only once, before the wait.
        if (Input.GetKey(KeyCode.LeftControl) && 
            Input.GetKey(KeyCode.LeftAlt) && 
            Input.GetKey(KeyCode.L))
        {
            forceShowLanguage = true;
        }

        //allow a bit of time for save fixing
        yield return new WaitForSeconds(0.2f);

        if (HasShownSplashBefore && !forceShowLanguage)
        {
            onSkip.Invoke();
        }
        else
        {
            // With the flag cleared, later starts keep showing the screen until
            // MarkLanguageAsChosen sets it again.
            ResetLanguageChosen();
            onShow.Invoke();
        }
    }


    // ================================================================================
    // ----- UTILITY -----
    // ================================================================================

    [ContextMenu("Reset Flag")]
    void ResetLanguageChosen()
    {
        if (PlayerPrefs.HasKey(playerprefID_languageSelected))
            PlayerPrefs.DeleteKey(playerprefID_languageSelected);

        if (PlayerPrefs.HasKey(playerprefID_languageChosen))
            PlayerPrefs.DeleteKey(playerprefID_languageChosen);
    }

    [ContextMenu("Load Splash")]
    void LoadSplash()
    {
        Transitions.LoadSceneWithTransition<SceneTransition>(string.Empty, "SplashScreen");
    }


    // ================================================================================
    // ----- PROPERTIES -----
    // ================================================================================

    private bool HasShownSplashBefore
    {
        get
        {
            // The flag must exist and equal exactly 1; any other stored integer counts as not
            // shown.
            if (PlayerPrefs.HasKey(playerprefID_languageChosen))
            {
                if (PlayerPrefs.GetInt(playerprefID_languageChosen) == 1)
                {
                    return true;
                }
            }
                
            return false;
        }
    }
}
