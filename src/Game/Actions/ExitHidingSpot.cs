using Game.Actions;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Game.Actions
{
	/// <summary>
	/// Leaves the current hiding spot, then carries on along the previously predicted path.
	/// </summary>
	public class ExitHidingSpot : BasicAction
	{	
		public ExitHidingSpot()
		{
		}
		
		#region IAction implementation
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
			var spot = User.HidingSpot;
			var result = new ActionResult();							
			result.actionResultStatus = ActionResultStatus.Fail;
			
			{
				//Check that the hiding spot is exitable	
				var targetGO = _targetObj as GameObject;
				
				if(spot != null)
				{
					//Remember old path for movement action
					var cachedPath = PathPrediction.Instance.PredictionPath;
						
					//If cutscenes need to be faster
					float speedmultiplier = 1;
					
					// In cutscenes, turning and animation run 500 times faster so the exit is near
					// instant.
					if(CutsceneManager.Instance.Current != null)
						speedmultiplier = 500;

					User.Movement.ExitingHiding = true;

					//Rotate toward exit
					{
						var oldPosition = User.CurrentTile;

						// Faces away from the spot's external point forward.
						yield return StartCoroutine(User.Rotation.RotateToFace(EntityRotation.RotationMethod.Snap,-spot.externalPoint.forward,User.Rotation.RotateSpeed * speedmultiplier));
					}

					//Set the animation going while we're turning on the spot
					if(User.AniController != null)
					{
						//Multiple for cutscenes
						User.AniController.AnimatorComponent.speed = speedmultiplier;

						//Move the animation into place
						User.AniController.transform.localPosition = Vector3.zero;

						//Trigger the animation
						User.AniController.SetTrigger("HideToggle");
						
						//Make the animation choose named hiding spot
						User.AniController.SetFloat("HideType",User.HidingSpot.HideType);
					}


					GlobalEventsManager.Instance.onHidingSpotExit.Invoke(spot);									
					//Call the spot's exit function
					yield return StartCoroutine(spot.Exit(User));

					if(User.AniController != null)
					{
						//If we're not in a cutscene
						if(CutsceneManager.Instance.Current == null)
							//Move the body to the guard so it doesn't teleport
							while(User.AniConfig.CurrentAnimation == "ExitHiding" || Vector3.Distance(User.AniController.transform.position,spot.externalPoint.position) > 0.01f)
							{
								User.AniController.transform.position = Vector3.MoveTowards(User.AniController.transform.position,spot.externalPoint.position,Time.deltaTime);
								yield return null;
							}
						
						User.AniController.transform.position = spot.externalPoint.position;
						User.AniController.AnimatorComponent.speed = 1;
					}
					
					// The grid position is only moved to the outside tile after the animation.
					User.GridObject.position = spot.ExternalTile.Node.gridObject.position;
					user.UpdateGridObjects();

					//Recenter anime
					if(User.AniController != null)
						User.AniController.transform.localPosition = Vector3.zero;
						
					//Refresh UI, so the player sees stealth system work properly
					if(User.UI && User.UI.IsCurrentlySelected)
						User.UI.DisplayUI();
					
					//Update vision so freshly exiting player unhides 
					EntityVision.UpdateAllVision((x)=>x==user || x.Vision && x.Vision.LastVisionData.allVisionTiles.Intersect(User.CurrentTiles).Count() > 0);
					
					if(GlobalEventsManager.Instance.onEntityReachedTile != null)
						GlobalEventsManager.Instance.onEntityReachedTile.Invoke(User,spot.InternalTile,spot.ExternalTile);

					GlobalEventsManager.Instance.onHidingSpotExited.Invoke(spot);
					
					//Automatically move 
					yield return User.Actions.DoAction(DefaultActions.Instance.move,cachedPath);
					
					result.actionResultStatus = ActionResultStatus.Success;
				}
			}					
			
			// Also reached without a hiding spot, reporting the failure result.
			OnActionFinish(result);
			
			if(User.AniController != null)		
				User.AniController.transform.localPosition = Vector3.zero;
			
			User.Movement.ExitingHiding = false;
		}
		
		#endregion
	}
}
