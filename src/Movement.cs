/*
 * Sets the CanMove animator bool to true on state enter and to false on exit, both on the animator
 * running the state and on the parent Entity's AniController.
 */
using UnityEngine;

/// <summary>
/// One instance is shared by all animators, which works because it keeps no fields and uses only
/// the animator passed in.
/// </summary>
[SharedBetweenAnimators]
public class Movement : StateMachineBehaviour {

    public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        animator.SetBool("CanMove", true);
        var unit					= animator.GetComponentInParent<Entity>();
        if (unit != null) {
            unit.AniController.SetBool("CanMove", true);
        }
    }

    public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.SetBool("CanMove", false);
        var unit					= animator.GetComponentInParent<Entity>();
        if ( unit != null ) {
            unit.AniController.SetBool("CanMove", false);
        }
    }
	
}
