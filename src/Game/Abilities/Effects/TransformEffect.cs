/*
 * Replaces each non-exiled unit in an ability's area of effect with a new entity spawned from a
 * configured prefab, carrying over chosen stats, abilities, status effects and patrol route.
 * OnActivate makes room under the transform limit, runs the base activation, then calls Transform
 * for each target in turn; Transform picks the most specific matching TransformConfig, spawns the
 * replacement, copies state, records it in transformedEntities and exiles the original.
 * transformedEntities is saved with the game, pruned of destroyed, inactive or dead units in
 * IsUsableWithTargets, and, when replacement is on, loses its oldest entry whenever the limit is
 * reached. PlainEnglish turns the configs and options into designer text.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Game.Abilities;
using Game.Abilities.Effects;
using Solnelix;

namespace Game.Abilities.Effects 
{
    /// <summary>
    /// Transform Entity holds an Entity Prefab 
    /// to amend the targeted unit 
    /// </summary>
    [System.Serializable]
    public class TransformConfig
    {
        /// <summary>
        /// The entity prefab to transform from
        /// </summary>
        [ObjectPicker(new string[] { "Assets/LevelDesign/Prefabs" }, 1f, null)]
        public Entity fromEntity;

        /// <summary>
        /// Prefab spawned in place of a matching target; configs without one are dropped before
        /// matching and from the description.
        /// </summary>
        [ObjectPicker(new string[] { "Assets/LevelDesign/Prefabs" }, 1f, null)]
        public Entity toEntity;

        /// <summary>
        /// Skin the target must wear; "Any" matches every skin, and the skin is not checked at all
        /// when fromEntity is null.
        /// </summary>
        public string fromSkin = string.Empty;
        /// <summary>
        /// Skin set on the spawned entity; an empty string or "Default" leaves the prefab's own
        /// skin.
        /// </summary>
        public string toSkin = string.Empty;
    }

    /// <summary>
    /// Config list order breaks ties between equally specific matches, and the limit counts only
    /// the entities this component spawned and still tracks.
    /// </summary>
    [AddComponentMenu("Ability Effect/Transform Effect")]
    public class TransformEffect : AbilityEffect
    {
        /// <summary>
        /// How each stat pool of the new entity is filled: Old copies the old current value, New
        /// keeps the prefab's value, Max fills to the new max, Zero empties it, AddMaxDifference
        /// shifts the old current value by the change in max.
        /// </summary>
        private enum ValueSet { Old, New, Max, Zero, AddMaxDifference };
        /// <summary>
        /// How the oldest tracked entity is removed when the limit is hit: exiled, or killed by
        /// setting its current health to 0.
        /// </summary>
        private enum ReplaceUnitType { Exile, Kill };

        /// <summary>
        /// Sets the value for new units AP pool.
        /// </summary>
        [SerializeField] private ValueSet setAP;
        
        /// <summary>
        /// Sets the value for new units Health pool.
        /// </summary>
        [SerializeField] private ValueSet setHealth;

        /// <summary>
        /// Sets the value for new units Armour pool.
        /// </summary>
        [SerializeField] private ValueSet setArmour;
        
        /// <summary>
        /// Sets the value for new units attack action pool.
        /// </summary>
        [SerializeField] private ValueSet setAttackActions;

        /// <summary>
        /// When the limit is reached, evict the oldest tracked entity instead of stopping further
        /// transforms.
        /// </summary>
        [SerializeField] private bool replaceOldEntities;

        /// <summary>
        /// Indicates whether the subject of the ability can be transfered from its old patrol dafualt to a new one. 
        /// for example it allows a Security Guard to retain its patrolroute when transformed into the drunk.
        /// </summary>
        [SerializeField] private bool transferPatrolRoute;

        [SerializeField] private List<TransformConfig> transformConfig = new List<TransformConfig>();
        [SerializeField] private bool transferOldAbilities = true;
        [SerializeField] private bool transferBuffsAndDebuffs = true;
        /// <summary>
        /// A value of 0 or less means no limit, since every limit check first requires
        /// transformLimit &gt; 0.
        /// </summary>
        [SerializeField] private int transformLimit = 999;

        /// <summary>
        /// Spawned entities in creation order; index 0 is the oldest and is evicted first.
        /// </summary>
        [GameSave] private List<Entity> transformedEntities = new List<Entity>();
        [SerializeField] private ReplaceUnitType replaceUnitType;

        public override void Init(Entity _user)
        {
            base.Init(_user);
        }

        /// <summary>
        /// Exiles or kills the oldest transformed unit (index 0) and forgets it.
        /// </summary>
        void ReplaceOldestTransformed()
        {
            // Callers invoke this only when Count >= transformLimit > 0, so index 0 exists.
            switch (replaceUnitType)
            {
                case ReplaceUnitType.Exile:
                    transformedEntities[0].Exile();
                    break;
                case ReplaceUnitType.Kill:
                    if (transformedEntities[0].Health != null)
                    {
                        transformedEntities[0].Health.Current.Value = 0;
                    }
                    break;
            }

            // The entry is forgotten even when Kill found no Health to zero.
            transformedEntities.RemoveAt(0);
        }

        public override IEnumerator OnActivate(Target _target)
        {
            // Eviction is done once before the base activation so a full list has room; with limit
            // 2 and 2 tracked, the oldest goes and the count drops to 1.
            if (replaceOldEntities && transformLimit > 0 && transformedEntities.Count >= transformLimit)
            {
                ReplaceOldestTransformed();
            }

            // The base activation runs to completion before any target is transformed.
            yield return StartCoroutine(base.OnActivate(_target));

            if (_target != null)
            {
                if (_target.targetGO)
                {
                    // Every unit in the area of effect around the target is transformed one after
                    // another, except exiled ones, while the transform limit allows it.
                    List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);
                    foreach (GameObject effectTargetGO in effectTargets)
                    {
                        if(effectTargetGO == null)
                        {
                            continue;
                        }

                        Entity ent = effectTargetGO.GetComponent<Entity>();

                        if (ent != null)
                        {
                            if (ent.IsExiled == false)
                            {
                                // Per-target limit check: without replacement the loop stops and
                                // the remaining targets stay unchanged; with limit 1 and
                                // replacement on, each new transform evicts the previous one, so
                                // after three targets only the last replacement is tracked.
                                if (transformLimit > 0 && transformedEntities.Count >= transformLimit)
                                {
                                    if (replaceOldEntities == false)
                                    {
                                        break;
                                    }

                                    ReplaceOldestTransformed();
                                }

                                // Waits for each transform to finish, so targets are replaced one
                                // at a time.
                                yield return StartCoroutine(Transform(ent));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Transforms the target into the configured prefab.
        /// </summary>
        /// <returns>The transform.</returns>
        private IEnumerator Transform(Entity _target)
        {
            if(_target == null)
            {
                yield break;
            }

            // Drops null configs and configs with no prefab to spawn.
            List<TransformConfig> validTransforms = transformConfig.FindAll(x =>x != null &&  x.toEntity != null);

            // Keeps generic configs (no fromEntity) and those whose fromEntity shares the target's
            // Identifier.
            validTransforms = validTransforms.FindAll(x => x.fromEntity == null || x.fromEntity.Identifier == _target.Identifier);

            // Entity-specific configs also need "Any" or an exact skin match, which requires the
            // target to have an animation config.
            validTransforms = validTransforms.FindAll(x => x.fromEntity == null || (x.fromSkin == "Any") || (_target.AniConfig != null && x.fromSkin == _target.AniConfig.Skin));

            // Orders configs as entity plus exact skin first, then entity with "Any", then
            // generic, ties kept in list order; for a red Guard with configs [generic, Guard/Any,
            // Guard/Red] the order is Guard/Red, Guard/Any, generic.
            List < TransformConfig > orderedTransfroms = validTransforms.OrderByDescending(x => x.fromSkin != "Any" && x.fromEntity != null).ThenByDescending(x => x.fromEntity != null).ThenBy(x => validTransforms.IndexOf(x)).ToList();

            // First() gives null when nothing matches, so the fallback below runs.
            TransformConfig config = orderedTransfroms.First();

            if(config == null)
            {
                // nor compatible transforms were found
                // so find and safe default config
                config = validTransforms.Find(x => x.toEntity != null && x.fromEntity == null);
            }

            Entity targetEnt = _target;

            Entity transformPrefab = null;
            string skin = string.Empty;

            // Without a config no prefab is chosen, and the target is neither replaced nor exiled.
            if (config != null)
            {
                transformPrefab = config.toEntity;
                skin = config.toSkin;
            }

            if (transformPrefab != null && targetEnt != null)
            {
                // The new entity appears at the target's position and rotation, under the same
                // parent, named after the prefab.
                Entity transformed = InstantiateWrapper.Instantiate(transformPrefab.gameObject, targetEnt.transform.position, targetEnt.transform.rotation, string.Empty).GetComponent<Entity>();
                if (transformed != null)
                {
                    transformed.transform.SetParent(targetEnt.transform.parent);
                    transformed.gameObject.name = transformPrefab.name;

                    // Each pool is filled according to its own ValueSet mode, reading the old
                    // entity's pools.
                    SetStatValue(transformed.Health, targetEnt.Health, setHealth);
                    SetStatValue(transformed.Armour, targetEnt.Armour, setArmour);
                    SetStatValue(transformed.AttackActions, targetEnt.AttackActions, setAttackActions);
                    SetStatValue(transformed.AP, targetEnt.AP, setAP);

                    EntityAnimationConfig configTwo = transformed.AniConfig;
                    if (configTwo != null && skin != string.Empty && skin != "Default")
                    {
                        configTwo.Skin = skin;
                    }

                    if (transferOldAbilities)
                    {

                        // Carries over every ability except this effect's own and buffs or
                        // debuffs, adding each from its prefab; status effects are moved
                        // separately by TransferStatusEffects.
                        foreach (Ability ablit in targetEnt.Abilities.Instances)
                        {
                            // check thees are not the transform ability
                            if (ablit != this.Ability)
                            {
                                // transfer abilities bar positive and negative status effects.
                                if (ablit.IsBuff == false && ablit.IsDebuff == false)
                                {
                                    transformed.Abilities.AddAbility(ablit.Prefab);
                                }
                            }
                        }
                    }

                    TransferStatusEffects(targetEnt, transformed);

                    // Tracked before OnSpawn so the limit already counts it.
                    transformedEntities.Add(transformed);

                    // assign the target's old patrol route to the target and remove the old patrol route
                    if (transferPatrolRoute && targetEnt.Unit != null && targetEnt.Unit.patrolRoute != null && transformed.Unit != null)
                    {
                        transformed.Unit.patrolRoute = targetEnt.Unit.patrolRoute;
                    }
                    
                    // OnSpawn runs after stats, skin, abilities and patrol route are set on the
                    // new entity.
                    transformed.OnSpawn();

                    if (GlobalEventsManager.Instance.onEntityTransformed != null)
                    {
                        // Listeners receive the original entity and its replacement.
                        GlobalEventsManager.Instance.onEntityTransformed.Invoke(targetEnt, transformed);
                    }
                }

                // Copies remaining durations and strips buffs and debuffs from the original before
                // the original is exiled.
                SetTransferredDurations(targetEnt, transformed);
                targetEnt.Exile();
            }

            yield return null;
        }

        /// <summary>
        /// Adds a fresh copy, from the prefab, of each buff or debuff on the old entity, except
        /// this effect's own ability and any the new entity already has.
        /// </summary>
        private void TransferStatusEffects(Entity _oldEnt, Entity _newEnt)
        {
            if (transferBuffsAndDebuffs)
            {
                if (_oldEnt.Abilities != null)
                {
                    foreach (Ability ablit in _oldEnt.Abilities.Instances)
                    {
                        if (ablit.IsDebuff || ablit.IsBuff)
                        {
                            if (ablit != this.Ability)
                            {
                                if (_newEnt.Abilities.HasAbility(ablit) == false)
                                {
                                    _newEnt.Abilities.AddAbility(ablit.Prefab);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects every buff and debuff on the old entity and, when transfer is on, sets each
        /// matching effect on the new entity's ability with the same PrefabName to the turns left
        /// on the old effect's first instance; a poison effect with 2 turns left gives the new one
        /// a Duration of 2. Effects are paired by index, so both abilities are expected to have the
        /// same effect layout, and pairs whose names differ are skipped.
        /// </summary>
        private void SetTransferredDurations(Entity _oldEnt, Entity _newEnt)
        {
            List<Ability> abilitiesToRemove = new List<Ability>();

            foreach (Ability ablit in _oldEnt.Abilities.Instances)
            {
                if (ablit != null)
                {
                    if (ablit.IsDebuff || ablit.IsBuff)
                    {
                        abilitiesToRemove.Add(ablit);

                        if (transferBuffsAndDebuffs)
                        {
                            foreach (Ability oldInst in _newEnt.Abilities.Instances)
                            {

                                if (ablit.PrefabName == oldInst.PrefabName)
                                {
                                    for (int i = 0; i < oldInst.AbilityEffects.Length; i++)
                                    {
                                        AbilityEffect oldInstEffect = ablit.AbilityEffects[i];
                                        AbilityEffect newInstEffect = oldInst.AbilityEffects[i];

                                        if (oldInstEffect != null && newInstEffect != null)
                                        {
                                            if (oldInstEffect.name == newInstEffect.name)
                                            {
                                                if (oldInstEffect.EffectInstances.Count > 0)
                                                {
                                                    newInstEffect.Duration = oldInstEffect.EffectInstances.First().turnsRemaining;
                                                }
                                            }
                                        }
                                    }
                                }


                            }
                        }
                    }
                }
            }

            // Removal is deferred until iteration ends, and runs even when transferBuffsAndDebuffs
            // is false.
            foreach (Ability item in abilitiesToRemove)
            {
                _oldEnt.Abilities.RemoveAbilityInstance(item);
            }

        }

        public override bool IsUsableWithTargets(List<Target> _targets = null)
        {

            // Drops destroyed, inactive or dead entities; i is stepped back so the entry shifted
            // into the removed slot is checked too.
            for (int i = 0; i < transformedEntities.Count; i++)
            {
                if(transformedEntities[i] == null || transformedEntities[i].gameObject.activeInHierarchy == false || transformedEntities[i].IsAlive == false)
                {
                    transformedEntities.RemoveAt(i);
                    i--;
                }
            }
                
            // Usable while under the limit, when replacement is on, or with no limit, and only if
            // the base also allows it; limit 2 with two live entities and replacement off gives
            // false.
            return (transformedEntities.Count < transformLimit || replaceOldEntities || transformLimit<=0) && base.IsUsableWithTargets(_targets);
        }

        private void SetStatValue(Solnelix.ClampedInt _new, Solnelix.ClampedInt _old, ValueSet _setMode)
        {
            switch (_setMode)
            {
                case ValueSet.Max:
                    _new.Current.Value = _new.Max.Value;
                    break;
                case ValueSet.New:
                    // do nothing, use new value
                    break;

                case ValueSet.Old:
                    _new.Current.Value = _old.Current.Value;
                    break;

                case ValueSet.Zero:
                    _new.Current.Value = 0;
                    break;

                case ValueSet.AddMaxDifference:
                    // Example: old 6 of max 10 into a new max of 15 gives 6 + 5 = 11.
                    _new.Current.Value = _old.Current.Value + (_new.Max.Value - _old.Max.Value);
                    break;
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string finalString = string.Empty;

                if (transformConfig.Count > 0)
                {
                    finalString += DefaultDelayText + ", " + AoE.PlainEnglish("and", true) + " will be transformed.";

                    List<TransformConfig> validConfigs = new List<TransformConfig>(transformConfig);
                    validConfigs.RemoveAll(x => x == null || x.toEntity == null);

                    TransformConfig config;

                    bool previousConfig = false;

                    // Each pass describes the most specific remaining config (exact skin, then
                    // "Any", then generic) and removes it; a generic config ends the list by
                    // clearing it.
                    while (validConfigs.Count > 0)
                    {
                        config = validConfigs.Find(x => x.fromEntity != null && x.fromSkin != "Any");
                        
                        if (config != null)
                        {
                            if (previousConfig)
                            {
                                finalString += ", otherwise if the entity";
                            }
                            else
                            {
                                finalString += "  If the entity";
                            }
                            
                            finalString += " to be transformed is a " + config.fromEntity.Name + " with the " + config.fromSkin + " skin, it is transformed in to a " + config.toEntity.Name + SkinText(config);
                            
                            previousConfig = true;
                        }
                        else
                        {
                            config = validConfigs.Find(x => x.fromEntity != null && x.fromSkin == "Any");

                            if (config != null)
                            {
                                if (previousConfig)
                                {
                                    finalString += ", otherwise if the entity";
                                }
                                else
                                {
                                    finalString += "  If the entity";
                                }

                                finalString += " is a " + config.fromEntity.Name + ", it is transformed in to a " + config.toEntity.Name + SkinText(config);

                                previousConfig = true;
                            }
                            else
                            {
                                config = validConfigs.Find(x => x.fromEntity == null);

                                if (config != null)
                                {
                                    if (previousConfig)
                                    {
                                        finalString += ", otherwise the entity";
                                    }
                                    else
                                    {
                                        finalString += "  The entity";
                                    }

                                    finalString += " is transformed in to a " + config.toEntity.Name + SkinText(config)+ ".";
                                    previousConfig = true;
                                    validConfigs.Clear();
                                }

                            }
                        }

                        // After Clear this removal finds nothing and the loop ends.
                        validConfigs.Remove(config);
                    }

                    string notString = string.Empty;

                    if(transferOldAbilities == false)
                    {
                        notString = "NOT ";
                    }
                    finalString += "\n\n";
                    finalString += "The entity will " + notString + "transfer abilities to the new entity.";

                    notString = string.Empty;

                    if (transferBuffsAndDebuffs == false)
                    {
                        notString = "NOT ";
                    }

                    finalString += "\n\n";
                    finalString += "Buffs and Debuffs will " + notString + "be transferred to the new entity.";

                    finalString += "\n\n";
                    // A limit of exactly 1 uses the singular "entity" and "is".
                    string plural = transformLimit != 1 ? "entities" : "entity";
                    if (transformLimit > 0)
                    {
                        finalString += "  This ability allows up to " + transformLimit + " transformed " + plural +" at any given time.";
                    }
                    else
                    {
                        finalString += "  There is no limit to the number of transformed entities.";
                    }

                    if(replaceOldEntities && transformLimit>0)
                    {
                        string linkingText = transformLimit != 1 ? "are " : "is ";
                        finalString += "  When there " + linkingText + " already " + transformLimit + " transformed " + plural + ", using this ability will EXILE the oldest before adding a new one.";
                    }

                }
                else
                {
                    // Shown only when the config list is empty.
                    finalString += "<warning>Warning: There is no Entity for the targets to transform into. Nothing will happen!</warning>";
                }

                return finalString;
            }
        }

        private string SkinText(TransformConfig _config)
        {
            return _config.toSkin != "Default" ? " with the " + _config.toSkin + " skin" : string.Empty;
        }

        /// <summary>
        /// Returns the serialized list itself, so changes made by callers change this effect's
        /// configs.
        /// </summary>
        public List<TransformConfig> Transformations
        {
            get
            {
                return transformConfig;
            }
        }
    }
}
