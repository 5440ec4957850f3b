/*
 * Runs the debug console command and reports canvas toggles. Run opens the panel first if it is
 * hidden, unless the command is "close", then lists options, presses a button or sets a value.
 * Report keeps each canvas's enabled flag between calls and prints only the ones that changed.
 * Show formats options for both listing and results.
 */
using System;
using System.Linq;
using SRDebugger.Internal;

namespace Example
{
    /// <summary>
    /// The debug panel (SRDebugger's, the stand-in's options tab over SROptions.Current): opens it
    /// and lists its options by category with their values, sets an option or presses a button,
    /// and closes it.
    /// </summary>
    public static class DebugCommands
    {
        /// <summary>
        /// Every path returns true, including an unknown option name, so the caller always treats
        /// the command as handled.
        /// </summary>
        public static bool Run(string[] _words)
        {
            // "close" is checked before the panel is shown, so "debug close" never opens it first.
            if (_words.Length > 1 && _words[1].Equals("close", StringComparison.OrdinalIgnoreCase))
            {
                SRDebug.Instance.HideDebugPanel();
                Console.WriteLine("[debug] panel closed");
                return true;
            }
            if (!SRDebug.Instance.IsDebugPanelVisible)
            {
                SRDebug.Instance.ShowDebugPanel();
                Console.WriteLine("[debug] panel open");
            }
            if (_words.Length == 1)
            {
                foreach (IGrouping<string, OptionDefinition> category in SRDebug.Instance.Options.GroupBy(o => o.Category))
                    Console.WriteLine("  " + category.Key + ": " + string.Join(", ", category.Select(Show)));
                return true;
            }
            // The name match ignores case and takes the first match, so with duplicate names only
            // the first option can be reached.
            OptionDefinition option = SRDebug.Instance.Options.FirstOrDefault(o => o.Name.Equals(_words[1], StringComparison.OrdinalIgnoreCase));
            if (option == null)
            {
                Console.WriteLine("No option " + _words[1] + " in the debug panel (debug lists them).");
                return true;
            }
            // Buttons are pressed even if a value word follows; that word is ignored.
            if (option.Method != null)
            {
                Console.WriteLine("[debug] " + option.Name + " pressed");
                option.Invoke();
            }
            else if (_words.Length > 2 && !option.IsReadOnly)
            {
                // The raw word is assigned; "debug Speed 2" sets the value from the string "2".
                option.Value = _words[2];
                Console.WriteLine("[debug] " + Show(option));
            }
            else Console.WriteLine("[debug] " + Show(option) + (option.IsReadOnly ? " (read only)" : ""));
            return true;
        }

        static readonly System.Collections.Generic.Dictionary<UnityEngine.Canvas, bool> canvases = new System.Collections.Generic.Dictionary<UnityEngine.Canvas, bool>();

        /// <summary>At the end of a frame: prints the canvases switched off or on (HideUI, ShowUI).</summary>
        public static void Report()
        {
            foreach (UnityEngine.Canvas canvas in UnityEngine.Object.FindObjectsOfType<UnityEngine.Canvas>())
            {
                // A canvas seen for the first time has no entry yet, so it is only recorded, not
                // printed.
                if (canvases.TryGetValue(canvas, out bool was) && was != canvas.enabled)
                    Console.WriteLine("[ui] " + canvas.name + (canvas.enabled ? " shown" : " hidden"));
                canvases[canvas] = canvas.enabled;
            }
            // Destroyed Unity objects compare equal to null. ToArray copies the keys so they can
            // be removed without changing the dictionary mid-loop.
            foreach (UnityEngine.Canvas gone in canvases.Keys.Where(c => c == null).ToArray()) canvases.Remove(gone);
        }

        static string Show(OptionDefinition _option)
        {
            // Shows "Reset()" for a button and "Speed=2" for a value.
            return _option.Method != null ? _option.Name + "()" : _option.Name + "=" + _option.Value;
        }
    }
}
