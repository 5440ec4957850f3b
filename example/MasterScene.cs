/*
 * Builds the game's Master scene in code: a root object named Managers that holds the manager
 * components, the prefabs that units, actions and tiles instantiate, the camera rig, and the HUD
 * with its pause menu and turn overlays. Persistent makes the objects that outlive scenes by
 * calling other scene builders in a set order. Build makes the scene in order. It adds the
 * managers first, fills each component's fields by direct assignment or chained Set calls, then
 * hands parts of the work to the other scene classes. It ends with SaveLoadScene.InstanceCache,
 * which bakes hashes of everything made before it. The private helpers each fill one component or
 * panel and hand it back to Build or Hud.
 */
using Game;
using UnityEngine;

namespace Example
{
    /// <summary>The "Master" scene: the managers every level reads through their Instance.</summary>
    public static class MasterScene
    {
        /// <summary>The objects that outlive scenes (the campaign, bindings), made once.</summary>
        public static void Persistent()
        {
            // The main menu makes the campaign; a level started directly makes it here.
            MainMenuScene.Campaign();
            // Each call makes one persistent group through its scene class. OptionsScene.Handlers
            // must stay last, for the reason its own comment gives.
            AchievementScene.Singletons();
            MutagenScene.Manager();
            MissionProgressScene.PlayTimer();
            OptionsScene.Handlers(); // before the rig, so the rig's LoadOptions (over the main camera) starts after theirs (no camera)
        }

        /// <summary>
        /// Every manager is parented under the Managers root. The rig and the HUD Canvas are made
        /// at scene root by CameraRig and Hud. The later scene builders are called after both
        /// exist, and some of them look the HUD up by name.
        /// </summary>
        public static void Build()
        {
            // The root whose transform t parents each manager and each helper's objects below.
            var managers = Scenes.Make("Managers");
            Transform t = managers.transform;
            // The managers that make themselves on first use come first, so the scene's own copies
            // wake before anything asks for them (a made one would land in the Loading scene).
            Scenes.Make("InitialisationManager", t, typeof(InitialisationManager));
            // Each Scenes.Make call here names one object and gives it one manager component of
            // that type.
            Scenes.Make("LifeformManager", t, typeof(LifeformManager));
            Scenes.Make("GlobalEventsManager", t, typeof(GlobalEventsManager));
            Scenes.Make("GameStateManager", t, typeof(GameStateManager));
            Scenes.Make("TurnManager", t, typeof(TurnManager));
            Scenes.Make("FogOfWarManager", t, typeof(FogOfWarManager));
            Scenes.Make("TimeManager", t, typeof(TimeManager));
            Scenes.Make("PlayerBindings", t, typeof(PlayerBindings));
            Scenes.Make("Reactions", t, typeof(Reactions));
            Scenes.Make("CutsceneManager", t, typeof(CutsceneManager));
            Scenes.Make("PassiveEffectManager", t, typeof(PassiveEffectManager));
            // The panel is made as the tutorial's child and stored in tutorial.parent before the
            // chained Set calls. The prompt, text and Next button all hang under that panel, not
            // under the tutorial itself.
            var tutorial = Wire.Add<Tutorial>("Tutorial", t);
            tutorial.parent = Scenes.Make("TutorialPanel", tutorial.transform);
            tutorial.Set("prompt", Wire.Add<UnityEngine.UI.Image>("Prompt", tutorial.parent.transform))
                .Set("text", Wire.Add<UnityEngine.UI.Text>("Text", tutorial.parent.transform))
                .Set("nextButton", Wire.Button("Next", tutorial.parent.transform));
            // The SFX manager is made and handed its mixer in one statement; the component itself
            // is not kept.
            Wire.Add<SFXAudioManager>("SFXAudioManager", t).audioMixer = Wire.Mixer();
            // The investigate marker is a prefab: a root holding InvestigateTile, with a child
            // sprite. The Prefabs component below stores it, so units can instantiate it later.
            GameObject investigateTile = EngineLoop.NewPrefab("InvestigateTile");
            Wire.Add<SpriteRenderer>("Sprite", investigateTile.transform); // the marker InvestigateTileController tints
            investigateTile.AddComponent<InvestigateTile>(); // logs the marker it is on
            // The investigateTile prefab must be fully built by this point, since only the
            // finished GameObject is stored.
            Wire.Add<Prefabs>("Prefabs", t).investigateTilePrefab = investigateTile;
            Scenes.Make("LevelDataManager", t, typeof(LevelDataManager));
            Scenes.Make("PathPrediction", t, typeof(PathPrediction));
            Scenes.Make("HearingSystem", t, typeof(HearingSystem));
            // SenseScene is passed t, so its objects sit under Managers like the rest.
            SenseScene.Master(t); // the vision cones' colours
            TileHighlights(t);
            UnitPrefabs(Wire.Add<DefaultPrefabs>("DefaultPrefabs", t));
            Actions(Wire.Add<DefaultActions>("DefaultActions", t));
            // Without this EventSystem, MenuCommands.Click finds EventSystem.current null and
            // reports that the click goes nowhere.
            Scenes.Make("EventSystem", t, typeof(UnityEngine.EventSystems.EventSystem));
            Scenes.Make("EffectInstanceManager", t, typeof(EffectInstanceManager));
            // The text assets list starts empty rather than null.
            Wire.Add<DialogueSystem>("DialogueSystem", t).textAssets = new System.Collections.Generic.List<TextAsset>();
            // The rig and the HUD are made at scene root, not under t. The builders below that
            // take no transform place their objects themselves.
            CameraRig();
            Hud();
            UnitKit.Managers(t);
            CombatScene.Master(t); // the group attack's panel and marker, CancelMovement
            GrowthScene.Master(t);
            MissionScene.Master(t);
            CheckpointScene.Master(); // the lose screen's Last Checkpoint button
            StoryScene.Master(t); // cutscene camera and overlay, PA panel, dialogue file
            SoundScene.Master(t); // the music manager, the objectives' sounds
            VRScene.Master(); // the VR cameras, seat and hands, the VR pause menu
            CameraExtrasScene.Master(); // the level bounds' limiter, the camera shake
            // GameObject.Find looks the HUD up by name, so this line and the next must stay after
            // Hud(), which makes the object named HUD.
            PropsScene.Master(GameObject.Find("HUD").transform); // the mission title that fades out
            LevelHelpersScene.Master(GameObject.Find("HUD").transform); // the lifeform stats texts
            UiEffectsScene.Master(t); // the UI effects, the canvas camera, the win screen's mission title
            VisualsScene.Master(t); // unit canvases facing the camera, faction icon, attack underline, the LOS camera's copy, Shift's highlight
            SaveLoadScene.InstanceCache("MI_"); // last: bakes the hashes of the objects above
        }

