/*
 * Changes the shared biomass pool when an ability effect applies. Init copies the modifier,
 * source, resource and amount from a ResourceModEffect into saved fields, so a loaded instance
 * keeps its settings without the effect. ApplyEffect routes on the resource kind to HandleBiomass,
 * which works out a worth and adds it to or subtracts it from BiomassManager. OnTurnStart applies
 * once more on the tick turn while the instance is active.
 */
using UnityEngine;
using Solnelix;

namespace Game.Abilities.Effects
{
    public class ResourceModInstance : EffectInstance
    {
        [GameSave()]
        private ResourceModEffect.Modifier mod;
        [GameSave()]
        private ResourceModEffect.Src src;
        [GameSave()]
        private ResourceModEffect.Res res;
        [GameSave()]
        private int amount;

        public ResourceModInstance() : base()
        {

        }

        public override void Init(AbilityEffect _effect, Target _target)
        {
            base.Init(_effect, _target);

            // The cast gives null for any other effect type, so Init expects a ResourceModEffect.
            var ourEffect = (_effect as ResourceModEffect);
            mod = ourEffect.Mod;
            res = ourEffect.Resource;
            amount = ourEffect.Amount;
            src = ourEffect.Source;
        }

        public override void ApplyEffect(GameObject _target)
        {
            // Only Biomass is handled; any other resource value goes straight to the base apply.
            switch (res)
            {
                case ResourceModEffect.Res.Biomass:
                    HandleBiomass(_target);
                    break;
            }


            base.ApplyEffect(_target);
        }

        public override void OnTurnStart(TurnManager.TurnType _turn)
        {
            //we may have received this effect after its first tick happened
            //so we need to force it to apply since we have a delay in here
            if (_turn == tickTurn && IsActive)
            {
                //apply the effect
                var targets = AoE.Targets(User, OriginTrans);
                foreach (GameObject go in targets)
                {
                    if (!go)
                        continue;

                    // Passes null rather than go, so HandleBiomass never reads the target; the
                    // first live AoE target triggers one full apply for the whole area.
                    ApplyEffect(null);
                    break;
                }
            }
            
            base.OnTurnStart(_turn);
        }

        void HandleBiomass(GameObject _target)
        {
            // Stays zero when src matches neither case, so the add or subtract below then changes
            // nothing.
            int the_worth = 0;
            switch (src)
            {
                case ResourceModEffect.Src.Value:
                    the_worth = amount;
                    break;

                // Sums BiomassWorth over every AoE target that has an Entity; targets worth 5 and
                // 3 give a worth of 8, and targets without an Entity add nothing.
                case ResourceModEffect.Src.PickTarget:
                    var our_targets = AoE.Targets(User, OriginTrans);
                    Entity ent = null;
                    for (int i = 0; i < our_targets.Count; i++)
                    {
                        ent = our_targets[i].GetComponent<Entity>();
                        if (ent)
                        {
                            the_worth += ent.BiomassWorth;
                        }
                    }
                    break;
            }

            // Subtract is given the same positive worth; the direction of the change is chosen
            // only here.
            switch (mod)
            {
                case ResourceModEffect.Modifier.Add:
                    BiomassManager.Instance.Biomass.Add(the_worth);
                    break;

                case ResourceModEffect.Modifier.Subtract:
                    BiomassManager.Instance.Biomass.Subtract(the_worth);
                    break;
            }
        }

    }
}
