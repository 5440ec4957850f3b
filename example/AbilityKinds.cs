using System;
using System.Collections.Generic;
using Game;
using Game.Abilities;
using Game.Abilities.Effects;
using Game.Abilities.Triggers;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The test level's units' other abilities, as their prefabs would carry them: a passive for
    /// the passives grid, and triggered abilities that put the game's trigger and effect kinds to
    /// work in play, a few lines each.
    /// </summary>
    public static class AbilityKinds
    {
        const TargetConfig.EffectTargetTypes User = TargetConfig.EffectTargetTypes.User;
        const TargetConfig.EffectTargetTypes Enemy = TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive;

        /// <summary>Gives each unit of the level its abilities (before the units start).</summary>
        public static void Level()
        {
            // After the bar's Spit and Consume (keys 3 to 7).
            GameObject egg = Egg();
            Give("Lifeform", KeenEyes(), AcidPool().Set("sortOrder", 1), LayEgg(egg).Set("sortOrder", 1), Hatch(egg).Set("sortOrder", 1),
                Overwatch().Set("sortOrder", 1), AcidClaws().Set("sortOrder", 1));
            Ability shell = HardenedShell();
            Give("Lifeform2", shell, PackSense(), Flank(), Bloodlust(), Scavenger(), Regrowth(), LastStand(), Ambush(),
                Web(), Pounce(), Shed(shell), Regrow(shell), Rally(), Dissolve(), Mutate());
            Give("Guard", KeenWatch(), Search());
        }

        /// <summary>Hardened Shell: when a hit hurts the lifeform, its shell hardens, 1 more armour until its next turn (OnBeingHitTrigger, StatModEffect).</summary>
        static Ability HardenedShell()
        {
            Ability ability = New("abl_triggered_hardenedShell", "Hardened Shell", AbilityType.Triggered);
            Trigger<OnBeingHitTrigger>(ability).Set("onlyIfDamaged", true);
            Effect<StatModEffect>(ability, OnUser()).Set("stat", StatModEffect.Stat.Armour).Set("value", 1f).Set("duration", 1);
            return ability;
        }

        /// <summary>Pack Sense: as an ally is about to strike, the lifeform turns to face the one struck (OnPreHitTrigger, RotateEffect).</summary>
        static Ability PackSense()
        {
            Ability ability = New("abl_triggered_packSense", "Pack Sense", AbilityType.Triggered);
            Trigger<OnPreHitTrigger>(ability).Set("attackerTypes", TriggerTargetTypes.Ally);
            Effect<RotateEffect>(ability, Area(TargetType.Defender, User, 5f)).faceTargetMethod = RotateEffect.RotateTargetType.RotateToFace;
            return ability;
        }

        /// <summary>Flank: when an ally hits an enemy, the lifeform rears up for a moment (OnHitTrigger, PlayAnimationEffect, WaitForTimeEffect).</summary>
        static Ability Flank()
        {
            Ability ability = New("abl_triggered_flank", "Flank", AbilityType.Triggered);
            Trigger<OnHitTrigger>(ability).Set("attackerTypes", TriggerTargetTypes.Ally);
            Effect<PlayAnimationEffect>(ability, OnUser()).Set("waitForAnimationEnd", false)
                .Set("mecanimAction", new MecanimAction { parameterType = MecanimActionType.Trigger, parameterName = "Alerted" });
            Effect<WaitForTimeEffect>(ability, OnUser()).Set("seconds", 0.5f);
            return ability;
        }

        /// <summary>Bloodlust: a kill feeds the swarm 1 biomass (OnKillTrigger, ResourceModEffect).</summary>
        static Ability Bloodlust()
        {
            Ability ability = New("abl_triggered_bloodlust", "Bloodlust", AbilityType.Triggered);
            Trigger<OnKillTrigger>(ability).Set("killerTypes", TriggerTargetTypes.Enemy);
            Effect<ResourceModEffect>(ability, OnUser()).Set("amount", 1);
            return ability;
        }

        /// <summary>Scavenger: when an enemy dies, the lifeform heals 1 now and 1 at each of its next two turns (OnDeathTrigger, HealEffect over time).</summary>
        static Ability Scavenger()
        {
            Ability ability = New("abl_triggered_scavenger", "Scavenger", AbilityType.Triggered);
            Trigger<OnDeathTrigger>(ability).Set("diedTypes", TriggerTargetTypes.Enemy);
            Effect<HealEffect>(ability, OnUser()).Set("amount", 1).Set("duration", 2);
            return ability;
        }

        /// <summary>Regrowth: when the lifeform is healed, it stands firm (OnHealTrigger, which the game leaves unhooked: it never fires; ImmobilizeEffect).</summary>
        static Ability Regrowth()
        {
            Ability ability = New("abl_triggered_regrowth", "Regrowth", AbilityType.Triggered);
            Trigger<OnHealTrigger>(ability).Set("healedTypes", TriggerTargetTypes.User);
            Effect<ImmobilizeEffect>(ability, OnUser()).Set("duration", 1);
            return ability;
        }

        /// <summary>Last Stand: at 1 health, 1 more damage (OnThresholdTrigger, which the game leaves unhooked: it never fires; StatModEffect).</summary>
        static Ability LastStand()
        {
            Ability ability = New("abl_triggered_lastStand", "Last Stand", AbilityType.Triggered);
            Trigger<OnThresholdTrigger>(ability).Set("thresholdTypes", TriggerTargetTypes.User);
            Effect<StatModEffect>(ability, OnUser()).Set("stat", StatModEffect.Stat.DamageBonus).Set("value", 1f).Set("duration", -1);
            return ability;
        }

        /// <summary>Ambush: an enemy that steps next to the lifeform is stopped in its tracks (OnOtherEntersUserAreaTrigger, CancelMovementEffect).</summary>
        static Ability Ambush()
        {
            Ability ability = New("abl_triggered_ambush", "Ambush", AbilityType.Triggered);
            Trigger<OnOtherEntersUserAreaTrigger>(ability).Set("triggerArea", Area(TargetType.User, Enemy, 1.5f));
            Effect<CancelMovementEffect>(ability, Area(TargetType.Attacker, Enemy, 0f));
            return ability;
        }

        /// <summary>Keen Watch: a guard that turns alert watches further, 1 more vision range (OnChangeAlertStateTrigger, StatModEffect).</summary>
        static Ability KeenWatch()
        {
            Ability ability = New("abl_triggered_keenWatch", "Keen Watch", AbilityType.Triggered);
            Trigger<OnChangeAlertStateTrigger>(ability).Set("fromAlertState", Unit.AlertState.Calm | Unit.AlertState.Suspicious).Set("toAlertState", Unit.AlertState.Alert);
            Effect<StatModEffect>(ability, OnUser()).Set("stat", StatModEffect.Stat.VisionRange).Set("value", 1f).Set("duration", -1);
            return ability;
        }

        /// <summary>
        /// Search: when the guard reaches the tile where it last saw an enemy, it drops its marks
        /// and looks around (OnReachedDestinationTrigger, ClearTilesEffect, LookAroundEffect).
        /// </summary>
        static Ability Search()
        {
            Ability ability = New("abl_triggered_search", "Search", AbilityType.Triggered);
            Trigger<OnReachedDestinationTrigger>(ability).Set("triggerArea", Area(TargetType.User, User, 0f));
            Effect<ClearTilesEffect>(ability, OnUser());
            Effect<LookAroundEffect>(ability, OnUser());
            return ability;
        }

        /// <summary>
        /// Web (bar): spit a web at an enemy up to 3 tiles away, 2 AP: it cannot move until its
        /// side's next turn, and the acid burns 1 at each of its next two turns, through armour
        /// (AoERangeEffect shows the reach; ImmobilizeEffect; DamageEffect over time).
        /// </summary>
        static Ability Web()
        {
            Ability ability = Activated("abl_active_web", "Web", 2, Area(TargetType.User, Enemy, 3f));
            Effect<AoERangeEffect>(ability, Area(TargetType.User, Enemy, 3f));
            Effect<ImmobilizeEffect>(ability, Picked(Enemy)).Set("duration", 1);
            Effect<DamageEffect>(ability, Picked(Enemy)).Set("damage", 1).Set("ignoreArmour", true).Set("duration", 2);
            return ability;
        }

        /// <summary>
        /// Pounce (bar): leap next to an enemy up to 4 tiles away and strike it, 1 AP and the
        /// attack action (PathPredictionAbilityEffect shows the way while picking; MoveEffect to
        /// the nearest free tile beside it; WaitForAbilityTriggerEffect gives the leap its moment;
        /// AttackEffect).
        /// </summary>
        static Ability Pounce()
        {
            Ability ability = Activated("abl_active_pounce", "Pounce", 1, Area(TargetType.User, Enemy, 4f)).Set("attackActionRequirement", 1);
            Effect<PathPredictionAbilityEffect>(ability, Picked(Enemy));
            Effect<MoveEffect>(ability, Area(TargetType.PickTarget, TargetConfig.EffectTargetTypes.EmptyTile | TargetConfig.EffectTargetTypes.NotUserTile, 1.5f));
            Effect<WaitForAbilityTriggerEffect>(ability, OnUser()).timeOut = 0.3f;
            Effect<AttackEffect>(ability, Picked(Enemy)).Set("apCostMode", AbilityEffect.CostMode.Custom).Set("apCost", 0);
            return ability;
        }

        /// <summary>Shed (bar): the lifeform sheds its shell, losing Hardened Shell, 1 AP (RemoveAbilityEffect).</summary>
        static Ability Shed(Ability _shell)
        {
            Ability ability = Activated("abl_active_shed", "Shed", 1, null);
            Effect<RemoveAbilityEffect>(ability, OnUser()).Set("abilitiesToRemove", new List<Ability> { _shell });
            return ability;
        }

        /// <summary>Regrow (bar): the lifeform grows its shell back, gaining Hardened Shell, 2 AP (AddAbilitiesEffect).</summary>
        static Ability Regrow(Ability _shell)
        {
            Ability ability = Activated("abl_active_regrow", "Regrow", 2, null);
            Effect<AddAbilitiesEffect>(ability, OnUser()).Set("abilitiesToAdd", new List<Ability> { _shell });
            return ability;
        }

        /// <summary>Rally (bar): call an ally up to 5 tiles away, which is then selected, free (SelectUnitEffect).</summary>
        static Ability Rally()
        {
            var ally = TargetConfig.EffectTargetTypes.Friend | TargetConfig.EffectTargetTypes.NotUser | TargetConfig.EffectTargetTypes.IsAlive;
            Ability ability = Activated("abl_active_rally", "Rally", 0, Area(TargetType.User, ally, 5f));
            Effect<SelectUnitEffect>(ability, Picked(ally));
            return ability;
        }

        /// <summary>Dissolve (bar): melt a dead enemy beside the lifeform away, 1 AP (ExileEffect).</summary>
        static Ability Dissolve()
        {
            var dead = TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsDead;
            Ability ability = Activated("abl_active_dissolve", "Dissolve", 1, Area(TargetType.User, dead, 1.5f));
            Effect<ExileEffect>(ability, Picked(dead));
            return ability;
        }

        /// <summary>
        /// Acid Pool (bar): a pool of acid around an enemy up to 3 away for 2 turns, 2 AP; an enemy
        /// in it is burnt, 1 armour less until its next turn (AbilityZoneEffect giving the
        /// debuff Acid Burn, a StatModEffect).
        /// </summary>
        static Ability AcidPool()
        {
            Ability burn = New("abl_passive_acidBurn", "Acid Burn", AbilityType.Passive).Set("isDebuff", true);
            Effect<StatModEffect>(burn, OnUser()).Set("stat", StatModEffect.Stat.Armour).Set("value", -1f).Set("duration", 1);
            Ability ability = Activated("abl_active_acidPool", "Acid Pool", 2, Area(TargetType.User, Enemy, 3f));
            Effect<AbilityZoneEffect>(ability, Area(TargetType.PickTarget, Enemy, 1f)).Set("abilitiesGained", new List<Ability> { burn }).Set("duration", 2);
            return ability;
        }

        /// <summary>The egg the lifeform lays: a blank placeholder, found again by its name.</summary>
        static GameObject Egg()
        {
            GameObject egg = EngineLoop.NewPrefab("Egg");
            egg.AddComponent<EffectSettings>();
            return egg;
        }

        /// <summary>Lay Egg (bar): the lifeform lays an egg that it carries, 1 AP (SpawnEffect).</summary>
        static Ability LayEgg(GameObject _egg)
        {
            Ability ability = Activated("abl_active_layEgg", "Lay Egg", 1, null);
            Effect<SpawnEffect>(ability, OnUser()).Set("prefab", _egg).Set("parentToOrigin", true).Set("spawnLimit", 1);
            return ability;
        }

        /// <summary>Hatch (bar): the egg the lifeform carries hatches and is gone, free (RemoveSpawnEffect).</summary>
        static Ability Hatch(GameObject _egg)
        {
            Ability ability = Activated("abl_active_hatch", "Hatch", 0, null);
            Effect<RemoveSpawnEffect>(ability, OnUser()).effectToRemove = _egg;
            return ability;
        }

        /// <summary>
        /// Overwatch (bar): the lifeform marks the tile of an enemy up to 4 away to watch and crouches, 1 AP
        /// (OverwatchTileEffect; PlayAnimationEffect; WaitForAnimationEventEffect waits a moment
        /// for the crouch's event).
        /// </summary>
        static Ability Overwatch()
        {
            Ability ability = Activated("abl_active_overwatch", "Overwatch", 1, Area(TargetType.User, Enemy, 4f));
            Effect<OverwatchTileEffect>(ability, Picked(Enemy)).isAddTile = true;
            Effect<PlayAnimationEffect>(ability, OnUser()).Set("waitForAnimationEnd", false)
                .Set("mecanimAction", new MecanimAction { parameterType = MecanimActionType.Bool, parameterName = "InOverwatch", boolValue = true });
            Effect<WaitForAnimationEventEffect>(ability, OnUser()).timeOut = 0.3f;
            return ability;
        }

        /// <summary>Acid Claws (bar): the lifeform's attacks pierce armour until its next turn, 1 AP (AttributeModEffect).</summary>
        static Ability AcidClaws()
        {
            Ability ability = Activated("abl_active_acidClaws", "Acid Claws", 1, null);
            Effect<AttributeModEffect>(ability, OnUser()).Set("attribute", EntAttribute.ArmourPiercing).Set("armourPiercing", true).Set("duration", 1);
            return ability;
        }

        /// <summary>
        /// Mutate (bar): the lifeform turns into a Brute, a lifeform of 5 health that hits for 4,
        /// keeping its wounds, AP and abilities, 3 AP (TransformEffect).
        /// </summary>
        static Ability Mutate()
        {
            Entity brute = TestLevelScene.Lifeform("Brute", Faction.Alien, TurnManager.TurnType.Alien, Vector3.zero, 0f, null);
            brute.Health.Max.BaseValue = brute.Health.Current.BaseValue = 5;
            brute.gameObject.AddComponent<AttackConfig>().Set("damage", 4).range = 1;
            brute.GetComponent<EntityAbilities>().Set("startingAbilities", new List<Ability>()).Set("disabledAbilityPrefabs", new List<Ability>());
            Ability ability = Activated("abl_active_mutate", "Mutate", 3, null);
            Effect<TransformEffect>(ability, OnUser()).Set("setHealth", Enum.ToObject(Field(typeof(TransformEffect), "setHealth").FieldType, 4)) // AddMaxDifference
                .Set("transformConfig", new List<TransformConfig> { new TransformConfig { toEntity = brute, fromSkin = "Any" } });
            return ability;
        }

        /// <summary>Keen Eyes: a passive (shown on the passives grid) that adds 1 to the lifeform's vision range for good.</summary>
        static Ability KeenEyes()
        {
            Ability ability = New("abl_passive_keenEyes", "Keen Eyes", AbilityType.Passive);
            Effect<StatModEffect>(ability, OnUser()).Set("stat", StatModEffect.Stat.VisionRange).Set("value", 1f).Set("duration", -1);
            return ability;
        }

        #region Helpers
        static void Give(string _unit, params Ability[] _abilities)
        {
            GameObject.Find(_unit).GetComponent<EntityAbilities>().StartingAbilities.AddRange(_abilities);
        }

        /// <summary>An ability prefab; only activated ones go on the ability bar, the others show on the passives grid.</summary>
        static Ability New(string _prefab, string _name, AbilityType _type)
        {
            var ability = EngineLoop.NewPrefab(_prefab).AddComponent<Ability>();
            ability.Set("abilityType", _type).Set("displayName", _name).Set("cameraPan", false)
                .Set("displayOnAbilityBar", _type == AbilityType.Activated);
            return UnitKit.Texts(ability, _name);
        }

        /// <summary>An ability of the bar for _ap AP that picks its target in _pick (none picked when _pick is null).</summary>
        static Ability Activated(string _prefab, string _name, int _ap, AoEConfig _pick)
        {
            var config = new ActivatedAbilityConfig();
            config.Set("pickConfig", _pick ?? OnUser());
            if (_pick == null) config.Set("pickMode", ActivatedAbilityConfig.PickMode.None);
            return New(_prefab, _name, AbilityType.Activated).Set("apCost", _ap).Set("activatedAbilityConfig", config);
        }

        /// <summary>The picked target, if it is of _targets.</summary>
        static AoEConfig Picked(TargetConfig.EffectTargetTypes _targets)
        {
            return Area(TargetType.PickTarget, _targets, 0f);
        }

        static T Effect<T>(Ability _ability, AoEConfig _area) where T : AbilityEffect
        {
            // Each effect waits for the one before it to finish.
            return _ability.gameObject.AddComponent<T>().Set("aoeConfig", _area).Set("usePreviousAoE", false).Set("waitForFinish", true);
        }

        static System.Reflection.FieldInfo Field(Type _type, string _field)
        {
            return _type.GetField(_field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        }

        static T Trigger<T>(Ability _ability) where T : AbilityTrigger
        {
            return _ability.gameObject.AddComponent<T>();
        }

        static AoEConfig OnUser()
        {
            return Area(TargetType.User, User, 0f);
        }

        static AoEConfig Area(TargetType _origin, TargetConfig.EffectTargetTypes _targets, float _radius)
        {
            return new AoEConfig(_origin, _targets, AoEConfig.AoEArea.Circle, _radius, new IntVector2(1, 1), 0f, true, true);
        }
        #endregion
    }
}
