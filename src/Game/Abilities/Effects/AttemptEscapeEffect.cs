/*
 * Removes the user from the level with Exile when an ExitTile is found at offset zero from its
 * current tile's grid object, and raises onEntityEscaped; otherwise it only logs.
 */
using System.Collections;
using UnityEngine;
using Solnelix;

namespace Game.Abilities.Effects
{
	[AddComponentMenu("Ability Effect/Attempt Escape Effect")]
	public class AttemptEscapeEffect : AbilityEffect
	{
        public override IEnumerator OnActivate(Target _target)
        {
			if (this.User != null  && this.User.CurrentTile != null && this.User.CurrentTile.gridObject != null)
			{
				var exitTile = this.User.CurrentTile.gridObject.GetRelativeGridObjectWithComponentInParent<ExitTile>(IntVector2.zero, null);
				if (exitTile != null)
				{
					this.User.Exile();
					// The escape event is only invoked when it has subscribers.
					if (GlobalEventsManager.Instance.onEntityEscaped != null)
					{
						GlobalEventsManager.Instance.onEntityEscaped(this.User);
					}
				}
				else
					Debug.Log("Exit is null at " + this.User.CurrentTile);
			}

            yield return null;
        }
		
		public override string PlainEnglish
		{
			get
			{
				var s = string.Empty;
				
				s += DefaultDelayText + ", the ability will attempt to make the unit escape the level." ;
				
				return s;
			}
		}
	}
}
