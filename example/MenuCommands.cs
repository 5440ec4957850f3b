using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The menu side of the host: lists what can be clicked, clicks UI objects by name through the
    /// EventSystem (as a mouse click would), quits through the game's quit button, and prints the
    /// UI texts that change.
    /// </summary>
    public static class MenuCommands
    {
        /// <summary>The active objects a click does something on: interactable buttons, toggles and dropdowns, and other click handlers.</summary>
        public static List<GameObject> Clickables()
        {
            var found = new List<GameObject>();
            foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!mb.isActiveAndEnabled || found.Contains(mb.gameObject)) continue;
                bool clickable = mb is Selectable selectable
                    ? (mb is Button || mb is Toggle || mb is TMP_Dropdown) && selectable.IsInteractable()
                    : mb is IPointerClickHandler;
                if (clickable) found.Add(mb.gameObject);
            }
            return found;
        }

        /// <summary>Prints the clickable objects by name, with their label text.</summary>
        public static void List()
        {
            List<GameObject> clickables = Clickables();
            if (clickables.Count == 0) Console.WriteLine("(nothing to click)");
            foreach (GameObject go in clickables)
            {
                string label = Label(go);
                string kind = go.GetComponent<Toggle>() is Toggle t ? " [toggle " + (t.isOn ? "on" : "off") + "]"
                    : go.GetComponent<TMP_Dropdown>() is TMP_Dropdown d ? " [dropdown: " + string.Join(" | ", d.options.Select((o, i) => i + "=" + o.text)) + "; chosen " + d.value + "]"
                    : "";
                // Objects that share a name (the ability bar's buttons) are listed, and clicked, as Parent/Name.
                string name = clickables.Count(g => g.name == go.name) > 1 && go.transform.parent != null ? go.transform.parent.name + "/" + go.name : go.name;
                Console.WriteLine("  " + name + (label.Length > 0 ? "  \"" + label + "\"" : "") + kind);
            }
        }

        /// <summary>Clicks the clickable object named _name (or the active object at that name/path) through the EventSystem.</summary>
        public static bool Click(string _name)
        {
            GameObject target = Clickables().FirstOrDefault(g => g.name == _name || (g.transform.parent != null && g.transform.parent.name + "/" + g.name == _name))
                ?? Clickables().FirstOrDefault(g => string.Equals(g.name, _name, StringComparison.OrdinalIgnoreCase))
                ?? GameObject.Find(_name);
            if (target == null)
            {
                Console.WriteLine("Nothing named " + _name + " to click (buttons lists them).");
                return true;
            }
            if (EventSystem.current == null)
            {
                Console.WriteLine("No EventSystem in the scene: the click goes nowhere.");
                return true;
            }
            EventSystem.current.Click(target);
            return true;
        }

        /// <summary>Picks option _index of the dropdown named _name (as choosing it from the open list does).</summary>
        public static bool Choose(string _name, string _index)
        {
            TMP_Dropdown dropdown = Clickables().Select(g => g.GetComponent<TMP_Dropdown>()).FirstOrDefault(d => d != null && d.name == _name)
                ?? OptionsCommands.Widget<TMP_Dropdown>(_name);
            if (dropdown == null || !int.TryParse(_index, out int index)) return false;
            dropdown.value = index;
            return true;
        }

        /// <summary>Quits through the game's own Quit button: the menu's, or in a level the pause menu's.</summary>
        public static void Quit()
        {
            GameObject button = Clickables().FirstOrDefault(g => g.name == "Quit");
            if (button != null)
            {
                Click("Quit");
                return;
            }
            // In a level the Quit button sits in the pause menu, which the pause key opens.
            Input.Tap(KeyCode.Escape);
            EngineLoop.Run(3, 1f / 30f);
            if (Clickables().Any(g => g.name == "Quit")) Click("Quit");
            else Console.WriteLine("(no Quit button to click here)");
        }

        static string Label(GameObject _go)
        {
            var tmp = _go.GetComponentInChildren<TMP_Text>();
            if (tmp != null) return tmp.text ?? "";
            var text = _go.GetComponentInChildren<Text>();
            return text != null ? text.text ?? "" : "";
        }

        #region Text changes
        static readonly Dictionary<Component, string> shown = new Dictionary<Component, string>();
        static readonly Dictionary<Component, int> changedFrames = new Dictionary<Component, int>();

        /// <summary>At the end of a frame: prints the active UI texts whose text changed (texts that change every frame go quiet).</summary>
        public static void PrintChangedTexts()
        {
            var texts = new List<Component>();
            texts.AddRange(UnityEngine.Object.FindObjectsOfType<TMP_Text>());
            texts.AddRange(UnityEngine.Object.FindObjectsOfType<Text>());
            foreach (Component text in texts)
            {
                string value = text is TMP_Text tmp ? tmp.text : ((Text)text).text;
                shown.TryGetValue(text, out string old);
                if (value == old || (old == null && string.IsNullOrEmpty(value)))
                {
                    changedFrames[text] = 0;
                    continue;
                }
                shown[text] = value;
                changedFrames.TryGetValue(text, out int streak);
                changedFrames[text] = ++streak;
                if (streak <= 3) Console.WriteLine("[text] " + Path(text.transform) + ": " + value);
            }
            foreach (Component gone in shown.Keys.Where(k => k == null).ToArray())
            {
                shown.Remove(gone);
                changedFrames.Remove(gone);
            }
        }

        static string Path(Transform _t)
        {
            return _t.parent == null ? _t.name : _t.parent.name + "/" + _t.name;
        }
        #endregion
    }
}
