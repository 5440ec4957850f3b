/*
 * Saves to the slot selected in a PrepareSaveSlotButtons list: OnClick opens a name prompt for
 * that slot, and SaveGame writes the game under SaveName and rebuilds the list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Solnelix;
using Solnelix.Saving;

public class SaveButton : MonoBehaviour {
    [SerializeField] private GameObject nameInput = null;
    [SerializeField] private TextMeshProUGUI newNameLabel = null;
    [SerializeField] private TextMeshProUGUI renameLabel = null;
    [SerializeField] private PrepareSaveSlotButtons prepSlotButtons = null;

    private SlotInfo saveInfo = null;
    private string saveName = string.Empty;

    private void Start(){
        ResetVariables();
    }
    public void ResetVariables(){
        saveName = string.Empty;
        if(prepSlotButtons)
            prepSlotButtons.SelectedFileName = string.Empty;
    }
    public void OnClick(){
        WaitForName();
    }
    private void WaitForName(){
        // Nothing happens until a slot row or the new-slot button has set a file name.
        if(prepSlotButtons.SelectedFileName == string.Empty)
            return;

        saveInfo = SaveManager.GetSlotInfo(prepSlotButtons.SelectedFileName);
        nameInput.SetActive(true);
        TMP_InputField tmpif = nameInput.GetComponentInChildren<TMP_InputField>();
        if(tmpif){
            // Only one of the two labels shows, new or rename. An existing manual save pre-fills
            // its name, while autosaves and empty slots start blank.
            newNameLabel.gameObject.SetActive(!saveInfo.exists);
            renameLabel.gameObject.SetActive(saveInfo.exists);
            tmpif.text = (saveInfo.exists && !saveInfo.isAutosave) ? saveInfo.saveName : string.Empty;
            tmpif.Select();
            tmpif.ActivateInputField();
        }
    }
    /// <summary>
    /// SaveName must already hold the name; it is set only through its setter and cleared by
    /// ResetVariables.
    /// </summary>
    public void SaveGame(){
        SaveManager.SaveGameToSlot(prepSlotButtons.SelectedFileName, SaveName, false, true);

        if(prepSlotButtons){
            prepSlotButtons.UpdateButtons();
        }
    }
    public string SaveName { 
        get { return saveName; } 
        set { saveName = value; }
    }
}
