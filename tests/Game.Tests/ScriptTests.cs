using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The scripted level's script, played as the example plays it: its triggers fire from play,
    /// its conditions hold or hold back, and its actions change the game.
    /// </summary>
    public class ScriptTests : EngineHost
    {
        static void Run(params string[] _lines)
        {
            foreach (string line in _lines)
            {
                Assert.True(Commands.Run(line.Split(' ')), line);
                EngineLoop.Step(1f / 30f);
            }
        }

        static Objective Objective(string _id)
        {
            return Object.FindObjectsOfType<Objective>().Single(o => o.uniqueID == _id);
        }

        static Entity Unit(string _name)
        {
            return GameObject.Find(_name).GetComponent<Entity>();
        }

        [Fact]
        public void TheLevelsScriptRunsFromPlay()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(ScriptScene.Level);
            EngineLoop.Run(60, 1f / 30f);
            Assert.Equal(ObjectiveStatus.Revealed, Objective("escape").CurrentStatus);
            Assert.Equal(ObjectiveStatus.Revealed, Objective("wound").CurrentStatus);

            // Selecting adds biomass; two tiles walked (out of the locker) give 2 AP back; the
            // lift's switch on the way calls the lift (its gate opens).
            Run("select Lifeform", "hide Locker", "wait 30", "move 2 0", "wait 90");
            Assert.Equal(5, BiomassManager.Instance.Biomass.Value);
            Assert.Equal(5, Unit("Lifeform").AP.Current.Value);
            Assert.False(Object.FindObjectOfType<LiftControl>().pathObstructions.activeSelf);
            // The biomass buys the Lash upgrade: the lifeform gains its ability (a unit event).
            Run("upgrade 0 0");
            Assert.True(GameObject.Find("LifeformGainsLash").GetComponent<UnitEventTrigger>().Triggered);

            // The turn's condition holds the child objective back while the optional one is open.
            Run("end", "wait 30");
            Assert.Equal(ObjectiveStatus.Hidden, Objective("take_lift").CurrentStatus);

            // Wounding the scientist to half health completes the optional objective; the next
            // turn's condition then reveals the child objective.
            Run("select Lifeform", "attack Scientist", "wait 60");
            Assert.Equal(ObjectiveStatus.Completed, Objective("wound").CurrentStatus);
            Run("end", "wait 30");
            Assert.Equal(ObjectiveStatus.Revealed, Objective("take_lift").CurrentStatus);

            // Two Alien turns have ended: the reinforcements' wave spawned a guard in the Hall.
            Entity guard = Object.FindObjectsOfType<Entity>().Single(e => e.HasLabel("guard"));
            Assert.Equal(ScriptScene.SpawnTile, guard.CurrentTile.gridObject.position);

            // The lift carries the lifeform into the lab: both objectives are done, and the
            // countdown starts. Killed from the lab, the scientist completes the second optional
            // objective (its rooms differ). When the countdown runs out the Hall is purged: the
            // guard dies, the hazmat worker is spared, the door is locked and the alarm scheme is on.
            Run("select Lifeform", "move 0 1", "wait 90");
            Assert.Equal("Lab", Unit("Lifeform").CurrentRoom.name);
            Assert.Equal(ObjectiveStatus.Completed, Objective("take_lift").CurrentStatus);
            Assert.Equal(ObjectiveStatus.Completed, Objective("escape").CurrentStatus);
            Run("ability 1 Scientist", "wait 30");
            Assert.False(Unit("Scientist").IsAlive);
            Assert.Equal(ObjectiveStatus.Completed, Objective("kill_from_lab").CurrentStatus);
            Run("wait " + (ScriptScene.PurgeSeconds * 30 + 60));
            Assert.False(guard.IsAlive);
            Assert.True(Unit("Hazmat").IsAlive);
            Assert.True(GameObject.Find("LabDoor").GetComponent<Door>().IsLocked);
            Transform schemes = GameObject.Find("SchemeObjects").transform;
            Assert.True(schemes.Find("AlarmLights").gameObject.activeSelf);
            Assert.False(schemes.Find("NormalLights").gameObject.activeSelf);
        }

        [Fact]
        public void ADelayedActionWaitsItsWholeDelayEachTimeItIsDone()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(ScriptScene.Level);
            EngineLoop.Run(60, 1f / 30f);
            var action = new GameObject("Delayed").AddComponent<CustomAction>();
            action.delay = 1f;
            int done = 0;
            var onAction = new UnityEngine.Events.UnityEvent();
            onAction.AddListener(() => done++);
            action.Set("action", onAction);

            action.DoAction();
            EngineLoop.Run(45, 1f / 30f);
            Assert.Equal(1, done);
            action.DoAction();
            EngineLoop.Run(15, 1f / 30f);
            Assert.Equal(1, done);
            EngineLoop.Run(30, 1f / 30f);
            Assert.Equal(2, done);
        }
    }
}
