/*
 * Handles the confirm click of a save-name prompt. It hides the input first. If the typed name has
 * visible characters, it hands the name to the save button, saves, clears the field, shows a
 * fading success panel and resets the save button; otherwise it shows the empty-name dialogue.
 */
using Solnelix;
using Solnelix.Saving;
using TMPro;
using UnityEngine;

public class AcceptSaveName : MonoBehaviour
{
    // Values
    [SerializeField] private SaveButton saveButton;
    [SerializeField] private TextMeshProUGUI saveName;
    [SerializeField] private GameObject emptySaveDialogue;
    [SerializeField] private CanvasGroup saveSuccessfulDialogue;
    [SerializeField] private GameObject saveInput;

    // Methods
    public void OnClick()
    {
        saveInput.SetActive(false);

        // A name made only of spaces fails the Trim check, so "   " takes the empty-name branch
        // just like "".
        if (!string.IsNullOrEmpty(saveName.text) && saveName.text.Trim().Length > 0)
        {
            saveButton.SaveName = saveName.text;
            saveButton.SaveGame();

            saveName.text = string.Empty;

            // Shows indicator that save was successful
            saveSuccessfulDialogue.gameObject.SetActive(true);
            saveSuccessfulDialogue.alpha = 1f;
            saveSuccessfulDialogue.GetComponent<FadeCanvasGroup>().FadeOut();

            saveButton.ResetVariables();
        }
        else
            emptySaveDialogue.SetActive(true);
    }
}
