using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Human side's turn: the guard acts through its AI (GuardEntityAI, its patrol and its sighting reaction).</summary>
    public class AITests : EngineHost
    {
        [Fact]
        public void OnTheHumanTurnTheGuardPatrolsSeesTheLifeformChasesItAndAttacks()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, 1f / 30f);
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();
            Entity lifeform = GameObject.Find("Lifeform").GetComponent<Entity>(); // the lifeform by the south wall, where its patrol's second leg ends
            Assert.Equal(Unit.AlertState.Calm, guard.Unit.alertState);

            // Its first patrol leg runs down the east wall, the lifeform out of its sight: it stops there, calm.
            Assert.True(Commands.Run(new[] { "end" }));
            Assert.Equal(Unit.AlertState.Calm, guard.Unit.alertState);
            Assert.Equal(new Vector3(3f, 0f, 0f), guard.CurrentTile.transform.position);

            // On the second leg, west along the south wall, it turns towards the lifeform, which
            // it sees: alert, it chased it to the next tile and hit it once (its one attack action, 1 damage).
            Assert.True(Commands.Run(new[] { "end" }));
            Assert.Equal(TurnManager.TurnType.Alien, TurnManager.Instance.CurrentTurn);
            Assert.Equal(5, TurnManager.Instance.TurnCount);
            Assert.Equal(Unit.AlertState.Alert, guard.Unit.alertState);
            Assert.Equal(new Vector3(1f, 0f, 0f), guard.CurrentTile.transform.position);
            Assert.Equal(2, lifeform.Health.Current.Value);
            Assert.Equal(0, guard.AttackActions.Current.Value);
        }
    }
}
