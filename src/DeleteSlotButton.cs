/*
 * Deletes a save slot chosen in either the save-slot list or the load-slot list. The confirm
 * dialogue opens only when each active list has a selection. The delete uses the save list's
 * selection first and falls back to the load list, then refreshes whichever lists are assigned.
 */
using Solnelix.Saving;
using UnityEngine;

public class DeleteSlotButton : MonoBehaviour
{
    // Values
    [SerializeField] private PrepareSaveSlotButtons prepSaveSlots;
    [SerializeField] private PrepareLoadSlotButtons prepLoadSlots;
    [SerializeField] private GameObject confirmDialogue;

    // Methods
    public void DisplayDeleteConfirm()
    {
        // Checks to see if a slot is selected
        if (prepLoadSlots && prepLoadSlots.gameObject.activeInHierarchy && prepLoadSlots.SelectedFileName == string.Empty)
            return;
        if (prepSaveSlots && prepSaveSlots.gameObject.activeInHierarchy && prepSaveSlots.SelectedFileName == string.Empty)
            return;

        confirmDialogue.SetActive(true);
    }
    public void HandleDelete()
    {
        // If prepSaveSlots is unset or has no selection, the load list's name is used, so
        // prepLoadSlots must be assigned in that case.
        string fileName = prepSaveSlots && prepSaveSlots.SelectedFileName != string.Empty ? prepSaveSlots.SelectedFileName : prepLoadSlots.SelectedFileName;

        SaveManager.DeleteSlot(fileName);

        if (prepSaveSlots)
            prepSaveSlots.UpdateButtons();
        if (prepLoadSlots)
            prepLoadSlots.UpdateButtons();
    }
}
