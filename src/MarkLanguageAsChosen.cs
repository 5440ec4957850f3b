/*
 * On start, sets and saves the PlayerPrefs flag that LanguageScreenDetect checks, so later starts
 * skip the language screen.
 */
using UnityEngine;
using Solnelix;

public class MarkLanguageAsChosen : MonoBehaviour {

    void Start()
    {
        PlayerPrefs.SetInt(LanguageScreenDetect.playerprefID_languageChosen, 1);
        PlayerPrefs.Save();
    }
}
