/*
 * Ability effect that consumes each entity the area selects around the picked target. Each
 * consumption runs in turn as a coroutine started on the user and waited for. It adds the entity's
 * biomass worth to the biomass total, fires the entity's consumed event and the global one, exiles
 * the entity, and turns a unit into remains.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Consume Effect")]
    public class ConsumeEffect : AbilityEffect
    {
        public override void Init(Entity _user)
        {
            base.Init(_user);
        }

        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));

            if (_target != null && _target.targetGO)
            {
                List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);

                foreach (GameObject effectTargetGO in effectTargets)
                {
                    if (effectTargetGO == null) continue;

                    Entity ent = effectTargetGO.GetComponent<Entity>();

                    if (ent)
                    {
                        // Started on the user rather than on this component, and awaited, so
                        // entities are consumed one at a time.
                        yield return User.StartCoroutine(ConsumeCorpse(ent));
                    }
                }
            }
        }

        private IEnumerator ConsumeCorpse(Entity _target)
        {
            BiomassManager.Instance.Biomass.Add(_target.BiomassWorth);
            _target.Events.onConsumed.Invoke();
            // The global event is invoked only when it has been assigned.
            if (GlobalEventsManager.Instance.onEntityConsumed != null)
            {
                GlobalEventsManager.Instance.onEntityConsumed.Invoke(_target);
            }
            _target.Exile();

            // Remains are created after the exile, and only for entities that have a Unit.
            if(_target.Unit)
            {
                _target.Unit.ConvertToRemains();
            }

            yield return null;
        }

        public override string PlainEnglish
        {
            get
            {
                string text = string.Empty;

                text += DefaultDelayText + ", the ability will consume " + AoE.PlainEnglish("and") + ". Consume: " + "\n\n";
                text += "\t- Entity biomass worth is added to biomass total" + "\n";
                text += "\t- Entity is exiled" + "\n";
                text += "\t- Entity remains are spawned, if applicable" + "\n";

                return text;
            }
        }
    }
}
