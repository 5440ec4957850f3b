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

            // Selecting adds biomass; two tiles walked give 2 AP back.
            Run("select Lifeform", "move 2 0", "wait 60");
            Assert.Equal(5, BiomassManager.Instance.Biomass.Value);
            Assert.Equal(6, Unit("Lifeform").AP.Current.Value);

            // The turn's condition holds the child objective back while the optional one is open.
            Run("end", "wait 30");
            Assert.Equal(ObjectiveStatus.Hidden, Objective("open_door").CurrentStatus);

            // Wounding the scientist to half health completes the optional objective; the next
            // turn's condition then reveals the child objective.
            Run("select Lifeform", "attack Scientist", "wait 60");
            Assert.Equal(ObjectiveStatus.Completed, Objective("wound").CurrentStatus);
            Run("end", "wait 30");
            Assert.Equal(ObjectiveStatus.Revealed, Objective("open_door").CurrentStatus);
        }
    }
}
