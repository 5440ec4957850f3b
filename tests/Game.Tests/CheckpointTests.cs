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
    /// <summary>
    /// The test level's checkpoint: stepping onto its tile autosaves the level, and the lose
    /// screen's Last Checkpoint loads that autosave back.
    /// </summary>
    public class CheckpointTests : EngineHost
    {
        const float Frame = 1f / 30f;

        static Entity Lifeform()
        {
            return LifeformManager.Instance.allEntities.Single(e => e != null && e.name == "Lifeform");
        }

        static void RunWhile(System.Func<bool> _condition, int _frames)
        {
            for (int i = 0; i < _frames && _condition(); i++) EngineLoop.Step(Frame);
        }

        static void StartTestLevel()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, Frame);
            WorldCommands.Select("Lifeform");
        }

        static void MoveLifeform(int _x, int _z)
        {
            WorldCommands.Tile(_x.ToString(), _z.ToString(), 1);
            EngineLoop.Run(60, Frame);
            Assert.Equal(new IntVector2(_x, _z), Lifeform().CurrentTile.gridObject.position);
        }

        /// <summary>Ends the player's turn and plays the Human side's, until the player's next turn (or the mission's end).</summary>
        static void EndTurn()
        {
            int turn = TurnManager.Instance.TurnCount;
            Input.Tap(KeyCode.Return);
            RunWhile(() => GameStateManager.Instance.CurrentGameState == GameState.InProgress
                && (TurnManager.Instance.TurnCount < turn + 2 || TurnManager.Instance.CurrentTurn != TurnManager.TurnType.Alien), 1500);
        }

        /// <summary>Ends the player's turns beside the guard until it has killed the lifeform and the lose screen is up.</summary>
        static void LoseBesideTheGuard()
        {
            WorldCommands.Select("Lifeform");
            // Unless it is beside the guard already, it steps to tile 2,1, next to the guard's corner.
            if (Vector3.Distance(GameObject.Find("Guard").transform.position, Lifeform().transform.position) > 1.5f) MoveLifeform(2, 1);
            for (int round = 0; round < 6 && GameStateManager.Instance.CurrentGameState == GameState.InProgress; round++) EndTurn();
            EngineLoop.Run(5, Frame);
            Assert.Equal(GameState.Loss, GameStateManager.Instance.CurrentGameState);
            Assert.True(LoseScreen.Instance.ui.activeInHierarchy);
        }

        static void Click(string _name)
        {
            Assert.Contains(MenuCommands.Clickables(), g => g.name == _name);
            MenuCommands.Click(_name);
            EngineLoop.Step(Frame);
        }

        static List<string> Slots()
        {
            SaveManager.GetSlotNames(out List<string> slots);
            return slots;
        }

        [Fact]
        public void ReachingTheCheckpointTileAutosavesAndAfterALossLastCheckpointBringsTheLevelBackThere()
        {
            StartTestLevel();
            // The second lifeform, on the way to the corner, waits in a vent.
            WorldCommands.Select("Lifeform2");
            StealthCommands.Hide("VentA");
            WorldCommands.Select("Lifeform");
            // The corner tile is out of sight from the start: round the room's middle to see it.
            MoveLifeform(2, 0);
            MoveLifeform(1, 1);
            Assert.Empty(Slots());
            MoveLifeform(CheckpointScene.Tile.x, CheckpointScene.Tile.y);
            int ap = Lifeform().AP.Current.Value;

            string slot = Assert.Single(Slots());
            SlotInfo info = SaveManager.GetSlotInfo(slot);
            Assert.True(info.isAutosave);
            Assert.Equal("Autosave: The far corner, turn 1", info.saveName);
            Assert.Equal(CampaignProgress.Instance.LoadedMission.missionIndex, info.missionIndex);
            Assert.Equal(slot, SaveManager.MostRecentCheckpointSlot);

            // Move on and lose: the lose screen offers the checkpoint.
            EndTurn();
            LoseBesideTheGuard();
            Assert.Contains(MenuCommands.Clickables(), g => g.name == "LastCheckpoint");
            MenuCommands.Click("LastCheckpoint");
            RunWhile(() => SaveManager.lastSlotLoaded != slot || InitialisationManager.Initialising || LoseScreen.Instance == null, 300);
            EngineLoop.Run(5, Frame);

            Assert.True(SceneManager.GetSceneByName(Scenes.TestLevel).isLoaded);
            Assert.Equal(GameState.InProgress, GameStateManager.Instance.CurrentGameState);
            Assert.False(LoseScreen.Instance.ui.activeInHierarchy);
            Entity lifeform = Lifeform();
            Assert.True(lifeform.IsAlive);
            Assert.Equal(3, lifeform.Health.Current.Value);
            Assert.Equal(CheckpointScene.Tile, lifeform.CurrentTile.gridObject.position);
            Assert.Equal(ap, lifeform.AP.Current.Value);
            Assert.Equal(0, TurnManager.Instance.TurnsPassed);
            Assert.Equal(TurnManager.TurnType.Alien, TurnManager.Instance.CurrentTurn);
            // The checkpoint was saved as fired: standing on its tile again writes nothing new.
            EngineLoop.Run(30, Frame);
            Assert.Equal(new[] { slot }, Slots());
        }

        [Fact]
        public void OnlyAutosavesAreCheckpointsAManualSaveLeavesLastCheckpointOffAndAFifthAutosaveReplacesTheOldestNotTheManualSave()
        {
            StartTestLevel();
            // A manual save through the pause menu: Save, a new slot, a name, Accept.
            Input.Tap(KeyCode.Escape);
            EngineLoop.Run(3, Frame);
            foreach (string button in new[] { "Save", "NewSave", "SaveGame" }) Click(button);
            SaveLoadCommands.Type("before the fight");
            Click("AcceptSaveName");
            string manual = Assert.Single(Slots());
            Click("SaveBack");
            Click("Resume");

            // A manual save of this mission is no checkpoint: the lose screen's Last Checkpoint stays off.
            LoseBesideTheGuard();
            Assert.Equal(string.Empty, SaveManager.MostRecentCheckpointSlot);
            Assert.DoesNotContain(MenuCommands.Clickables(), g => g.name == "LastCheckpoint");

            // Autosaves keep to four slots: the fifth is written over the oldest autosave. (PerformSave
            // is the save that the level's CheckpointAction and the campaign's CampaignCheckpoint run.)
            var autosaves = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                System.Threading.Thread.Sleep(20); // apart in file time, which picks the oldest and the newest
                CheckpointAction.PerformSave(CheckpointScene.Name);
                autosaves.Add(SaveManager.lastSlotSaved);
            }
            Assert.Equal(4, autosaves.Distinct().Count());
            Assert.Equal(autosaves[3], SaveManager.MostRecentCheckpointSlot);
            System.Threading.Thread.Sleep(20);
            CheckpointAction.PerformSave(CheckpointScene.Name);

            Assert.Equal(autosaves[0], SaveManager.lastSlotSaved);
            Assert.Equal(autosaves[0], SaveManager.MostRecentCheckpointSlot);
            Assert.Equal(autosaves.Append(manual).OrderBy(x => x), Slots());
            Assert.Equal("before the fight", SaveManager.GetSlotInfo(manual).saveName);
            Assert.False(SaveManager.GetSlotInfo(manual).isAutosave);
        }
    }
}