        /// <summary>The prefabs every unit instantiates: speech bubble, world canvas, markers, vision cone.</summary>
        static void UnitPrefabs(DefaultPrefabs _prefabs)
        {
            // The bubble root holds SpeechBubbles. Its Bubble child carries a UI Text, an Image
            // and a TMP text side by side, so whichever one SpeechBubbles uses is present.
            GameObject bubble = EngineLoop.NewPrefab("SpeechBubble");
            var speech = bubble.AddComponent<SpeechBubbles>();
            speech.child = Scenes.Make("Bubble", bubble.transform);
            speech.bubbleText = Wire.Add<UnityEngine.UI.Text>("Text", speech.child.transform);
            speech.bubbleImage = Wire.Add<UnityEngine.UI.Image>("Image", speech.child.transform);
            speech.tmpText = Wire.Add<TMPro.TextMeshProUGUI>("TMP", speech.child.transform);
            _prefabs.speechBubble = bubble;

            // The world canvas prefab has a Canvas on its root. UIParent holds the CanvasGroup,
            // the AP counter and the stats bar.
            GameObject canvas = EngineLoop.NewPrefab("UnitWorldCanvas");
            canvas.AddComponent<Canvas>();
            var ui = Wire.Add<LifeformUIParentWorldCanvas>("UIParent", canvas.transform);
            ui.canvasGroup = ui.gameObject.AddComponent<CanvasGroup>();
            // The APValue text is a sibling of APCounter under UIParent, not its child. The
            // APValueText component on it is what lands in apValueTest.
            Wire.Add<APCounter>("APCounter", ui.transform).apValueTest = Wire.Add<TMPro.TextMeshProUGUI>("APValue", ui.transform).gameObject.AddComponent<APValueText>();
            // The stats bar gets three Text children, one each for health, armour and attack.
            ui.statsBar = Wire.Add<DisplayLifeformStatsBar>("Stats", ui.transform);
            ui.statsBar.healthCounterText = Wire.Add<UnityEngine.UI.Text>("Health", ui.statsBar.transform);
            ui.statsBar.armourCounterText = Wire.Add<UnityEngine.UI.Text>("Armour", ui.statsBar.transform);
            ui.statsBar.attackCounterText = Wire.Add<UnityEngine.UI.Text>("Attack", ui.statsBar.transform);
            _prefabs.unitWorldspaceCanvas = canvas;

            // These three prefabs start bare. Only floatyText gets components here: a FloatyText
            // with an icon image and a text child.
            _prefabs.groupAttackTile = EngineLoop.NewPrefab("GroupAttackTile");
            _prefabs.overwatchTile = EngineLoop.NewPrefab("OverwatchTile");
            _prefabs.floatyText = EngineLoop.NewPrefab("FloatyText");
            _prefabs.floatyText.AddComponent<FloatyText>().Set("image", Wire.Add<UnityEngine.UI.Image>("Icon", _prefabs.floatyText.transform))
                .Set("textTMP", Wire.Text("Text", _prefabs.floatyText.transform));
            // The vision cone carries a Camera and a LOSSource on the same object.
            GameObject cone = EngineLoop.NewPrefab("VisionCone");
            cone.AddComponent<Camera>();
            cone.AddComponent<LOS.LOSSource>();
            _prefabs.visionCone = cone;
            GameObject hiding = EngineLoop.NewPrefab("HidingUI");
            // The hiding UI's own root Canvas is what goes into uiCanvas. The portrait and AP text
            // are children of that root.
            hiding.AddComponent<HidingSpotUI>().Set("uiCanvas", hiding.AddComponent<Canvas>())
                .Set("entityPortraitImage", Wire.Add<UnityEngine.UI.Image>("Portrait", hiding.transform))
                .Set("apText", Wire.Add<TMPro.TextMeshProUGUI>("AP", hiding.transform));
            _prefabs.hidingUI = hiding;
            // investigateController stores the InvestigateTileController component, not its
            // GameObject.
            _prefabs.investigateController = EngineLoop.NewPrefab("InvestigateTiles").AddComponent<InvestigateTileController>();
        }

