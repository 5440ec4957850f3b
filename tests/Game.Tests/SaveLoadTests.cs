using System.Collections.Generic;
using System.Linq;
using Example;
using Solnelix;
using Solnelix.Saving;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Saving a level to a slot through the pause menu and loading it back.</summary>
    public class SaveLoadTests : EngineHost
    {
        const float Frame = 1f / 30f;

        static void Click(string _name)
        {
            Assert.Contains(MenuCommands.Clickables(), g => g.name == _name);
            MenuCommands.Click(_name);
            EngineLoop.Step(Frame);
        }

        static Entity Lifeform()
        {
            return LifeformManager.Instance.allEntities.Single(e => e != null && e.name == "Lifeform");
        }

        static void StartTestLevel()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, Frame);
        }

        static void MoveLifeform(int _x, int _z)
        {
            WorldCommands.Select("Lifeform");
            WorldCommands.Tile(_x.ToString(), _z.ToString(), 1);
            EngineLoop.Run(60, Frame);
            Assert.Equal(new IntVector2(_x, _z), Lifeform().CurrentTile.gridObject.position);
        }

        static void OpenPauseMenu()
        {
            Input.Tap(KeyCode.Escape);
            EngineLoop.Run(3, Frame);
            Assert.True(PauseMenu.Instance.IsPauseMenuActive);
        }

        [Fact]
        public void ASaveMadeFromThePauseMenuLoadsBackWithTheUnitOnItsSavedTile()
        {
            StartTestLevel();
            MoveLifeform(1, 0);
            Assert.Equal(5, Lifeform().AP.Current.Value);
            string[] abilities = Lifeform().Abilities.Instances.Select(a => a.DisplayName).ToArray();

            // Save: the pause menu's Save, a new slot, a name typed into the name dialogue, Accept.
            OpenPauseMenu();
            Click("Save");
            Click("NewSave");
            Click("SaveGame");
            SaveLoadCommands.Type("at the door");
            Click("AcceptSaveName");
            string slot = SaveManager.lastSlotSaved;
            Assert.True(SaveManager.DoesSlotExist(slot));
            Assert.Equal("at the door", SaveManager.GetSlotInfo(slot).saveName);
            Click("SaveBack");
            Click("Resume");

            MoveLifeform(2, 0);

            // Load: the pause menu's Load, the save's row, Load, confirm.
            OpenPauseMenu();
            Click("Load");
            SaveLoadCommands.Slot("at the door");
            EngineLoop.Step(Frame);
            Click("LoadGame");
            Click("ConfirmLoad");
            for (int i = 0; i < 300 && (SaveManager.lastSlotLoaded != slot || InitialisationManager.Initialising); i++) EngineLoop.Step(Frame);

            Assert.False(InitialisationManager.Initialising);
            Assert.True(SceneManager.GetSceneByName(Scenes.TestLevel).isLoaded);
            Assert.Equal(new IntVector2(1, 0), Lifeform().CurrentTile.gridObject.position);
            Assert.Equal(5, Lifeform().AP.Current.Value);
            Assert.Equal(TurnManager.TurnType.Alien, TurnManager.Instance.CurrentTurn);
            // The units come back with their abilities (instantiated again from the prefabs the save links), the guard's AI among them.
            Assert.Equal(abilities, Lifeform().Abilities.Instances.Select(a => a.DisplayName));
            Entity guard = LifeformManager.Instance.allEntities.Single(e => e != null && e.name == "Guard");
            Assert.Single(guard.Abilities.Instances, a => a.GetComponent<Game.Abilities.Effects.GuardEntityAI>() != null);
            // So does the armour it started the level with (its armour counter stays shown once the vest is gone).
            Assert.Equal(1, guard.OriginalArmour);

            // The vent's hum plays once after the load and fades to half its volume when both lifeforms hide and its tile falls into Shroud.
            foreach (string[] command in new[] { new[] { "select", "Lifeform2" }, new[] { "hide", "Locker" }, new[] { "select", "Lifeform" }, new[] { "hide", "VentA" } })
                Assert.True(Commands.Run(command));
            EngineLoop.Run(60, Frame);
            AudioSource[] hum = Object.FindObjectsOfType<AudioSource>().Where(s => s.clip.name == "vent_hum").ToArray();
            Assert.Equal(new[] { 0.5f }, hum.Select(s => (float)System.Math.Round(s.volume, 2)));
        }

        [Fact]
        public void NothingIsSavedUnderABlankNameOrWhileTheHumanSideMoves()
        {
            StartTestLevel();

            // A blank name: the empty-name notice instead of a save.
            OpenPauseMenu();
            Click("Save");
            Click("NewSave");
            Click("SaveGame");
            SaveLoadCommands.Type("   ");
            Click("AcceptSaveName");
            Assert.True(GameObject.Find("EmptySaveName") != null);
            SaveManager.GetSlotNames(out List<string> slots);
            Assert.Empty(slots);
            Click("EmptySaveNameOK");
            Click("SaveBack");
            Click("Resume");

            // The human turn: the pause menu opens with its Save button off.
            Input.Tap(KeyCode.Return);
            for (int i = 0; i < 120 && TurnManager.Instance.CurrentTurn != TurnManager.TurnType.Human; i++) EngineLoop.Step(Frame);
            Input.Tap(KeyCode.Escape);
            for (int i = 0; i < 5 && !PauseMenu.Instance.IsPauseMenuActive; i++) EngineLoop.Step(Frame);
            Assert.True(PauseMenu.Instance.IsPauseMenuActive);
            Assert.False(PauseMenu.Instance.ui.transform.Find("Save").GetComponent<UnityEngine.UI.Button>().interactable);
        }
    }
}
