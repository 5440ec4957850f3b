/*
 * Load stores the most recent save slot in LoadLevelManager, then starts a scene transition. It
 * does nothing while new transitions are not allowed or when the slot is empty.
 */
using UnityEngine;
using Solnelix;
using Solnelix.Saving;

public class LoadMostRecentSave : MonoBehaviour {
	#region Public Variables
	public string transitionType = "DefaultTransition";
	#endregion

	#region Functional functions
	public void Load()
	{
		if (Transitions.AllowNewTransition)
		{
			string slot = SaveManager.MostRecentSaveSlot;
			if (slot != string.Empty)
			{
				LoadLevelManager.slotToLoad = slot;
				Transitions.LoadSceneWithTransition<SceneTransition>(transitionType, "Loading");
			}
		}
	}
	#endregion
}
