/*
 * Starts the test level and checks the hit rules against its lifeform and guard in three ways: the
 * damage a hit would deal, computed without applying it through Attack.CalculateDamageInfo; hits
 * of fixed size applied with Entity.Damage while listeners count the defender's events; and the
 * back-attack and awareness flags from Attack.PrepareDamageResult. Each test starts the level
 * afresh, and the changes a test makes to the attacker's MainAttack and the guard's stats carry
 * through that test's later assertions.
 */
using Example;
using Game.Actions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules a hit rests on (Attack, DamageInfo, Entity.Damage, EntityEvents): the damage
    /// dealt, the hit's direction, and what a hit does to the defender's health and events.
    /// </summary>
    public class DamageRulesTests : EngineHost
    {
        /// <summary>
        /// Runs 60 frames at 30 a second so that the level's units exist before GameObject.Find
        /// looks them up.
        /// </summary>
        static (Entity lifeform, Entity guard) StartLevel()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, 1f / 30f);
            return (GameObject.Find("Lifeform").GetComponent<Entity>(), GameObject.Find("Guard").GetComponent<Entity>());
        }

        static int DamageOf(Entity _attacker, Entity _defender)
        {
            // Only works out the damage and applies none of it, so the guard's health stays as it
            // is; the hit counts as coming from where the attacker stands.
            return Attack.CalculateDamageInfo(_attacker, _attacker.MainAttack, _defender, _attacker.transform.position, Attack.ModifiedDamage).Damage;
        }

        [Fact]
        public void ArmourTakesItsValueOffEachHitAfterTheAttackersMultiplierAndBonusUnlessTheAttackPiercesIt()
        {
            (Entity lifeform, Entity guard) = StartLevel();
            // With armour 1, the lifeform's attack of 3 gets 2 through, which takes the guard from
            // 3 health to 1.
            guard.Armour.Current.Value = 1;

            // The lifeform's attack (3) on the guard: 2 get through, and the armour stays.
            Assert.True(Commands.Run(new[] { "select", "Lifeform" }));
            Assert.True(Commands.Run(new[] { "attack", "Guard" }));
            Assert.Equal(1, guard.Health.Current.Value);
            Assert.Equal(1, guard.Armour.Current.Value);

            // This is the lifeform's own attack config, so each change below stays in place for
            // the next assertion.
            AttackConfig attack = lifeform.MainAttack;
            attack.DamageMultiplier = 200f;
            attack.DamageBonus = 1;
            Assert.Equal(6, DamageOf(lifeform, guard)); // 3 x 200% + 1 - 1
            guard.Armour.Current.Value = 9;
            Assert.Equal(0, DamageOf(lifeform, guard)); // never below 0
            attack.pierceArmour = true;
            // Piercing ignores the 9 armour, leaving 3 x 200% + 1 = 7.
            Assert.Equal(7, DamageOf(lifeform, guard));
            attack.DamageBonus = -10;
            // 6 - 10 would be negative, so it is held at 0 even when the attack pierces.
            Assert.Equal(0, DamageOf(lifeform, guard));
            attack.DamageBonus = 1;
            guard.Invincible.Value = true;
            // With the bonus back at 1 and piercing still on, an invincible defender takes 0.
            Assert.Equal(0, DamageOf(lifeform, guard));
        }

        [Fact]
        public void HealthStopsAtZeroAndTheDeathEventsFireOnceWhileAHitThatDealsNothingIsNoDamage()
        {
            (Entity lifeform, Entity guard) = StartLevel();
            guard.Armour.Current.Value = 0; // unarmoured: each hit counts in full
            int hits = 0, damaged = 0, deaths = 0, globalDeaths = 0;
            guard.Events.onBeenHit.AddListener(() => hits++);
            guard.Events.onTakeDamage.AddListener(() => damaged++);
            guard.Events.onDeath.AddListener(() => deaths++);
            // This global event passes the dying entity, so only the guard's deaths are counted.
            GlobalEventsManager.Instance.onEntityDeath += e => { if (e == guard) globalDeaths++; };
            // Calls guard.Damage directly with a fixed amount, so no attack config is involved.
            System.Action<int> hit = d => guard.Damage(new DamageInfo(d, DamageType.Melee, lifeform.gameObject, guard.gameObject, DefaultActions.Instance.attack));

            hit(0);
            // A zero hit still raises onBeenHit but not onTakeDamage, and the guard stays calm.
            Assert.Equal((1, 0, 3), (hits, damaged, guard.Health.Current.Value));
            Assert.Equal(Unit.AlertState.Calm, guard.Unit.alertState);

            hit(1); // a hit it survives alerts it
            Assert.Equal((2, 1, 2), (hits, damaged, guard.Health.Current.Value));
            Assert.Equal(Unit.AlertState.Alert, guard.Unit.alertState);
            Assert.Equal(0, deaths);

            // 5 against the 2 health left stops at 0 rather than going to -3.
            hit(5);
            Assert.Equal(0, guard.Health.Current.Value);
            Assert.False(guard.IsAlive);
            Assert.Equal((1, 1), (deaths, globalDeaths));

            hit(5); // the dead take no more damage and do not die again
            // A few frames run so that any later death handling would show up in the counts.
            EngineLoop.Run(5, 1f / 30f);
            Assert.Equal(0, guard.Health.Current.Value);
            Assert.Equal((1, 1), (deaths, globalDeaths));
        }

        [Fact]
        public void AHitFromWithinFiftyDegreesBehindTheDefenderIsABackAttackAndOnlyAnAlertDefenderIsAware()
        {
            (Entity lifeform, Entity guard) = StartLevel();
            // The guard stands at 3,2 facing -z.
            Assert.True(Attack.PrepareDamageResult(lifeform.MainAttack, lifeform, guard, new Vector3(3f, 0f, 4f)).backAttack);
            // The angle is taken from straight behind the guard (+z) to the hit's origin: (2,3)
            // lies at (-1,1) from the guard, 45 degrees and within fifty; (1.5,3) lies at
            // (-1.5,1), about 56 degrees, outside it.
            Assert.True(Attack.PrepareDamageResult(lifeform.MainAttack, lifeform, guard, new Vector3(2f, 0f, 3f)).backAttack); // 45 degrees
            Assert.False(Attack.PrepareDamageResult(lifeform.MainAttack, lifeform, guard, new Vector3(1.5f, 0f, 3f)).backAttack); // 56 degrees
            // (3,0) is straight in front of the guard.
            Assert.False(Attack.PrepareDamageResult(lifeform.MainAttack, lifeform, guard, new Vector3(3f, 0f, 0f)).backAttack);

            // At the start of the level the guard is calm, so it is unaware of the hit.
            Assert.True(Attack.PrepareDamageResult(lifeform.MainAttack, lifeform, guard, lifeform.transform.position).defenderUnaware);
            guard.Unit.SetAlertState(Unit.AlertState.Alert, true);
            Assert.False(Attack.PrepareDamageResult(lifeform.MainAttack, lifeform, guard, lifeform.transform.position).defenderUnaware);
        }
    }
}
