/*
 * Animator state behaviour that replaces the parent Entity's walk and run speeds with the
 * configured values while the state is active, and restores the saved speeds on exit. The Entity
 * is found among the animator's parents and then cached.
 */
using UnityEngine;

public class Mec_AlterMoveSpeed : StateMachineBehaviour {

    Entity ent;
    public float newWalkSpeed = 1;
    public float newRunSpeed = 1;

    float prevWalkSpeed = 1;
    float prevRunSpeed = 1;

    public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (ent == null)
            ent = animator.GetComponentInParent<Entity>();

        if (ent != null && ent.Movement != null) {
            // Saved before overwriting so exit can restore them; if exit runs without a successful
            // enter, the defaults of 1 are written.
            prevWalkSpeed = ent.Movement.WalkSpeed;
            prevRunSpeed = ent.Movement.RunSpeed;
            ent.Movement.WalkSpeed = newWalkSpeed;
            ent.Movement.RunSpeed = newRunSpeed;
        }
    }

    public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (ent == null)
            ent = animator.GetComponentInParent<Entity>();

        if (ent != null && ent.Movement != null) {
            ent.Movement.WalkSpeed = prevWalkSpeed;
            ent.Movement.RunSpeed = prevRunSpeed;
        }

    }

}
