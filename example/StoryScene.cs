using System;
using System.Collections.Generic;
using GameCutscene.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The level's scripted story, as the editor wires it. In "Master": the cutscene camera, the
    /// cutscene overlay (skip text and pause overlay), the PA panel (Announcements with the PA
    /// man's portrait) and the dialogue file the DialogueSystem loads. In the story level
    /// ("Level_Story": the test level and its story): an opening cutscene that a game-start
    /// trigger queues (its timeline is an Animator state whose clip events reach Cutscene through
    /// CutsceneEvents: a camera focus on the guard, then an alarm light switched on), the PA's
    /// opening message (a PA event that the DialogueSystem answers with a pool of its dialogue
    /// file) and a tutorial prompt that shows once the cutscene has ended and closes with its Next
    /// button. The test level itself has none of this, so its turns start at once.
    /// </summary>
    public static class StoryScene
    {
        /// <summary>The story level's scene name (not a campaign mission: started with --level Level_Story).</summary>
        public const string Level = "Level_Story";
        public const string CutsceneName = "Intro";
        /// <summary>The timeline clip's length in seconds, and when its two events fire.</summary>
        public const float TimelineLength = 2f, FocusEventTime = 0.2f, AlarmEventTime = 1f;
        public const string OpeningLine = "Attention all staff: a specimen has breached containment on deck three.";
        public const string TutorialText = "Select the lifeform, then right-click a tile to move it. Reach the far end of the room.";

        /// <summary>
        /// The dialogue file, in the form DialogueSystem.Load reads: pools by category, each with
        /// variations of lines. A line whose actor is not "ActorN" is the PA's (PAMan is the PA man).
        /// Only the story level raises its category.
        /// </summary>
        public const string DialogueXml =
            "<dialogue>" +
            "<pool category=\"OpeningMessage\">" +
            "<variation title=\"opening\"><line actor=\"PAMan\">" + OpeningLine + "</line></variation>" +
            "</pool>" +
            "</dialogue>";

        #region Master
        /// <summary>The story pieces of "Master": cutscene camera and overlay, the PA panel, the dialogue file.</summary>
        public static void Master(Transform _managers)
        {
            // The cutscene camera sits with the other camera controllers and drives the look-at
            // camera; a focus point gives way to it while it follows a shot.
            GameObject camera = GameObject.Find("Main Camera");
            var cutsceneCam = camera.AddComponent<CutsceneCam>();
            cutsceneCam.inputController = camera.GetComponent<LookAtPointCam>();
            var focusCam = camera.GetComponent<FocusPointCam>();
            var overriding = (List<CameraControlBase>)typeof(FocusPointCam).GetField("overridingCams", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(focusCam);
            if (overriding == null) focusCam.Set("overridingCams", overriding = new List<CameraControlBase>());
            overriding.Add(cutsceneCam);

            Transform hud = GameObject.Find("HUD Canvas").transform;
            Overlay(hud);
            // Beside the pause menu's PA object, not in it: the pause menu hides that, which would stop the PA's typing loop for good.
            PAPanel(hud);
            TutorialScene.Master(hud.GetComponentInChildren<PauseMenu>(true)); // the pause menu's instructions
            ScriptScene.InstructionsScroll(hud.GetComponentInChildren<PauseMenu>(true)); // their scrollbar and its trigger

            _managers.GetComponentInChildren<DialogueSystem>().textAssets.Add(new TextAsset(DialogueXml) { name = "Dialogue_Story" });
            DialogueScene.Master(_managers);
            HudScene.Master(_managers); // ability tooltips' templates, the unit canvas's pieces
            CutsceneScene.Master(hud, _managers); // the black bars
        }

        /// <summary>What shows over a cutscene: the skip text (Space skips) and the pause overlay (Escape pauses).</summary>
        static void Overlay(Transform _hud)
        {
            GameObject overlay = Scenes.Make("CutsceneOverlay", _hud);
            Wire.Text("SkipText", overlay.transform).gameObject.AddComponent<SkipCutsceneText>();
            GameObject pause = Scenes.Make("CutscenePause", overlay.transform);
            pause.AddComponent<CutscenePauseOverlay>().Set("resumeText", Wire.Text("ResumeText", pause.transform));
            overlay.AddComponent<CutsceneOverlay>();
        }

        /// <summary>The PA panel: the typed text, where it slides to, and the PA man's portrait.</summary>
        static void PAPanel(Transform _parent)
        {
            GameObject panel = Scenes.Make("PAPanel", _parent);
            panel.AddComponent<PASystem>();
            var portrait = Wire.Add<Image>("PAManPortrait", panel.transform).gameObject.AddComponent<PAPersonality>();
            portrait.speakerID = "Pecker The PA Man";
            Wire.Add<Text>("SpeakerName", panel.transform).gameObject.AddComponent<SpeakerName>();
            var announcements = Wire.Text("PAText", panel.transform).gameObject.AddComponent<Announcements>();
            announcements.parentObject = panel;
            announcements.endTextTransform = Scenes.Make("PAShownAt", _parent).transform;
            announcements.endTextTransform.localPosition = new Vector3(0f, 100f, 0f);
        }
        #endregion

        #region Level
        /// <summary>The story level: the test level with its opening cutscene, PA message and tutorial prompt.</summary>
        public static void BuildLevel()
        {
            TestLevelScene.Build();
            Story();
        }

        static void Story()
        {
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();
            GameObject root = Scenes.Make("Story");
            Transform r = root.transform;
            Cutscene cutscene = MakeCutscene(r, guard, out AnimationClip clip);
            Game.Abilities.Ability shout = DialogueScene.Level(cutscene, guard); // the cutscene's talk, the guard's barks and shout
            HudScene.Level(GameObject.Find("Lifeform").GetComponent<Entity>(), guard, shout); // unit tooltips, Spit's cooldown, armour, the shout's buff
            IntroScene.Story(cutscene); // the scene camera is off while it plays

            // At game start: the cutscene is queued, the PA's opening message raised, and the
            // tutorial prompt added (it waits for the cutscene to end).
            var start = Wire.Add<GameStartTrigger>("OnGameStart", r);
            var play = Wire.Add<PlayCutsceneAction>("PlayIntro", r);
            play.cutsceneName = cutscene;
            start.onTriggered.AddListener(play.DoAction);
            var opening = Wire.Add<PAMessageAction>("OpeningMessage", r);
            opening.messageType = DialogueSystem.TriggerEvents.OpeningMessage;
            start.onTriggered.AddListener(opening.DoAction);
            var tutorial = Wire.Add<TutorialAction>("MoveTutorial", r);
            tutorial.text = TutorialText;
            tutorial.sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            tutorial.delay = 0.5f; // the cutscene has begun by then, and the prompt waits for its end
            tutorial.onPanelClosed = new Button.ButtonClickedEvent();
            tutorial.onAllPromptsCloseOnce = new Button.ButtonClickedEvent();
            tutorial.Set("statAPIKey", string.Empty);
            start.onTriggered.AddListener(tutorial.BeginPrompts);
            TutorialAction lastPrompt = TutorialScene.Level(r, start, tutorial); // queues it unless the tutorial mission is completed; the prompts after it
            CutsceneScene.Level(cutscene, clip, GameObject.Find("Lifeform").GetComponent<Entity>(), lastPrompt, r); // camera shot, highlight, sound; the crate's cutscene
        }

        /// <summary>
        /// The opening cutscene, with the guard as its actor: a timeline child (an Animator whose
        /// "Cutscene" state plays a clip of TimelineLength seconds, and CutsceneEvents, which the
        /// clip's events call), the focus point its first event pans to, and the alarm light its
        /// second event switches on.
        /// </summary>
        static Cutscene MakeCutscene(Transform _parent, Entity _guard, out AnimationClip _clip)
        {
            GameObject go = Scenes.Make("Cutscene_" + CutsceneName, _parent);
            var cutscene = go.AddComponent<Cutscene>();
            cutscene.Set("cutsceneName", CutsceneName).Set("actors", new List<Entity> { _guard })
                .Set("sceneObjects", new List<GameObject>()).Set("renderers", new List<Renderer>());

            var focus = Wire.Add<FocusPoint>("GuardFocus", go.transform);
            focus.Set("focusTargetTransform", _guard.transform).Set("panTime", 0.5f);

            GameObject alarm = Scenes.Make("AlarmLight", go.transform, typeof(Light));
            alarm.SetActive(false);

            var clip = _clip = new AnimationClip { name = "Intro", length = TimelineLength };
            clip.AddEvent(new AnimationEvent { time = FocusEventTime, functionName = "SetFocusPoint", stringParameter = "GuardFocus" });
            clip.AddEvent(new AnimationEvent { time = AlarmEventTime, functionName = "EnableGameObject", stringParameter = "AlarmLight" });
            Timeline(go.transform, clip);
            return cutscene;
        }

        /// <summary>The cutscene's timeline: an animator that plays _clip in its "Cutscene" state, whose events CutsceneEvents forwards.</summary>
        internal static void Timeline(Transform _cutscene, AnimationClip _clip)
        {
            var controller = new RuntimeAnimatorController();
            controller.AddState("Idle");
            controller.AddState("Cutscene", _clip);
            GameObject timeline = Scenes.Make("Timeline", _cutscene);
            timeline.AddComponent<Animator>().runtimeAnimatorController = controller;
            timeline.AddComponent<CutsceneEvents>();
        }
        #endregion

        #region Report
        static Cutscene lastCutscene;
        static bool lastSkipping;
        static MessageCommand lastPA;
        static TutorialAction lastPrompt;
        static readonly Dictionary<GameObject, bool> lastActive = new Dictionary<GameObject, bool>();

        /// <summary>
        /// At the end of a frame: prints the cutscene starting, skipping and ending, the objects its
        /// events switch on (CameraCommands prints the camera's focus), with the HUD's end-turn
        /// button, PA messages as they start, and the tutorial prompt showing and closing.
        /// </summary>
        public static void Report()
        {
            // Found, not read through Instance, which would make a manager of its own.
            var manager = UnityEngine.Object.FindObjectOfType<CutsceneManager>();
            Cutscene playing = manager != null ? manager.Current : null;
            if (playing != lastCutscene)
            {
                if (lastCutscene != null) Console.WriteLine("[cutscene] " + lastCutscene.CutsceneName + " ended (" + EndTurnButton() + ")");
                if (playing != null) Console.WriteLine("[cutscene] " + playing.CutsceneName + " plays (key " + Key() + " skips it; " + EndTurnButton() + ")");
                lastCutscene = playing;
                lastSkipping = false;
            }
            if (playing != null && playing.Skipping != lastSkipping)
            {
                lastSkipping = playing.Skipping;
                if (lastSkipping) Console.WriteLine("[cutscene] " + playing.CutsceneName + " skipping: fast-forwarding to its end");
            }
            if (manager != null)
            {
                foreach (Cutscene cutscene in manager.AllLevelCutscenes)
                {
                    if (cutscene == null) continue;
                    foreach (Transform child in cutscene.GetComponentsInChildren<Transform>(true))
                    {
                        if (child == cutscene.transform) continue;
                        bool active = child.gameObject.activeSelf;
                        if (lastActive.TryGetValue(child.gameObject, out bool was) && was != active)
                            Console.WriteLine("[cutscene] " + cutscene.CutsceneName + ": " + child.name + (active ? " switched on" : " switched off"));
                        lastActive[child.gameObject] = active;
                    }
                }
            }
            foreach (GameObject gone in new List<GameObject>(lastActive.Keys).FindAll(g => g == null)) lastActive.Remove(gone);

            MessageCommand pa = Announcements.Instance != null && Announcements.Instance.PAMessageList.Count > 0 ? Announcements.Instance.PAMessageList[0] : null;
            if (pa != lastPA)
            {
                if (pa != null) Console.WriteLine("[PA] " + pa.actorName + ": " + (LocaliseUtil.GetTerm(pa.data) ?? pa.data));
                lastPA = pa;
            }

            TutorialAction prompt = Tutorial.Instance != null ? Tutorial.Instance.Current : null;
            if (prompt != lastPrompt)
            {
                if (prompt != null && prompt.prompt == null) Console.WriteLine("[tutorial] " + prompt.text + " (click Next to close it)"); // TutorialScene prints prompts with their own layout
                else if (prompt == null && lastPrompt is object) Console.WriteLine("[tutorial] prompt closed");
                lastPrompt = prompt;
            }
        }

        static string EndTurnButton()
        {
            HandleScreenOverlays overlays = UnityEngine.Object.FindObjectOfType<HandleScreenOverlays>();
            return "the HUD's end-turn button " + (overlays != null && overlays.IsEndTurnButtonActive ? "shown" : "hidden");
        }

        /// <summary>The key that skips a cutscene (the skip text's).</summary>
        public static KeyCode Key()
        {
            return SkipCutsceneText.Instance != null ? SkipCutsceneText.Instance.SkipButton : KeyCode.Space;
        }
        #endregion
    }
}
