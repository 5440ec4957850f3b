/*
 * Selects a new save file. It clears any selected row first, because Deselect empties the selected
 * file name, and then stores a freshly generated name for SaveButton to use.
 */
using UnityEngine;
using Solnelix;
using Solnelix.Saving;

namespace Solnelix.Saving{
    public class NewSaveSlotButton : MonoBehaviour {
        [SerializeField] private PrepareSaveSlotButtons prepSaveSlot = null;
        public void OnClick() {
            if(SaveSlotButton.lastSelectedSlot)
                SaveSlotButton.lastSelectedSlot.Deselect();
            if(prepSaveSlot)
                prepSaveSlot.SelectedFileName = SaveManager.GenerateSaveFileName();
        }
    }
}
