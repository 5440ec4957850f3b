using System.Collections.Generic;
using Solnelix;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// A mission's objectives and its end, as the editor wires them: in "Master" the objectives
    /// manager and panel, the mission stats, and the win and lose screens; in the test level the
    /// mission's objective "reach the exit" with the triggers and actions that reveal it at the
    /// start, complete it when the lifeform steps onto the exit tile (which wins the mission), and
    /// fail it when the lifeform dies (which loses it); and in the campaign the mission the test
    /// mission unlocks.
    /// </summary>
    public static class MissionScene
    {
        /// <summary>The exit tile of the test level: the far end of the lifeform's row.</summary>
        public static readonly IntVector2 Exit = new IntVector2(TestLevelScene.Width - 1, 0);
        /// <summary>The label the exit trigger looks for, carried by the player's lifeform.</summary>
        public const string PlayerLabel = "lifeform";
        /// <summary>
        /// The scene of the mission that winning the test mission unlocks (a second copy of the test
        /// level); the game deploys to it through its "MutagenMenu" scene (MutagenScene).
        /// </summary>
        public const string NextLevel = "Level_Test2";

        static GameObject objectivePrefab, objectiveRowPrefab;

        #region Campaign
        /// <summary>The mission the test mission unlocks: the next one on the campaign terminal.</summary>
        public static Mission NextMission(Mission _unlockedBy)
        {
            var next = EngineLoop.NewPrefab("Mission_Test2").AddComponent<Mission>();
            next.missionIndex = 2;
            next.missionOrder = 2;
            next.missionName = "missions/test2";
            next.sceneName = NextLevel;
            next.currentBlurb = "missions/test2/blurb";
            next.maxKillUnits = 1; // the guard of its copy of the test level
            _unlockedBy.unlockedMissions.Add(next);
            return next;
        }
        #endregion

        #region Master
        /// <summary>The managers and screens of a mission: objectives, stats, the win and lose screens.</summary>
        public static void Master(Transform _managers)
        {
            Scenes.Make("ObjectivesManager", _managers, typeof(ObjectivesManager));
            // The editor hooks the stats to the game state: a win stores them for the evaluation.
            var stats = Wire.Add<MissionStats>("MissionStats", _managers);
            _managers.GetComponentInChildren<GameStateManager>().onWin.AddListener(stats.StoreStats);

            Transform hud = GameObject.Find("HUD Canvas").transform;
            GameObject endTurn = hud.Find("EndTurn").gameObject;
            GameObject menuButton = hud.Find("MenuButton").gameObject;
            ObjectivePanel(hud);
            WinScreen(hud, endTurn, menuButton);
            LoseScreen(hud, endTurn, menuButton);
        }

        /// <summary>The objectives list on the HUD: ObjectiveText with its panel and the panel prefab it makes per main objective.</summary>
        static void ObjectivePanel(Transform _hud)
        {
            var text = Wire.Add<ObjectiveText>("Objectives", _hud);
            GameObject panel = Scenes.Make("ObjectivePanel", text.transform);
            panel.SetActive(false);
            text.Set("objectivePanel", panel).Set("objectiveUIObject", ObjectivePrefab());
        }

        /// <summary>A main objective's panel: its row, the spawn text and its animation, the hint and the sub-objective list.</summary>
        static GameObject ObjectivePrefab()
        {
            if (objectivePrefab != null) return objectivePrefab;
            objectivePrefab = EngineLoop.NewPrefab("ObjectiveUIObject");
            objectivePrefab.AddComponent<RectTransform>();
            Transform p = objectivePrefab.transform;
            var manager = objectivePrefab.AddComponent<ObjectiveObjectManager>();
            GameObject main = Scenes.Make("MainObjective", p);
            manager.mainObjectiveTextObject = main;
            manager.mainUI = ObjectiveRow(main.transform);
            manager.spawnTextTMP = Wire.Text("SpawnText", p);
            var animation = manager.spawnTextTMP.gameObject.AddComponent<Animation>();
            animation.playAutomatically = false;
            animation.clip = new AnimationClip { name = "ObjectiveSpawn", length = 1f };
            manager.hintObject = Scenes.Make("Hint", p);
            manager.subObjectiveParent = Scenes.Make("SubObjectives", p).transform;
            manager.subObjectiveParent.gameObject.SetActive(false);
            manager.subObjectiveTemplate = ObjectiveRowPrefab();
            GameObject header = Scenes.Make("OptionalHeader", p);
            header.SetActive(false);
            manager.Set("optionalObjHeader", header);
            return objectivePrefab;
        }

        static GameObject ObjectiveRowPrefab()
        {
            if (objectiveRowPrefab != null) return objectiveRowPrefab;
            objectiveRowPrefab = EngineLoop.NewPrefab("SubObjectiveRow");
            ObjectiveRow(objectiveRowPrefab.transform);
            return objectiveRowPrefab;
        }

        /// <summary>An objective's row: its text, status, hint, checkbox (tick and cross) and counter arrows.</summary>
        static ObjectiveUI ObjectiveRow(Transform _parent)
        {
            var row = _parent.gameObject.AddComponent<ObjectiveUI>();
            var hint = Wire.Add<HintUI>("HintUI", _parent);
            hint.Set("hintTextTMP", Wire.Text("HintText", hint.transform));
            GameObject empty = Scenes.Make("EmptySpace", _parent);
            empty.SetActive(false);
            var checkbox = Wire.Add<CheckboxUI>("Checkbox", _parent);
            checkbox.Set("tick", Hidden("Tick", checkbox.transform)).Set("cross", Hidden("Cross", checkbox.transform));
            checkbox.gameObject.SetActive(false);
            GameObject counter = Scenes.Make("Counter", _parent);
            counter.SetActive(false);
            counter.AddComponent<CounterArrowsUI>().Set("counterUp", Hidden("Up", counter.transform)).Set("counterDown", Hidden("Down", counter.transform));
            row.Set("mainTextTMP", Wire.Text("Text", _parent)).Set("statusTextTMP", Wire.Text("Status", _parent))
                .Set("hintUI", hint).Set("emptySpace", empty).Set("checkbox", checkbox).Set("counterUI", counter.GetComponent<CounterArrowsUI>());
            return row;
        }

        static GameObject Hidden(string _name, Transform _parent)
        {
            GameObject go = Scenes.Make(_name, _parent);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// The win screen: the mission's evaluation (score, turns, kills) and the continue button,
        /// which goes back to the main menu, where the campaign terminal opens.
        /// </summary>
        static void WinScreen(Transform _hud, GameObject _endTurn, GameObject _menuButton)
        {
            GameObject go = Scenes.Make("WinScreen", _hud);
            go.SetActive(false);
            go.AddComponent<Canvas>();
            var screen = go.AddComponent<WinScreen>();
            screen.ui = Scenes.Make("WinUI", go.transform);
            screen.endTurnButton = _endTurn;
            screen.menuButton = _menuButton;
            Wire.Text("Title", screen.ui.transform, "Mission complete");

            var evaluation = Wire.Add<DisplayMissionEvaluation>("Evaluation", screen.ui.transform);
            evaluation.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = "Evaluation", length = 1f };
            evaluation.missionEvaluation = evaluation.gameObject.AddComponent<MissionEvaluation>();
            Transform e = evaluation.transform;
            evaluation.baseScore = Wire.Text("BaseScore", e);
            evaluation.turnsTaken = Wire.Text("TurnsTaken", e);
            evaluation.parTurns = Wire.Text("ParTurns", e);
            evaluation.turnsTakenMutagen = Wire.Text("TurnsMutagen", e);
            evaluation.optionalObjectivesCompleted = Wire.Text("OptionalObjectives", e);
            evaluation.optionalObjectivesCompletedMutagen = Wire.Text("OptionalObjectivesMutagen", e);
            evaluation.unitsKilled = Wire.Text("UnitsKilled", e);
            evaluation.unitsKilledMutagen = Wire.Text("UnitsKilledMutagen", e);
            evaluation.unitsLost = Wire.Text("UnitsLost", e);
            evaluation.unitsLostMutagen = Wire.Text("UnitsLostMutagen", e);
            evaluation.finalMutagen = Wire.Text("FinalMutagen", e);

            Button next = Wire.MenuButton("Continue", screen.ui.transform, "Continue");
            next.onClick.AddListener(next.gameObject.AddComponent<MainMenuButton>().GoToMainMenu);
            screen.nextLevelContinue = next.gameObject;
            MissionProgressScene.NextMission(screen.ui.transform);
            go.SetActive(true);
        }

        /// <summary>The lose screen: restart the mission, or go back to the main menu.</summary>
        static void LoseScreen(Transform _hud, GameObject _endTurn, GameObject _menuButton)
        {
            GameObject go = Scenes.Make("LoseScreen", _hud);
            go.SetActive(false);
            go.AddComponent<Canvas>();
            var screen = go.AddComponent<LoseScreen>();
            screen.ui = Scenes.Make("LoseUI", go.transform);
            screen.endTurnButton = _endTurn;
            screen.menuButton = _menuButton;
            Wire.Text("Title", screen.ui.transform, "Mission failed");
            Button restart = Wire.MenuButton("RestartMission", screen.ui.transform, "Restart");
            restart.onClick.AddListener(restart.gameObject.AddComponent<RestartAndQuitButtons>().OnRestartButtonClicked);
            Button menu = Wire.MenuButton("ToMainMenu", screen.ui.transform, "Main Menu");
            menu.onClick.AddListener(menu.gameObject.AddComponent<MainMenuButton>().GoToMainMenu);
            go.SetActive(true);
        }
        #endregion

        #region Level
        /// <summary>
        /// The test level's mission: the objective "reach the exit", revealed at the start,
        /// completed by the exit tile's trigger (a win), failed when the lifeform dies (a loss).
        /// </summary>
        public static void Level(Transform _grid)
        {
            Entity lifeform = GameObject.Find("Lifeform").GetComponent<Entity>();
            lifeform.Labels.Add(PlayerLabel);

            GameObject root = Scenes.Make("Mission");
            var objective = Wire.Add<Objective>("ReachTheExit", Scenes.Make("Objectives", root.transform).transform);
            objective.uniqueID = "reach_exit";
            objective.ObjectiveUIText = "objectives/test/reach_exit";
            Transform r = root.transform;

            var reveal = ObjectiveAction("RevealObjective", r, objective, ObjectiveStatus.Revealed);
            Wire.Add<GameStartTrigger>("GameStart", r).onTriggered.AddListener(reveal.DoAction);

            GameObject exit = Scenes.Make("ExitTrigger", _grid, typeof(GridObject));
            exit.transform.position = new Vector3(Exit.x, 0f, Exit.y);
            var reached = exit.AddComponent<TileReachedTrigger>().Set("label", PlayerLabel);
            reached.onTriggered.AddListener(ObjectiveAction("CompleteObjective", r, objective, ObjectiveStatus.Completed).DoAction);

            var killed = Wire.Add<KillTrigger>("LifeformKilled", r);
            killed.Set("mode", KillTrigger.Mode.SpecificTargets).Set("targetEntities", new List<Entity> { lifeform });
            killed.onTriggered.AddListener(ObjectiveAction("FailObjective", r, objective, ObjectiveStatus.Failed).DoAction);

            objective.OnObjectiveSuccess.AddListener(GameOver("Win", r, GameOverAction.GameOverReason.Win).DoAction);
            objective.OnObjectiveFail.AddListener(GameOver("Lose", r, GameOverAction.GameOverReason.Lose).DoAction);
        }

        static ChangeObjectiveStateAction ObjectiveAction(string _name, Transform _parent, Objective _objective, ObjectiveStatus _status)
        {
            var action = Wire.Add<ChangeObjectiveStateAction>(_name, _parent);
            action.objective = _objective;
            action.status = _status;
            return action;
        }

        static GameOverAction GameOver(string _name, Transform _parent, GameOverAction.GameOverReason _reason)
        {
            var action = Wire.Add<GameOverAction>(_name, _parent);
            action.reason = _reason;
            return action;
        }
        #endregion

        #region Report
        static readonly Dictionary<Objective, ObjectiveStatus> lastStatus = new Dictionary<Objective, ObjectiveStatus>();
        static GameState lastState;
        static GameStateManager lastManager;

        /// <summary>At the end of a frame: prints the objectives whose status changed and the mission's end (victory or loss).</summary>
        public static void Report()
        {
            foreach (Objective gone in new List<Objective>(lastStatus.Keys).FindAll(o => o == null)) lastStatus.Remove(gone);
            foreach (Objective objective in Object.FindObjectsOfType<Objective>())
            {
                // An objective not seen before counts as hidden (the status objectives start in).
                lastStatus.TryGetValue(objective, out ObjectiveStatus last);
                if (last == objective.CurrentStatus) continue;
                lastStatus[objective] = objective.CurrentStatus;
                System.Console.WriteLine("[objective] " + objective.uniqueID + " \"" + objective.FinalUIText + "\": " + objective.CurrentStatus);
            }
            GameStateManager manager = GameStateManager.Instance;
            if (manager == null) return;
            if (manager != lastManager)
            {
                lastManager = manager;
                lastState = GameState.InProgress;
            }
            if (manager.CurrentGameState == lastState) return;
            lastState = manager.CurrentGameState;
            Mission mission = CampaignProgress.Instance != null ? CampaignProgress.Instance.LoadedMission : null;
            System.Console.WriteLine("[mission] " + lastState + (mission != null ? " (" + mission.sceneName + (mission.Completed ? ", completed" : "") + ")" : ""));
        }
        #endregion
    }
}
