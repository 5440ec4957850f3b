/*
 * Applies one attribute change from an AttributeModEffect to a single entity and can undo it. Init
 * copies the settings and applies the change while storing the previous value in oldValues. If the
 * effect is not revertable, Init cancels at once; Cancel then skips Revert, so the change stays.
 */
using Solnelix;
using UnityEngine;

namespace Game.Abilities.Effects
{
    public class AttributeModInstance : EffectInstance
    {
	    [GameSave] private EntAttribute attribute;
	    [GameSave] private bool armourPiercing;
	    [GameSave] private Faction faction;
	    [GameSave] private HidingSpotType hidingSpots;
	    
	    [GameSave] private AttributeModEffect ame;
	    [GameSave] private Entity target;
	    [GameSave] private MultiData oldValues;

		public AttributeModInstance()
		{
			oldValues = new MultiData();
		}
		
	    public override void Init(AbilityEffect _effect, Target _target)
	    {
		    base.Init(_effect, _target);

			this.ame = _effect as AttributeModEffect;
			// A fresh record on each Init keeps Revert from restoring values captured earlier.
			this.oldValues = new MultiData();
			
			if (this.ame)
			{
				attribute = ame.EffectAttribute;
				armourPiercing = ame.ArmourPiercing;
				faction = ame.EffectFaction;
				hidingSpots = ame.ValidHidingSpots;
			
				this.target = this.TargetGO.GetComponent<Entity>();
				
				ApplyMod();
				
				if (IsFireAndForgot) 
					Cancel();
			}
	    }

		private void ApplyMod()
		{
			// With no Entity on the target, both applying and reverting do nothing.
			if (!this.target) return;
			
			// Each attribute saves its prior value in one slot: the armour-piercing flag in
			// dataBool, and the faction or hiding-spot flags as an int in dataInt; other
			// attributes are left untouched.
			switch (this.attribute)
			{
				case EntAttribute.ArmourPiercing:
					if (this.target.MainAttack)
					{
						this.oldValues.dataBool = this.target.MainAttack.pierceArmour;
						this.target.MainAttack.pierceArmour = this.armourPiercing;
					}
					break;
				case EntAttribute.Faction:
					this.oldValues.dataInt = (int)this.target.Faction;
					this.target.Faction = this.faction;
					break;
				case EntAttribute.HidingSpots:
					if (target.Commands)
					{
						oldValues.dataInt = (int)this.target.Commands.ValidHidingSpots;
						this.target.Commands.ValidHidingSpots = this.hidingSpots;
					}
					break;
			}
		}
		
		public void Revert()
		{
			if (!this.target) return;
			
			switch (this.attribute)
			{
				case EntAttribute.ArmourPiercing:
					if (this.target.MainAttack)
						this.target.MainAttack.pierceArmour = this.oldValues.dataBool;
					break;
				case EntAttribute.Faction:
					this.target.Faction = (Faction)this.oldValues.dataInt;
					break;
				case EntAttribute.HidingSpots:
					if (this.target.Commands)
					{
						this.target.Commands.ValidHidingSpots = (HidingSpotType)this.oldValues.dataInt;
					}
					break;
			}
		}
		
		public override void Cancel()
		{
			if (!IsFireAndForgot)
				Revert();
			base.Cancel();
		}
		
		public bool IsFireAndForgot => !this.ame.Revertable;
    }
}
