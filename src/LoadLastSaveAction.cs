/*
 * Reloads the most recent save or the most recent checkpoint by storing its slot in
 * LoadLevelManager and starting a scene transition. The Saves property lists the write times of
 * the slots that belong to the loaded mission.
 */
using Solnelix;
using Solnelix.Saving;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LoadLastSaveAction : GameAction {

    [SerializeField]
    SaveType saveType = SaveType.Any;

    public string transitionType = "DefaultTransition";
    public enum SaveType {
        Checkpoint,
        Any
    }

    protected override void OnAction() {
        base.OnAction();
        // Nothing is loaded while a new transition is not allowed.
        if (Transitions.AllowNewTransition) {
            string slot = saveType == SaveType.Any ? SaveManager.MostRecentSaveSlot : SaveManager.MostRecentCheckpointSlot;
            if (slot != string.Empty) {
                LoadLevelManager.slotToLoad = slot;
                Transitions.LoadSceneWithTransition<SceneTransition>(transitionType, "Loading", null, null);
            }
        }
    }

    public List<DateTime> Saves {
        get {
            List<string> slots = new List<string>();
            SaveManager.GetSlotNames(out slots);
            slots.RemoveAll(x => {
                SlotInfo info = SaveManager.GetSlotInfo(x);
                // A slot is kept when there is no loaded mission to compare with. It is also kept
                // when it belongs to the loaded mission and is an autosave, or when the type is
                // Any. For example, with Checkpoint a manual save of the same mission is removed.
                return !(CampaignProgress.Instance == null || CampaignProgress.Instance.LoadedMission == null || CampaignProgress.Instance.LoadedMission.missionIndex == info.missionIndex && (info.isAutosave || (saveType == SaveType.Any)));
            });
            List<DateTime> dates = new List<DateTime>();
            foreach (var s in slots) {
                string path = SaveManager.GetSlotPath(s);
                dates.Add(File.GetLastWriteTime(path));
            }
            return dates;
        }
    }
}
