/*
 * Starts a new game from serialized settings. It sets the mission scene to load and optionally
 * resets campaign and mutagen data, marks the first mission skipped and flags the intro. It then
 * moves to sceneName through a transition.
 */
using UnityEngine;

using Solnelix;
using Solnelix.Saving;
using Game.Mutagen;

public class NewGameButton : MonoBehaviour
{
    [SerializeField] private bool completeTutorial;
    [SerializeField] private bool clearData;
    [SerializeField] private bool playIntro;
    [SerializeField] public string mission = string.Empty;
    [SerializeField] public string sceneName = string.Empty;
    [SerializeField] private string transitionType = "DefaultTransition";
    
    public void StartNewGame()
    {
        if (Transitions.AllowNewTransition)
        {
            LoadLevelManager.sceneToLoad = mission;

            if (clearData)
            {
                // The reset runs before CompleteTutorial, so the skip flag set there lands on the
                // freshly reset data.
                ResetData();
            }

            if (completeTutorial)
            {
                CompleteTutorial();
            }

            if (playIntro)
            {
                // This flag is only ever set to true here; when unchecked, the value already in
                // place is kept.
                PlayIntroCheck.playIntro = true;
            }

            LoadLevelManager.slotToLoad = string.Empty;  // we don't want to load a save over this!
            Transitions.LoadSceneWithTransition<SceneTransition>(transitionType, sceneName);
        }
    }

    public void ResetData()
    {
        CampaignProgress.Instance.ResetData();

        MutagenManager manager = Singleton.GetSingletonOfType<MutagenManager>();
        if (manager != null)  // is null if you're on the menu!
        {
            manager.ResetData();
        }
    }

    public void CompleteTutorial()
    {
        Mission firstMission = CampaignProgress.Instance.FirstMission;
        if (firstMission == null)
        {
            return;
        }
        firstMission.Skipped = true;
    }
}