        /// <summary>The move, range and area highlights: one tileset whose single config fits every neighbour pattern.</summary>
        static void TileHighlights(Transform _parent)
        {
            // One tileset and one tile prefab with a sprite child serve all highlights.
            var tileset = Wire.Add<WangTileset>("HighlightTileset", _parent);
            tileset.tilePrefab = EngineLoop.NewPrefab("HighlightTile");
            Wire.Add<SpriteRenderer>("Sprite", tileset.tilePrefab.transform);
            var config = new WangConfig();
            // The loop adds 0 through 255, so a lookup of any index in that range finds this
            // single config.
            for (int i = 0; i < 256; i++) config.indices.Add(i);
            tileset.wangTiles.Add(config);
            GameObject crosshair = EngineLoop.NewPrefab("WorldCrosshair");
            crosshair.AddComponent<WorldCrosshair>().Set("highlightedGO", Scenes.Make("Highlighted", crosshair.transform));
            var player = Scenes.Make("TileHighlightPlayer", _parent);
            // The player is made inactive before TileHighlightPlayer is added. Unity then holds
            // back the component's Awake and OnEnable until SetActive(true) below, which runs
            // after its tilesets and crosshair are assigned.
            player.SetActive(false);
            var highlights = player.AddComponent<TileHighlightPlayer>();
            // The move, range and area-of-effect highlights share the one tileset.
            highlights.moveAreaTileset = highlights.rangeAreaTileset = highlights.aoeAreaTileset = tileset;
            highlights.worldCrosshairPrefab = crosshair;
            player.SetActive(true);
        }

        /// <summary>The action prefabs that DefaultActions hands out: one action component each.</summary>
        static void Actions(DefaultActions _actions)
        {
            // Each action field gets its own prefab from Action<T>, with exactly one action
            // component on it.
            _actions.move = Action<Game.Actions.MoveAction>("Move");
            _actions.attack = Action<Game.Actions.Attack>("Attack");
            _actions.enterHidingSpot = Action<Game.Actions.EnterHidingSpot>("EnterHidingSpot");
            _actions.exitHidingSpot = Action<Game.Actions.ExitHidingSpot>("ExitHidingSpot");
            _actions.enterVent = Action<Game.Actions.EnterVent>("EnterVent");
            _actions.investigate = Action<Game.Actions.EntityInvestigateAction>("Investigate");
            _actions.flee = Action<Game.Actions.EntityFleeAction>("Flee");
            // This field holds the component rather than the prefab, so it is fetched back off the
            // GameObject that Action<T> returns.
            _actions.maintenanceAction = Action<Game.Actions.EntityMaintenanceAction>("Maintenance").GetComponent<Game.Actions.EntityMaintenanceAction>();
            _actions.maintenanceAction.isPersistent = true; // one instance a unit: it counts the turns of work left
            _actions.patrolAction = Action<Game.Actions.EntityPatrolAction>("Patrol");
            // The group attack proxy reuses the Attack component on a separate prefab of its own.
            _actions.groupAttackProxy = Action<Game.Actions.Attack>("GroupAttackProxy");
        }

