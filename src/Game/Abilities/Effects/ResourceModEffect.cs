/*
 * Holds the settings for changing a resource: the resource (Biomass is the only option), add or
 * subtract, and whether the amount is a fixed value or comes from the pick target. It exposes
 * these through read-only accessors. OnActivate runs the base activation, creates a
 * ResourceModInstance, registers it with the target through AddEffectInstance, and then applies it
 * to the target's GameObject. PlainEnglish builds a sentence from the same settings and adds a
 * warning when no target types are selected.
 */
using UnityEngine;
using System.Collections;
using Solnelix;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Resource Mod Effect")]
	public class ResourceModEffect : AbilityEffect
	{
        public enum Modifier
        {
            Add,
            Subtract,
        }
        public enum Res
        {
            Biomass,
        }
        public enum Src
        {
            Value,
            PickTarget,
        }
        [SerializeField]       
        private Res resource = Res.Biomass;
        [SerializeField]
        private Src source = Src.Value;
        [SerializeField]
        private Modifier modifier;
        /// <summary>
        /// IntRange keeps the amount at 0 or above in the inspector; whether it adds or subtracts
        /// comes from modifier.
        /// </summary>
        [SerializeField, IntRange(0,int.MaxValue)]
        private int amount = 0;

		public override IEnumerator OnActivate(Target _target)
		{
			yield return StartCoroutine(base.OnActivate(_target));

            ResourceModInstance rmi = new ResourceModInstance();

            // The instance is registered with the target before it is applied.
            AddEffectInstance(rmi, _target);

            rmi.ApplyEffect(_target.targetGO);
		}

        #region Plain English
        public override string PlainEnglish
        {
            get
            {
                // The description always starts by marking the effect as incomplete.
                string plainEnglish = "THIS ABILITY EFFECT IS INCOMPLETE. \n\n";
                plainEnglish += this.DefaultDelayText + ", the ability " + GetModifierDisplayText() + " " + resource.ToString() +" by ";
                
                //we do this because there are other options for resource mod effect, like damage, red lines, etc.
                switch (Source)
                {
                    // PickTarget describes the Biomass value of the AoE; any other source prints
                    // the fixed Amount.
                    case Src.PickTarget:
                        plainEnglish += "the Biomass value of " + AoE.PlainEnglish();
                        break;

                    default:
                        plainEnglish += Amount;
                        break;
                }
                
                plainEnglish += DefaultDurationText;
				if (!AoE.TargetConfig.targettypes.HasAnyFlag())
				{
					plainEnglish += "  <warning>Warning: You have not selected any types to effect.  This ability effect won't do anything!</warning>";
				}
				return plainEnglish;
            }
        }
		#endregion
             
        /// <summary>
        /// Gives the verb used in PlainEnglish; a modifier not listed gives an empty string.
        /// </summary>
        public string GetModifierDisplayText()
        {
            switch (modifier)
            {
                case Modifier.Add:
                    return "increases";               
                case Modifier.Subtract:
                    return "decreases";
                default:
                    return string.Empty;

            }
        }

        #region Accessors
        public Modifier Mod
        {
            get
            {
                return modifier;
            }
        }

        public Src Source
        {
            get
            {
                return source;
            }
        }

        public Res Resource
        {
            get
            {
                return resource;
            }
        }

        public int Amount
        {
            get
            {
                return amount;
            }
        }
        #endregion
	}
}
