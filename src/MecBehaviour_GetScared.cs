/*
 * Sets the animator's IsScared bool to true each time the attached state is exited.
 */
using UnityEngine;

public class MecBehaviour_GetScared : StateMachineBehaviour {
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("IsScared", true);
    }
}