        /// <summary>
        /// Makes a prefab with the given name, adds one T, and returns the GameObject; callers that
        /// need the component must fetch it back.
        /// </summary>
        static GameObject Action<T>(string _name) where T : Component
        {
            GameObject prefab = EngineLoop.NewPrefab(_name);
            prefab.AddComponent<T>();
            return prefab;
        }

        static void CameraRig()
        {
            // The rig has no parent, so it sits at scene root beside Managers.
            var manager = Wire.Add<CameraManager>("CameraRig");
            var camera = Wire.Add<Camera>("Main Camera", manager.transform);
            camera.tag = "MainCamera";
            // The camera starts 10 up and 6 back from the origin, looking at it. The same (0, 10,
            // -6) is given below as LookAtPointCam's offset.
            camera.transform.position = new Vector3(0f, 10f, -6f);
            camera.transform.LookAt(Vector3.zero);
            manager.mainPosition = camera.transform;
            // One camera fills the main, UI and world-overlay roles. The audio listener is a
            // separate child of the rig.
            manager.Set("mainCamera", camera).Set("uiCamera", camera).Set("uiWorldOverlayCamera", camera)
                .Set("audioListener", Wire.Add<AudioListener>("AudioListener", manager.transform).transform);
            GameObject go = camera.gameObject;
            var finder = go.AddComponent<Solnelix.FindInteractableObjects>();
            // ~0 has every bit set, so both masks take in all layers.
            finder.mask = finder.uiMask = ~0;
            var vr = go.AddComponent<VRManager>();
            // VR's main, line-of-sight and UI cameras are all this same camera.
            vr.mainCam = vr.LOSCam = vr.UICam = camera;
            vr.vrCamControl = go.AddComponent<VRCameraControl>();
            vr.vrReticule = Scenes.Make("VRReticule", manager.transform);
            var look = go.AddComponent<LookAtPointCam>();
            // The look-at point is a child of the rig, not of the camera.
            look.tempLookAtPosition = Scenes.Make("LookAtPoint", manager.transform).transform;
            look.offset = new Vector3(0f, 10f, -6f);
            look.zoomBounds = new Vector2(6f, 12f);
            look.rotationOffset = new Vector2(60f, 0f);
            // PlayerInput is handed look after its offset, zoom bounds and rotation are set.
            CameraScene.PlayerInput(go, look);
            // The cycling and tracking cameras share this single LookAtPointCam.
            go.AddComponent<CycleUnitsCam>().lookAtPointCam = look;
            go.AddComponent<FocusPointCam>();
            go.AddComponent<TrackingCam>().lookAtPointCam = look;
            CameraScene.Controllers(go);
            GfxScene.Rig(manager, camera); // the image effects the graphics options set, and LoadOptions
            DebugScene.Rig(manager, camera); // the debug camera, UI and line-of-sight cameras, system HUD that the debug panel switches
        }

        static GameObject UpgradeButtonPrefab()
        {
            // The upgrade button prefab carries BiomassUpgradeButton, a UI Button and a Tooltip on
            // its root. Its images and cost text are children.
            GameObject prefab = EngineLoop.NewPrefab("UpgradeButton");
            var button = prefab.AddComponent<BiomassUpgradeButton>();
            prefab.AddComponent<UnityEngine.UI.Button>();
            prefab.AddComponent<Tooltip>();
            // Each prefab builds its own grayscale Material from the shader found by name.
            button.grayScaleMaterial = new Material(Shader.Find("Custom/GrayScale"));
            button.upgradeImage = Wire.Add<UnityEngine.UI.Image>("Upgrade", prefab.transform);
            button.biomassImage = Wire.Add<UnityEngine.UI.Image>("Biomass", prefab.transform);
            button.biomassCostText = Wire.Add<TMPro.TextMeshProUGUI>("Cost", prefab.transform);
            return prefab;
        }

