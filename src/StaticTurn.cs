using UnityEngine;

public class StaticTurn : StateMachineBehaviour {

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Both parameters are reset when the state is left, so the next turn animation starts from
        // a neutral state.
        animator.SetBool("ShouldRotate", false);
        animator.SetFloat("Turning", 0.0f);
    }
}
