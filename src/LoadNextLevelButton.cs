/*
 * Loads the first mission unlocked by the current one, going through the loading scene with the
 * save slot cleared. Awake disables the button when the loaded mission unlocks no missions.
 */
using UnityEngine;
using UnityEngine.UI;

using Solnelix;
using Solnelix.Saving;

public class LoadNextLevelButton : MonoBehaviour
{
    [SerializeField] private string transitionType = "DefaultTransition";

    public void LoadNextLevel()
    {
        if (Transitions.AllowNewTransition && CampaignProgress.Instance.LoadedMission.unlockedMissions.Count > 0)
        {
            // Only index 0 is used; any other unlocked missions are not chosen here.
            string newSceneName = CampaignProgress.Instance.LoadedMission.unlockedMissions[0].sceneName; 

            LoadLevelManager.sceneToLoad = newSceneName;
            LoadLevelManager.slotToLoad = string.Empty;
            Transitions.LoadSceneWithTransition<SceneTransition>(transitionType, "Loading");
        }
    }

    private void Awake()
    {
        if (CampaignProgress.Instance && CampaignProgress.Instance.LoadedMission && CampaignProgress.Instance.LoadedMission.unlockedMissions.Count == 0)
        {
            Button butt = GetComponent<Button>();
            if (butt)
            {
                butt.interactable = false;
            }
        }
    }
}
