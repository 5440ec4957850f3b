using System;
using System.Linq;
using Solnelix.Saving;
using TMPro;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The typing side of the save and load panels: typing into the input field the game focused,
    /// clicking a row of the open slot list, and printing the slots the game writes and reads.
    /// </summary>
    public static class SaveLoadCommands
    {
        static string lastSaved = string.Empty, lastLoaded = string.Empty;

        /// <summary>Types _text into the input field that has the typing (the one the game activated).</summary>
        public static bool Type(string _text)
        {
            TMP_InputField field = UnityEngine.Object.FindObjectsOfType<TMP_InputField>().FirstOrDefault(f => f.isActiveAndEnabled && f.isFocused);
            if (field == null)
            {
                Console.WriteLine("No input field has the typing.");
                return true;
            }
            field.text = _text;
            return true;
        }

        /// <summary>Clicks row _which of the open save or load list: its number from the top (1 = newest) or its save name.</summary>
        public static bool Slot(string _which)
        {
            Transform list = UnityEngine.Object.FindObjectsOfType<PrepareSaveSlotButtons>().Select(p => p.transform)
                .Concat(UnityEngine.Object.FindObjectsOfType<PrepareLoadSlotButtons>().Select(p => p.transform))
                .FirstOrDefault(t => t.gameObject.activeInHierarchy);
            if (list == null)
            {
                Console.WriteLine("No slot list is open.");
                return true;
            }
            Transform[] rows = list.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
            Transform row = int.TryParse(_which, out int number) && number >= 1 && number <= rows.Length ? rows[number - 1]
                : rows.FirstOrDefault(r => r.Find("SaveName")?.GetComponent<TMP_Text>()?.text == _which);
            if (row == null)
            {
                Console.WriteLine("No slot " + _which + " in the list (" + rows.Length + " rows).");
                return true;
            }
            UnityEngine.EventSystems.EventSystem.current?.Click(row.gameObject);
            return true;
        }

        /// <summary>At the end of a frame: prints the slot the game last wrote or read, when it changes.</summary>
        public static void Frame()
        {
            if (SaveManager.lastSlotSaved != lastSaved)
            {
                lastSaved = SaveManager.lastSlotSaved;
                Console.WriteLine("[save] wrote slot " + lastSaved + " \"" + SaveManager.GetSlotInfo(lastSaved).saveName + "\"");
            }
            if (SaveManager.lastSlotLoaded != lastLoaded)
            {
                lastLoaded = SaveManager.lastSlotLoaded;
                Console.WriteLine("[load] read slot " + lastLoaded + (TurnManager.Instance != null ? ", turns passed " + TurnManager.Instance.TurnsPassed : ""));
            }
        }
    }
}
