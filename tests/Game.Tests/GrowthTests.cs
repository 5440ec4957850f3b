/*
 * Checks the lifeform's two growth economies by driving the test level with the same text commands
 * the console uses. Each test enters the level through StartLevel. Run executes one command and
 * then steps one frame, and RunWhile steps frames until its condition fails or its frame cap is
 * reached. The first test earns biomass by consuming the guard, spends it on an upgrade, and
 * round-trips a save and load through the pause menu. The second test spends mutagen in the menu
 * between missions. The third shows that both purchases are refused when they cannot be paid for.
 */
using Example;
using Game.Mutagen;
using Solnelix.Saving;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The lifeform's growth: biomass from consuming the dead, spent on the unit card's upgrade
    /// tree; and mutagens, chosen in the MutagenMenu that the campaign deploys later missions
    /// through, which give the lifeform their abilities in the next level.
    /// </summary>
    public class GrowthTests : EngineHost
    {
        /// <summary>
        /// One thirtieth of a second, the fixed step every EngineLoop call in this class advances
        /// by.
        /// </summary>
        const float Frame = 1f / 30f;

        static void Run(params string[] _words)
        {
            // The assertion fails the test if the command is not accepted. The single frame that
            // follows lets the command's effects land before the next command or assertion reads
            // them.
            Assert.True(Commands.Run(_words));
            EngineLoop.Step(Frame);
        }

        static void RunWhile(System.Func<bool> _condition, int _frames)
        {
            // Stops at the first false condition or after _frames steps, whichever comes first,
            // and asserts nothing itself, so callers check the outcome afterwards. For example,
            // 300 frames is ten simulated seconds.
            for (int i = 0; i < _frames && _condition(); i++) EngineLoop.Step(Frame);
        }

        static Entity StartLevel()
        {
            // Scenes are registered before StartLevel can load them. The 60 frames, two simulated
            // seconds, run before the lifeform is selected.
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, Frame);
            Run("select", "Lifeform");
            return GameObject.Find("Lifeform").GetComponent<Entity>();
        }

        static bool Has(Entity _unit, string _ability)
        {
            // Abilities are matched by their DisplayName, so the checks below use the shown names
            // such as Lash or Regenerate.
            return _unit.Abilities.Instances.Exists(a => a.DisplayName == _ability);
        }

        static int Biomass { get { return BiomassManager.Instance.Biomass.Value; } }

        [Fact]
        public void ConsumingTheDeadGuardGainsItsBiomassWhichBuysAnUpgradeThatGivesItsAbility()
        {
            Entity lifeform = StartLevel();
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();
            Run("attack", "Guard");
            Run("ability", "1", "Guard");
            Assert.False(guard.IsAlive);
            Run("end");
            Run("select", "Lifeform");
            // AP is read only after the turn is ended and the lifeform is reselected, so the
            // one-point drop asserted below is measured from the new turn's AP.
            int ap = lifeform.AP.Current.Value;

            Run("ability", "2", "Guard"); // Consume

            Assert.Equal(GrowthScene.GuardBiomass, Biomass);
            Assert.True(guard.IsExiled);
            Assert.Equal(ap - 1, lifeform.AP.Current.Value);

            // The two indices pick an entry on the upgrade tree; the comment names it.
            Run("upgrade", "0", "0"); // Lash

            Assert.Equal(GrowthScene.GuardBiomass - GrowthScene.LashCost, Biomass);
            Assert.True(Has(lifeform, "Lash"));
            // BiomassSpentOnTree records the cost paid, apart from the biomass left.
            Assert.Equal(GrowthScene.LashCost, lifeform.Upgrades.BiomassSpentOnTree);

            // Saved and loaded back from the pause menu: the restored biomass is not counted as gained again.
            int total = Singleton.GetSingletonOfType<BiomassAccumulator>().AccumulatedBiomass;
            // Escape opens the pause menu, and three frames are waited before its buttons are
            // clicked.
            Run("key", "Escape"); Run("wait", "3");
            Run("click", "Save"); Run("click", "NewSave"); Run("click", "SaveGame"); Run("type", "fed"); Run("click", "AcceptSaveName");
            Run("click", "SaveBack"); Run("click", "Load"); Run("slot", "fed"); Run("click", "LoadGame"); Run("click", "ConfirmLoad");
            // The slot named by lastSlotLoaded must equal the slot just saved, and initialisation
            // must be over, before the restored values are read. The cap is 300 frames.
            RunWhile(() => SaveManager.lastSlotLoaded != SaveManager.lastSlotSaved || InitialisationManager.Initialising, 300);
            Assert.Equal(GrowthScene.GuardBiomass - GrowthScene.LashCost, Biomass);
            // Comparing the accumulator total before and after shows that loading did not add the
            // restored biomass a second time.
            Assert.Equal(total, Singleton.GetSingletonOfType<BiomassAccumulator>().AccumulatedBiomass);
        }

        [Fact]
        public void AMutagenChosenOnTheWayToTheSecondMissionGivesTheLifeformItsAbilityThere()
        {
            StartLevel();
            // Orders the selected lifeform to the mission's exit tile, whose coordinates are
            // passed to the command as strings.
            WorldCommands.Tile(MissionScene.Exit.x.ToString(), MissionScene.Exit.y.ToString(), 1);
            RunWhile(() => GameStateManager.Instance.CurrentGameState == GameState.InProgress, 300);
            Assert.Equal(GameState.Victory, GameStateManager.Instance.CurrentGameState);
            Run("click", "Continue");
            // Continue leaves the level; up to 90 frames are given for the main menu to become the
            // active scene.
            RunWhile(() => SceneManager.GetActiveScene().name != Scenes.MainMenu, 90);
            EngineLoop.Run(5, Frame);

            Run("click", "Test2Mission");
            Run("click", "Deploy");
            RunWhile(() => SceneManager.GetActiveScene().name != MutagenScene.Name, 90);
            EngineLoop.Run(5, Frame);
            MutagenManager manager = Singleton.GetSingletonOfType<MutagenManager>();
            int mutagen = manager.AvailableMutagen;
            // The first mission's victory must have granted at least the cost of Regenerate, or
            // the purchase below could not succeed.
            Assert.True(mutagen >= MutagenScene.RegenerateCost);

            Run("click", "Mutagen_Regenerate");

            Assert.True(manager.slots[0].IsActive());
            // The cost is taken from AvailableMutagen as soon as the slot is filled, before
            // deploying.
            Assert.Equal(mutagen - MutagenScene.RegenerateCost, manager.AvailableMutagen);
            Run("click", "Deploy");
            // The next level is ready once a Lifeform object exists and a TurnManager has counted
            // at least one turn.
            RunWhile(() => GameObject.Find("Lifeform") == null || TurnManager.Instance == null || TurnManager.Instance.TurnCount < 1, 300);
            EngineLoop.Run(10, Frame);

            Assert.Equal(MissionScene.NextLevel, CampaignProgress.Instance.LoadedMission.sceneName);
            Assert.True(Has(GameObject.Find("Lifeform").GetComponent<Entity>(), "Regenerate"));
            // The mutagen goes only to the lifeform, not to the guard in the same level.
            Assert.False(Has(GameObject.Find("Guard").GetComponent<Entity>(), "Regenerate"));
        }

        [Fact]
        public void WhatCannotBeAffordedIsRefused_AnUpgradeWithTooLittleBiomassAndAMutagenWithTooLittleMutagen()
        {
            Entity lifeform = StartLevel();

            // The level starts with zero biomass, so this purchase of the first tree entry is
            // refused and nothing changes.
            Run("upgrade", "0", "0");

            Assert.Equal(0, Biomass);
            Assert.False(Has(lifeform, "Lash"));
            Assert.Equal(0, lifeform.Upgrades.BiomassSpentOnTree);

            // Before any mission is won there is no mutagen to spend.
            SceneManager.LoadScene(MutagenScene.Name);
            EngineLoop.Run(5, Frame);
            MutagenManager manager = Singleton.GetSingletonOfType<MutagenManager>();
            Assert.Equal(0, manager.TotalMutagen);

            Run("click", "Mutagen_Regenerate");

            // With TotalMutagen at zero, the click leaves slot 0 inactive and AvailableMutagen at
            // zero.
            Assert.False(manager.slots[0].active);
            Assert.Equal(0, manager.AvailableMutagen);
        }
    }
}
