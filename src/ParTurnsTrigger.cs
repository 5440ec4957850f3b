/*
 * On victory, fires the trigger if the turns passed are at most the loaded mission's par plus
 * turnsOffset. With par 10 and offset 2 it fires on 12 turns but not on 13.
 */
using UnityEngine;
using AdvancedInspector;
using Game;

[AddComponentMenu("Triggers/Par Turns Trigger")]
public class ParTurnsTrigger : Trigger
{
    [Inspect, SerializeField]
    int turnsOffset;

    public override void OnPostLoad()
    {
        base.OnPostLoad();
        GlobalEventsManager.Instance.onVictory.AddListener(TestTurns);
    }

    void TestTurns()
    {
        if(TurnManager.Instance.TurnsPassed <= CampaignProgress.Instance.LoadedMission.ParTurns + turnsOffset)
        {
            SetOffTrigger();
        }
    }
}
