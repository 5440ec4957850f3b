using System;
using UnityEngine;

[Serializable]
public class MissionStatsData
{
    [GameSave]
    private int turnsTaken;
    [GameSave]
    private int unitsKilled;
    [GameSave]
    private int unitsLost;
    [GameSave]
    private int optionalObjectivesComplete;
    /// <summary>
    /// Only updated by SetMutagenScore, so it keeps the last score until recalculated.
    /// </summary>
    [GameSave]
    private int totalMutagen;

    /// <summary>
    /// Sum of all the mutagen score points
    /// </summary>
    public int TotalMutagen
    {
        get
        {
            return totalMutagen;
        }
    }

    /// <summary>
    /// Get the number of units lost during the mission so far
    /// </summary>
    public int UnitsLost
    {
        get
        {
            return unitsLost;
        }
        set
        {
            unitsLost = value;
        }
    }

    /// <summary>
    /// Get the number of turns taken so far during the mission
    /// </summary>
    public int TurnsTaken
    {
        get
        {
            return turnsTaken;
        }
        set
        {
            turnsTaken = value;
        }
    }

    /// <summary>
    /// Get the number of units killed so far by the player
    /// </summary>
    public int UnitsKilled
    {
        get
        {
            return unitsKilled;
        }
        set
        {
            unitsKilled = value;
        }
    }

    /// <summary>
    /// Get the number of units killed by the player so far, clamped to the mission max limit
    /// </summary>
    public int UnitsKilledClamped(Mission _mission)
    {
        // With maxKillUnits 5 and 8 kills, this shows 5.
        return Mathf.Clamp(UnitsKilled, 0, _mission.maxKillUnits);
    }

    /// <summary>
    /// Get the number of optional objectives complete so far
    /// </summary>
    public int OptionalObjectivesComplete
    {
        get
        {
            return optionalObjectivesComplete;
        }
        set
        {
            optionalObjectivesComplete = value;
        }
    }

    /// <summary>
    /// Constructs the total mutagen score from the different statistic parameters
    /// </summary>
    /// <param name="_mission"></param>
    public void SetMutagenScore(Mission _mission)
    {
        if(_mission == null)
        {
            return;
        }
        totalMutagen = TotalMutagenReward(_mission);
    }

    /// <summary>
    /// Get the mutagen value for turns taken stat
    /// </summary>
    /// <param name="_mission"></param>
    /// <returns></returns>
    public int TurnsMutagen(Mission _mission)
    {
        // Example: par 20 and 25 turns taken gives -5 * 20 = -100; the result always lies between
        // -200 and 200.
        return Mathf.Clamp(_mission.parTurns - turnsTaken, -10, 10) * 20;
    }

    /// <summary>
    /// Get the mutagen value for units killed stat
    /// </summary>
    /// <param name="_mission"></param>
    /// <returns></returns>
    public int UnitsKilledMutagen(Mission _mission)
    {
        // Example: 8 kills with a cap of 5 gives 100.
        return Mathf.Min(unitsKilled, _mission.maxKillUnits) * 20;
    }

    /// <summary>
    /// Get the mutagen value for units lost stat
    /// </summary>
    public int UnitsLostMutagen
    {
        get
        {
            // Each loss costs 10, bottoming out at -100 after ten losses.
            return Mathf.Clamp(unitsLost, 0, 10) * -10;
        }
    }

    /// <summary>
    /// Get the mutagen value for optional objectives stat
    /// </summary>
    /// <param name="_mission"></param>
    /// <returns></returns>
    public int OptionalObjectivesMutagen(Mission _mission)
    {
        // Any number of completed optional objectives pays the value once.
        return Mathf.Clamp(optionalObjectivesComplete, 0, 1) * _mission.optionalObjectiveValue;
    }

    /// <summary>
    /// Construct the total mutagen score from the different types
    /// </summary>
    /// <param name="_mission"></param>
    /// <returns></returns>
    private int TotalMutagenReward(Mission _mission)
    {
        if( _mission == null)
        {
            return 0;
        }

        // Example: base 100, 5 turns under par (+100), 3 kills (+60), 2 lost (-20), one objective
        // worth 50 gives 290.
        return _mission.baseScore + TurnsMutagen(_mission) + UnitsKilledMutagen(_mission) + UnitsLostMutagen + OptionalObjectivesMutagen(_mission);
    }

    /// <summary>
    /// totalMutagen is left untouched, so the last score survives a reset.
    /// </summary>
    public void ResetStats()
    {
        turnsTaken = 0;
        unitsKilled = 0;
        unitsLost = 0;
        optionalObjectivesComplete = 0;
    }
}
