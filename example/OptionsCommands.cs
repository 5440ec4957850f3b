using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using I2.Loc;
using Solnelix.Options;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The options side of the host: lists the option widgets on screen, works their controls by
    /// the option's name (a slider dragged, a toggle clicked, a dropdown's entry picked), and prints
    /// what the options do: saves and reverts, the mixer's volumes and the language.
    /// </summary>
    public static class OptionsCommands
    {
        const string keyPrefix = "OPTIONS:";
        static readonly string[] mixerVolumes = { "masterVol", "musicVol", "SFXVol", "UIVol", "voiceVol" };

        /// <summary>The active option widgets (OptionUI objects, named after their option).</summary>
        static List<OptionUI> Shown()
        {
            return UnityEngine.Object.FindObjectsOfType<OptionUI>().Where(o => o.isActiveAndEnabled).ToList();
        }

        /// <summary>The control of type T in the option widget named _name, or null.</summary>
        public static T Widget<T>(string _name) where T : Component
        {
            OptionUI option = Shown().FirstOrDefault(o => string.Equals(o.name, _name, StringComparison.OrdinalIgnoreCase));
            return option != null ? option.GetComponentInChildren<T>() : null;
        }

        /// <summary>Prints the option widgets on screen: name, label, control and value.</summary>
        public static void List()
        {
            List<OptionUI> shown = Shown();
            if (shown.Count == 0) Console.WriteLine("(no options on screen)");
            foreach (OptionUI option in shown)
            {
                var label = option.GetComponentInChildren<OptionLabelUI>()?.GetComponentInChildren<TMP_Text>();
                string kind = "";
                Selectable control = null;
                if (option.GetComponentInChildren<Toggle>() is Toggle t) { control = t; kind = "toggle " + (t.isOn ? "on" : "off"); }
                else if (option.GetComponentInChildren<Slider>() is Slider s) { control = s; kind = "slider " + s.minValue + ".." + s.maxValue + ": " + s.value; }
                else if (option.GetComponentInChildren<TMP_Dropdown>() is TMP_Dropdown d)
                {
                    control = d;
                    kind = "dropdown: " + string.Join(" | ", d.options.Select((o, i) => i + "=" + o.text)) + "; chosen " + d.value;
                }
                Console.WriteLine("  " + option.name + (label != null && !string.IsNullOrEmpty(label.text) ? "  \"" + label.text + "\"" : "")
                    + "  [" + kind + "]" + (control != null && !control.IsInteractable() ? " (greyed out)" : ""));
            }
        }

        /// <summary>Drags the slider of option _name to _value, as the mouse would.</summary>
        public static bool Slide(string _name, string _value)
        {
            if (!float.TryParse(_value, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) return false;
            Slider slider = Widget<Slider>(_name);
            if (slider == null) { Console.WriteLine("No slider option named " + _name + " on screen (options lists them)."); return true; }
            if (!slider.IsInteractable()) { Console.WriteLine(_name + " is greyed out: the slider does not move."); return true; }
            slider.value = value;
            return true;
        }

        /// <summary>Clicks the toggle of option _name through the EventSystem.</summary>
        public static bool Toggle(string _name)
        {
            Toggle toggle = Widget<Toggle>(_name);
            if (toggle == null) { Console.WriteLine("No toggle option named " + _name + " on screen (options lists them)."); return true; }
            if (EventSystem.current == null) { Console.WriteLine("No EventSystem in the scene: the click goes nowhere."); return true; }
            EventSystem.current.Click(toggle.gameObject);
            return true;
        }

        #region Report
        static bool hooked, saved, reverted;
        static readonly Dictionary<string, string> stored = new Dictionary<string, string>();
        static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
        static string language;

        /// <summary>At the end of a frame: prints saves and reverts of the options (what changed in store), the mixer's volumes and the language when they change.</summary>
        public static void Report()
        {
            if (!hooked)
            {
                hooked = true;
                Options.onSave.AddListener(() => saved = true);
                Options.onRevert.AddListener(() => reverted = true);
                foreach (OptionsCategory category in Options.Categories) stored[category.CategoryName] = PlayerPrefs.GetString(keyPrefix + category.CategoryName);
                language = LocalizationManager.CurrentLanguage;
            }
            // Revert saves too, what it reloaded from store: nothing to show but the discard.
            string changes = saved || reverted ? StoredChanges() : null;
            if (reverted) Console.WriteLine("[options] unsaved changes discarded");
            else if (saved) Console.WriteLine("[options] saved" + changes);
            saved = reverted = false;

            foreach (string volume in mixerVolumes)
            {
                if (!OptionsScene.Mixer.GetFloat(volume, out float db)) continue;
                if (volumes.TryGetValue(volume, out float last) && last == db) continue;
                if (volumes.ContainsKey(volume)) Console.WriteLine("[mixer] " + volume + " " + db.ToString(CultureInfo.InvariantCulture) + " dB");
                volumes[volume] = db;
            }

            if (LocalizationManager.CurrentLanguage != language)
            {
                language = LocalizationManager.CurrentLanguage;
                Console.WriteLine("[language] " + language + " (" + LocalizationManager.CurrentLanguageCode + ")");
            }
        }

        /// <summary>The stored values that changed since the last save (against the defaults if nothing was stored).</summary>
        static string StoredChanges()
        {
            var changes = new List<string>();
            foreach (OptionsCategory category in Options.Categories)
            {
                string key = category.CategoryName;
                string json = PlayerPrefs.GetString(keyPrefix + key);
                stored.TryGetValue(key, out string last);
                stored[key] = json;
                if (json == last) continue;
                Dictionary<string, string> before = Values(string.IsNullOrEmpty(last) ? JsonUtility.ToJson(Activator.CreateInstance(category.GetType())) : last);
                foreach (KeyValuePair<string, string> value in Values(json))
                    if (!before.TryGetValue(value.Key, out string old) || old != value.Value) changes.Add(key + "/" + value.Key + "=" + value.Value);
            }
            return changes.Count == 0 ? " (nothing changed)" : ": " + string.Join(", ", changes);
        }

        static Dictionary<string, string> Values(string _json)
        {
            var values = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(_json)) return values;
            using (JsonDocument document = JsonDocument.Parse(_json))
                foreach (JsonProperty property in document.RootElement.EnumerateObject())
                    values[property.Name] = property.Value.ToString();
            return values;
        }
        #endregion
    }
}
