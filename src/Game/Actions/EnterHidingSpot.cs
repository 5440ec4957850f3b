/*
 * Moves the user onto a hiding spot's external tile, turns it to face into the spot, plays the
 * hide animation and enters. The user's transform is then placed at the internal point, while its
 * grid position stays on the external tile. It fails on a null or non-GameObject target, an
 * occupied spot, too little AP or a missing external tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

namespace Game.Actions
{
	public class EnterHidingSpot : BasicAction
	{
		public int apCost = 1;

		public EnterHidingSpot() { }

		public override void Init(Entity _user)
		{
			base.Init(_user);
		}

		public override void OnActionPrepare(object _targetObj)
		{
			base.OnActionPrepare(_targetObj);
		}

		public override IEnumerator DoAction(object _targetObj)
		{
			ActionResult result = new ActionResult();
			result.actionResultStatus = ActionResultStatus.Fail;

			if(_targetObj == null)
			{
				OnActionFinish(result);
				yield break;
			}

			if(!(_targetObj is GameObject))
			{
				OnActionFinish(result);
				yield break;
			}

			HidingSpot spot = (_targetObj as GameObject).GetComponent<HidingSpot>();
			// An occupied spot ends the coroutine with a failed result.
			if (spot != null && spot.Occupier != null)
			{
				OnActionFinish(result);
				yield break;
			}

			// Entry is allowed when AP would reach exactly 0: AP 1 with cost 1 passes, AP 0 fails.
			int apAfterUse = User.AP.Current.Value - apCost;

			if(spot != null && apAfterUse >= 0)
			{
				User.AP.Current.Value -= apCost;
				Tile externalSpotTile = spot.ExternalTile;
				if(externalSpotTile != null)
				{
					if(User.CurrentTile != externalSpotTile)
					{
						yield return User.Actions.DoAction(DefaultActions.Instance.move, externalSpotTile.gameObject);
					}

					// Checked again because the move may stop short of the external tile, in which
					// case the result stays Fail.
					if(User.CurrentTile == externalSpotTile)
					{
						//attempts to rotate to point into the spot
						yield return StartCoroutine(User.Rotation.RotateToFace(EntityRotation.RotationMethod.Smart, spot.externalPoint.forward, User.Rotation.RotateSpeed));
						if(User.AniController != null)
						{
							User.AniController.SetFloat("HideType", spot.HideType);
							User.AniController.SetTrigger("HideToggle", 1f);
						}

						yield return StartCoroutine(spot.Enter(User));

						// The grid position is pinned to the external tile's node, so grid lookups
						// keep the hidden unit on that tile.
						User.GridObject.position = externalSpotTile.Node.gridObject.position;
						User.AniConfig.UpdateVisiblity(false);
						//make sure the spot is properly occupied, move the unit to the internal spot transform, then update the grid key to the correct node
						User.transform.position = spot.internalPoint.position;
						User.GridObject.UpdateGridKey();

						result.actionResultStatus = ActionResultStatus.Success;
						GlobalEventsManager.Instance.onHidingSpotEntered.Invoke(spot);
					}
				}
			}
			OnActionFinish(result);
		}
	}
}
