/*
 * Saves a checkpoint at most once per campaign mission. The mission is found by index through the
 * campaign progress singleton, and its complete-checkpoint flag stops repeat saves. On Start, the
 * checkpoint fires by itself when the last played mission has this index and is completed.
 */
using UnityEngine;

public class CampaignCheckpoint : Solnelix.SolnelixBehaviour
{
    // Values
    [SerializeField] private int missionIndex;
    [SerializeField] private string checkpointName = string.Empty;

    // Properties
    public bool HasCheckpointed
    {
        get
        {
            var mission = this.Mission;
            return mission != null && mission.HasDoneCompleteCheckpoint;
        }
        // Any assignment sets the mission's flag to true, whatever value is given; with no mission
        // found, nothing is stored.
        set
        {
            var mission = this.Mission;
            if (mission != null)
                mission.HasDoneCompleteCheckpoint = true;
        }
    }
    private Mission Mission
    {
        get
        {
            if (CampaignProgress.Instance != null)
                return CampaignProgress.Instance.GetMissionWithIndex(missionIndex);
            return null;
        }
    }

    // Methods
    protected override void Start()
    {
        base.Start();
        
        var lastMission = CampaignProgress.Instance.LastPlayedMission;
        if (!HasCheckpointed && lastMission != null && lastMission.missionIndex == missionIndex &&
            lastMission.Completed)
        {
            Checkpoint();
        }
    }
    public void Checkpoint()
    {
        if (!HasCheckpointed)
        {
            // The flag is set before PerformSave runs, so the mission is already marked as
            // checkpointed when the save happens.
            HasCheckpointed = true;
            CheckpointAction.PerformSave(LocaliseUtil.GetTerm(checkpointName, false));
        }
    }
}
