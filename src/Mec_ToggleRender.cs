using UnityEngine;

public class Mec_ToggleRender : StateMachineBehaviour {

    public enum GameObjectLevel
    {
        Current,
        Parent
    };

    public enum OnWhatState
    {
        OnStart,
        OnExit
    };
    /// <summary>
    /// Picks whether the change runs on state entry or on exit; the other hook does nothing.
    /// </summary>
    public OnWhatState onState = OnWhatState.OnStart;
    public GameObjectLevel objectLevel = GameObjectLevel.Current;
  

    public bool renderValue = true;

    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (onState == OnWhatState.OnStart)
        {
            AlterRender(animator);
        }
    }

  

    // OnStateUpdate is called before OnStateUpdate is called on any state inside this state machine
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
        
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (onState == OnWhatState.OnExit)
        {
            AlterRender(animator);
        }
    }

    /// <summary>
    /// Sets the active state rather than flipping it, so repeated calls with the same renderValue
    /// change nothing.
    /// </summary>
    void AlterRender(Animator ani)
    {
        switch (objectLevel)
        {
            case GameObjectLevel.Current:
                ani.gameObject.SetActive(renderValue);
                break;
            case GameObjectLevel.Parent:
                // The animator must have a parent or this throws. Deactivating the parent also
                // hides the animator's own object.
                ani.transform.parent.gameObject.SetActive(renderValue);
                break;
        }
    }
}
