/*
 * After the base activation, either registers the picked target's transform as the User's
 * overwatch tile in its UI, or clears that tile, depending on isAddTile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Solnelix;


namespace Game.Abilities.Effects
{
	//Leave it up to the ability to define aoe, etc
	[AddComponentMenu("Ability Effect/Overwatch Tile Effect")]
	public class OverwatchTileEffect : AbilityEffect
	{
		[UnityEngine.SerializeField]
		private GameObject prefab;
		public bool isAddTile = false;

		public override IEnumerator OnActivate(Target _target)
		{
			yield return StartCoroutine(base.OnActivate(_target));
			List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);
			if (isAddTile)
			{
				User.UI.AddOverwatchTile(_target.targetGO.transform);
			}
			else
			{
				User.UI.RemoveOverwatchTile();
			}
			yield break;
		}

		#region Plain English
		public override string PlainEnglish
		{
			get
			{
				return "Overwatch tile";
			}
		}
		#endregion
		/// <summary>
		/// Read-only access to the serialized prefab.
		/// </summary>
		public GameObject Prefab
		{
			get
			{
				return prefab;
			}
		}
	}
}
