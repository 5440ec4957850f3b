/*
 * On state enter, finds the InteractionPoint grid object on the parent Unit's current tile and
 * gives that Unit the InterestPoint on it or on one of its parents.
 */
using UnityEngine;
using Game;

public class Mec_AssignToInterestPoint : StateMachineBehaviour {

    public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        Unit actor		= animator.GetComponentInParent<Unit>();
		InterestPoint ip = null;

        if (actor != null) {
			InteractionPoint pt			= Solnelix.Grid.Instance.GetGridObjectWithComponent<InteractionPoint>(actor.User.CurrentTile.gridObject.position, null);
			if (pt != null) {
				ip						= pt.GetComponent<InterestPoint>();
				if (ip == null)
					ip					= pt.GetComponentInParent<InterestPoint>();

				if (ip != null)
					actor.SetInterestPoint(ip);
			}
        }
    }

}
