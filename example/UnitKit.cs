using System;
using Game;
using Game.Abilities;
using Game.Abilities.Effects;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// What the test level's units carry for fighting, as their prefabs would: an attack
    /// (AttackConfig), and abilities (Ability prefabs with their effects and triggers) that
    /// EntityAbilities instantiates at start. The guard's AI is one of them (GuardEntityAI, which
    /// the turn manager finds on the guard), with a patrol route to walk and a reaction that turns
    /// it alert when it sees an enemy; the lifeform gets an ability for its ability bar.
    /// </summary>
    public static class UnitKit
    {
        /// <summary>
        /// What the fighting code reads in the Master scene: the aiming system, the biomass that
        /// ability costs are checked against, and the hearing system's sound ranges (an attack
        /// makes a sound of its AttackConfig's range kind).
        /// </summary>
        public static void Managers(Transform _parent)
        {
            Scenes.Make("AimingSystem", _parent, typeof(AimingSystem));
            if (_parent.GetComponentInChildren<BiomassManager>() == null) Scenes.Make("BiomassManager", _parent, typeof(BiomassManager));
            DamagePreview(UnityEngine.Object.FindObjectOfType<HUD>());
            HearingSystem hearing = _parent.GetComponentInChildren<HearingSystem>();
            var ranges = hearing != null ? (System.Collections.Generic.List<HearingSystem.SoundRangeGameObject>)Field(hearing, "soundRangeGameObjects").GetValue(hearing) : null;
            if (hearing == null || (ranges != null && ranges.Count > 0)) return;
            ranges = new System.Collections.Generic.List<HearingSystem.SoundRangeGameObject>();
            float[] radius = { 1f, 2f, 3f, 4f, 5f, 1f, 2f, 3f, 0f }; // SoundMade, Range2..Range5, Door1..Door3, NoSound
            for (int i = 0; i < radius.Length; i++)
                ranges.Add(new HearingSystem.SoundRangeGameObject { soundRangeEnum = (HearingSystem.SoundRangeEnum)i, soundRange = radius[i], gameObject = SenseScene.SoundPrefab((HearingSystem.SoundRangeEnum)i, radius[i]) });
            hearing.Set("soundRangeGameObjects", ranges);
        }

        /// <summary>
        /// The HUD's damage preview (shown while hovering an enemy the selected unit can attack):
        /// a panel with the damage text, which the editor's events show and hide.
        /// </summary>
        static void DamagePreview(HUD _hud)
        {
            if (_hud == null || _hud.DamagePreview != null) return;
            var preview = Wire.Add<RectTransform>("DamagePreview", _hud.transform.parent).gameObject.AddComponent<DamagePreviewUI>();
            var panel = Wire.Add<RectTransform>("Panel", preview.transform);
            preview.Set("uiParent", panel).Set("previewText", Wire.Text("Damage", panel));
            ((UnityEngine.Events.UnityEvent)Field(preview, "onDisplayDamage").GetValue(preview)).AddListener(() => panel.gameObject.SetActive(true));
            ((UnityEngine.Events.UnityEvent)Field(preview, "onHideDamage").GetValue(preview)).AddListener(() => panel.gameObject.SetActive(false));
            _hud.Set("damagePreview", preview);
        }

        /// <summary>The unit's main attack: _damage to a unit on a neighbouring tile (diagonals too).</summary>
        internal static AttackConfig Attack(Entity _unit, int _damage)
        {
            var attack = _unit.gameObject.AddComponent<AttackConfig>();
            attack.Set("damage", _damage);
            attack.range = 1;
            return attack;
        }

        /// <summary>The guard: its attack, its AI, spotting and hearing abilities, what its AI reads on the unit, and a patrol route of two legs.</summary>
        public static Entity Guard(Entity _guard, Transform _level)
        {
            Attack(_guard, 1);
            _guard.Armour.Current.BaseValue = 1; // a guard's vest: 1 off each hit that does not pierce it
            var unit = _guard.GetComponent<Unit>();
            // Alert guards chase the enemy they last saw and go to the tiles they investigate.
            unit.showLastEnemyTile = true;
            unit.showInvestigateTile = true;
            unit.patrolRoute = PatrolRoute(_level, _guard.transform.position, new Vector3(_guard.transform.position.x, 0f, 0f), new Vector3(1f, 0f, 0f)); // down the east wall, then west along the south wall
            _guard.GetComponent<EntityVision>().Set("revealFog", false).Set("showVisionCone", true); // only the player's side lifts the fog; its cone is drawn
            StartingAbilities(_guard, GuardAI(), SpotEnemy(), SenseScene.HearNoise());
            return _guard;
        }

        /// <summary>The lifeform: its attack (3, 2 through the guard's armour), and an activated ability on its ability bar (key 1; _spit when given, else a new Spit prefab).</summary>
        public static Entity Alien(Entity _lifeform, Ability _spit = null)
        {
            Attack(_lifeform, 3);
            StartingAbilities(_lifeform, _spit ?? Spit());
            return _lifeform;
        }

        internal static void StartingAbilities(Entity _unit, params Ability[] _abilities)
        {
            _unit.GetComponent<EntityAbilities>().Set("startingAbilities", new System.Collections.Generic.List<Ability>(_abilities))
                .Set("disabledAbilityPrefabs", new System.Collections.Generic.List<Ability>());
        }

        /// <summary>A patrol route through stops at the given points; the guard ends its turn at each stop.</summary>
        internal static PatrolRoute PatrolRoute(Transform _parent, params Vector3[] _points)
        {
            var route = Wire.Add<PatrolRoute>("PatrolRoute", _parent);
            route.patrolType = global::PatrolRoute.PatrolType.BounceBack;
            for (int i = 0; i < _points.Length; i++)
            {
                var point = Wire.Add<PatrolPoint>("PatrolPoint " + i, route.transform);
                point.transform.position = _points[i];
                point.stopHere = true;
            }
            return route;
        }

        /// <summary>The guard's AI: a passive ability whose effect is GuardEntityAI.</summary>
        static Ability GuardAI()
        {
            GameObject prefab = EngineLoop.NewPrefab("abl_passive_guardAI");
            var ability = prefab.AddComponent<Ability>();
            ability.Set("abilityType", AbilityType.Passive).Set("displayName", "Guard AI")
                .Set("displayOnAbilityBar", false).Set("shouldDisplayInPassives", false);
            prefab.AddComponent<GuardEntityAI>();
            return ability;
        }

        /// <summary>
        /// The guard's sighting reaction: when an enemy enters its vision it becomes alert (a
        /// triggered reaction ability: OnSeeTrigger and ChangeAlertStateEffect on the user).
        /// </summary>
        internal static Ability SpotEnemy()
        {
            GameObject prefab = EngineLoop.NewPrefab("abl_triggered_spotEnemy");
            var ability = prefab.AddComponent<Ability>();
            ability.Set("abilityType", AbilityType.Triggered).Set("displayName", "Spot Enemy")
                .Set("displayOnAbilityBar", false).Set("shouldDisplayInPassives", false)
                .Set("isReactionAbility", true).Set("cameraPan", false);
            ability.ReactionConfig.overwritePriority = OverwritePriority.Sight;
            var trigger = prefab.AddComponent<OnSeeTrigger>();
            SetEnum(trigger, "sightTriggers", 1); // OnEnterVision
            trigger.Set("targetTypes", new TargetConfig(TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive));
            prefab.AddComponent<ChangeAlertStateEffect>().Set("stateToChangeTo", Unit.AlertState.Alert).Set("aoeConfig", OnUser());
            return ability;
        }

        /// <summary>
        /// The lifeform's ability: spit at an enemy up to 3 tiles away for 1 damage that the acid
        /// takes through armour, costing 2 AP, then cooling down for 2 of its user's turns (an
        /// activated ability picked manually; a DamageEffect on the picked target).
        /// </summary>
        static Ability Spit()
        {
            GameObject prefab = EngineLoop.NewPrefab("abl_active_spit");
            var ability = prefab.AddComponent<Ability>();
            var pick = new ActivatedAbilityConfig();
            pick.Set("pickConfig", new AoEConfig(TargetType.User, TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive,
                AoEConfig.AoEArea.Circle, 3f, new IntVector2(1, 1), 0f, false, false));
            ability.Set("abilityType", AbilityType.Activated).Set("displayName", "Spit").Set("apCost", 2).Set("cooldown", 2)
                .Set("activatedAbilityConfig", pick).Set("cameraPan", false);
            prefab.AddComponent<DamageEffect>().Set("damage", 1).Set("ignoreArmour", true)
                .Set("aoeConfig", new AoEConfig(TargetType.PickTarget, TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive,
                    AoEConfig.AoEArea.Circle, 0f, new IntVector2(1, 1), 0f, false, false));
            return Texts(ability, "Spit");
        }

        /// <summary>Gives an ability its tooltips' texts: the terms abilities/KEY/description (also the passives grid's) and abilities/KEY/flavour (stubs/I2/terms.tsv), KEY its name in lower case with underscores for spaces.</summary>
        internal static Ability Texts(Ability _ability, string _name)
        {
            string key = "abilities/" + _name.ToLowerInvariant().Replace(' ', '_');
            return _ability.Set("description", key + "/description").Set("passiveDescription", key + "/description").Set("flavour", key + "/flavour");
        }

        /// <summary>An effect area that holds just the user.</summary>
        static AoEConfig OnUser()
        {
            return new AoEConfig(TargetType.User, TargetConfig.EffectTargetTypes.User, AoEConfig.AoEArea.Circle, 0f, new IntVector2(1, 1), 0f, true, true);
        }

        /// <summary>Sets an enum field whose type is private to its class, by its value.</summary>
        internal static void SetEnum(object _target, string _field, int _value)
        {
            var f = Field(_target, _field);
            f.SetValue(_target, Enum.ToObject(f.FieldType, _value));
        }

        static System.Reflection.FieldInfo Field(object _target, string _field)
        {
            return _target.GetType().GetField(_field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
        }
    }
}
