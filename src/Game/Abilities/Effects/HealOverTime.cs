/*
 * Effect instance that stores a HealEffect's amount and adds it to the current health of entities.
 * Each time a turn of its tick type begins while it is active, it heals every object the area
 * selects around its stored origin. It then lets the base class handle the turn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    public class HealOverTime : EffectInstance
    {
        [GameSave]
        public int amount;

        public override void Init(AbilityEffect _effect, Target _target)
        {
            base.Init(_effect, _target);

            HealEffect healEffect = _effect as HealEffect;
            amount = healEffect.Amount;
        }

        public override void OnTurnStart(TurnManager.TurnType _turn)
        {
            if (_turn == tickTurn && IsActive)
            {
                List<GameObject> gos = AoE.Targets(User, OriginTrans);

                foreach (var go in gos)
                {
                    if (go == null) continue;

                    ApplyEffect(go);
                }
            }
            base.OnTurnStart(_turn);
        }

        public override void ApplyEffect(GameObject _target)
        {
            base.ApplyEffect(_target);

            Entity ent = _target.GetComponent<Entity>();

            if (ent != null)
            {
                // Entities whose Invincible value is set get no healing.
                if (!ent.Invincible.Value) // Invulnerable to healing
                {
                    ent.Health.Current.Add(amount);
                }
            }
        }
    }
}
