/*
 * Completes the serialized achievement key on the Achievements singleton when the action runs.
 */
using UnityEngine;
using Solnelix.Saving;

public class AchievementCompleteAction : GameAction 
{
    [SerializeField]
    private string achievementKey;

    private Achievements achieve;

    public override void OnPostLoad()
    {
        base.OnPostLoad();
        achieve = Singleton.GetSingletonOfType<Achievements>();
    }

    public override void DoAction()
    {
        base.DoAction();

        // Retries the lookup in case OnPostLoad found no singleton; nothing is completed while
        // this component is disabled.
        if(!achieve)
        {
            achieve = Singleton.GetSingletonOfType<Achievements>();
        }

        if (achieve && enabled)
        {
            achieve.CompleteAchievement(achievementKey);
        }
    }
}
