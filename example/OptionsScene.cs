using Solnelix.Options;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The options menu, built in code: an Options button opens it; its tabs enter the gameplay,
    /// audio and graphics menus (GameplayMenu, AudioMenu, GraphicsMenu), which hold one OptionUI
    /// per option (it builds the option's widget from the toggle, slider or dropdown prefab), and
    /// the buttons the editor wires to the menus (EnterMenu, ExitMenu, DoSavingTest) and to
    /// OptionActions (Save, Revert). Also the option handlers, kept across scenes, that apply the
    /// options: GraphicsHandler, AudioHandler, GameplayHandler (the language), AudioMenuOptions
    /// (the audio mixer's volumes) and LoadOptions, which loads the saved options at start.
    /// </summary>
    public static class OptionsScene
    {
        static GameObject togglePrefab, sliderPrefab, dropdownPrefab;
        static AudioMixer mixer;

        /// <summary>The game's audio mixer asset, whose exposed volumes AudioMenuOptions sets.</summary>
        public static AudioMixer Mixer { get { return mixer ?? (mixer = new AudioMixer("MasterMixer")); } }

        /// <summary>The option handlers: one object, kept across scenes by the game's Singleton component (for GraphicsHandler, which the other handlers look for). Made once.</summary>
        public static void Handlers()
        {
            if (Singleton.GetSingletonOfType<GraphicsHandler>() != null) return;
            GameObject go = Scenes.Make("OptionHandlers");
            go.SetActive(false);
            var graphics = go.AddComponent<GraphicsHandler>();
            go.AddComponent<Singleton>().Set("singletonType", graphics);
            go.AddComponent<AudioHandler>();
            go.AddComponent<GameplayHandler>();
            go.AddComponent<AudioMenuOptions>().Set("audioMixer", Mixer);
            go.AddComponent<LoadOptions>();
            GfxScene.Handlers(go); // the brightness camera
            go.SetActive(true);
        }

        /// <summary>
        /// The options menu under _parent and the "Options" button (under _buttons) that opens it;
        /// _hide (if any) is hidden while the menu is open.
        /// </summary>
        public static void Build(Transform _buttons, Transform _parent, GameObject _hide)
        {
            Handlers();
            GameObject menu = Scenes.Make("OptionsMenu", _parent);
            GameObject tabs = Scenes.Make("OptionsTabs", menu.transform);
            var actions = menu.AddComponent<OptionActions>();

            Button open = Wire.MenuButton("Options", _buttons, "Options");
            open.onClick.AddListener(() => Show(menu, _hide));

            GameplayMenu gameplay = Gameplay(menu.transform, tabs, actions);
            AudioMenu audio = Audio(menu.transform, tabs, actions);
            GraphicsMenu graphics = Graphics(menu.transform, tabs, actions);
            Tab("Gameplay", tabs, gameplay.EnterMenu);
            Tab("Audio", tabs, audio.EnterMenu);
            Tab("Graphics", tabs, graphics.EnterMenu);
            Button back = Wire.MenuButton("OptionsBack", tabs.transform, "Back");
            back.onClick.AddListener(() => Show(_hide, menu));
            menu.SetActive(false);
        }

        /// <summary>A tab button: hides the tabs and enters its menu (whose onQuit shows the tabs again).</summary>
        static void Tab(string _name, GameObject _tabs, UnityAction _enter)
        {
            Button tab = Wire.MenuButton(_name, _tabs.transform, _name);
            tab.onClick.AddListener(() => _tabs.SetActive(false));
            tab.onClick.AddListener(_enter);
        }

        /// <summary>The language; Apply saves, Back leaves.</summary>
        static GameplayMenu Gameplay(Transform _menu, GameObject _tabs, OptionActions _actions)
        {
            GameObject go = Scenes.Make("GameplayMenu", _menu);
            Option(go.transform, "Gameplay/Language", DropdownPrefab());
            var gameplay = go.AddComponent<GameplayMenu>();
            gameplay.Set("onEnter", new UnityEvent()).Set("onQuit", Event(() => _tabs.SetActive(true)));
            Wire.MenuButton("Apply", go.transform, "Apply").onClick.AddListener(_actions.Save);
            Wire.MenuButton("GameplayBack", go.transform, "Back").onClick.AddListener(gameplay.ExitMenu);
            go.SetActive(false);
            return gameplay;
        }

        /// <summary>Mute and the volumes; Back asks to keep or discard the changes, if any.</summary>
        static AudioMenu Audio(Transform _menu, GameObject _tabs, OptionActions _actions)
        {
            GameObject go = Scenes.Make("AudioMenu", _menu);
            Option(go.transform, "Audio/GlobalMute", TogglePrefab());
            foreach (string volume in new[] { "MasterVolume", "MusicVolume", "SFXVolume", "UIVolume", "VoiceVolume" })
                Option(go.transform, "Audio/" + volume, SliderPrefab());
            var audio = go.AddComponent<AudioMenu>();
            GameObject prompt = SavePrompt(go.transform, _actions, audio.ExitMenu);
            audio.Set("onEnter", new UnityEvent()).Set("onQuit", Event(() => _tabs.SetActive(true)))
                .Set("onNeedsSaving", Event(() => prompt.SetActive(true))).Set("onNotNeedsSaving", Event(audio.ExitMenu));
            Wire.MenuButton("AudioBack", go.transform, "Back").onClick.AddListener(audio.DoSavingTest);
            go.SetActive(false);
            return audio;
        }

        /// <summary>Every graphics option (the quality preset and the settings it sets, the screen, the camera's effects, brightness, vsync); Apply saves, Back asks to keep or discard unsaved changes.</summary>
        static GraphicsMenu Graphics(Transform _menu, GameObject _tabs, OptionActions _actions)
        {
            GameObject go = Scenes.Make("GraphicsMenu", _menu);
            foreach (string option in GfxScene.Options) // each GFX option, with its widget
                Option(go.transform, "GFX/" + option.Split(' ')[0], option.EndsWith(" d") ? DropdownPrefab() : option.EndsWith(" t") ? TogglePrefab() : SliderPrefab());
            var graphics = go.AddComponent<GraphicsMenu>();
            GameObject prompt = SavePrompt(go.transform, _actions, graphics.ExitMenu);
            graphics.Set("onEnter", new UnityEvent()).Set("onQuit", Event(() => _tabs.SetActive(true)))
                .Set("onNeedsSaving", Event(() => prompt.SetActive(true))).Set("onNotNeedsSaving", Event(graphics.ExitMenu));
            Wire.MenuButton("Apply", go.transform, "Apply").onClick.AddListener(_actions.Save);
            Wire.MenuButton("GraphicsBack", go.transform, "Back").onClick.AddListener(graphics.DoSavingTest);
            go.SetActive(false);
            return graphics;
        }

        /// <summary>The unsaved-changes prompt: Keep saves, Discard reverts; either closes it and leaves the menu.</summary>
        static GameObject SavePrompt(Transform _menu, OptionActions _actions, UnityAction _exit)
        {
            GameObject prompt = Scenes.Make("SavePrompt", _menu);
            Wire.Text("Question", prompt.transform, "Keep the changes?");
            Button keep = Wire.MenuButton("Keep", prompt.transform, "Keep");
            keep.onClick.AddListener(_actions.Save);
            Button discard = Wire.MenuButton("Discard", prompt.transform, "Discard");
            discard.onClick.AddListener(_actions.Revert);
            foreach (Button button in new[] { keep, discard })
            {
                button.onClick.AddListener(() => prompt.SetActive(false));
                button.onClick.AddListener(_exit);
            }
            prompt.SetActive(false);
            return prompt;
        }

        /// <summary>An option's place in a menu: OptionUI with the option's path and its widget prefab, named after the option.</summary>
        static void Option(Transform _parent, string _path, GameObject _prefab)
        {
            GameObject go = Scenes.Make(_path.Substring(_path.IndexOf('/') + 1), _parent);
            go.AddComponent<RectTransform>();
            go.AddComponent<OptionUI>().Set("uiPrefab", _prefab).Set("optionPath", _path);
        }

        static UnityEvent Event(UnityAction _action)
        {
            var e = new UnityEvent();
            e.AddListener(_action);
            return e;
        }

        static void Show(GameObject _on, GameObject _off)
        {
            if (_off != null) _off.SetActive(false);
            if (_on != null) _on.SetActive(true);
        }

        #region Widget prefabs
        /// <summary>The option widgets: a label (OptionLabelUI) and the control, made once.</summary>
        static GameObject TogglePrefab()
        {
            if (togglePrefab != null) return togglePrefab;
            togglePrefab = WidgetPrefab("OptionToggle");
            togglePrefab.AddComponent<OptionToggleUI>().Set("toggle", Wire.Add<Toggle>("Toggle", togglePrefab.transform));
            return togglePrefab;
        }

        static GameObject SliderPrefab()
        {
            if (sliderPrefab != null) return sliderPrefab;
            sliderPrefab = WidgetPrefab("OptionSlider");
            sliderPrefab.AddComponent<OptionSliderUI>().Set("slider", Wire.Add<Slider>("Slider", sliderPrefab.transform));
            return sliderPrefab;
        }

        static GameObject DropdownPrefab()
        {
            if (dropdownPrefab != null) return dropdownPrefab;
            dropdownPrefab = WidgetPrefab("OptionDropdown");
            var dropdown = Wire.Add<TMP_Dropdown>("Dropdown", dropdownPrefab.transform);
            dropdown.captionText = Wire.Text("Caption", dropdown.transform);
            dropdownPrefab.AddComponent<OptionDropdownUI>().Set("dropdown", dropdown);
            return dropdownPrefab;
        }

        static GameObject WidgetPrefab(string _name)
        {
            GameObject prefab = EngineLoop.NewPrefab(_name);
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<OptionLabelUI>().Set("text", Wire.Text("Label", prefab.transform));
            return prefab;
        }
        #endregion
    }
}