        /// <summary>A button of the ability bar, with the parts EntityAbilityButton reads.</summary>
        static GameObject AbilityButtonPrefab()
        {
            // The order matters here: the Canvas goes on before the children are added.
            GameObject prefab = EngineLoop.NewPrefab("AbilityButton");
            prefab.AddComponent<Canvas>(); // first: the Canvas makes the Transform a RectTransform
            Transform p = prefab.transform;
            var button = prefab.AddComponent<EntityAbilityButton>();
            // Cooldown is made before the Set chain so its transform can parent the cooldown text.
            var cooldown = Scenes.Make("Cooldown", p);
            var mainButton = Wire.Add<UnityEngine.UI.Button>("Button", p);
            // A Button added this way has no Image of its own, so one is added on the same object
            // and set as its image.
            mainButton.image = mainButton.gameObject.AddComponent<UnityEngine.UI.Image>(); // the button's target graphic
            button.Set("grayScaleMaterial", new Material(Shader.Find("Custom/GrayScale")))
                .Set("mainButton", mainButton)
                .Set("abilityImage", Wire.Add<UnityEngine.UI.Image>("Icon", p))
                .Set("abilityNumberText", Wire.Add<TMPro.TextMeshProUGUI>("Number", p))
                .Set("cooldownGO", cooldown)
                .Set("cooldownText", Wire.Add<TMPro.TextMeshProUGUI>("CooldownText", cooldown.transform))
                .Set("highlightImage", Wire.Add<UnityEngine.UI.Image>("Highlight", p))
                .Set("dragTransform", Wire.Add<RectTransform>("Drag", p))
                .Set("tooltip", prefab.AddComponent<Tooltip>())
                .Set("shimmerEffect", Scenes.Make("Shimmer", p));
            return prefab;
        }

        /// <summary>
        /// The node prefab is made as a standalone prefab, outside the grid. Only the Nodes child,
        /// where nodes go, sits under the grid.
        /// </summary>
        static PassiveAbilityGrid PassiveGrid(Transform _canvas)
        {
            var grid = Wire.Add<PassiveAbilityGrid>("PassiveGrid", _canvas);
            GameObject node = EngineLoop.NewPrefab("PassiveNode");
            node.AddComponent<PassiveAbilityNode>()
                .Set("abilityImage", Wire.Add<UnityEngine.UI.Image>("Icon", node.transform))
                .Set("tooltip", node.AddComponent<Tooltip>())
                .Set("overlayObject", Wire.Add<CanvasGroup>("Overlay", node.transform))
                .Set("cooldownText", Wire.Add<TMPro.TextMeshProUGUI>("Cooldown", node.transform));
            // The grid is given the PassiveAbilityNode component itself, fetched off the node
            // prefab.
            grid.Set("passiveNodePrefab", node.GetComponent<PassiveAbilityNode>()).Set("nodeParent", Scenes.Make("Nodes", grid.transform));
            return grid;
        }

