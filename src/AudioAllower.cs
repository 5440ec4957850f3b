/*
 * Animator state behaviour whose state-enter callback has an empty body.
 */
using UnityEngine;

public class AudioAllower : StateMachineBehaviour {

    public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

    }
}
