/*
 * Confirms and starts loading the save slot selected in a PrepareLoadSlotButtons list. OnClick
 * only opens the confirmation object. LoadSlot either hands the slot name to LoadLevelManager and
 * transitions to the Loading scene, or, with Left Control held, opens the folder that holds the
 * save file.
 */
using UnityEngine;
using Solnelix;
using Solnelix.Saving;

public class LoadButton : MonoBehaviour {

    [SerializeField]
    private PrepareLoadSlotButtons prepLoadButtons;
    [SerializeField]
    private GameObject loadCanvas;
    [SerializeField]
    private GameObject areYouSureLoad;
    [SerializeField]
    private string transitionType = "DefaultTransition";

    public void OnClick(){
        if(prepLoadButtons.SelectedFileName == string.Empty)
            return;
        areYouSureLoad.SetActive (true);
    }
    public void LoadSlot(){
        if(prepLoadButtons.SelectedFileName == string.Empty)
            return;

        if(Transitions.AllowNewTransition){
            if(!Input.GetKey(KeyCode.LeftControl)) {
                LoadLevelManager.slotToLoad = prepLoadButtons.SelectedFileName;
                Transitions.LoadSceneWithTransition<SceneTransition>(transitionType, "Loading", null, null);
            }else{

                var _filepath = SaveManager.GetSlotPath(prepLoadButtons.SelectedFileName);
                if (System.IO.File.Exists(_filepath))
                    System.Diagnostics.Process.Start(System.IO.Directory.GetParent(_filepath).FullName);

            }
            // Runs after either branch, so loading and opening the folder both clear the selection
            // and hide the load canvas.
            prepLoadButtons.SelectedFileName = string.Empty;
            loadCanvas.SetActive(false);
        }
    }
}
