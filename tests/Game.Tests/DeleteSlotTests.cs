/*
 * Starts the test level, makes a manual save named "doomed" through the pause menu, and then picks
 * that save in the list and deletes it twice: the first time the delete is cancelled, the second
 * time it is confirmed. After the cancel, the slot must still exist. After the confirm, it must be
 * gone from SaveManager's slot names and from the list's active buttons.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Solnelix.Saving;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Deleting a save from the pause menu's save list: cancelled, then confirmed.</summary>
    public class DeleteSlotTests : EngineHost
    {
        const float Frame = 1f / 30f;

        /// <summary>
        /// If the button is not clickable, the test fails here and not at a later assertion; the
        /// frame step lets the click take effect.
        /// </summary>
        static void Click(string _name)
        {
            Assert.Contains(MenuCommands.Clickables(), g => g.name == _name);
            MenuCommands.Click(_name);
            EngineLoop.Step(Frame);
        }

        [Fact]
        public void ACancelledDeleteKeepsTheSaveAndAConfirmedOneRemovesItFromTheListAndTheFolder()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, Frame);
            Input.Tap(KeyCode.Escape);
            EngineLoop.Run(3, Frame);
            Click("Save");
            Click("NewSave");
            Click("SaveGame");
            SaveLoadCommands.Type("doomed");
            Click("AcceptSaveName");
            string slot = SaveManager.lastSlotSaved;
            // The list is looked up while the save menu is open, and the same list is checked at
            // the end.
            Transform list = Object.FindObjectOfType<PrepareSaveSlotButtons>().transform;

            SaveLoadCommands.Slot("doomed");
            EngineLoop.Step(Frame);
            Click("DeleteSlot");
            Click("CancelDelete");
            Assert.True(SaveManager.DoesSlotExist(slot));

            SaveLoadCommands.Slot("doomed");
            EngineLoop.Step(Frame);
            Click("DeleteSlot");
            Click("ConfirmDelete");
            // One more frame after the confirm before the slots and the list are checked.
            EngineLoop.Step(Frame);
            Assert.False(SaveManager.DoesSlotExist(slot));
            SaveManager.GetSlotNames(out List<string> slots);
            Assert.Empty(slots);
            // Only active children are counted, so a hidden button that still carries the slot's
            // name does not fail the check.
            Assert.DoesNotContain(list.Cast<Transform>(), t => t.gameObject.activeSelf && t.name == slot);
        }
    }
}
