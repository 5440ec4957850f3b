using Solnelix.Options;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The "SplashScreen" scene, the first the game shows: LanguageScreenDetect shows the language
    /// screen on the first run (the "Gameplay/Language" option as a dropdown, and a button that
    /// keeps the choice) and skips it on later runs; either way the main menu, which loads in the
    /// background meanwhile (AsynchronousLoad), shows next. It also holds the options handler that
    /// applies the saved options (the language) at start.
    /// </summary>
    public static class SplashScreenScene
    {
        static GameObject dropdownPrefab;

        public static void Build()
        {
            MainMenuScene.Singletons();
            OptionsScene.Handlers();
            Scenes.Make("EventSystem", null, typeof(EventSystem));
            Scenes.Make("SystemInfoDump", null, typeof(SystemInfoDump)); // logs the machine's facts at start

            // The main menu loads in the background from the start and shows once the language is settled.
            var toMenu = Wire.Add<AsynchronousLoad>("LoadMainMenu");
            toMenu.sceneToLoad = Scenes.MainMenu;
            toMenu.onAssetsLoaded = new UnityEvent();

            var canvas = Wire.Add<Canvas>("Splash Canvas");
            GameObject panel = LanguagePanel(canvas.transform, toMenu);
            panel.SetActive(false);

            var onShow = new UnityEvent();
            onShow.AddListener(() => panel.SetActive(true));
            var onSkip = new UnityEvent();
            onSkip.AddListener(() => toMenu.ActivateSceneLoad = true);
            Wire.Add<LanguageScreenDetect>("LanguageScreenDetect").Set("onShow", onShow).Set("onSkip", onSkip);
        }

        /// <summary>The language screen: the language option and a confirm button that saves it, marks it chosen and goes on.</summary>
        static GameObject LanguagePanel(Transform _parent, AsynchronousLoad _toMenu)
        {
            GameObject panel = Scenes.Make("LanguagePanel", _parent);
            Wire.Text("Title", panel.transform, "Language");
            var option = Wire.Add<OptionUI>("LanguageOption", panel.transform);
            option.gameObject.AddComponent<RectTransform>();
            option.Set("uiPrefab", DropdownPrefab()).Set("optionPath", "Gameplay/Language");

            GameObject chosen = Scenes.Make("LanguageChosen", panel.transform);
            chosen.SetActive(false);
            chosen.AddComponent<MarkLanguageAsChosen>();

            Button confirm = Wire.MenuButton("Confirm", panel.transform, "Confirm");
            confirm.onClick.AddListener(confirm.gameObject.AddComponent<OptionActions>().Save);
            confirm.onClick.AddListener(() => chosen.SetActive(true));
            confirm.onClick.AddListener(() => _toMenu.ActivateSceneLoad = true);
            return panel;
        }

        /// <summary>The options menu's dropdown widget (OptionDropdownUI over a TMP_Dropdown), made once.</summary>
        static GameObject DropdownPrefab()
        {
            if (dropdownPrefab != null) return dropdownPrefab;
            dropdownPrefab = EngineLoop.NewPrefab("OptionDropdown");
            dropdownPrefab.AddComponent<RectTransform>();
            var dropdown = Wire.Add<TMP_Dropdown>("Dropdown", dropdownPrefab.transform);
            dropdown.captionText = Wire.Text("Label", dropdown.transform);
            dropdownPrefab.AddComponent<OptionDropdownUI>().Set("dropdown", dropdown);
            return dropdownPrefab;
        }
    }
}
