using System;
using System.Collections.Generic;
using System.Linq;
using Game.Abilities;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The story level's tutorial beyond its first prompt, as the editor wires it. The story level
    /// is the campaign's tutorial mission (index 13, not in the menu), so the game fades it in
    /// and a TutorialDependantTrigger queues the first prompt at game start only while that
    /// mission is not completed. When the first prompt closes, the end-turn button (DisableUIAction)
    /// and the lifeform's Spit (DisableUnitAction) are disabled and two prompts with PromptButtons
    /// (previous / next / dismiss) are queued; when they have been dismissed, EnableUIAction and
    /// EnableUnitAction give both back. The objective gets a hint, and the pause menu a
    /// TutorialPanel of instructions that its Instructions button opens and Back closes.
    /// </summary>
    public static class TutorialScene
    {
        public const int MissionIndex = 13;
        public const string AbilityText = "Abilities cost AP. Spit is locked until you have read these tips.";
        public const string EndTurnText = "The end-turn button hands the turn to the guards. It comes back when you dismiss this tip.";
        public const string HintTerm = "objectives/test/reach_exit/hint";

        static Mission storyMission;

        /// <summary>The story level's mission: the campaign's tutorial, which its menu does not show.</summary>
        public static Mission StoryMission()
        {
            if (storyMission != null) return storyMission;
            storyMission = EngineLoop.NewPrefab("Mission_Story").AddComponent<Mission>();
            storyMission.missionIndex = storyMission.missionOrder = MissionIndex;
            storyMission.missionName = "missions/story";
            storyMission.sceneName = StoryScene.Level;
            storyMission.showInMenu = false;
            return storyMission;
        }

        /// <summary>The pause menu's instructions panel (a TutorialPanel).</summary>
        public static void Master(PauseMenu _pause)
        {
            GameObject panel = Scenes.Make("InstructionsPanel", _pause.ui.transform);
            Wire.Text("Instructions", panel.transform, "Left-click selects a unit, right-click moves it or attacks; number keys use abilities; Enter ends the turn.");
            var instructions = panel.AddComponent<TutorialPanel>();
            instructions.tutorialPanel = panel;
            instructions.pauseMenuTutorial = true;
            instructions.exitToPauseMenu = Wire.Button("Back", panel.transform);
            instructions.exitToPauseMenu.onClick.AddListener(() => instructions.TurnOnPanel(false));
            instructions.instructionsMenuButton = Wire.Button("Instructions", _pause.ui.transform);
            instructions.instructionsMenuButton.onClick.AddListener(() => instructions.TurnOnPanel(true));
            instructions.TurnOnPanel(false);
        }

        /// <summary>The story level's tutorial: the check at game start, the restrictions, the two prompts and the objective's hint; returns the last prompt.</summary>
        public static TutorialAction Level(Transform _root, GameStartTrigger _start, TutorialAction _first)
        {
            var check = Wire.Add<TutorialDependantTrigger>("TutorialCheck", _root);
            ((UnityEngine.Events.UnityEvent)Field(check, "noTutorialCompleted")).AddListener(_first.DoAction);
            _start.onTriggered.AddListener(check.TriggerEvent);

            Entity lifeform = GameObject.Find("Lifeform").GetComponent<Entity>();
            GameObject spit = lifeform.GetComponent<EntityAbilities>().StartingAbilities.Find(a => a.name == "abl_active_spit").gameObject;
            var disableUI = Wire.Add<DisableUIAction>("DisableEndTurn", _root);
            var disableSpit = Wire.Add<DisableUnitAction>("DisableSpit", _root).Set("config", Spit(spit));
            var enableUI = Wire.Add<EnableUIAction>("EnableEndTurn", _root);
            var enableSpit = Wire.Add<EnableUnitAction>("EnableSpit", _root).Set("config", Spit(spit));

            TutorialAction abilities = Prompt("AbilityTutorial", AbilityText, _root);
            TutorialAction endTurn = Prompt("EndTurnTutorial", EndTurnText, _root);
            _first.onAllPromptsCloseOnce.AddListener(disableUI.DoAction);
            _first.onAllPromptsCloseOnce.AddListener(disableSpit.DoAction);
            _first.onAllPromptsCloseOnce.AddListener(abilities.DoAction);
            _first.onAllPromptsCloseOnce.AddListener(endTurn.DoAction);
            endTurn.onAllPromptsCloseOnce.AddListener(enableUI.DoAction);
            endTurn.onAllPromptsCloseOnce.AddListener(enableSpit.DoAction);
            UiEffectsScene.Tutorial(endTurn, spit, lifeform); // Spit shimmers once unlocked

            GameObject.Find("ReachTheExit").GetComponent<Objective>().Set("hint", HintTerm);
            return endTurn;
        }

        /// <summary>What the disable and enable actions name: the player's units' Spit.</summary>
        static DUAPEConfig Spit(GameObject _ability)
        {
            return new DUAPEConfig { unitType = UnitTypeEnum.AnyFriendly, actionScope = PassiveEffect.ActionScopeEnum.SpecificActions, actions = new List<GameObject> { _ability } };
        }

        /// <summary>A prompt with its own layout (hidden until shown) and the PromptButtons that spawn its previous / next / dismiss buttons.</summary>
        static TutorialAction Prompt(string _name, string _text, Transform _parent)
        {
            var prompt = Wire.Add<RectTransform>(_name + "Prompt", _parent);
            Wire.Add<Text>("Text", prompt).text = _text;
            prompt.gameObject.SetActive(false);
            prompt.gameObject.AddComponent<PromptButtons>().Set("promptButtons", PromptButtonsPrefab());
            var action = Wire.Add<TutorialAction>(_name, _parent);
            action.text = _text;
            action.prompt = prompt;
            action.onPanelClosed = new Button.ButtonClickedEvent();
            action.onAllPromptsCloseOnce = new Button.ButtonClickedEvent();
            action.Set("statAPIKey", string.Empty);
            return action;
        }

        static RectTransform promptButtons;

        /// <summary>The prefab of the buttons a prompt spawns: PREVIOUS, NEXT and DISMISS.</summary>
        static RectTransform PromptButtonsPrefab()
        {
            if (promptButtons != null) return promptButtons;
            promptButtons = EngineLoop.NewPrefab("PromptButtons").AddComponent<RectTransform>();
            foreach (string name in new[] { "PREVIOUS", "NEXT", "DISMISS" })
            {
                Button button = Wire.Button(name, promptButtons);
                button.image = button.gameObject.AddComponent<Image>();
            }
            return promptButtons;
        }

        static object Field(object _target, string _field)
        {
            return _target.GetType().GetField(_field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(_target);
        }

        #region Report
        static string lastPrompt, lastSpit, lastScreen;
        static bool lastEndTurnDisabled;

        /// <summary>Prints the prompt on screen with the buttons it offers, the end-turn button and the lifeform's Spit disabled and allowed, and the screen fading.</summary>
        public static void Report()
        {
            TutorialAction current = Tutorial.Instance != null ? Tutorial.Instance.Current : null;
            string prompt = current != null && current.prompt != null ? current.text + " (" + string.Join(", ", Buttons(current.prompt)) + ")" : null;
            if (prompt != lastPrompt && prompt != null) Console.WriteLine("[tutorial] " + prompt);
            lastPrompt = prompt;

            GameObject lifeform = GameObject.Find("Lifeform");
            EntityAbilities abilities = lifeform != null ? lifeform.GetComponent<EntityAbilities>() : null;
            Ability spit = abilities != null ? abilities.GetAbility("abl_active_spit").FirstOrDefault() : null;
            string usable = spit != null ? spit.DisplayName + (DisableUnitActionPassiveEffect.IsActionDisabled(spit.User, spit.Prefab.gameObject) ? " disabled by the tutorial" : " allowed") : null;
            if (usable != lastSpit && usable != null && lastSpit != null) Console.WriteLine("[tutorial] the lifeform's " + usable);
            lastSpit = usable;

            var effects = UnityEngine.Object.FindObjectOfType<PassiveEffectManager>(); // found: Instance would make one
            bool endTurnDisabled = effects != null && effects.passiveEffects.Exists(e => e is DisableUIPassiveEffect && e.Enabled);
            if (endTurnDisabled != lastEndTurnDisabled) Console.WriteLine("[tutorial] the end-turn button " + (endTurnDisabled ? "disabled by the tutorial (hidden; its key does nothing)" : "allowed again"));
            lastEndTurnDisabled = endTurnDisabled;

            Image fade = FadePanel.Instance != null ? FadePanel.Instance.GetComponent<Image>() : null;
            string screen = fade == null ? null : fade.color.a >= 1f ? "black" : fade.color.a <= 0f ? "clear" : lastScreen;
            if (screen != lastScreen && screen != null) Console.WriteLine("[screen] " + screen + (screen == "clear" ? " (the fade panel has faded out)" : ""));
            lastScreen = screen;
        }

        static List<string> Buttons(RectTransform _prompt)
        {
            var names = new List<string>();
            foreach (Button b in _prompt.GetComponentsInChildren<Button>()) if (b.interactable) names.Add("click " + b.name);
            return names;
        }
        #endregion
    }
}
