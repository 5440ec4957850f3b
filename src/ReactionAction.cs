/*
 * Turns an activation into a Reaction registered with the Reactions singleton, carrying this
 * object's priorities, overwrite rule and position, plus a start callback that raises onReaction.
 * Each registered reaction is also queued locally, so StopReaction can detach the oldest one's
 * callbacks and raise onFinish.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ReactionAction : GameAction
{
    [SerializeField]
    private UnityEvent onReaction = new UnityEvent();
    [SerializeField]
    private UnityEvent onFinish = new UnityEvent();
    [SerializeField]
    private int primaryPriority;
    [SerializeField]
    public int secondaryPriority;
    [SerializeField]
    private OverwritePriority overwrite;

    List<Reaction> reactions = new List<Reaction>();

    protected override void OnAction()
    {
        // An inactive or disabled component registers nothing.
        if (gameObject.activeInHierarchy && enabled)
        {
            var reaction = new Reaction();
            reaction.name = "GameAction: " + gameObject.name;
            reaction.owner = this;
            reaction.reactionStart = () => { onReaction.Invoke(); };
            reaction.primaryPriority = primaryPriority;
            reaction.secondaryPriority = secondaryPriority;
            reaction.overwritePriority = overwrite;
            reaction.sourcePoint = transform.position;
            // Always reports not finished, so this callback never ends the reaction on its own.
            reaction.isReactionFinished = () => { return false; };
            Reactions.Instance.AddReaction(reaction);
            reactions.Add(reaction);
        }
    }

    public void StopReaction()
    {
        // Does nothing while inactive or when no reactions are queued, so onFinish is raised only
        // when a reaction is actually stopped.
        if (gameObject.activeInHierarchy && enabled && reactions.Count > 0)
        {
            // Stops the oldest reaction first and clears its callbacks; this method makes no call
            // to remove the reaction from Reactions.
            reactions[0].reactionStart = null;
            reactions[0].isReactionFinished = null;
            reactions.RemoveAt(0);
            onFinish.Invoke();
        }
    }
}
