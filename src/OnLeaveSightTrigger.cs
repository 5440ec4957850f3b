/*
 * Fires the owning ability when an entity leaves the user's vision. That entity must be one the
 * user could target under targetTypes and, when labels are set, must carry at least one of them.
 * The user's exit-vision event is listened to from Init until OnDestroy, and the entity is
 * reported as TriggerTarget.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Solnelix;
using Game.Actions;
using Game.Abilities;

public class OnLeaveSightTrigger : AbilityTrigger
{
    [ShowAsParent(false)]
    [SerializeField]
    TargetConfig targetTypes = new TargetConfig();

    [SerializeField]
    List<string> labels = new List<string>();

    protected override void Init()
    {
        base.Init();
        User.Events.onExitVision.AddListener(OnLeave);
    }

    void OnDestroy()
    {
        User.Events.onExitVision.RemoveListener(OnLeave);
    }

    void OnLeave(Entity _entity)
    {
        if (_entity != null)
        {
            // Objects without an Entity component convert to null and are dropped on the next
            // line.
            List<Entity> validEntityTargets = targetTypes.ValidTargets(User, User.transform).ConvertAll(x => x.GetComponent<Entity>());
            validEntityTargets.RemoveAll(x => x == null);

            // An empty label list applies no label filter.
            if (labels.Count > 0)
            {
                validEntityTargets.RemoveAll(x => !x.HasAnyLabel(labels));
            }

            if (validEntityTargets.Contains(_entity))
            {
                List<Target> targets = new List<Target>();
                targets.Add(new Target(_entity.gameObject, TargetType.TriggerTarget));

                OnTrigger(targets);
            }
        }
    }

    public override string PlainEnglish
    {
        get
        {
            string output = string.Empty;

            output += "This ability will trigger when " + TargetConfig.FormatTargetTypes(targetTypes.targettypes, "or", false) + " leaves their vision.";


            return output;
        }
    }

    public override TargetType[] ReturnedTargets
    {
        get
        {
            return new TargetType[] { TargetType.User, TargetType.TriggerTarget };
        }
    }
}
