/*
 * Handles the restart and quit buttons. Restart proceeds only when Transitions allows a new
 * transition. It clears the slot to load, then reloads the loaded mission. With no mission, it
 * reloads the active scene by name, using transitionType.
 */
using UnityEngine;
using Solnelix.Saving;
using Solnelix;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RestartAndQuitButtons : MonoBehaviour {
	
	public string transitionType = "DefaultTransition";

    public void OnRestartButtonClicked() {

		//Restart current mission.
		if (Transitions.AllowNewTransition) {
			//Reset load level manager.
			LoadLevelManager.slotToLoad = string.Empty;

			//Reset the mission.
			Mission _mission = CampaignProgress.Instance.LoadedMission;
			if(_mission != null){
				_mission.Load(transitionType);
			}else{
				LoadLevelManager.sceneToLoad = SceneManager.GetActiveScene().name;
				Transitions.LoadSceneWithTransition<SceneTransition> (transitionType, "Loading", null, null);
			}
		}

    }


    public void OnQuitButtonClicked() {		
		// Application.Quit has no effect inside the Unity editor.
		Application.Quit();
	}


}
