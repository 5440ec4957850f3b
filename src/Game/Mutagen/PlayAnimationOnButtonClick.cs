/*
 * Fires the animator trigger named animationString when the linked slot is effectively active. It
 * skips this while layer 0 is already in a state of that name, so the trigger and state names must
 * match.
 */
using UnityEngine;
namespace Game.Mutagen
{ 
public class PlayAnimationOnButtonClick : MonoBehaviour
{
    #region Variables
    public string animationString;
    public Animator animator;
    public bool animationPlayed;
    public MutagenUpgradeSlotUI mutagenUpgradeSlotUI;
    #endregion

    public void PlayPowerUpAnimation()
    {
        if (mutagenUpgradeSlotUI.mutagenUpgradeSlot.IsActive())
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName(animationString))
            {
                animator.SetTrigger(animationString);
            }
        }
    }
}
}
