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
            if (Object.FindObjectOfType<CampaignProgress>() != null) return;
            var campaign = Scenes.Make("Campaign");
            campaign.AddComponent<CampaignProgress>();
            Object.DontDestroyOnLoad(campaign);
        }

        public static void Build()
        {
            var managers = Scenes.Make("Managers");
            Transform t = managers.transform;
            Scenes.Make("GameStateManager", t, typeof(GameStateManager));
            Scenes.Make("TurnManager", t, typeof(TurnManager));
            Scenes.Make("LifeformManager", t, typeof(LifeformManager));
            Scenes.Make("FogOfWarManager", t, typeof(FogOfWarManager));
            Scenes.Make("TimeManager", t, typeof(TimeManager));
            Scenes.Make("PlayerBindings", t, typeof(PlayerBindings));
            Scenes.Make("Reactions", t, typeof(Reactions));
            Scenes.Make("CutsceneManager", t, typeof(CutsceneManager));
            Scenes.Make("PassiveEffectManager", t, typeof(PassiveEffectManager));
            var tutorial = Wire.Add<Tutorial>("Tutorial", t);
            tutorial.parent = Scenes.Make("TutorialPanel", tutorial.transform);
            tutorial.Set("prompt", Wire.Add<UnityEngine.UI.Image>("Prompt", tutorial.parent.transform))
                .Set("text", Wire.Add<UnityEngine.UI.Text>("Text", tutorial.parent.transform))
                .Set("nextButton", Wire.Button("Next", tutorial.parent.transform));
            Wire.Add<SFXAudioManager>("SFXAudioManager", t).audioMixer = Wire.Mixer();
            Scenes.Make("HandleScreenOverlays", t, typeof(HandleScreenOverlays));
            Scenes.Make("Prefabs", t, typeof(Prefabs), typeof(DefaultPrefabs), typeof(DefaultActions));
            Scenes.Make("EventSystem", t, typeof(UnityEngine.EventSystems.EventSystem));
            Scenes.Make("EffectInstanceManager", t, typeof(EffectInstanceManager));
            Scenes.Make("DialogueSystem", t, typeof(DialogueSystem));
            Scenes.Make("FindInteractableObjects", t, typeof(Solnelix.FindInteractableObjects));
            CameraRig();
            Hud();
        }

        static void CameraRig()
        {
            var manager = Wire.Add<CameraManager>("CameraRig");
            var camera = Wire.Add<Camera>("Main Camera", manager.transform);
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 10f, -6f);
            camera.transform.LookAt(Vector3.zero);
            manager.mainPosition = camera.transform;
            manager.Set("mainCamera", camera).Set("uiCamera", camera).Set("uiWorldOverlayCamera", camera)
                .Set("audioListener", camera.transform);
            GameObject go = camera.gameObject;
            go.AddComponent<VRManager>().mainCam = camera;
            var look = go.AddComponent<LookAtPointCam>();
            look.tempLookAtPosition = Scenes.Make("LookAtPoint", manager.transform).transform;
            go.AddComponent<CycleUnitsCam>().lookAtPointCam = look;
            go.AddComponent<FocusPointCam>();
            go.AddComponent<TrackingCam>().lookAtPointCam = look;
        }

        static GameObject UpgradeButtonPrefab()
        {
            GameObject prefab = EngineLoop.NewPrefab("UpgradeButton");
            var button = prefab.AddComponent<BiomassUpgradeButton>();
            prefab.AddComponent<UnityEngine.UI.Button>();
            button.upgradeImage = Wire.Add<UnityEngine.UI.Image>("Upgrade", prefab.transform);
            button.biomassImage = Wire.Add<UnityEngine.UI.Image>("Biomass", prefab.transform);
            button.biomassCostText = Wire.Add<TMPro.TextMeshProUGUI>("Cost", prefab.transform);
            return prefab;
        }

        static void Hud()
        {
            var canvas = Wire.Add<Canvas>("HUD Canvas");
            Transform c = canvas.transform;
            var hud = Wire.Add<HUD>("HUD", c);
            hud.abilityBar = Wire.Add<AbilityBar>("AbilityBar", c);
            hud.unitCard = Wire.Add<UnitCardTemplate>("UnitCard", c);
            hud.unitCard.upgradeButtonPrefab = UpgradeButtonPrefab();
            Wire.Add<UnityEngine.UI.Image>("FadePanel", c).gameObject.AddComponent<FadePanel>();
            var pause = Wire.Add<PauseMenu>("PauseMenu", c);
            pause.ui = Scenes.Make("PauseUI", pause.transform);
            pause.paParent = Scenes.Make("PA", pause.transform);
            pause.unitCard = hud.unitCard.gameObject;
            pause.menuButton = Scenes.Make("MenuButton", c);
            pause.Set("saveButton", Wire.Button("Save", pause.ui.transform));
            pause.menuButton.AddComponent<PauseMenuButton>();
        }
    }
}
