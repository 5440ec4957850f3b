/*
 * Before each attack by its Entity, resets the main attack damage to the value captured in Awake,
 * or the spawner's current damage, times damageModifier.
 */
using UnityEngine;
using Game;
using Game.Actions;

namespace Game
{
	public class DamageOverride : MonoBehaviour
	{
		[SerializeField]
		bool useSpawnerDamage = false;
		[SerializeField]
		float damageModifier = 1.0f;

		Entity user;
		float originalDamage;

		void Awake()
		{
			user = GetComponent<Entity>();
			if (user != null)
			{
				user.Events.onPreAttack.AddListener(SetDamage);
				originalDamage = (float)user.MainAttack.Damage;
			}
		}

		void SetDamage(Entity _atk, Entity _def)
		{
			if (user != null)
			{
				float damage = originalDamage;
				if(useSpawnerDamage && user.Spawner!=null){
					damage = (float)user.Spawner.MainAttack.Damage;
				}
				damage *= damageModifier;
				// The cast truncates, so for example 7 × 1.5 = 10.5 becomes 10.
				user.MainAttack.Damage = (int)damage;
			}
		}
	}
}
