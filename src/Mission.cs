using System;
using System.Collections.Generic;
using Solnelix;
using Solnelix.Saving;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The [GameSave] fields and Hash are the state that is saved per mission.
/// </summary>
[GameSavePrefab]
public class Mission : MonoBehaviour
{
    public Sprite missionPreviewImage;
    public int missionIndex;
    public int missionOrder;
    public int optionalObjectiveValue;
    public int maxKillUnits;
    public int MutagenTotalOverride;
    public bool applyMutagenOverride;
    
    [Header("Run-time stats")]
    [GameSave]
    public bool played;
    [GameSave]
    public bool completed;
    [GameSave]
    public bool missionEvaluationFlag;
    [GameSave]
    public bool hasDoneCompleteCheckpoint;
    /// <summary>
    /// Only set through Skipped; a skipped mission counts as done when finding the current mission.
    /// </summary>
    [GameSave]
    private bool skipped;
    /// <summary>
    /// Not saved, so the load count starts again from zero each session.
    /// </summary>
    private int timesLoaded;

    [Header("Mission Config")]
    public string missionName = "Mission: Change the Summary";
    public bool showInMenu = true;

    [Multiline]
    public string currentBlurb = "This is the description for when the mission is unlocked, but not completed";
    [Multiline]
    public string completeBlurb = "This is the description for when the mission is completed";
    public string sceneName = string.Empty;
    public string missionSaveID = string.Empty;

    /// <summary>
    /// The first entry is the next mission in the campaign chain; the rest do not affect ordering.
    /// </summary>
    public List<Mission> unlockedMissions = new List<Mission>();

    public int baseScore = 100;
    /// <summary>
    /// Used in TurnsMutagen: each turn under par earns 20 and each turn over costs 20, within ten
    /// turns either way.
    /// </summary>
    public int parTurns = 20;

    [GameSave]
    private MissionStatsData recentMissionStats = new MissionStatsData();

    /// <summary>
    /// Base mission score points
    /// </summary>
    public int BaseScore
    {
        get
        {
            return baseScore;
        }
    }

    /// <summary>
    /// Par number of turns to complete the mission
    /// </summary>
    public int ParTurns
    {
        get
        {
            return parTurns;
        }
    }

    /// <summary>
    /// Mutagen points earned for completing each optional objective
    /// </summary>
    public int SubObjectiveValue
    {
        get
        {
            return optionalObjectiveValue;
        }
    }

    /// <summary>
    /// If this mission has recently been completed and needs evaluation upon its completion
    /// </summary>
    public bool DoMissionEvaluation
    {
        get
        {
            return missionEvaluationFlag;
        }
        set
        {
            missionEvaluationFlag = value;
        }
    }

    /// <summary>
    /// Saved only for lookup; the setter ignores loaded values because the hash is derived from the
    /// object.
    /// </summary>
    [GameSave]
    public string Hash {
        get => HashConversion.Object2Hash(this);
        set { }
    }

    /// <summary>
    /// Get mission from a hash
    /// </summary>
    /// <param name="_hash">String hash</param>
    /// <returns></returns>
    public static Mission Hash2Mission(string _hash)
    {
        // Returns null when the hash maps to no GameObject.
        GameObject go = HashConversion.Hash2Object(_hash) as GameObject;
        if (go != null)
        {
            return go.GetComponent<Mission>();
        }
        else return null;
    }

    /// <summary>
    /// Get a hash from a mission
    /// </summary>
    /// <param name="_mission">Mission</param>
    /// <returns></returns>
    public static string Mission2Hash(Mission _mission)
    {
        return HashConversion.Object2Hash(_mission);
    }

    /// <summary>
    /// Variant of mission blurb text for when the mission is not completed
    /// </summary>
    public string CurrentBlurb
    {
        get
        {
            return LocaliseUtil.GetTerm(currentBlurb, false);
        }
    }

    /// <summary>
    /// Whole name of the mission
    /// </summary>
    public string MissionName
    {
        get
        {
            return MissionNameFirstHalf + " " + MissionNameSecondHalf;
        }
    }

    /// <summary>
    /// First string to be drawn on the mission tile
    /// </summary>
    public string MissionNameFirstHalf
    {
        get {
            return LocaliseUtil.GetTerm(missionName + "/name_first_half", false);
        }
    }

    /// <summary>
    /// The overflow string that will be drawn on the tile
    /// </summary>
    public string MissionNameSecondHalf
    {
        get
        {
            return LocaliseUtil.GetTerm(missionName + "/name_second_half", false);
        }
    }

    /// <summary>
    /// The size of the first name string
    /// </summary>
    public int MissionNameFirstHalfFontSize
    {
        get
        {
            // The font size is stored as a localised term and must parse as a 16-bit integer or
            // Convert throws.
            string fontSize = LocaliseUtil.GetTerm(missionName + "/fontsize_first_half", true);
            return Convert.ToInt16(fontSize);
        }
    }

    /// <summary>
    /// The size for the overflow string
    /// </summary>
    public int MissionNameSecondHalfFontSize
    {
        get
        {
            string fontSize = LocaliseUtil.GetTerm(missionName + "/fontsize_second_half", true);
            return Convert.ToInt16(fontSize);
        }
    }

    public enum MissionState
    {
        Locked,
        Unlocked,
        Success,
        Fail
    }

    /// <summary>
    /// If the mission has been played at least once previously
    /// </summary>
    public bool Played
    {
        get
        {
            return played;
        }
        set
        {
            played = value;
        }
    }

    /// <summary>
    /// If the mission has been completed at least once previously
    /// </summary>
    public bool Completed
    {
        get
        {
            return completed;
        }
        set
        {
            completed = value;
        }
    }

    /// <summary>
    /// If the mission has been skipped previously
    /// </summary>
    public bool Skipped
    {
        get
        {
            return skipped;
        }
        set
        {
            skipped = value;
        }
    }

    /// <summary>
    /// Total number of times this mission has been loaded
    /// </summary>
    public int TimesMissionLoaded
    {
        get
        {
            return timesLoaded;
        }
        set
        {
            timesLoaded = value;
        }
    }

    /// <summary>
    /// From anywhere in the inspector / code use mission.Load();
    /// </summary>
    public void Load(string _transitionType = "DefaultTransition")
    {
        //Add the this mission to the SceneLoader so the new scene knows what to load
        LoadLevelManager.sceneToLoad = sceneName;
        LoadLevelManager.slotToLoad = string.Empty;
        // Stats are reset in the load callback, so the previous run's stats stay readable until
        // the switch.
        Transitions.LoadSceneWithTransition<SceneTransition>(_transitionType, "Loading", null, () =>
        {
            recentMissionStats.ResetStats();
        });
    }
    
    /// <summary>
    /// Clears saved progress and stats for this mission, returning it to a never-played state.
    /// </summary>
    public void ResetData()
    {
        completed = false;
        played = false;
        skipped = false;
        hasDoneCompleteCheckpoint = false;
        missionEvaluationFlag = false;
        
        recentMissionStats.ResetStats();
        timesLoaded = 0;
    }

    public MissionStatsData RecentStats
    {
        get
        {
            return recentMissionStats;
        }
    }

    public bool HasDoneCompleteCheckpoint
    {
        get
        {
            return hasDoneCompleteCheckpoint;
        }
        set
        {
            hasDoneCompleteCheckpoint = value;
        }
    }
}
