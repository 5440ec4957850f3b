/*
 * Shows the effect's area of effect on the tile highlighter while an ability is previewed or its
 * target is being picked, and clears it afterwards; activation does nothing beyond the base
 * effect. Previews only react when the area is centred on the user: the move area is hidden during
 * the preview and rebuilt after it.
 */
using System.Collections;
using Solnelix;
using UnityEngine;

namespace Game.Abilities.Effects
{
	[AddComponentMenu("Ability Effect/AoE Range Effect")]
	public class AoERangeEffect : AbilityEffect
	{
		[SerializeField] private string wangType = "AOE Range";
		[SerializeField] private bool displayZone = true;
		[SerializeField] private Color zoneColour = Color.white;

		public override IEnumerator OnActivate(Target _target)
		{
			yield return StartCoroutine(base.OnActivate(_target));
		}

		public override void OnPreview()
		{
			if (AoE.AoEOrigin != TargetType.User) return;
			
			if (User != null)
			{
				if (User.Commands != null) User.Commands.DisplayMoveArea = false;
				ShowTiles(User.transform);
			}
		}
		
		public override void OnEndPreview()
		{
			if (AoE.AoEOrigin != TargetType.User) return;
			
			if (User != null && User.Commands != null) User.Commands.UpdateMoveArea();
			
			ShowTiles(null);
		}

		public override void OnChangePickTarget(GameObject _target)
		{
			Transform toCentreOn = null;

			// The highlight follows the user or the picked object depending on where the area
			// originates; with neither available, the current highlight is left as it is.
			switch (AoE.AoEOrigin)
			{
				case TargetType.User:
					if (User != null) toCentreOn = User.transform;
					break;
				case TargetType.PickTarget:
					if (_target != null) toCentreOn = _target.transform;
					break;	
			}

			if (toCentreOn != null) ShowTiles(toCentreOn);
		}
		
		public override void OnEndPickTargets()
		{
			if (AoE.AoEOrigin != TargetType.PickTarget) return;
			
			ShowTiles(null);
		}

		public void ShowTiles(Transform _transform)
		{
			if (displayZone)
			{
				// A null transform or a hidden zone clears the highlight stored under this
				// effect's wangType key.
				if (_transform == null)
					TileHighlightPlayer.Instance.SetAoEArea(this.wangType, null, zoneColour, null);
				else
				{
					var aff = AoE.AreaTiles(User, _transform);
					var affNodes = aff.ConvertAll((x) => x.Node);

					TileHighlightPlayer.Instance.SetAoEArea(this.wangType, affNodes, zoneColour, AoE.Targets(User, _transform));
				}
			}
			else
			{
				TileHighlightPlayer.Instance.SetAoEArea(this.wangType, null, zoneColour, null);
			}
		}

		public Color AOERangeColour => zoneColour;
		public bool DisplayAOERange => displayZone;
	}
}
