/*
 * Drives the test level through typed commands and checks the lifeform's fight with the guard. One
 * helper starts the level and lands the first hit. Two tests build on that state: one finishes the
 * guard with an ability, the other tries a second attack. A third test gives the guard extra
 * weapons and checks which slot a newly equipped one takes.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player's lifeform fights the guard: its attack (right-click on the enemy) and its ability (number key, then the target).</summary>
    public class AttackTests : EngineHost
    {
        /// <summary>
        /// Returns both entities after the first attack, with the checks both callers rely on: the
        /// lifeform stands on tile (2, 0, 1), the guard is down to 1 health and no attack action is
        /// left.
        /// </summary>
        static (Entity lifeform, Entity guard) StartAndAttack()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            // Sixty frames of 1/30 s, two seconds of game time, let the level set itself up before
            // any command.
            EngineLoop.Run(60, 1f / 30f);
            Assert.True(Commands.Run(new[] { "select", "Lifeform" }));
            // Out of reach: the lifeform walks up to the guard and hits it for 2.
            Assert.True(Commands.Run(new[] { "attack", "Guard" }));
            Entity lifeform = GameObject.Find("Lifeform").GetComponent<Entity>();
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();
            Assert.Equal(new Vector3(2f, 0f, 1f), lifeform.CurrentTile.transform.position);
            Assert.Equal(1, guard.Health.Current.Value);
            Assert.Equal(0, lifeform.AttackActions.Current.Value);
            return (lifeform, guard);
        }

        [Fact]
        public void TheLifeformWalksUpAndHitsTheGuardThenItsAbilityKillsIt()
        {
            (Entity lifeform, Entity guard) = StartAndAttack();
            // AP is read after the attack, so the check below counts only the ability's cost of 2.
            int ap = lifeform.AP.Current.Value;

            Assert.True(Commands.Run(new[] { "ability", "1", "Guard" }));

            Assert.Equal(0, guard.Health.Current.Value);
            Assert.False(guard.IsAlive);
            Assert.Equal(ap - 2, lifeform.AP.Current.Value);
        }

        [Fact]
        public void WithNoAttackActionLeftASecondAttackIsRefused()
        {
            (Entity lifeform, Entity guard) = StartAndAttack();
            int ap = lifeform.AP.Current.Value;

            // The command itself still reports success; the refusal shows only in unchanged
            // health, AP and position.
            Assert.True(Commands.Run(new[] { "attack", "Guard" }));

            Assert.Equal(1, guard.Health.Current.Value);
            Assert.Equal(ap, lifeform.AP.Current.Value);
            Assert.Equal(new Vector3(2f, 0f, 1f), lifeform.CurrentTile.transform.position);
        }

        [Fact]
        public void AWeaponEquippedWhileALostOneIsStillEquippedTakesItsSlot()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, 1f / 30f);
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();
            Weapon pistol = Scenes.Make("Pistol", guard.transform).AddComponent<Weapon>().Set("weaponName", "Pistol").Set("weaponType", Weapon.WeaponType.Secondary);
            Scenes.Make("Grenade", guard.transform).AddComponent<Weapon>().Set("weaponName", "Grenade").Set("weaponType", Weapon.WeaponType.Thrown);
            // Together with its Rifle child, the pistol and grenade make three equipped weapons
            // after these two frames.
            EngineLoop.Run(2, 1f / 30f);
            Assert.Equal(3, guard.Unit.equippedWeapons.Count);

            Object.Destroy(guard.transform.Find("Rifle").gameObject);
            // Two frames run after the destroy call, so the pistol is equipped only once the rifle
            // object is gone.
            EngineLoop.Run(2, 1f / 30f);
            guard.Unit.EquipWeapon(pistol);

            Assert.Equal(pistol, guard.Unit.CurrentWeapon);
            Assert.Equal(pistol, guard.Unit.equippedWeapons[Weapon.WeaponType.Secondary]);
        }
    }
}
