using System.Collections.Generic;
using Solnelix;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The "MainMenu" scene: the start menu (new game, continue, quit) and the campaign terminal
    /// (the mission buttons and the mission panels, with deploy). It also holds the objects the
    /// game keeps across scenes through its Singleton component: the campaign and the transitions.
    /// </summary>
    public static class MainMenuScene
    {
        /// <summary>The campaign's missions: prefab assets (Mission is a [GameSavePrefab]) whose run-time state lives on them, made once.</summary>
        static Mission[] missions;
        static SceneTransition defaultTransition;
        static Material lockedMaterial, currentMaterial, completedMaterial;

        public static void Build()
        {
            Singletons();
            Scenes.Make("EventSystem", null, typeof(EventSystem));

            var canvas = Wire.Add<Canvas>("MainMenu Canvas");
            Transform c = canvas.transform;
            GameObject start = Scenes.Make("StartMenu", c);
            GameObject campaign = Scenes.Make("CampaignMenu", c);
            campaign.SetActive(false);

            // The campaign state picks the view: a game in progress (or a mission just won) opens the terminal.
            var state = canvas.gameObject.AddComponent<CampaignMenuManager>();
            state.onInProgress.AddListener(() => Show(campaign, start));
            state.onVictory.AddListener(() => Show(campaign, start));

            StartMenu(start.transform, campaign);
            OptionsScene.Build(start.transform, c, start);
            CampaignMenu(campaign.transform, start);
            CheckpointScene.MainMenu(c); // the campaign's autosave after a mission is won
            CampaignMenuScene.MainMenu(start, campaign); // after a save is loaded into the menu, or New Game, the terminal opens
            LevelHelpersScene.MainMenu(start, campaign); // the premade campaign
            StatsScene.Quit(c); // the Quit button's analytics event
            IntroScene.MainMenu(start.transform, c); // New Game plays the intro; the Gallery and Credits screens
            UiEffectsScene.MainMenu(start.transform, c); // the Credits button's glow; the credits' box and Space
        }

        /// <summary>The objects the game keeps across scenes with its Singleton component: the campaign and the transitions.</summary>
        public static void Singletons()
        {
            Campaign();
            Transitions();
            MissionProgressScene.PlayTimer(); // the time played, which saves show
            AchievementScene.Singletons();
            MutagenScene.Manager();
        }

        /// <summary>
        /// The campaign object (CampaignProgress and its missions, the test level first), kept across
        /// scenes by the game's Singleton component once it wakes. Returns the existing one if any.
        /// </summary>
        public static CampaignProgress Campaign()
        {
            var existing = Object.FindObjectOfType<CampaignProgress>();
            if (existing != null) return existing;
            GameObject go = Scenes.Make("CampaignProgress");
            go.SetActive(false);
            var progress = go.AddComponent<CampaignProgress>();
            progress.missions = new List<Mission>(Missions());
            progress.missions.Add(TutorialScene.StoryMission()); // the story level: the tutorial mission, not in the menu
            SaveLoadScene.PrefabCache(go, progress.missions);
            go.AddComponent<Singleton>().Set("singletonType", progress);
            go.SetActive(true);
            return progress;
        }

        static Mission[] Missions()
        {
            if (missions != null && missions[0] != null) return missions;
            var test = EngineLoop.NewPrefab("Mission_Test").AddComponent<Mission>();
            test.missionIndex = 1;
            test.missionOrder = 1;
            test.missionName = "missions/test";
            test.sceneName = Scenes.TestLevel;
            test.currentBlurb = "missions/test/blurb";
            test.maxKillUnits = 1; // the guard
            missions = new[] { test, MissionScene.NextMission(test) };
            return missions;
        }

        /// <summary>The game's scene transitions (Solnelix.Transitions with its "DefaultTransition" prefab), kept by Singleton.</summary>
        static void Transitions()
        {
            if (defaultTransition == null)
            {
                defaultTransition = EngineLoop.NewPrefab("DefaultTransition").AddComponent<SceneTransition>();
                defaultTransition.type = Solnelix.Transitions.defaultTransition;
            }
            if (Singleton.GetSingletonOfType<Transitions>() != null) return;
            GameObject go = Scenes.Make("Transitions");
            go.SetActive(false);
            var transitions = go.AddComponent<Transitions>();
            transitions.Set("transitionTypes", UiEffectsScene.Transitions(new List<SceneTransition> { defaultTransition })); // and the fade and vortex
            go.AddComponent<Singleton>().Set("singletonType", transitions);
            go.SetActive(true);
        }

        static void StartMenu(Transform _parent, GameObject _campaign)
        {
            // New game: clears the campaign's progress, then the terminal opens on the first mission.
            Button newGame = Wire.MenuButton("NewGame", _parent, "New Game");
            var newGameButton = newGame.gameObject.AddComponent<NewGameButton>();
            newGameButton.Set("clearData", true).sceneName = Scenes.MainMenu; // the menu reloads on the fresh campaign
            newGame.onClick.AddListener(newGameButton.StartNewGame);
            newGame.onClick.AddListener(() => CampaignMenuScene.newGame = true);
            newGame.onClick.AddListener(() => Show(_campaign, _parent.gameObject));

            // Continue: shown only when a save exists; loads the newest one through "Loading".
            Button resume = Wire.MenuButton("Continue", _parent, "Continue");
            resume.onClick.AddListener(resume.gameObject.AddComponent<LoadMostRecentSave>().Load);
            _parent.gameObject.AddComponent<DisplayContinueButton>().continueButton = resume.gameObject;
            SaveLoadScene.MainMenu(_parent);

            Button quit = Wire.MenuButton("Quit", _parent, "Quit");
            quit.onClick.AddListener(quit.gameObject.AddComponent<RestartAndQuitButtons>().OnQuitButtonClicked);
        }

        static void CampaignMenu(Transform _parent, GameObject _start)
        {
            GameObject screen = Scenes.Make("ComputerScreenCanvas", _parent);
            GameObject unlocked = Scenes.Make("UnlockedComputerScreen", _parent);
            GameObject locked = Scenes.Make("LockedComputerScreen", _parent);
            locked.SetActive(false);
            Button back = Wire.MenuButton("MainMenuBack", screen.transform, "Back");
            back.onClick.AddListener(() => Show(_start, _parent.gameObject));

            var list = Wire.Add<MissionButtons>("Missions", _parent);
            Materials();
            list.Set("computerScreenCanvas", screen).Set("unlockedComputerScreen", unlocked).Set("lockedComputerScreen", locked)
                .Set("lockedMaterial", lockedMaterial).Set("currentMissionMaterial", currentMaterial).Set("completedMissionMaterial", completedMaterial)
                .Set("onMissionPanelAppear", SoundScene.Library("mission_panel_appear")).Set("onMissionPanelDisappear", SoundScene.Library("mission_panel_disappear"));

            var buttons = new List<MissionButton>();
            foreach (Mission mission in Missions()) buttons.Add(MissionButton(mission, list.transform));
            list.Set("missionButtons", buttons);

            var details = Wire.Add<DisplayMissionDetails>("MissionDetails", _parent);
            details.Set("missionTitleText", Wire.Text("Title", details.transform))
                .Set("missionTitleOverflowText", Wire.Text("TitleOverflow", details.transform))
                .Set("missionStatsBlurb", Wire.Text("Blurb", details.transform))
                .Set("missionPreviewImage", Wire.Add<Image>("Preview", details.transform))
                .Set("deployButton", Wire.MenuButton("Deploy", details.transform, "Deploy"))
                .Set("backButton", PanelBack("DetailsBack", details.transform, list));

            var lockedPanel = Wire.Add<DisplayMissionLocked>("MissionLocked", _parent);
            lockedPanel.Set("backButton", PanelBack("LockedBack", lockedPanel.transform, list));

            var stats = Wire.Add<DisplayMissionStats>("MissionStats", _parent);
            foreach (string text in new[] { "missionTitleText", "missionTitleOverflowText", "baseScore", "unitsKilled", "deathPenalty",
                "turnsPar", "turnsTaken", "parBonus", "subObjectiveBonus", "missionScore" })
                stats.Set(text, Wire.Text(text, stats.transform));
            stats.Set("missionImage", Wire.Add<Image>("Preview", stats.transform))
                .Set("backButton", PanelBack("StatsBack", stats.transform, list));

            list.Set("displayMissionDetails", details).Set("displayMissionLocked", lockedPanel).Set("displayMissionStats", stats);
            MutagenScene.MainMenu(details);
            details.gameObject.SetActive(false);
            lockedPanel.gameObject.SetActive(false);
            stats.gameObject.SetActive(false);
        }

        /// <summary>A mission's button on the terminal map: a mesh that lights up and a label.</summary>
        static MissionButton MissionButton(Mission _mission, Transform _parent)
        {
            GameObject go = Scenes.Make(_mission.name.Replace("Mission_", "") + "Mission", _parent);
            var mesh = Wire.Add<MeshRenderer>("Mesh", go.transform);
            mesh.gameObject.AddComponent<MeshFilter>();
            mesh.sharedMaterial = lockedMaterial;
            var visuals = go.AddComponent<MissionButtonVisuals>();
            visuals.Set("meshRend", mesh).Set("buttonText", Wire.Text("Text", go.transform, _mission.sceneName));
            return go.AddComponent<MissionButton>().Set("mission", _mission);
        }

        /// <summary>A panel's back button: closes the panels and deselects the missions, as a click off the buttons does.</summary>
        static Button PanelBack(string _name, Transform _parent, MissionButtons _list)
        {
            Button back = Wire.MenuButton(_name, _parent, "Back");
            back.onClick.AddListener(_list.DeselectButtons);
            back.onClick.AddListener(_list.OnMissionWindowClose);
            return back;
        }

        static void Materials()
        {
            if (lockedMaterial != null) return;
            Shader shader = Shader.Find("Standard");
            lockedMaterial = new Material(shader) { name = "MissionLocked" };
            currentMaterial = new Material(shader) { name = "MissionCurrent" };
            completedMaterial = new Material(shader) { name = "MissionCompleted" };
        }

        static void Show(GameObject _on, GameObject _off)
        {
            _off.SetActive(false);
            _on.SetActive(true);
        }
    }
}
