/*
 * Plays the test mission to both of its ends. StartMission loads the level, asserts that its
 * Objective is revealed and selects the lifeform. Reaching the exit tile completes the objective,
 * records the mission completed, shows the win screen and leads back to the campaign menu on the
 * next mission. Standing beside the guard through several turns gets the lifeform killed, fails
 * the objective and shows the lose screen, with the mission left uncompleted.
 */
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The test mission's objective and its end: reaching the exit wins it, losing the lifeform loses it.</summary>
    public class MissionTests : EngineHost
    {
        const float Frame = 1f / 30f;

        static Objective StartMission()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, Frame);
            Objective objective = Object.FindObjectOfType<Objective>();
            // The objective is already Revealed once the level's 60 start frames have run.
            Assert.Equal(ObjectiveStatus.Revealed, objective.CurrentStatus);
            WorldCommands.Select("Lifeform");
            return objective;
        }

        static void RunWhile(System.Func<bool> _condition, int _frames)
        {
            for (int i = 0; i < _frames && _condition(); i++) EngineLoop.Step(Frame);
        }

        [Fact]
        public void ReachingTheExitWinsTheMissionRecordsItCompletedAndContinueOpensTheCampaignOnTheNextMission()
        {
            Objective objective = StartMission();

            WorldCommands.Tile(MissionScene.Exit.x.ToString(), MissionScene.Exit.y.ToString(), 1);
            // The game leaves InProgress once the move ends the mission; up to 300 frames are
            // allowed for that.
            RunWhile(() => GameStateManager.Instance.CurrentGameState == GameState.InProgress, 300);

            Assert.Equal(ObjectiveStatus.Completed, objective.CurrentStatus);
            Assert.Equal(GameState.Victory, GameStateManager.Instance.CurrentGameState);
            // The mission is read before Continue, so the same object can be checked against the
            // campaign's current mission after the menu loads.
            Mission mission = CampaignProgress.Instance.LoadedMission;
            Assert.Equal(Scenes.TestLevel, mission.sceneName);
            Assert.True(mission.Completed);
            // The win screen counts as shown when its ui object is active in the hierarchy.
            Assert.True(WinScreen.Instance.ui.activeInHierarchy);

            Assert.Contains(MenuCommands.Clickables(), g => g.name == "Continue");
            MenuCommands.Click("Continue");
            RunWhile(() => SceneManager.GetActiveScene().name != Scenes.MainMenu, 90);
            EngineLoop.Run(5, Frame);

            Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
            Assert.True(GameObject.Find("CampaignMenu") != null);
            // After the win, the campaign's current mission is the first entry in the won
            // mission's unlockedMissions list.
            Assert.Same(mission.unlockedMissions[0], CampaignProgress.Instance.CurrentMission);
            Assert.Contains(MenuCommands.Clickables(), g => g.name == "Test2Mission");
        }

        [Fact]
        public void WhenTheGuardKillsTheLifeformTheObjectiveFailsAndTheMissionIsLostNotCompleted()
        {
            Objective objective = StartMission();
            // Next to the guard, which attacks it each human turn.
            WorldCommands.Tile("2", "1", 1);
            // Sixty frames let the move to the tile next to the guard finish before turns are
            // ended.
            EngineLoop.Run(60, Frame);

            // Runs at most six rounds. Each round taps Return and waits until two more turns have
            // passed and the Alien side is back, or until the game leaves InProgress. For example,
            // from turn 1 a round waits for turn 3. Each wait is capped at 600 frames.
            for (int round = 0; round < 6 && GameStateManager.Instance.CurrentGameState == GameState.InProgress; round++)
            {
                int turn = TurnManager.Instance.TurnCount;
                Input.Tap(KeyCode.Return);
                RunWhile(() => GameStateManager.Instance.CurrentGameState == GameState.InProgress
                    && (TurnManager.Instance.TurnCount < turn + 2 || TurnManager.Instance.CurrentTurn != TurnManager.TurnType.Alien), 600);
            }
            // Five frames let the lose screen and objective state settle before they are checked.
            EngineLoop.Run(5, Frame);

            Assert.False(GameObject.Find("Lifeform").GetComponent<Entity>().IsAlive);
            Assert.Equal(ObjectiveStatus.Failed, objective.CurrentStatus);
            Assert.Equal(GameState.Loss, GameStateManager.Instance.CurrentGameState);
            Assert.True(LoseScreen.Instance.ui.activeInHierarchy);
            // A lost mission keeps Completed false.
            Assert.False(CampaignProgress.Instance.LoadedMission.Completed);
            Assert.Contains(MenuCommands.Clickables(), g => g.name == "RestartMission");
        }
    }
}
