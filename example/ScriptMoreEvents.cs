using System;
using System.Collections.Generic;
using System.Globalization;
using Game;
using Game.Abilities;
using Game.Abilities.Effects;
using Game.Abilities.Triggers;
using Solnelix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The test level's other script parts, with the scripted level's helpers: a trigger when a
    /// corpse is consumed (ConsumedTrigger), when both lifeforms' group attack kills
    /// (GroupAttackTrigger, 1 AP back to the lifeform), when a lifeform mutates into a Brute
    /// (TransformedTrigger), whether this is the campaign's first mission (MissionDependantTrigger),
    /// and unit events on the guard being consumed and exiled and a lifeform gaining health. The
    /// units' abilities for the effects that ride on spawned objects and animation events: Dart
    /// (a DartEffect tracer, then DistractedEffect), an egg that registers as the lifeform's
    /// runtime effect (RuntimeEntityEffect), Consume's gloop (AssimilateEffect), the lifeform's
    /// claws' glow (an accessory's AccessoryEffect, switched on by its attack clip's event), and
    /// Skitter (OnMoveTrigger). In the Master scene, the pause menu's instructions scroll, and
    /// reading them to the end fires a ScrollBarValueTrigger.
    /// </summary>
    public static partial class ScriptScene
    {
        /// <summary>The test level's part (after the units' abilities are given).</summary>
        public static void MoreEvents()
        {
            Transform r = Scenes.Make("MoreScript").transform;
            Entity lifeform = GameObject.Find("Lifeform").GetComponent<Entity>(), guard = GameObject.Find("Guard").GetComponent<Entity>();
            Trigger<ConsumedTrigger>("CorpseConsumed", r);
            var pack = Trigger<GroupAttackTrigger>("PackKill", r).Set("checkAttackerCount", true).Set("attackerOperator", HealthValueTrigger.Operator.GreaterOrEqual)
                .Set("requiredAttackerCount", 2).Set("checkKilledCount", true).Set("killedOperator", HealthValueTrigger.Operator.GreaterOrEqual).Set("requiredKilledCount", 1);
            Action<GiveAPAction>("PackAP", r, pack.onTriggered).Set("amount", 1).Set("entity", lifeform);
            Ability mutate = GameObject.Find("Lifeform2").GetComponent<EntityAbilities>().StartingAbilities.Find(a => a.DisplayName == "Mutate");
            FieldOf<List<TransformConfig>>(mutate.GetComponent<TransformEffect>(), "transformConfig")[0].toEntity.Labels.Add("brute");
            Trigger<TransformedTrigger>("MutatedToBrute", r).newEntityLabels.Add("brute");
            // Checked as it wakes: only a level deployed from the campaign has a loaded mission.
            GameObject check = Scenes.Make("FirstMissionCheck", r);
            check.SetActive(false);
            var mission = check.AddComponent<MissionDependantTrigger>();
            mission.missionToEvaluate = MainMenuScene.Campaign().missions[0];
            mission.checkParameter = MissionDependantTrigger.EvaluationEnum.CurrentIsThis;
            mission.checkOnAwake = true;
            mission.onPassed = Watch(new UnityEvent(), "[trigger] FirstMissionCheck (MissionDependantTrigger): passed, this is the campaign's first mission");
            mission.onFailed = Watch(new UnityEvent(), "[trigger] FirstMissionCheck (MissionDependantTrigger): failed, another mission");
            check.SetActive(true);
            UnitEvent("GuardIsConsumed", r, UnitEventTrigger.EventTypeEnum.IsConsumed, guard).Set("aliveOnly", false);
            UnitEvent("GuardIsExiled", r, UnitEventTrigger.EventTypeEnum.IsExiled, guard).Set("aliveOnly", false);
            UnitEvent("LifeformGainsHealth", r, UnitEventTrigger.EventTypeEnum.GainsHealth).Set("unitType", UnitTypeEnum.AnyFriendly).Set("repeatingTrigger", true);
            guard.GetComponent<Unit>().onInvestigateTileChanged += () =>
            {
                if (lifeform.Abilities.HasAbilityInUse && lifeform.Abilities.AbilityInUse.DisplayName == "Dart") Console.WriteLine("[investigate] Guard is distracted by the dart: its investigations refresh");
            };
            MoreAbilities(lifeform);
            ClawGlow(lifeform.GetComponent<EntityAnimationConfig>());
        }

        /// <summary>
        /// The lifeform's model wears claws (a worn accessory, a ModelOption the unit's prefab
        /// lists) whose glow (an AccessoryEffect over a Glow object) its attack clip's events switch
        /// on as the claws strike and off as the clip ends.
        /// </summary>
        static void ClawGlow(EntityAnimationConfig _config)
        {
            GameObject model = FieldOf<GameObject>(_config, "modelPrefab");
            var claws = Scenes.Make("Claws", model.transform).AddComponent<ModelOption>();
            claws.modelOptionType = ModelOption.ModelOptionType.Accessory;
            claws.optionName = "Claws";
            claws.accessoryType = ModelOption.AccessoryType.Worn;
            var glow = Scenes.Make("ClawGlow", claws.transform).AddComponent<AccessoryEffect>();
            glow.effectName = "ClawGlow";
            glow.effectObjects.Add(Scenes.Make("Glow", glow.transform));
            glow.effectObjects[0].SetActive(false);
            _config.Set("prefabAccessories", new List<ModelOption> { claws }).Set("activeSkins", new List<ModelOption>())
                .Set("instanceAddAccessories", new List<ModelOption>()).Set("instanceRemoveAccessories", new List<ModelOption>());
            AnimationClip attack = Array.Find(FieldOf<RuntimeAnimatorController>(_config, "animatorController").animationClips, c => c.name == "Attack");
            attack.AddEvent(new AnimationEvent { time = 0.3f, functionName = "Mec_ToggleAccessoryEffectOn", stringParameter = "ClawGlow" });
            attack.AddEvent(new AnimationEvent { time = 0.9f, functionName = "Mec_ToggleAccessoryEffectOff", stringParameter = "ClawGlow" });
        }

        /// <summary>
        /// Dart (Lifeform's bar, key 8): a dart at an enemy up to 4 away, 1 AP: it flies (a SpawnEffect
        /// with a DartEffect tracer), the ability waits for its "Dart" hit, and the enemy is distracted
        /// (DistractedEffect). Lay Egg's egg registers as a runtime effect of the lifeform that
        /// carries it; Consume leaves a gloop that creeps forward and bursts; Skitter on Lifeform2.
        /// </summary>
        static void MoreAbilities(Entity _lifeform)
        {
            var enemy = TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive;
            var dart = EngineLoop.NewPrefab("abl_active_dart").AddComponent<Ability>();
            var pick = new ActivatedAbilityConfig().Set("pickConfig", Area(TargetType.User, enemy, 4f));
            dart.Set("abilityType", AbilityType.Activated).Set("displayName", "Dart").Set("cameraPan", false)
                .Set("apCost", 1).Set("activatedAbilityConfig", pick).Set("sortOrder", 2);
            GameObject flight = EngineLoop.NewPrefab("DartFlight");
            var settings = flight.AddComponent<EffectSettings>();
            settings.MoveSpeed = 4f;
            var tracer = flight.AddComponent<DartEffect>();
            tracer.effectSettings = settings;
            tracer.explodeEffect = EngineLoop.NewPrefab("DartHit");
            tracer.entityEffect = EngineLoop.NewPrefab("Sedative");
            tracer.attatchEffectToTarget = tracer.destroyAfterTime = true;
            tracer.timeToDestroy = 1f;
            AbilityEffectOn<SpawnEffect>(dart, Area(TargetType.PickTarget, enemy, 0f)).Set("prefab", flight);
            AbilityEffectOn<WaitForAbilityTriggerEffect>(dart, Area(TargetType.PickTarget, enemy, 0f)).abilityTrigger = "Dart";
            AbilityEffectOn<DistractedEffect>(dart, Area(TargetType.PickTarget, enemy, 0f));
            var abilities = _lifeform.GetComponent<EntityAbilities>();
            abilities.StartingAbilities.Add(UnitKit.Texts(dart, "Dart"));

            FieldOf<GameObject>(abilities.StartingAbilities.Find(a => a.DisplayName == "Lay Egg").GetComponent<SpawnEffect>(), "prefab").AddComponent<RuntimeEntityEffect>();

            GameObject gloop = EngineLoop.NewPrefab("Assimilation");
            var assimilate = gloop.AddComponent<AssimilateEffect>();
            assimilate.gloopSphere = Scenes.Make("GloopSphere", gloop.transform);
            assimilate.gloopExplosion = Scenes.Make("GloopBurst", gloop.transform);
            assimilate.gloopExplosion.SetActive(false);
            // On the corpse's tile (the corpse itself is gone by then).
            AbilityEffectOn<SpawnEffect>(abilities.StartingAbilities.Find(a => a.DisplayName == "Consume"), Area(TargetType.PickTarget, TargetConfig.EffectTargetTypes.Tile, 0f)).Set("prefab", gloop).Set("waitForFinish", false);

            // Skitter: moving makes the lifeform watchful, 1 more vision range until its next turn.
            var skitter = EngineLoop.NewPrefab("abl_triggered_skitter").AddComponent<Ability>();
            skitter.Set("abilityType", AbilityType.Triggered).Set("displayName", "Skitter").Set("cameraPan", false).Set("displayOnAbilityBar", false);
            skitter.gameObject.AddComponent<OnMoveTrigger>();
            AbilityEffectOn<StatModEffect>(skitter, Area(TargetType.User, TargetConfig.EffectTargetTypes.User, 0f)).Set("stat", StatModEffect.Stat.VisionRange).Set("value", 1f).Set("duration", 1);
            GameObject.Find("Lifeform2").GetComponent<EntityAbilities>().StartingAbilities.Add(UnitKit.Texts(skitter, "Skitter"));
        }

        static T AbilityEffectOn<T>(Ability _ability, AoEConfig _area) where T : AbilityEffect
        {
            return _ability.gameObject.AddComponent<T>().Set("aoeConfig", _area).Set("usePreviousAoE", false).Set("waitForFinish", true);
        }

        static AoEConfig Area(TargetType _origin, TargetConfig.EffectTargetTypes _targets, float _radius)
        {
            return new AoEConfig(_origin, _targets, AoEConfig.AoEArea.Circle, _radius, new IntVector2(1, 1), 0f, true, true);
        }

        /// <summary>The pause menu's instructions get a scrollbar; scrolling them to the end fires a trigger.</summary>
        public static void InstructionsScroll(PauseMenu _pause)
        {
            Transform panel = _pause.ui.transform.Find("InstructionsPanel");
            var bar = Wire.Add<Scrollbar>("InstructionsScrollbar", panel);
            Trigger<ScrollBarValueTrigger>("InstructionsRead", panel).scrollBar = bar;
        }

        /// <summary>The "scroll NAME V" command: drags the shown scrollbar NAME to V (0 top, 1 the end).</summary>
        public static bool Scroll(string _name, string _value)
        {
            if (!float.TryParse(_value, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) return false;
            Scrollbar bar = Array.Find(UnityEngine.Object.FindObjectsOfType<Scrollbar>(), b => b.name == _name && b.gameObject.activeInHierarchy);
            if (bar == null) { Console.WriteLine("No scrollbar named " + _name + " on screen."); return true; }
            bar.value = value;
            Console.WriteLine("[scroll] " + _name + " at " + bar.value.ToString("0.00", CultureInfo.InvariantCulture));
            return true;
        }

        /// <summary>At the end of a frame: what the spawned effects above change.</summary>
        public static void MoreReport()
        {
            foreach (EntityAnimationConfig config in UnityEngine.Object.FindObjectsOfType<EntityAnimationConfig>())
            {
                config.runtimeEffects.RemoveAll(x => x == null);
                Changed("runtime " + config.name, config.runtimeEffects.Count > 0, "[effects] " + config.name + (config.runtimeEffects.Count > 0 ? " carries a runtime effect: " + config.runtimeEffects[0].name : " carries no runtime effect"));
            }
            foreach (AssimilateEffect gloop in UnityEngine.Object.FindObjectsOfType<AssimilateEffect>())
            {
                Changed("burst " + gloop.GetInstanceID(), gloop.gloopExplosion.activeSelf, "[effects] " + gloop.name + " bursts at " + gloop.transform.position.x.ToString("0.0", CultureInfo.InvariantCulture) + "," + gloop.transform.position.z.ToString("0.0", CultureInfo.InvariantCulture));
                Changed("sphere " + gloop.GetInstanceID(), gloop.gloopSphere.activeSelf, "[effects] " + gloop.name + "'s sphere " + (gloop.gloopSphere.activeSelf ? "shown" : "gone"));
            }
            foreach (AccessoryEffect glow in UnityEngine.Object.FindObjectsOfType<AccessoryEffect>())
                if (glow.effectObjects.Count > 0 && glow.effectObjects[0] != null)
                    Changed("glow " + glow.GetInstanceID(), glow.effectObjects[0].activeSelf, "[effects] " + glow.GetComponentInParent<Entity>()?.name + "'s " + glow.effectName + (glow.effectObjects[0].activeSelf ? " on" : " off"));
            foreach (DartEffect dart in UnityEngine.Object.FindObjectsOfType<DartEffect>())
                Changed("dart " + dart.GetInstanceID(), dart.timeToReachGoal < 0f, "[effects] " + dart.name + " hits " + dart.effectSettings.Target.name);
        }
    }
}
