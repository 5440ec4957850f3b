/*
 * Moves the User toward the AoE targets one at a time, nearest first, and stops after the first
 * target a path can reach. When APToMove is 0 or more, the User's current AP is set to that value
 * for the move. It is then put back to the starting value, both after a move and when no path is
 * found. The default of -1 leaves the User's own AP in use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.Actions;
using Solnelix;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Move Effect")]
    public class MoveEffect : AbilityEffect
    {
        public bool isRunning = false;
		public int APToMove = -1;

        public override IEnumerator OnActivate(Target _target)
        {
			if (_target.targetGO == null)
			{
				yield break;
			}
            List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);
			// The targets are ordered by their distance from the User, so the loop tries the
			// closest reachable target first.
			effectTargets.SortByOrder(x => {return Vector3.Distance(User.transform.position, x.transform.position);});
			foreach (GameObject goalObj in effectTargets)
            {
				if (goalObj != null)
				{
					// Takes the first Tile on the grid at the target's position as the move goal.
					Tile goal = Solnelix.Grid.Instance.GetGridObjectsWithComponent<Tile>(goalObj.transform.position).First();
                    //we need to manupulate the AP of the unit temporarily to what you want it to be
                    //then move the unit
                    //and restore the unit's AP
                    int startingAP = User.AP.Current.Value;

					if (APToMove >= 0){
						User.AP.Current.Value = APToMove;
					}

				List<PathNode> path = User.Movement.GetPath (User.CurrentTile.Node, goal.Node, (PathNode x, PathNode y) => 
				{ return EntityMovement.AllowMove(x, y, User, false, false, false, true, true, false, false, null); });
				// A target with no path puts the AP back and moves on to the next target.
				if (path == null) {
					if (APToMove >= 0){
						User.AP.Current.Value = startingAP;
					}
					continue;
				}
					yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.move, goal.gameObject, null));

					if (APToMove >= 0){
						User.AP.Current.Value = startingAP;
					}

					break;
                }
            }
            yield break;
        }

        #region Plain English
        public override string PlainEnglish
        {
            get
            {
                string plainEnglish = string.Empty;              
				plainEnglish += this.DefaultDelayText + ", the ability will move the unit ";
				// A negative APToMove describes moving toward the AoE origin; otherwise the text
				// names the AP limit.
				plainEnglish += APToMove < 0 ? " towards the " + AoE.AoEOrigin+"." :"using up to " + APToMove + " AP's worth of free movement";
				return plainEnglish;
            }
        }

		public override bool HasManualCameraPan { get { return true; } } 
        #endregion

    }
}
