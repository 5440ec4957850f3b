/*
 * Autosaves at a checkpoint. OnAction only arms a request, and LateUpdate carries it out once
 * saving has been allowed for frameBuffer consecutive frames. PerformSave localises the checkpoint
 * name and fills in the turn and mission placeholders. It then writes an autosave, overwriting the
 * autosave with the oldest write time when exactly four exist.
 */
using UnityEngine;
using Solnelix.Saving;
using System.Collections.Generic;

public class CheckpointAction : GameAction
{
    [SerializeField]
    private string checkpointName;

    /// <summary>
    /// While true, LateUpdate counts allowed frames toward frameBuffer; cleared once the save is
    /// performed.
    /// </summary>
    private bool attemptSave = false;

    private const string missionNumberReplace = "%MissionNumber%";
    private const string turnManTurnsReplace = "%TurnManTurns%";

    private int frameBuffer = 5;
	public static int inputAfterSave;
    private int currentFrame = 0;

    private void LateUpdate()
    {
        if (attemptSave && Solnelix.Saving.SaveManager.IsSavingAllowed)
        {
            currentFrame += 1;

            // With frameBuffer 5, the save runs on the fifth consecutive frame in which saving is
            // allowed.
            if(currentFrame >= frameBuffer)
            {
                PerformSave(checkpointName);
                attemptSave = false;
            }
        }
        else
        {
            // A frame with no pending request, or with saving disallowed, restarts the count, so
            // the counted frames must be consecutive.
            currentFrame = 0;
        }
    }

    protected override void OnAction()
    {
        base.OnAction();

        // The save request is only made in the InProgress state, or when no GameStateManager exists.
        if (GameStateManager.Instance == null || GameStateManager.Instance.CurrentGameState == GameState.InProgress)
        {
            // Resetting the count here restarts the wait if a request is already pending.
            currentFrame = 0;
            attemptSave = true;
        }
    }

    public static void PerformSave(string _saveName)
    {
        string checkpointName = LocaliseUtil.GetTerm(_saveName, true);

        // Falls back to the raw key when no localised term comes back.
        if(checkpointName == null)
        {
            checkpointName = _saveName;
        }

        List<string> saveSlots = new List<string>();
        // Nothing is saved when the slot names can't be read.
        if (SaveManager.GetSlotNames(out saveSlots) == false)
        {
            return;
        }

        string processedSaveName = checkpointName;
        // The turn written is TurnsPassed + 1, so 3 turns passed gives 4.
        processedSaveName = processedSaveName.Replace(turnManTurnsReplace, (TurnManager.Instance.TurnsPassed + 1).ToString());

        // The mission placeholder stays in the name when there is no campaign progress or loaded
        // mission.
        if (processedSaveName.Contains(missionNumberReplace) && CampaignProgress.Instance != null
                                                             && CampaignProgress.Instance.LoadedMission != null)
        {
            processedSaveName = processedSaveName.Replace(missionNumberReplace, CampaignProgress.Instance.LoadedMission.missionSaveID);
        }
		inputAfterSave = 4;

        // A new file name is used unless exactly four autosaves already exist.
        string saveName = SaveManager.GenerateSaveFileName();

        // Remove manual saves, we only want autosaves
        saveSlots.RemoveAll(x => SaveManager.GetSlotInfo(x).isAutosave == false);

        // With exactly four autosaves, the slot with the earliest last write time is overwritten
        // instead of a new file being created.
        if (saveSlots.Count == 4)
        {
            ulong recentSaveSlotTicks = (ulong)System.IO.File.GetLastWriteTime(SaveManager.GetSlotPath(saveSlots[0])).Ticks;
            saveName = saveSlots[0];
            string slotPath = string.Empty;

            foreach (string slot in saveSlots)
            {
                slotPath = SaveManager.GetSlotPath(slot);

                // The strict comparison keeps the earlier slot in the list when write times tie.
                if (recentSaveSlotTicks > (ulong)System.IO.File.GetLastWriteTime(slotPath).Ticks)
                {
                    recentSaveSlotTicks = (ulong)System.IO.File.GetLastWriteTime(slotPath).Ticks;
                    saveName = slot;
                }
            }
        }

        SaveManager.SaveGameToSlot(saveName, SaveManager.autosavePrefix + processedSaveName, true, true);
    }
}
