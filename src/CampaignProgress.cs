using System;
using System.Collections.Generic;
using Solnelix;
using Solnelix.Saving;
using Solnelix.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class CampaignProgress : MonoBehaviour
{


    /// <summary>
    /// Set in Awake; if several instances exist, the last one to wake wins.
    /// </summary>
    private static CampaignProgress instance;
    public List<Mission> missions = new List<Mission>();


    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Get the mission that is currently loaded, or null if no master scene is loaded
    /// </summary>
    public Mission LoadedMission
    {
        get
        {
            // With no scene named "Master" loaded, no mission counts as loaded.
            if (SceneUtil.GetSceneWithNameContaining("Master").IsValid())
            {
                string levelName = string.Empty;
                Scene level = SceneUtil.GetSceneWithNameContaining("Level_");
                if (level.IsValid())
                {
                    levelName = level.name;
                }
                // Falls back to the scene queued for loading when no level scene is loaded yet.
                if (levelName == string.Empty)
                {
                    levelName = LoadLevelManager.sceneToLoad;
                }

                return missions.Find(x => x.sceneName == levelName);
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Find the first mission that can be played, will always be the left most in the campaign graph
    /// </summary>
    public Mission FirstMission
    {
        // Walks back through unlockers from the first list entry; a cycle in the unlock graph
        // would never end this loop.
        get {
            // First() gives null on an empty list, as GetNextMission does on an empty
            // unlockedMissions list.
            Mission mission = missions.First();
            while (mission != null && GetPreviousMission(mission) != null)
            {
                mission = GetPreviousMission(mission);
            }
            return mission;
        }
    }

    /// <summary>
    /// Find the final mission, will always be the right most mission in the campaign graph
    /// </summary>
    public Mission FinalMission
    {
        get
        {
            // Follows the first unlocked mission forward until none remains.
            Mission mission = missions.First();
            while (mission != null && GetNextMission(mission) != null)
            {
                mission = GetNextMission(mission);
            }
            return mission;
        }
    }

    /// <summary>
    /// Find the current mission, will either be the first mission, or the mission following the last mission completed or skipped
    /// </summary>
    public Mission CurrentMission
    {
        get
        {
            if (LastCompletedMission == null)
            {
                return FirstMission;
            }
            else
            {
                // Only the first unlocked mission is used, so any branching beyond it is ignored.
                return LastCompletedMission.unlockedMissions.First();
            }
        }
    }

    /// <summary>
    /// Find the most recently played mission
    /// </summary>
    public Mission LastPlayedMission
    {
        get
        {
            return GetNewestMission(x => x.Played);
        }
    }

    /// <summary>
    /// Find the most recently completed or skipped mission
    /// </summary>
    public Mission LastCompletedMission
    {
        get
        {
            return GetNewestMission(x => x.Completed || x.Skipped);
        }
    }

    /// <summary>
    /// Find the newest mission in the list corresponding to the given bool function
    /// </summary>
    /// <param name="_test">Boolean function to test completion criteria</param>
    /// <returns></returns>
    public Mission GetNewestMission(Predicate<Mission> _test)
    {
        // Scans backward from the final mission, so the match closest to the end is returned.
        Mission mission = FinalMission;
        if (mission == null)
        {
            return null;
        }

        while (mission != null && !_test(mission))
        {
            mission = GetPreviousMission(mission);
            // Stops if the backward walk returns to the final mission, which can only happen in a
            // loop.
            if (mission == FinalMission)
            {
                Debug.LogError("Mission completion loop, you dingus");
                break;
            }
        }
        return mission;
    }

    /// <summary>
    /// Find the earliest mission in the list corresponding to the given bool function
    /// </summary>
    /// <param name="_test">Boolean function to test completion criteria</param>
    /// <returns></returns>
    public Mission GetOldestMission(Predicate<Mission> _test)
    {
        // Scans forward from the first mission, so the match closest to the start is returned.
        Mission mission = FirstMission;
        if (mission == null) {
            return null;
        }

        while (mission != null && !_test(mission))
        {
            mission = GetNextMission(mission);
            if (mission == FirstMission)
            {
                Debug.LogError("Mission completion loop, you dingus");
                break;
            }
        }
        return mission;
    }

    /// <summary>
    /// Get the previous mission, the one that unlocked the given mission
    /// </summary>
    /// <param name="_mission">Mission that needs an unlocker</param>
    /// <returns>If it exists, the previous mission</returns>
    public Mission GetPreviousMission(Mission _mission)
    {
        // Returns the first mission in list order that unlocks _mission, or null when none does.
        return missions.Find(x => x.unlockedMissions.Contains(_mission));
    }

    /// <summary>
    /// Get the next mission, the mission this mission unlocks
    /// </summary>
    /// <param name="_mission">Mission that needs to unlock another mission</param>
    /// <returns>If it exists, the next mission</returns>
    public Mission GetNextMission(Mission _mission)
    {
        // Returns null on an empty unlockedMissions list, as First() gives null there.
        return _mission.unlockedMissions.First();
    }

    /// <summary>
    /// Get a mission in the campaign with the given scene name
    /// </summary>
    /// <param name="_sceneName">Scene name need to search missions for</param>
    /// <returns>If a mission with the given scene name exists, the mission</returns>
    public Mission GetMissionWithScene(string _sceneName)
    {
        return missions.Find(x => x.sceneName == _sceneName);
    }

    /// <summary>
    /// Get a mission in the campaign with the given index
    /// </summary>
    /// <param name="_index">Index to be found in missions</param>
    /// <returns>If a mission with the given index exists, the mission</returns>
    public Mission GetMissionWithIndex(int _index)
    {
        return missions.Find(x => x.missionIndex == _index);
    }
    
    public static CampaignProgress Instance
    {
        get
        {
            // Falls back to a scene search when Awake has not run yet.
            if (instance == null)
            {
                instance = FindObjectOfType<CampaignProgress>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Set all missions to a locked state.
    /// </summary>
    public void ResetData()
    {
        foreach (Mission mission in missions)
        {
            // Skips empty slots in the inspector list.
            if (mission == null)
            {
                continue;
            }

            mission.ResetData();
        }
    }

    /// <summary>
    /// Load last completed mission.
    /// </summary>
    public void RestartLastCompleted()
    {
        // LastCompletedMission walks the graph, so this getter runs the search twice.
        if (LastCompletedMission != null)
        {
            LastCompletedMission.Load();
        }
        else
        {
            Debug.LogError("Last completed mission is null. Cannot load mission.");
        }
    }
}
