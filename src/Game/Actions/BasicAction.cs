/*
 * Base for actions that run as coroutines. Init binds the user, OnActionPrepare marks the action
 * in use, DoAction performs it, and OnActionFinish clears the in-use flag and raises onComplete.
 * OnActionFinish substitutes a Success result when given null. The tracking helpers wrap the
 * shared camera and label it with the user's name and the action's type name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Actions
{
	public class BasicAction : GameBehaviour
	{
		[GameSave] protected Entity user;
		public bool isPersistent;
		public event Action<ActionResult> onComplete;

		bool inUse;

		public Entity User { get { return user; } }
		public bool InUse { get { return inUse; } }

		public virtual void Init(Entity _user)
		{
			user = _user;
		}

		public virtual void OnActionPrepare(object _targetObj)
		{
			inUse = true;
		}

		public virtual IEnumerator DoAction(object _targetObj)
		{
			yield break;
		}

		public virtual void OnActionFinish(ActionResult _result = null)
		{
			inUse = false;
			if(_result == null)
			{
				_result = new ActionResult();
				_result.actionResultStatus = ActionResultStatus.Success;
			}
			if (onComplete != null)
				onComplete(_result);
		}

		/// <summary>
		/// Resets saved action state through OnPostLoad, then destroys the action's object unless
		/// it is marked persistent.
		/// </summary>
		public virtual void RemoveAction()
		{
			//call this directly to remove an action that is not active
			base.OnPostLoad();//reset action vars
			if(!isPersistent)
			{
				Destroy(gameObject);
			}
		}

		public TrackTarget BeginTracking(Transform _transform)
		{
			string message = User.name + "\n" + this.GetType().Name;
			return TrackingCam.Instance.BeginTracking(User, _transform, message);
		}

		public bool IsPanning(TrackTarget _tracking)
		{
			return TrackingCam.Instance.IsPanning(_tracking);
		}

		public void EndTracking(TrackTarget _tracking)
		{
			TrackingCam.Instance.EndTracking(_tracking);
		}
	}
}
