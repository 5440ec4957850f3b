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

        /// <summary>Gives each unit of the level its abilities (before the units start).</summary>
        public static void Level()
        {
            Give("Lifeform", KeenEyes());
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
                .Set("displayOnAbilityBar", _type == AbilityType.Activated).Set("description", _name);
            return ability;
        }

        static T Effect<T>(Ability _ability, AoEConfig _area) where T : AbilityEffect
        {
            return _ability.gameObject.AddComponent<T>().Set("aoeConfig", _area).Set("usePreviousAoE", false);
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
