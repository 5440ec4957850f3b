/*
 * Holds one attack's designer-set stats (damage, range, AP cost, sound range, damage type, effect
 * prefab) and the runtime state around it, such as damage bonus, multiplier, retaliation flag and
 * group target. Changes to Damage go through its setter, which raises onDamageChange with the old
 * and new values. GetAttackArea turns range into the list of grid path nodes that the entity can
 * attack from a given origin node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;
using Solnelix;
using Game.Actions;

namespace Game
{
	[AdvancedInspector(false, false)]
	[Serializable]
	public class AttackConfig : MonoBehaviour
	{
		#region Settings
		[GameSaveAttribute]
		[Designer]
		[Inspect]
		[SerializeField]
		private int damage;
		
		[Designer]
		[Inspect]
		public int range = 1;

		[Designer]
		[Inspect]
		[SerializeField]
		private int attackSoundRange = 3;
		
		#endregion
		
		public class DamageChangeEvent : UnityEvent<int, int>
		{
			
		}
		/// <summary>
		/// Listeners receive the previous damage first and the new damage second.
		/// </summary>
		public DamageChangeEvent onDamageChange = new DamageChangeEvent();
		
        [Designer]
        [Inspect]
        [SerializeField]
        public AnimationAttackType attackAnimations;

		[Designer]
		[Inspect]
		[SerializeField]
		public DamageType damageType;

		[Designer]
		[Inspect]
		[SerializeField]
		public HearingSystem.SoundRangeEnum soundRangeEnum = HearingSystem.SoundRangeEnum.Range2;

		[GameSaveAttribute]
		[Designer]
		[Inspect]
		[SerializeField]
		public bool pierceArmour = false;

		[Inspect]
		[SerializeField]
		private int apCost = 1;

		[Designer]
		[Inspect]
		[SerializeField]
		public bool rotateToFaceDefender = true;

		/// <summary>
		/// Not serialized, so it begins at 1 on each instance and changes only through
		/// AttackActionCost.
		/// </summary>
		private int attackActionCost = 1;

		[Designer]
		[Inspect]
		[SerializeField]
		private GameObject effectPrefab;
		
		[Designer]
		[Inspect]
		[SerializeField]
		private AttachPointPosition effectAttachPoint;

		[GameSaveAttribute]
		private int damageBonus;

		private ParticleSystem dischargeParticles;
		private ParticleSystem.EmissionModule dischargeEmission;

		private bool isRetaliating;

		[GameSaveAttribute]
		private Entity groupAttackTarget;

		/// <summary>
		/// Starts at 100, which points to a percentage scale.
		/// </summary>
		[GameSaveAttribute]
		private float damageMultiplier = 100f;
		public float DamageMultiplier{
			get{
				return damageMultiplier;
			}
			set{
				damageMultiplier = value;
			}
		}

		public Entity GroupAttackTarget{
			get{
				return groupAttackTarget;
			}
			set{
				groupAttackTarget = value;
			}
		}
		
		public int Damage 
		{ 
			get
			{
				return damage;

			}
			set
			{
				var previous = this.damage;
				damage = value;
				// Raised on every assignment, including when the new value equals the old one.
				onDamageChange.Invoke(previous, this.damage);
			}
		}
		
		public int APCost{
			get{
				return apCost;
			}
			set{
				apCost = value;
			}
		}
		
		public int AttackActionCost{
			get{
				return attackActionCost;
			}
			set{
				attackActionCost = value;
			}
		}
		
		public bool IsRetaliating{
			get{
				return isRetaliating;
			}
			set{
				isRetaliating = value;
			}
		}
		public int AttackSoundRange{
			get{
				return attackSoundRange;
			}
			set{
				attackSoundRange = value;
			}
		}

		public int DamageBonus{
			get{
				return damageBonus;
			}
			set{
				damageBonus = value;
			}
		}

    public List<Solnelix.PathNode> GetAttackArea(Entity _entity, Solnelix.PathNode _origin)
    {
      // Reachability is tested from the origin node's world position, not from the entity's
      // current position.
      var position = _origin.transform.position;

      var nodes = new List<Solnelix.PathNode>();
      // Offsets run from -range to range on both axes, so the scanned square is centred on the
      // origin; each tile is kept only if an attack from the origin position can reach it.
      for(var x = -range; x <= range; x++){
        for(var y = -range; y <= range; y++){
          // Range 1 scans 3x3 = 9 offsets and range 2 scans 25, including the origin itself at
          // (0,0); null is returned where no PathNode lies at that offset.
          var node = _origin.gridObject.GetRelativeGridObjectWithComponent<Solnelix.PathNode>(new IntVector2(x, y));
          if(node != null && Attack.CanAttackFromPosition(_entity, position, this, null, node.transform.position)){
            nodes.Add(node);
          }
        }
      }

      return nodes;
    }
	}
}
