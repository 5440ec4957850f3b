/*
 * Binds its user, but preparing does not mark it in use, and running it only waits one frame
 * without calling OnActionFinish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Actions
{
	public class EntityInvestigateAction : BasicAction
	{
		public EntityInvestigateAction() { }

		public override void Init(Entity _user)
		{
			base.Init(_user);
		}

		public override void OnActionPrepare(object _targetObj)
		{
		}

		public override IEnumerator DoAction(object _targetObj)
		{

			yield return null;
		}
	}
}
