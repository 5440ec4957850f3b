using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Fighting beyond a plain attack: a cooldown over the user's turns, the two lifeforms' group attack, an ability an effect takes away.</summary>
    public class CombatTests : EngineHost
    {
        static Entity StartLevel()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, 1f / 30f);
            Assert.True(Commands.Run(new[] { "select", "Lifeform" }));
            return GameObject.Find("Lifeform").GetComponent<Entity>();
        }

        static void Run(params string[] _words)
        {
            Assert.True(Commands.Run(_words));
        }

        [Fact]
        public void BothLifeformsMarkTheGuardAndTheGroupAttackStrikesItWithBoth()
        {
            Entity lifeform = StartLevel();
            Entity second = GameObject.Find("Lifeform2").GetComponent<Entity>();
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();
            Run("mark", "Guard"); // each walks into reach and marks it
            Run("click", "GroupAttackCancel"); // unmarked: the group attack is no longer offered, and a click on it does nothing
            Run("click", "GroupAttack");
            EngineLoop.Run(10, 1f / 30f);
            Assert.Null(GameObject.Find("GroupAttack"));
            Assert.True(Reactions.Instance.AllowReactionHandling);
            Run("mark", "Guard");
            Run("select", "Lifeform2");
            Run("mark", "Guard");
            Assert.Equal(3, guard.Health.Current.Value);

            Run("click", "GroupAttack");
            EngineLoop.Run(150, 1f / 30f);

            Assert.False(guard.IsAlive); // 2 + 2 through its armour; one strike alone leaves it 1
            Assert.Equal((0, 0), (lifeform.AttackActions.Current.Value, second.AttackActions.Current.Value));
            Assert.Null(lifeform.MainAttack.GroupAttackTarget);
        }

        [Fact]
        public void ALifeformThatWalksOutOfReachOfItsMarkIsLeftOutOfTheGroupAttack()
        {
            Entity lifeform = StartLevel();
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();
            Run("move", "1", "0");
            EngineLoop.Run(60, 1f / 30f);
            Run("ability", "1", "Guard"); // Spit: the guard is left 2, one strike's worth
            Run("mark", "Guard");
            Run("select", "Lifeform2");
            Run("mark", "Guard");
            Run("move", "0", "0"); // Lifeform2 walks off, its mark still set but out of reach
            EngineLoop.Run(90, 1f / 30f);

            Run("click", "GroupAttack");
            EngineLoop.Run(150, 1f / 30f);

            Assert.False(guard.IsAlive);
            Assert.Equal(0, lifeform.AP.Current.Value); // a kill by one attacker: the PackKill trigger (2 attackers) gives no AP
        }

        [Fact]
        public void AnAbilityRemovedByAnEffectLeavesItsUserFreeToBeDeselected()
        {
            StartLevel();
            Run("select", "Lifeform2");
            Entity second = GameObject.Find("Lifeform2").GetComponent<Entity>();
            Run("ability", "4"); // Shed: takes Hardened Shell away
            EngineLoop.Run(10, 1f / 30f);
            Assert.DoesNotContain(second.Abilities.Instances, a => a.DisplayName == "Hardened Shell");

            Run("select", "Lifeform"); // deselecting Lifeform2 ends its abilities' previews

            Assert.Equal("Lifeform", Solnelix.FindInteractableObjects.Instance.Selectable.name);
        }

        [Fact]
        public void AReactionItsUserCanNoLongerPayForOrWithOnlyAUserEffectStillEndsSoTheReactionsGoOn()
        {
            Entity lifeform = StartLevel();
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();
            Game.Abilities.Ability spot = guard.Abilities.Instances.Find(a => a.DisplayName == "Spot Enemy").Set("apCost", 1);
            var targets = new System.Collections.Generic.List<Game.Abilities.Target> { new Game.Abilities.Target(guard.gameObject, Game.Abilities.TargetType.User), new Game.Abilities.Target(lifeform.gameObject, Game.Abilities.TargetType.TriggerTarget) };

            // Queued while the guard had the AP, run after it was spent.
            spot.OnActivate(targets);
            guard.AP.Current.Value = 0;
            Reactions.Instance.StartCoroutine(Reactions.Instance.HandleReactions());
            EngineLoop.Run(30, 1f / 30f);
            Assert.False(Reactions.Instance.IsReacting);
            Assert.NotEqual(Unit.AlertState.Alert, guard.Unit.alertState);

            // No effect to run, only a flash on its user.
            GameObject prefab = EngineLoop.NewPrefab("abl_triggered_flash");
            prefab.AddComponent<Game.Abilities.Ability>().Set("abilityType", Game.Abilities.AbilityType.Triggered).Set("isReactionAbility", true).Set("cameraPan", false)
                .Set("userEffect", EngineLoop.NewPrefab("Flash"));
            Game.Abilities.Ability flash = guard.Abilities.CreateAbility(prefab.GetComponent<Game.Abilities.Ability>());
            flash.OnActivate(targets);
            Reactions.Instance.StartCoroutine(Reactions.Instance.HandleReactions());
            EngineLoop.Run(30, 1f / 30f);
            Assert.NotNull(guard.transform.Find("Flash(Clone)"));
            Assert.False(Reactions.Instance.IsReacting);
        }

        [Fact]
        public void PackSenseLimitedToHitsThatHurtTurnsTheSecondLifeformAtTheFirstHitThatWill()
        {
            StartLevel();
            Entity second = GameObject.Find("Lifeform2").GetComponent<Entity>();
            Game.Abilities.Ability packSense = second.Abilities.Instances.Find(a => a.DisplayName == "Pack Sense");
            packSense.GetComponent<Game.Abilities.Triggers.OnPreHitTrigger>().Set("onlyIfDamaged", true);
            Vector3 facing = second.transform.forward;

            Run("attack", "Guard"); // the lifeform's first hit, 2 damage

            Assert.NotEqual(facing, second.transform.forward);
        }

        [Fact]
        public void SpitOnCooldownIsRefusedUntilItHasCountedDownOverTheLifeformsTurns()
        {
            Entity lifeform = StartLevel();
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();
            Run("move", "1", "0");
            EngineLoop.Run(60, 1f / 30f);
            Run("ability", "1", "Guard");
            Assert.Equal(2, guard.Health.Current.Value);
            Run("end");
            Run("select", "Lifeform");
            int ap = lifeform.AP.Current.Value;

            Run("ability", "1", "Guard"); // one turn of its two left: refused

            Assert.Equal(2, guard.Health.Current.Value);
            Assert.Equal(ap, lifeform.AP.Current.Value);
            Run("end");
            Run("select", "Lifeform");
            Run("ability", "1", "Guard");
            Assert.Equal(1, guard.Health.Current.Value);
        }
    }
}