        static void Hud()
        {
            // The HUD Canvas is made at scene root. Everything below hangs off its transform c.
            var canvas = Wire.Add<Canvas>("HUD Canvas");
            Transform c = canvas.transform;
            // This object's name, HUD, is what Build later passes to GameObject.Find.
            var hud = Wire.Add<HUD>("HUD", c);
            hud.gameObject.AddComponent<Canvas>(); // the canvas HideUI / ShowUI switch
            // The ability bar is a sibling of HUD under the canvas, not its child. The unit card
            // gets the same bar below.
            hud.abilityBar = Wire.Add<AbilityBar>("AbilityBar", c);
            hud.abilityBar.Set("entityButtonPrefab", AbilityButtonPrefab())
                .Set("layoutGroup", hud.abilityBar.gameObject.AddComponent<UnityEngine.UI.GridLayoutGroup>())
                .Set("passiveGrid", PassiveGrid(c));
            // The unit card sits inside UnitCardPanel. It is that panel, read back as the card's
            // parent, that pause.unitCard stores.
            hud.unitCard = Wire.Add<UnitCardTemplate>("UnitCard", Scenes.Make("UnitCardPanel", c).transform); // the panel the pause menu hides
            hud.unitCard.upgradeButtonPrefab = UpgradeButtonPrefab();
            hud.unitCard.Set("abilityBar", hud.abilityBar);
            hud.unitCard.upgradesUI = Wire.Add<RectTransform>("Upgrades", hud.unitCard.transform);
            hud.unitCard.upgradeButtonsUIParent = Wire.Add<RectTransform>("UpgradeButtons", hud.unitCard.upgradesUI);
            hud.unitCard.displaySprite = Wire.Add<UnityEngine.UI.Image>("Portrait", hud.unitCard.transform);
            hud.unitCard.nameText = Wire.Add<TMPro.TextMeshProUGUI>("Name", hud.unitCard.transform);
            Wire.Add<UnityEngine.UI.Image>("FadePanel", c).gameObject.AddComponent<FadePanel>();
            var pause = Wire.Add<PauseMenu>("PauseMenu", c);
            pause.ui = Scenes.Make("PauseUI", pause.transform);
            pause.paParent = Scenes.Make("PA", pause.transform);
            pause.unitCard = hud.unitCard.transform.parent.gameObject;
            // The menu button goes on the canvas directly, outside the pause menu's object.
            pause.menuButton = Scenes.Make("MenuButton", c);
            pause.Set("saveButton", Wire.Button("Save", pause.ui.transform));
            // Called after saveButton is set, so SaveLoadScene.PauseMenu receives a pause menu
            // that already holds it.
            SaveLoadScene.PauseMenu(pause);
            // The editor's button wiring: the menu button opens the pause menu, Resume closes it,
            // Restart and Quit run the game's RestartAndQuitButtons.
            var menuButton = pause.menuButton.AddComponent<UnityEngine.UI.Button>();
            // Listeners added in code, so these clicks work without editor wiring.
            menuButton.onClick.AddListener(pause.Enable);
            pause.menuButton.AddComponent<PauseMenuButton>();
            UnityEngine.UI.Button resume = Wire.Button("Resume", pause.ui.transform);
            resume.onClick.AddListener(pause.Disable);
            PauseScene.Build(menuButton, resume); // they pause and resume the game (TimeManager); the pause key presses Resume
            // RestartAndQuitButtons sits on the pause UI. The Restart and Quit buttons made next
            // call its two handlers.
            var restartAndQuit = pause.ui.AddComponent<RestartAndQuitButtons>();
            Wire.Button("Restart", pause.ui.transform).onClick.AddListener(restartAndQuit.OnRestartButtonClicked);
            Wire.Button("Quit", pause.ui.transform).onClick.AddListener(restartAndQuit.OnQuitButtonClicked);
            // The pause UI is passed as both transforms, with null as the third argument.
            OptionsScene.Build(pause.ui.transform, pause.ui.transform, null);
            StatsScene.Quit(pause.ui.transform); // the Quit button's analytics event
            TurnOverlays(c);
            SpeedScene.Hud(c); // the game speed control
        }

        /// <summary>The end-turn button (the first of the player's controls) and the turn banners.</summary>
        static void TurnOverlays(Transform _canvas)
        {
            // The overlays object parents the banners, fade and calculating UI. The end-turn
            // button goes on the canvas itself.
            var overlays = Wire.Add<HandleScreenOverlays>("TurnOverlays", _canvas);
            Transform o = overlays.transform;
            UnityEngine.UI.Button endTurn = Wire.Button("EndTurn", _canvas);
            // TurnManager.Instance is read at click time, not at build time, so the click reaches
            // whichever instance exists then.
            endTurn.onClick.AddListener(() => TurnManager.Instance.OnButtonPress());
            // The end-turn button is the list's only entry.
            overlays.swarmerUIObjects = new System.Collections.Generic.List<GameObject> { endTurn.gameObject };
            overlays.swarmTurnRect = Banner("SwarmTurn", o);
            overlays.humanTurnRect = Banner("HumanTurn", o);
            overlays.humanTurnBackgroundTop = Banner("HumanTurnTop", o);
            overlays.humanTurnBackgroundBottom = Banner("HumanTurnBottom", o);
            // The fade images and the calculating-moves UI also hang under the overlays object.
            overlays.fadeImages = Wire.Add<FadeInOutImages>("Fade", o);
            var calculating = Wire.Add<CalculatingMovesUI>("CalculatingMoves", o);
            calculating.ui = Scenes.Make("CalculatingUI", calculating.transform);
            calculating.text = Wire.Add<UnityEngine.UI.Text>("Text", calculating.ui.transform);
            calculating.message = "Calculating moves...";
        }

        /// <summary>
        /// Every banner gets the same timing: displaySpeed 2 and displayTime 1.
        /// </summary>
        static DisplayRectStruct Banner(string _name, Transform _parent)
        {
            return new DisplayRectStruct { rect = Wire.Add<RectTransform>(_name, _parent), displaySpeed = 2, displayTime = 1 };
        }
    }
}
