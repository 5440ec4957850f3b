using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Solnelix.Saving;

/// <summary>
/// Applies a fixed set of completed missions to the campaign and fires either the new-game event or
/// the preset event.
/// </summary>
public class PreMadeCampaign : MonoBehaviour
{
    // ================================================================================

    public List<Mission> completedMissions;

    public UnityEvent onNewGame;

    public UnityEvent onLoadPreset;


    // ================================================================================

    public void SetData()
    {
        // Stays true when CampaignProgress is missing or nothing matches, so onNewGame fires in
        // those cases.
        bool bNewGame = true;
        
        if(CampaignProgress.Instance != null)
        {
            foreach (Mission mission in CampaignProgress.Instance.missions)
            {
                if (completedMissions.Contains(mission))    // - check if a mission in the campaign matches any of the ones in the list of accomplishments
                {
                    bNewGame = false;                       // - we found at least one match, meaning some progress has been completed already

                    mission.Completed = true;               // - update the mission window to show these missions being completed
                    mission.RecentStats.SetMutagenScore(mission);   // - set correct mutagen score for each mission
                }
                else
                {
                    // Missions not in the list are actively reset, so progress left over from
                    // before does not remain.
                    mission.Completed = false;
                }
            }
        }

        if(bNewGame)
            onNewGame.Invoke();
        else
            onLoadPreset.Invoke();
    }
}
