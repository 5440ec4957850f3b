/*
 * Drives the weight of a named animator layer while the attached state is active, either snapping
 * it to desiredLayerWeight or easing it there, and sets that layer back to zero on exit.
 * OnStateEnter resolves the layer index, and OnStateUpdate then uses it every frame.
 */
using UnityEngine;

public class MecBehaviour_SetLayer : StateMachineBehaviour
{
    public string layerName = string.Empty;
    public float desiredLayerWeight = 1.0f;

    /// <summary>
    /// Resolved layer index, left unchanged when the animator has only one layer; index 0, the base
    /// layer, is never weighted.
    /// </summary>
    int layerToSet;
    float currentLayerWeight;
    public bool setImmediately = true;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (animator.layerCount > 1)
        {
            layerToSet = animator.GetLayerIndex(layerName);
            if (setImmediately)
            {
                currentLayerWeight = desiredLayerWeight;
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (layerToSet != 0)
        {
            if (setImmediately)
            {
                currentLayerWeight = desiredLayerWeight;
            }
            else
            {
                // Eases at 3 weight units per second; for example, moving from 0 to 1 takes about
                // a third of a second.
                currentLayerWeight = Mathf.MoveTowards(currentLayerWeight, desiredLayerWeight, Time.deltaTime * 3.0f);
            }

            animator.SetLayerWeight(layerToSet, currentLayerWeight);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(animator.layerCount > 1)
        {
            layerToSet = animator.GetLayerIndex(layerName);
            // The stored weight drops to 0, so a later entry with setImmediately off eases up
            // again from zero.
            currentLayerWeight = 0.0f;

            if (layerToSet != 0)
            {
                animator.SetLayerWeight(layerToSet, currentLayerWeight);
            }
        }
    }
}
