using System.Collections;
using Solnelix;
using UnityEngine;

namespace Game.Abilities.Effects
{	
	[AddComponentMenu("Ability Effect/Attribute Mod Effect")]
	public class AttributeModEffect : AbilityEffect
	{
		/// <summary>
		/// The attribute which this ability mods
		/// </summary>
		[SerializeField] private EntAttribute attribute;

		/// <summary>
		/// When the attribute is set to Armour Piercing, whether to set Armour Piercing to true or false
		/// </summary>
		[SerializeField] private bool armourPiercing;
		
		/// <summary>
	    /// When the attribute is set to Faction, which faction this ability should switch the targets to
	    /// </summary>
		[SerializeField] private Faction faction = Faction.Alien;
		
		/// <summary>
	    /// When the attribute is set to HidingSpots, which HidingSpots this ability should switch the targets to
	    /// </summary>
		[EnumFlags]
		[SerializeField] private HidingSpotType hidingSpots;
		
		[SerializeField] private bool revertable = true;

        public bool Revertable => this.revertable;
		
		public EntAttribute EffectAttribute => this.attribute;
		public bool ArmourPiercing => this.armourPiercing;
        public Faction EffectFaction => this.faction;
		public HidingSpotType ValidHidingSpots => this.hidingSpots;

		public override IEnumerator OnActivate(Target _target)
		{
            yield return StartCoroutine(base.OnActivate(_target));

			AttributeModInstance ami = null;
			var effectTargets = AoE.Targets(this.User, _target.targetGO.transform);

			foreach (var effectTarget in effectTargets)
			{
				if (effectTarget == null)
					continue;
				
				// Each target gets its own instance, which keeps that target's old value for later
				// revert.
				ami = new AttributeModInstance();
				AddEffectInstance(ami, new Target(effectTarget, TargetType.Defender));
			}
			
			// Every human entity that currently sees the changed entity updates its vision after
			// the faction switch.
			foreach (var effectTarget in effectTargets)
			{
				if(this.EffectAttribute == EntAttribute.Faction)
				{
					var ent = effectTarget.GetComponent<Entity>();

					if (ent != null)
					{
						foreach (var alien in LifeformManager.Instance.HumanEntities)
						{
							if (alien == null || alien.Vision == null)
								continue;

							if (alien.Vision.CanSeeEntity(ent))
								alien.Vision.UpdateVisionForFactionChange(ent);
						}
					}
				}
			}
		}
		
		public override string PlainEnglish
		{
			get
			{
				var s = string.Empty;
				string untilString = string.Empty;
				// A negative duration, or a mod that cannot be reverted, is described as
				// permanent.
				if (this.duration >= 0 && revertable)
				{
					// Durations of 0 and 1 both read as lasting until the next tick.
					if (this.duration == 0 || this.duration == 1)
					{
						untilString = ", until the next turn tick";
					}
					else
					{
						untilString = ", until there has been " + this.duration + " turn ticks";
					}
				}
				else 
				{
					untilString = " , forever";
				}
				var modCheck = string.Empty;
				if(revertable)
					modCheck = "  The stat will" + ((this.duration < 0) ? " " : " also ") + "revert if the ability is removed.";
				
				s += DefaultDelayText + ", the ability modifies the " + this.attribute.ToString().ToUpper() + " of " +
					AoE.PlainEnglish("and") + "." + modCheck;

				if (!this.AoE.TargetConfig.targettypes.HasAnyFlag())
					s += "  <warning>Warning: You have not selected any types to effect.  This ability effect won't do anything!</warning>";
				return s;
			}
		}
	}
}
