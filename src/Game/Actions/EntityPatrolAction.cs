using Game.Actions;
using Solnelix;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Game.Actions
{
	/// <summary>
	/// Walks the unit's patrol route one point per action, turning, pausing and reporting at
	/// points.
	/// </summary>
	public class EntityPatrolAction : BasicAction
	{
		private List<PatrolPoint> currentPatrolPoints;
				
		private PatrolPoint current;
		
		/// <summary>
		/// -1 means no next point yet, so Next returns null until DeployRoute picks one.
		/// </summary>
		[SerializeField,HideInInspector,GameSave] private int nextIndex = -1;
		/// <summary>
		/// +1 walks forward, -1 backward; saved so back-and-forth routes resume in the same
		/// direction.
		/// </summary>
		[SerializeField,HideInInspector,GameSave] private int direction = 1;
		
		private bool started;

		public EntityPatrolAction()
		{
		}
		
		#region IAction
		public override void Init(Entity _user)
		{
			base.Init(_user);
			
			if(!started)
			{
				// Registers this action on the unit only on the first Init.
				_user.Unit.EPA = this;
				
				started = true;
				DeployRoute();
			}
		}
		
		public override void OnActionPrepare(object _targetGO)
		{
			if(!started)
			{
				started = true;
				DeployRoute();
			}
		}
		
		public override IEnumerator DoAction(object _targetGO)
		{
			var moveAction = DefaultActions.Instance.move;

			//Stuck locked
			if(user.Unit != null && !user.Unit.AllowPatrol)
				yield break;
							
			//Only act if there is a next patrol point
			if(Next != null)
			{
				//Move
				if(User.CurrentTile != Next.CurrentTile)
				{
					yield return StartCoroutine(User.Actions.DoAction(moveAction,Next.gameObject));
				}
				//Rotate
				if (User.CurrentTile == Next.CurrentTile && Next != null)
				{
					//Comment line on show
					if(User.UI)
						User.UI.SayMessage("PatrolPointReached");

					// Advance first so current becomes the reached point and Next the one after.
					AdvancePatrolRoute();

					//After reaching a patrol point, rotate to the next one
					if(current != null && Next != null && User.Unit != null && User.Unit.TileToInvestigate == null && User.Unit.LastAlienTile == null && User.Vision.EnemiesInVision.Count == 0)
					{	
						//Facing where I'm at
						if(current.rotateHere)
						{
							if(user.transform.forward != current.transform.forward)
							{
								yield return StartCoroutine(User.Rotation.RotateToFace(EntityRotation.RotationMethod.Smart,current.transform.forward,90));					
							}
						}
						//Facing where I'm going
						else
						{
							//Only update patrol rotation if on the first move, otherwise it'll orient with movement
							if(User.AP.Current.Value == 0 && user.transform.forward != Next.transform.position - User.transform.position)
								yield return StartCoroutine(User.Rotation.RotateToFace(EntityRotation.RotationMethod.Smart,Next.transform.position - User.transform.position,90));					
						}											
						
						//Stop turn if set
						if(current.stopHere == true)
						{
							// AllowPatrol stays false after this; DoAction exits early until other
							// code sets it true again.
							user.EntityCompletedTurn = true;

							//Disallow from patrol to prevent moving on the same turn
							if(user.Unit != null)
								user.Unit.AllowPatrol = false;
						}
						
						user.Events.onReachedPatrolPoint.Invoke();

						//Wait for any ability in use before continuing to the next action
						while(user.Abilities.AbilityInUse != null)
						{
							yield return null;
						}
					}
				}
			}
		}
		
		#endregion
		
		/// <summary>
		/// Sets the patrol route to point to nearest node
		/// Queuing the next action
		/// </summary>
		private void DeployRoute()
		{
			if(Next == null)
			{
				if(Route != null){
					//Acquire closest patrol point
					nextIndex = Route.route.IndexOf(Route.ClosestPatrolPoint(User.gameObject));
					AdvancePatrolRoute();
				}
				else
				{
					Debug.LogError(string.Format("{0} does not have a patrol route set",User));
				}
			}
		}
		
		/// <summary>
		/// Gets the "Current" & "Next" patrol point & calculates route path
		/// </summary>
		private void AdvancePatrolRoute()
		{
			current = Next;

			if(Route != null)
			{
				// Loops always go forward; other route types reverse at either end.
				if(Route.patrolType == PatrolRoute.PatrolType.Loop)
					direction = 1;
				else if(Route.IsStart(nextIndex))
					direction = 1;
				else if(Route.IsEnd(nextIndex))
					direction = -1;
					
				nextIndex = Route.NextPoint(nextIndex,direction);
			}
		}
		
		#region "Patrol" Stuff
		private PatrolRoute Route
		{
			get {
				if(User != null)
					return User.Unit.patrolRoute;
				else
					return null;
			}
		}
		
		public PatrolPoint Next
		{
			get
			{
				if(Route != null)
				{
					if(nextIndex >= 0 && nextIndex < Route.route.Count)
						return Route.route[nextIndex];
					else
						return null;
				}
				else
				{
					Debug.Log(string.Format("{0} had no route. Could not find patrol point",User));
					return null;
				}
			}
		}

		public PatrolPoint CurrentPoint
		{
			get{
				return current;
			}
		}
		#endregion
	}
}
