/*
 * Loads the campaign's current mission with the configured transition name, and does nothing when
 * there is no current mission.
 */
using UnityEngine;

public class DeployToMission : MonoBehaviour
{
    // Values
    public string transitionType = "DefaultTransition";

    // Methods
    public void Deploy()
    {
        var mission = CampaignProgress.Instance.CurrentMission;
        if (mission != null)
            mission.Load(transitionType);
    }
}
