/*
 * On start, takes the first campaign mission flagged for evaluation, or else the first mission,
 * and raises onVictory or onInProgress depending on it and on the current or last played mission.
 */
using UnityEngine;
using UnityEngine.UI;
using Solnelix;
using UnityEngine.Events;

public class CampaignMenuManager : MonoBehaviour {

    public UnityEvent onVictory;
    public UnityEvent onInProgress;

    private void Start(){
        var cp = CampaignProgress.Instance.missions.Find(x => x.DoMissionEvaluation);
        // Any mission returned by Find has the evaluation flag; the fallback may not, and then it
        // can only reach the in-progress branch.
        if(cp == null)
            cp = CampaignProgress.Instance.FirstMission;

        if(cp == null){
            return;
        }

        if(cp.DoMissionEvaluation){ // Victory
            if(CampaignProgress.Instance.CurrentMission == null || CampaignProgress.Instance.CurrentMission.missionIndex != 1)
                onVictory.Invoke();
        }else if(CampaignProgress.Instance.LastPlayedMission != null){ // Game in progress
            // In the other case no event fires and the chosen mission is marked skipped.
            if(CampaignProgress.Instance.LastPlayedMission.missionIndex != 13)
                onInProgress.Invoke();
            else
                cp.Skipped = true;
        }
    }
}
