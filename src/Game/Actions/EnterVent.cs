/*
 * Adds nothing to BasicAction; preparing, running and finishing all use the inherited defaults.
 */
using UnityEngine;

namespace Game.Actions
{
	public class EnterVent : BasicAction
	{
		public EnterVent() { }
	}
}
