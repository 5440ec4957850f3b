using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Game.Mutagen;
using Game.UI;
using I2.Loc;
using Solnelix;
using SRF.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Example
{
    /// <summary>
    /// The UI's effects and helpers, as the scenes' editor wiring places them. Master: the scene's
    /// shimmer list (UIEffects, which the tutorial's Spit joins when it is unlocked again), the
    /// objectives' fade and flash (UIFadeEffect, UIFlashEffect on the HUD's objective list; each
    /// objective row fades in and out, ObjectsToFadeIn, and its status text turns green or red,
    /// TextColourChanger), the canvas camera (the rig's UICamera: CanvasCamera, CanvasCameraManager
    /// over the HUD canvas, AspectRatioBasedFOV, CopyToScreenRT), ChromAberFix, the system HUD's SRF
    /// text and retina scaler (SRText, SRRetinaScaler), and the win screen's mission title
    /// (DisplayCorrectMissionDetails). Level: the hologram fades in (FadeInHologram). Enemies: the
    /// Motivatio's model fades out as it leaves (FadeOutModel). Main menu: the fade and vortex scene
    /// transitions (FadeToColorTransition, VortexTransition: the mutagen menu's Back uses the vortex),
    /// the Credits button's glowing label (TextEffectsForButtonEvents), and on the credits a box
    /// (MultiOptionBox, MultiOptionBoxLayout, MultiOptionBoxButton) and Space, which fades back to the
    /// menu (KeyPressExit). Loading: a random load screen (LoadScreens), its tips (GenericUI) and a
    /// hint that names the player's colour (CallbackNotification). Mutagen menu: a slot's power-up
    /// animation and frame colour (PlayAnimationOnButtonClick, SetButtonImagesColours). The host
    /// prints `[ui]` lines for what these change that no other line shows.
    /// </summary>
    public static class UiEffectsScene
    {
        public const string FadeTransition = "FadeToColor", VortexType = "Vortex";
        static SceneTransition fade, vortex;

        #region Master
        public static void Master(Transform _managers)
        {
            Wire.Add<UIEffects>("UIEffects", _managers);
            Transform hud = GameObject.Find("HUD Canvas").transform;
            Transform objectives = hud.Find("Objectives");
            objectives.gameObject.AddComponent<UIFadeEffect>();
            GameObject flash = EngineLoop.NewPrefab("ObjectiveFlash");
            flash.AddComponent<RectTransform>();
            objectives.gameObject.AddComponent<UIFlashEffect>().Set("uiFlashEffectPrefab", flash);
            // The objective row: its text fades in when shown and out when UIFadeEffect sends FadeOut; its status changes colour.
            var prefab = (GameObject)typeof(ObjectiveText).GetField("objectiveUIObject", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(objectives.GetComponent<ObjectiveText>());
            Transform row = prefab.transform.Find("MainObjective");
            row.gameObject.AddComponent<ObjectsToFadeIn>().textsTMP.Add(row.Find("Text").GetComponent<TextMeshProUGUI>());
            row.Find("Status").gameObject.AddComponent<TextColourChanger>();

            // The rig's UI camera renders the canvases.
            Camera ui = GameObject.Find("UICamera").GetComponent<Camera>();
            ui.gameObject.SetActive(false);
            ui.gameObject.AddComponent<CanvasCamera>().Set("updateCamOnStart", true);
            ui.gameObject.AddComponent<AspectRatioBasedFOV>().Set("fov2Aspect", new AnimationCurve(new Keyframe(1.25f, 70f), new Keyframe(16f / 9f, 60f), new Keyframe(2.4f, 50f)));
            ui.gameObject.AddComponent<CopyToScreenRT>();
            ui.gameObject.SetActive(true);
            Wire.Add<CanvasCameraManager>("CanvasCameraManager", _managers).Set("canvases", new List<Canvas> { hud.GetComponent<Canvas>() });
            Watch(ui, "UI camera field of view", () => F(ui.fieldOfView));
            Watch(hud.GetComponent<Canvas>(), "HUD canvas camera", () => hud.GetComponent<Canvas>().worldCamera?.name);
            Wire.Add<ChromAberFix>("ChromAberFix", _managers);

            Transform system = GameObject.Find("SystemHUD").transform;
            system.gameObject.SetActive(false);
            var scaler = system.gameObject.AddComponent<CanvasScaler>();
            system.gameObject.AddComponent<SRRetinaScaler>();
            system.gameObject.SetActive(true);
            Wire.Add<SRText>("Text", system);
            Watch(scaler, "system HUD scale (" + F(Screen.dpi) + " dpi)", () => scaler.uiScaleMode + " x" + F(scaler.scaleFactor));

            // The win screen's title: the loaded mission's name, in two halves.
            Transform win = hud.Find("WinScreen/WinUI");
            var details = win.gameObject.AddComponent<DisplayCorrectMissionDetails>();
            details.missionImage = Wire.Add<Image>("MissionImage", win);
            details.tmpMissionTitle = Wire.Text("MissionTitle", win);
            details.Set("overflowMissionTitle", Wire.Text("MissionTitleOverflow", win));
            Watch(details, "win screen title size", () => details.tmpMissionTitle.text == "" ? null : F(details.tmpMissionTitle.fontSize));
        }
        #endregion

        #region Levels
        /// <summary>The test level's objective (fade, flash, status colour) and hologram.</summary>
        public static void Level(Transform _grid)
        {
            var objective = GameObject.Find("ReachTheExit").GetComponent<Objective>();
            objective.OnFinishedDisplaying.AddListener(() => UnityEngine.Object.FindObjectOfType<UIFlashEffect>().DoUIFlashEffect(objective));
            objective.OnObjectiveSuccess.AddListener(() => UnityEngine.Object.FindObjectOfType<UIFadeEffect>().FadeUIComplete(objective));
            objective.OnObjectiveSuccess.AddListener(() => Status(objective, Color.green));
            objective.OnObjectiveFail.AddListener(() => UnityEngine.Object.FindObjectOfType<UIFadeEffect>().FadeUIFail(objective));
            objective.OnObjectiveFail.AddListener(() => Status(objective, Color.red));
            Watch(objective, "objective row", () => objective.ui == null ? null : Shown(objective.ui.gameObject.activeInHierarchy ? objective.ui.transform.Find("Text").GetComponent<TextMeshProUGUI>().color.a : 0f));
            Watch(objective, "objective status colour", () => objective.ui == null ? null : Named(objective.ui.transform.Find("Status").GetComponent<TextMeshProUGUI>().color));
            Watch(objective, "objective flash", () => GameObject.Find("ObjectiveFlash(Clone)") != null ? "on" : "off");

            Transform hologram = GameObject.Find("Hologram")?.transform;
            if (hologram == null) return;
            var fadeIn = hologram.gameObject.AddComponent<FadeInHologram>();
            fadeIn.startColour = new Color(0f, 1f, 1f, 0f);
            fadeIn.endColor = new Color(0f, 1f, 1f, 0.6f);
            fadeIn.duration = 1f;
            Watch(fadeIn, "hologram", () => fadeIn.tempMat == null ? null : Shown(fadeIn.tempMat.GetColor("_Color").a / 0.6f));
        }

        static void Status(Objective _objective, Color _colour)
        {
            if (_objective.ui != null) _objective.ui.GetComponentInChildren<TextColourChanger>(true)?.SetColour(_colour);
        }

        /// <summary>The enemy room: the Motivatio's model fades out as it leaves the level.</summary>
        public static void Enemies(Entity _motivatio)
        {
            // Its model's body (a blank placeholder for the art), which the fade reads.
            var config = _motivatio.GetComponent<EntityAnimationConfig>();
            GameObject model = config.ModelGO != null ? config.ModelGO : config.ModelPrefab;
            Wire.Add<MeshRenderer>("Body", model.transform).material = new Material(Shader.Find("Standard")) { color = Color.white };
            var fadeOut = _motivatio.gameObject.AddComponent<FadeOutModel>();
            fadeOut.entity = _motivatio;
            _motivatio.Events.onExile.AddListener(fadeOut.FadeOut);
            Watch(fadeOut, "Motivatio's model", () => fadeOut.tempMaterial == null ? null : Shown(fadeOut.tempMaterial.GetColor("_Color").a));
        }

        /// <summary>The story level: Spit shimmers on the ability bar once it is unlocked again, until the lifeform's turn ends.</summary>
        public static void Tutorial(TutorialAction _unlocks, GameObject _spit, Entity _lifeform)
        {
            var spit = _spit.GetComponent<Game.Abilities.Ability>();
            _unlocks.onAllPromptsCloseOnce.AddListener(spit.StartShimmer);
            _lifeform.Events.onTurnEnd.AddListener(spit.StopShimmer);
            Watch(_lifeform, "Spit shimmers", () => UIEffects.Instance == null ? null : UIEffects.Instance.IsGameObjectShimmering(_spit).ToString());
        }
        #endregion

        #region Menus
        /// <summary>The transitions' prefabs, after the default one: a fade through black and a vortex.</summary>
        public static List<SceneTransition> Transitions(List<SceneTransition> _types)
        {
            if (fade == null)
            {
                GameObject go = EngineLoop.NewPrefab("FadeToColorTransition");
                var f = go.AddComponent<FadeToColorTransition>();
                f.type = FadeTransition;
                f.sortingOrder = 100;
                f.fadeInTime = f.fadeOutTime = 0.5f;
                fade = f;
                go = EngineLoop.NewPrefab("VortexTransition");
                var v = go.AddComponent<VortexTransition>();
                v.type = VortexType;
                v.vortex = Wire.Add<Vortex>("VortexCamera", go.transform);
                v.vortexInCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                v.vortexOutCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
                v.pulseStrength = 5f;
                v.pulseSpeed = 2f;
                vortex = v;
            }
            _types.Add(fade);
            _types.Add(vortex);
            return _types;
        }

        /// <summary>The main menu: the Credits button's label glows; the credits fade back to the menu (the menu loads again) at the scroll's end, on Back, on Space and from a box's button.</summary>
        public static void MainMenu(Transform _start, Transform _canvas)
        {
            Transform button = _start.Find("Credits");
            var label = button.GetComponentInChildren<TextMeshProUGUI>(true);
            var glow = button.gameObject.AddComponent<TextEffectsForButtonEvents>();
            glow.textMeshPro = label;
            glow.defaultAlphaValue = 0.6f;
            Watch(glow, "Credits label", () => !label.gameObject.activeInHierarchy ? null : "glow " + F(label.fontMaterial.GetFloat("_GlowPower")) + ", alpha " + F(label.fontMaterial.GetColor("_FaceColor").a));

            Transform credits = _canvas.Find("Credits");
            var toMenu = credits.gameObject.AddComponent<LoadSceneByName>();
            toMenu.sceneName = Scenes.MainMenu;
            toMenu.transitionType = FadeTransition;
            credits.gameObject.AddComponent<KeyPressExit>().loadSceneByName = toMenu;
            // The scroll's end and the Back button leave the same way, so the next visit rolls again.
            credits.GetComponent<AutoScroller>().onScrollComplete.AddListener(toMenu.LoadScene);
            credits.Find("CreditsBack").GetComponent<Button>().onClick.AddListener(toMenu.LoadScene);
            Box(credits, toMenu);
        }

        /// <summary>A box with a blurb and one button that leaves the credits.</summary>
        static void Box(Transform _credits, LoadSceneByName _toMenu)
        {
            GameObject layout = EngineLoop.NewPrefab("MultiOptionBoxLayout");
            layout.AddComponent<MultiOptionBoxLayout>().Set("buttonParent", Scenes.Make("Buttons", layout.transform))
                .Set("layoutBlurb", Wire.Text("Blurb", layout.transform)).Set("fillImage", Wire.Add<Image>("Fill", layout.transform))
                .Set("borderImage", Wire.Add<Image>("Border", layout.transform));
            GameObject button = EngineLoop.NewPrefab("MultiOptionBoxButton");
            var state = new MultiOptionBoxButtonData.PerStateData().Set("scale", Vector3.one).Set("textAlpha", 0.8f);
            button.AddComponent<MultiOptionBoxButton>().Set("button", button.AddComponent<Button>()).Set("buttonText", Wire.Text("Text", button.transform))
                .Set("fillImage", Wire.Add<Image>("Fill", button.transform)).Set("defaultButtonData", state)
                .Set("hoverLibrary", SoundScene.Library("menu_hover", 0.2f)).Set("clickLibrary", SoundScene.Library("menu_click", 0.2f))
                .Set("hoverButtonData", new MultiOptionBoxButtonData.PerStateData().Set("scale", Vector3.one * 1.1f).Set("textAlpha", 1f))
                .Set("clickButtonData", new MultiOptionBoxButtonData.PerStateData().Set("scale", Vector3.one * 0.9f).Set("textAlpha", 1f));
            var data = new MultiOptionBoxButtonData().Set("buttonText", "menus/credits/box_button").Set("onClick", new UnityEngine.Events.UnityEvent());
            data.OnClick.AddListener(_toMenu.LoadScene);
            GameObject box = Scenes.Make("CreditsBox", _credits);
            box.SetActive(false);
            box.AddComponent<MultiOptionBox>().Set("layoutPrefab", layout.GetComponent<MultiOptionBoxLayout>()).Set("buttonPrefab", button.GetComponent<MultiOptionBoxButton>())
                .Set("layoutData", new MultiOptionBoxLayoutData().Set("layoutBlurb", "menus/credits/box_blurb").Set("fillImage", new MultiOptionBoxLayoutData.ImageData()).Set("borderImage", new MultiOptionBoxLayoutData.ImageData()))
                .Set("boxButtons", new List<MultiOptionBoxButtonData> { data });
            box.SetActive(true);
        }

        /// <summary>The Loading scene: a load screen with its title and description, tips and a hint.</summary>
        public static void Loading()
        {
            Transform canvas = GameObject.Find("Loading Canvas").transform;
            var screens = Wire.Add<LoadScreens>("LoadScreen", canvas);
            screens.mainImage = Wire.Add<Image>("Image", screens.transform);
            screens.screenNameText = Wire.Text("ScreenName", screens.transform);
            screens.descriptionText = Wire.Text("Description", screens.transform);
            screens.loadScreens.Add(new LoadScreen
            {
                mainImage = new List<Sprite> { Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f)) },
                text = new List<LoadingText> { new LoadingText { screenName = "loading/screen/name", description = "loading/screen/description" } },
                screenNamesText = new List<string> { "Lab" },
                descriptionText = new List<string> { "" },
            });

            GameObject template = EngineLoop.NewPrefab("TipTemplate");
            template.AddComponent<RectTransform>();
            Wire.Text("Text", Scenes.Make("Title", template.transform).transform);
            Wire.Text("Text", Scenes.Make("Tip", template.transform).transform);
            var tips = Wire.Add<GenericUI>("Tips", canvas);
            tips.gameObject.AddComponent<RectTransform>();
            tips.Set("uiTemplate", template).Set("uiConfig", new List<GenericUI.GenericUIConfig>
            {
                new GenericUI.GenericUIConfig().Set("elementName", "Title").Set("elementText", "loading/tip/title"),
                new GenericUI.GenericUIConfig().Set("elementName", "Tip").Set("elementText", "loading/tip/text"),
            });

            var hint = Wire.Text("Hint", canvas);
            var localize = hint.gameObject.AddComponent<Localize>();
            localize.LocalizeEvent.AddListener(hint.gameObject.AddComponent<CallbackNotification>().OnModifyLocalization);
            localize.Term = "AOTE/loading/hint";
        }

        /// <summary>A mutagen slot: activating it plays its power-up animation and lights its frame.</summary>
        public static void MutagenSlot(MutagenUpgradeSlotUI _slot)
        {
            var animator = _slot.gameObject.AddComponent<Animator>();
            var controller = new RuntimeAnimatorController();
            controller.AddParameter("PowerUp", AnimatorControllerParameterType.Trigger);
            controller.AddState("Idle").AddTransition("PowerUp", "PowerUp");
            controller.AddState("PowerUp", new AnimationClip { name = "PowerUp", length = 0.5f }).exitTo = "Idle";
            animator.runtimeAnimatorController = controller;
            var play = _slot.gameObject.AddComponent<PlayAnimationOnButtonClick>();
            play.animationString = "PowerUp";
            play.animator = animator;
            play.mutagenUpgradeSlotUI = _slot;
            var colours = _slot.gameObject.AddComponent<SetButtonImagesColours>();
            colours.images = new List<Image> { _slot.GetComponent<Image>() };
            colours.defaultColor = Color.grey;
            colours.highlightColor = Color.green;
            UnityEngine.Events.UnityEvent activate = (UnityEngine.Events.UnityEvent)typeof(MutagenUpgradeSlotUI).GetField("onMutagenActivate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_slot);
            UnityEngine.Events.UnityEvent deactivate = (UnityEngine.Events.UnityEvent)typeof(MutagenUpgradeSlotUI).GetField("onMutagenDeactivate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_slot);
            activate.AddListener(play.PlayPowerUpAnimation);
            activate.AddListener(colours.HighlightImagesColor);
            deactivate.AddListener(colours.RevertImagesColor);
            string name = _slot.mutagenUpgradeSlot.upgrade.name;
            Watch(_slot, name + " slot", () => Named(colours.images[0].color) + (animator.GetCurrentAnimatorStateInfo(0).IsName("PowerUp") ? ", powering up" : ""));
        }
        #endregion

        #region Report
        static readonly List<(UnityEngine.Object owner, string label, Func<string> value)> watches = new List<(UnityEngine.Object, string, Func<string>)>();
        static readonly Dictionary<string, string> last = new Dictionary<string, string>();

        static void Watch(UnityEngine.Object _owner, string _label, Func<string> _value)
        {
            watches.Add((_owner, _label, _value));
            last.Remove(_label);
        }

        /// <summary>At the end of a frame: prints each watched value that changed; the fades and the scene transitions' overlay and twist.</summary>
        public static void Report()
        {
            watches.RemoveAll(w => w.owner == null);
            foreach (var w in watches)
            {
                string value = w.value();
                if (value == null || (last.TryGetValue(w.label, out string old) && old == value)) continue;
                last[w.label] = value;
                Console.WriteLine("[ui] " + w.label + ": " + value);
            }
            var overlay = UnityEngine.Object.FindObjectOfType<FadeToColorTransition>();
            Transition("fade overlay", overlay == null ? null : Shown(overlay.GetComponentInChildren<Image>(true).color.a));
            var twist = UnityEngine.Object.FindObjectOfType<VortexTransition>();
            Transition("vortex twist", twist == null ? null : (Mathf.RoundToInt(twist.vortex.angle / 25f) * 25).ToString(CultureInfo.InvariantCulture));
        }

        static void Transition(string _label, string _value)
        {
            last.TryGetValue(_label, out string old);
            if (_value == old) return;
            last[_label] = _value;
            if (_value != null) Console.WriteLine("[ui] " + _label + ": " + _value);
        }

        /// <summary>"shown" at (nearly) full alpha, "hidden" at (nearly) none, "fading" between (the game's fades stop a frame short of their end).</summary>
        static string Shown(float _alpha) { return _alpha >= 0.9f ? "shown" : _alpha <= 0.1f ? "hidden" : "fading"; }

        static string Named(Color _c)
        {
            if (_c == Color.green) return "green";
            if (_c == Color.red) return "red";
            if (_c == Color.grey) return "grey";
            return _c == Color.white ? "white" : null;
        }

        static string F(float _value) { return _value.ToString("0.##", CultureInfo.InvariantCulture); }
        #endregion
    }
}
