using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The main menu's campaign states, as the editor wires them: ChangeCampaignSceneState for each
    /// mission that the campaign reaches by a win (it opens the terminal once the campaign's
    /// progress is read, also after a save is loaded into the menu), New Game's reload of the menu
    /// opening on the terminal of the new campaign; and the start menu's debug list of missions.
    /// </summary>
    public static class CampaignMenuScene
    {
        static DebugMissionButton debugButton;
        /// <summary>Set by New Game: the menu it reloads opens on the terminal.</summary>
        public static bool newGame;

        public static void MainMenu(GameObject _start, GameObject _campaign)
        {
            GameObject go = Scenes.Make("CampaignSceneStates", _start.transform.parent);
            go.SetActive(false);
            foreach (Mission mission in MainMenuScene.Campaign().missions)
            {
                if (mission == CampaignProgress.Instance.FirstMission) continue; // a fresh campaign starts on the start menu
                var state = go.AddComponent<ChangeCampaignSceneState>().Set("missionIndex", mission.missionIndex);
                ((UnityEvent)Field(state, "onCampaignMenuOpen")).AddListener(() => Show(_campaign, _start));
            }
            go.SetActive(true);
            if (newGame) Show(_campaign, _start);
            newGame = false;
            DebugMissions(_start.transform);
        }

        /// <summary>The start menu's debug list of missions (PrepareMissionButtons): a DebugMissionButton per mission, which loads it straight away.</summary>
        static void DebugMissions(Transform _startMenu)
        {
            if (debugButton == null)
            {
                GameObject prefab = EngineLoop.NewPrefab("DebugMissionButton");
                var button = prefab.AddComponent<Button>();
                debugButton = prefab.AddComponent<DebugMissionButton>().Set("text", Wire.Add<Text>("Text", prefab.transform)).Set("button", button);
            }
            GameObject list = Scenes.Make("DebugMissions", _startMenu);
            list.SetActive(false);
            list.AddComponent<PrepareMissionButtons>().missionButtonPrefab = debugButton.gameObject;
            list.SetActive(true);
        }

        static object Field(object _target, string _field)
        {
            return _target.GetType().GetField(_field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_target);
        }

        static void Show(GameObject _on, GameObject _off)
        {
            _off.SetActive(false);
            _on.SetActive(true);
        }
    }
}
