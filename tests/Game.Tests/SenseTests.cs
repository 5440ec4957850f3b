using Example;
using Solnelix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The senses and the enemy kinds: a noise the guard hears is investigated on its turn; a civilian that sees the lifeform flees.</summary>
    public class SenseTests : EngineHost
    {
        [Fact]
        public void AnOpenedDoorIsHeardByTheCalmGuardWhichTurnsSuspiciousAndGoesToInvestigateTheTile()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, 1f / 30f);
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();
            Entity lifeform = GameObject.Find("Lifeform").GetComponent<Entity>();
            Tile beside = Grid.Instance.GetGridObject<Tile>(new IntVector2(1, 1));
            Assert.True(Commands.Run(new[] { "select", "Lifeform" }));
            Assert.True(Commands.Run(new[] { "move", "1", "1" }));
            EngineLoop.Run(60, 1f / 30f);
            Assert.False(guard.Vision.CanSeeEntity(lifeform));

            // The door's noise reaches the guard, out of its sight: it marks the opener's tile and turns Suspicious.
            Assert.True(Commands.Run(new[] { "open", "Door" }));
            EngineLoop.Run(30, 1f / 30f);
            Assert.Equal(Unit.AlertState.Suspicious, guard.Unit.alertState);
            Assert.Equal(beside, guard.Unit.TileToInvestigate);

            // On its turn it walks towards the tile, where it finds the lifeform.
            Tile start = guard.CurrentTile;
            Assert.True(Commands.Run(new[] { "end" }));
            Assert.NotEqual(start, guard.CurrentTile);
            Assert.True(Vector3.Distance(guard.CurrentTile.transform.position, beside.transform.position) < Vector3.Distance(start.transform.position, beside.transform.position));
            Assert.Equal(Unit.AlertState.Alert, guard.Unit.alertState);
        }

        [Fact]
        public void ACivilianThatSeesTheLifeformFleesToTheExitOnItsTurnAndEscapes()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(EnemyScene.Name);
            EngineLoop.Run(60, 1f / 30f);
            Entity civilian = GameObject.Find("Civilian").GetComponent<Entity>();
            var escaped = GameObject.Find("CivilianEscaped").GetComponent<EscapedTrigger>();
            Assert.Equal(Unit.AlertState.Calm, civilian.Unit.alertState);

            // The lifeform steps into its sight: it turns alert.
            Assert.True(Commands.Run(new[] { "select", "Lifeform" }));
            Assert.True(Commands.Run(new[] { "move", "1", "0" }));
            EngineLoop.Run(60, 1f / 30f);
            Assert.Equal(Unit.AlertState.Alert, civilian.Unit.alertState);

            // On its turn it runs to the exit tile and leaves the level; the trigger fires once, not again when the Motivatio escapes too.
            Entity motivatio = GameObject.Find("Motivatio").GetComponent<Entity>();
            int fired = 0;
            escaped.onTriggered.AddListener(() => fired++);
            Assert.True(Commands.Run(new[] { "end" }));
            Assert.Equal(new IntVector2(5, 1), civilian.CurrentTile.gridObject.position);
            Assert.True(civilian.IsExiled);
            Assert.True(motivatio.IsExiled);
            Assert.Equal((1, 1), (escaped.CurrentEscapes, fired));
        }
    }
}
