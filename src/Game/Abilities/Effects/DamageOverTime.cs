/*
 * Effect instance that holds a DamageEffect's settings and applies them as damage. Init copies the
 * values from the effect, and the GameSave fields store them with the instance. Each time a turn
 * of the instance's tick type starts while it is active, it picks the area again around its stored
 * origin. It damages each object in that area, skipping hidden entities unless allowed, and then
 * lets the base class handle the turn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    public class DamageOverTime : EffectInstance
    {

        [GameSave]
        public int damage;
        [GameSave]
        public DamageType damageType;
        [GameSave]
        public bool ignoreArmour;
        [GameSave]
        private bool damageHidingEntities;
        [GameSave]
        public bool displayDamageText;



        public override void Init(AbilityEffect _effect, Target _target)
        {
            base.Init(_effect, _target);

            // The effect passed in must be a DamageEffect, since its properties are read right
            // after the cast.
            DamageEffect damageEffect = _effect as DamageEffect;
            damage = damageEffect.Damage;
            ignoreArmour = damageEffect.IgnoreArmour;
            damageType = damageEffect.damagetype;
            displayDamageText = damageEffect.DisplayDamageText;
            damageHidingEntities = damageEffect.DamageHidingUnits;
        }

        public override void OnTurnStart(TurnManager.TurnType _turn)
        {
            if(_turn == tickTurn && IsActive)
            {
                List<GameObject> gos = AoE.Targets(User, OriginTrans);

                foreach (var go in gos)
                {
                    if (go == null) continue;

                    // Entities in a hiding spot are skipped unless damageHidingEntities is set,
                    // as on the immediate tick in DamageEffect.
                    Entity ent = go.GetComponent<Entity>();
                    if (!damageHidingEntities && ent != null && ent.HidingSpot != null) continue;

                    ApplyEffect(go);
                }
            }
            // The base call runs after this turn's damage, whether or not this instance ticked.
            base.OnTurnStart(_turn);
        }

        public override void ApplyEffect(GameObject _target)
        {
            base.ApplyEffect(_target);

            Entity ent = _target.GetComponent<Entity>();

            if (ent != null)
            {
                // Each hit builds a new DamageInfo from the copied settings, naming the user as
                // the source and recording the source ability's prefab.
                DamageInfo dmgInfo = new DamageInfo(
                    damage,
                    damageType,
                    User.gameObject,
                    _target,
                    sourceAbility.Prefab.gameObject,
                    ignoreArmour,
                    false
                );

                ent.Damage(dmgInfo);

                // Shows the negated Damage from dmgInfo after ent.Damage runs, so 10 appears as
                // -10, placed 2.4 units above the entity; both the entity's UI and this instance
                // must allow it.
                if (ent.UI != null && ent.UI.DamageTextOnHit && displayDamageText)
                    ent.UI.DisplayFloatyText((-dmgInfo.Damage).ToString(), FloatyText.EffectType.Standard, ent.transform.position + Vector3.up * 2.4f);
            }
        }
    }
}
