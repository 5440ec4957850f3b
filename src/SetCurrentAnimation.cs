using UnityEngine;

public class SetCurrentAnimation : StateMachineBehaviour
{
    public string animation;

    override public void OnStateEnter(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex)
    {
        // Looks upward from the animator's object, so the hook works when the animator sits on a
        // child of the entity.
        Entity entity = _animator.GetComponentInParent<Entity>();
        if (entity != null)
        {
            entity.AniConfig.CurrentAnimation = animation;
        }
    }

    override public void OnStateExit(Animator _animator, AnimatorStateInfo _stateInfo, int _layerIndex)
    {
        Entity entity = _animator.GetComponentInParent<Entity>();
        if (entity != null)
        {
            // Clearing the name on exit means CurrentAnimation is empty between states, unless
            // the next state has already set its own.
            if (entity.AniConfig.CurrentAnimation == animation)
                entity.AniConfig.CurrentAnimation = string.Empty;
        }
    }
}
