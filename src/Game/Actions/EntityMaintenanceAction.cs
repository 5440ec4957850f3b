using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Game.Actions
{
	/// <summary>
	/// Turn-based work at a workstation; the remaining turn count is kept on the animator as
	/// "TurnsToFix", so it is lost if there is no animator.
	/// </summary>
	public class EntityMaintenanceAction : BasicAction
	{
		//How many turns will it take to complete
		public int minTurns = 2,maxTurns = 5;
		//How many turns until completion
		private bool infiniteTurns;
		private int turnsToProcess = 0;
		
		private bool interactFinishing;

		public EntityMaintenanceAction()
		{
		}
		
		#region IAction implementation
		public override void Init(Entity _user)
		{
			base.Init(_user);
			
			//If the player performs any action that would interrupt, exit the action.
			_user.Events.onAlertStateChange.AddListener(CancelInteraction);
			_user.Events.onSoundHeard.AddListener(CancelInteraction);
			// Any alert change, heard sound or new tile to investigate ends the work early through
			// FinishInteraction.
			_user.Unit.onInvestigateTileChanged += CancelInteraction;

			// With a single point of interest the countdown is never decremented, so work only
			// ends when interrupted.
			if(_user.Unit.pointsOfInterest.Count == 1)
				infiniteTurns = true;
		}
		
		//Throws various startup events, including UI update
		public override void OnActionPrepare(object _targetObj)
		{
			base.OnActionPrepare(_targetObj);
			
			//If this is the first action
			if(turnsToProcess == 0){
				// Random.Range on ints excludes the upper bound, so with 2 and 5 this gives 2, 3
				// or 4 turns, never 5.
				turnsToProcess = Random.Range(minTurns,maxTurns);
				
				//Announce that the workstation has been reached
				if(User.IsRendererVisible)
					User.UI.SayMessage("WorkstationReached");
								
				if(User.Unit.CivInterestPoint != null)
				{
					User.AniController.SetFloat("InteractVariation",User.Unit.CivInterestPoint.animationVariation);
					User.AniController.AnimatorComponent.SetFloat("InteractAnimation",User.Unit.CivInterestPoint.InteractAnimation(User));					
				}
			}
			//If it's been initiated and this turn not already counted 
			else if (!infiniteTurns)
				turnsToProcess = Mathf.Clamp(turnsToProcess - 1,0,maxTurns);
		}
		
		//Check if the action is valid
		//Handle rotating to the target
		//Start fix
		public override IEnumerator DoAction(object _targetObj)
		{
			if(_targetObj == null || !(_targetObj is GameObject))
				yield break;
				
			var targetGO = _targetObj as GameObject;

			//If this action is stopped do nothing
			if (!IsValidAction)
			{
				// Zeroing both counters makes the next prepare treat the action as a fresh start.
				TurnsToFix = turnsToProcess = 0;
				yield break;
			}
			
			//Rotate to face the target
			if(TurnsToFix < 1)
			{
				var dirToFace = targetGO.transform.position - User.CurrentTile.transform.position;
			
				// Only turn to face the station on the first turn, while no turns are stored on
				// the animator yet.
				yield return StartCoroutine(User.Rotation.RotateToFace(EntityRotation.RotationMethod.Smart,dirToFace,90));				
			}

			//Stop seeing while maintaining
			if (User.Vision != null)
			{
				User.Vision.CanSee = false;
				User.Vision.UpdateVision(true);
			}
			
			// Writing the count to the animator keeps the working animation going while it is
			// above zero.
			TurnsToFix = turnsToProcess;

			//If no more turns required then end interact
			if(turnsToProcess == 0){
				yield return StartCoroutine (FinishInteraction ());
			}
			//Stop action points
			else
				User.AP.Current.Value = 0;
		}
		
		/// <summary>
		/// Re-entrant calls from several events are ignored while a finish is already running.
		/// </summary>
		public IEnumerator FinishInteraction()
		{
			if(interactFinishing)
				yield break;
				
			interactFinishing = true;
			
			//Clear the tile
			User.Unit.CivInteractTile = null;
			
			//Check if maintained 
			var wasMaintaining = TurnsToFix > 0;
			
			//Cancel
			TurnsToFix = turnsToProcess = 0;

			//Only run this if actually being interrupted from something
			if(wasMaintaining == true && User.AniController != null)
				yield return StartCoroutine (User.AniController.WaitForAniEnd("InteractFinishing",5));
			
			if(User.AniController != null)
			{
				//If we're not in a cutscene
				if(CutsceneManager.Instance.Current == null)
					//Move the body to the guard so it doesn't teleport
					while(Vector3.Distance(User.AniController.transform.position,User.transform.position) > 0.01f)
					{
						User.AniController.transform.position = Vector3.MoveTowards(User.AniController.transform.position,User.transform.position,Time.deltaTime);
						yield return null;
					}
				
				User.AniController.transform.position = User.transform.position;
				User.AniController.AnimatorComponent.speed = 1;
			}

			//Close the interest point
			if(User.Unit != null && User.Unit.CivInteractPoint != null)
				User.Unit.CivInteractPoint.IsOccupied = false;
				
			//Restore vision
			if(User.Vision != null)
				User.Vision.CanSee = true;
				
			interactFinishing = false;
		}

		/// <summary>
		/// Resets the actor. Causes them to stop investigating.
		/// </summary>
		void CancelInteraction()
		{
			StartCoroutine(FinishInteraction());
		}

		// If state change occurs cancel maintenance
		void CancelInteraction(Unit.AlertState _from,Unit.AlertState _to)
		{
			StartCoroutine(FinishInteraction());
		}
		
		void CancelInteraction(GameObject _producer, Tile _sourceTile,HearingSystem.SoundType _soundType)
		{
			StartCoroutine(FinishInteraction());
		}
		#endregion

		/// <summary>
		/// Work is only valid with an animator and an interest point, and while the unit stands on
		/// its interact tile.
		/// </summary>
		private bool IsValidAction
		{
			get{
				if(User.AniController == null)
					return false;
				if(User.AniController.AnimatorComponent == null)
					return false;
				if(User.Unit != null && User.Unit.CivInterestPoint == null)
					return false;
				if(User.Unit != null && User.Unit.CivInteractTile != User.CurrentTile)
					return false;
				
				return true;
			}
		}
		
		public int TurnsToFix
		{
			get{
				if(User.AniController != null)
					return User.AniController.GetInteger("TurnsToFix");
					
				return 0;
			}
			set{
				if(User.AniController != null)
					User.AniController.SetInt("TurnsToFix",value);
			}
		}
	}
}
