/*
 * Evaluates a chosen mission against two flag sets and raises onPassed or onFailed. DoCheck takes
 * the campaign's current mission and falls back to the last played one. A missing campaign or
 * mission raises onFailed, except a missing chosen mission, which raises nothing. FailureCheck
 * runs first and fails on any fail flag whose condition holds; otherwise PassCheck passes only if
 * every requirement flag holds. With no flags set in either field, the check passes.
 */
using AdvancedInspector;
using Solnelix;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

public class MissionDependantTriggerV2 : MonoBehaviour
{
    public Mission missionToEvaluate;
    public enum EvaluationEnum
    {
        /// <summary>
        /// Each value is a single bit, so several can be combined in one field.
        /// </summary>
        CurrentIsThis = 1 << 0,
        CurrentNotThis = 1 << 1,
        MissionIsComplete = 1 << 2,
        MissionNotComplete = 1 << 3,
        MissionStarted = 1 << 4,
        FirstTimeLoaded = 1 << 5
    }
    [EnumFlags]
    public EvaluationEnum requirements;
    /// <summary>
    /// Any one matching flag here forces failure, even when all requirements hold.
    /// </summary>
    [EnumFlags]
    public EvaluationEnum failConditions;
    public UnityEvent onPassed;
    public UnityEvent onFailed;
    public bool checkOnAwake;

    public void Awake()
    {
        if (checkOnAwake)
        {
            DoCheck();
        }
    }

    public void DoCheck()
    {
        // Without a chosen mission no event is raised at all.
        if (missionToEvaluate != null)
        {
            if (CampaignProgress.Instance != null)
            {
                var currentMission = CampaignProgress.Instance.CurrentMission;
                if(currentMission == null)
                {
                    currentMission = CampaignProgress.Instance.LastPlayedMission;
                }
                if (currentMission != null)
                {
                    if (FailureCheck(currentMission))
                    {
                        OnFailed();
                    }
                    else if(PassCheck(currentMission))
                    {
                        OnPassed();
                    }
                    else
                    {
                        OnFailed();
                    }
                }
                else
                {
                    OnFailed();
                }
            }
            else
            {
                OnFailed();
            }
        }
    }

    bool FailureCheck(Mission _currentMission)
    {
        // Fail flags combine with OR: the first condition that holds reports failure.
        if (failConditions.HasAnyFlag())
        {
            if (failConditions.HasFlag(EvaluationEnum.CurrentIsThis) && _currentMission.missionIndex == missionToEvaluate.missionIndex)
            {
                return true;
            }
            if (failConditions.HasFlag(EvaluationEnum.CurrentNotThis) && _currentMission.missionIndex != missionToEvaluate.missionIndex)
            {
                return true;
            }
            if (failConditions.HasFlag(EvaluationEnum.MissionIsComplete) && missionToEvaluate.completed)
            {
                return true;
            }
            if (failConditions.HasFlag(EvaluationEnum.MissionNotComplete) && !missionToEvaluate.completed)
            {
                return true;
            }
            if (failConditions.HasFlag(EvaluationEnum.MissionStarted) && missionToEvaluate.played)
            {
                return true;
            }
            // Fails only when the chosen mission's load count is exactly 1.
            if (failConditions.HasFlag(EvaluationEnum.FirstTimeLoaded) && missionToEvaluate.TimesMissionLoaded == 1)
            {
                return true;
            }
        }
        return false;
    }

    bool PassCheck(Mission _currentMission)
    {
        if (requirements.HasAnyFlag())
        {
            // Each set flag must hold, and the first one that does not returns false, so
            // requirements combine with AND. Setting both CurrentIsThis and CurrentNotThis, or
            // both completion flags, can never pass.
            if (requirements.HasFlag(EvaluationEnum.CurrentIsThis) && _currentMission.missionIndex != missionToEvaluate.missionIndex)
            {
                return false;
            }
            if (requirements.HasFlag(EvaluationEnum.CurrentNotThis) && _currentMission.missionIndex == missionToEvaluate.missionIndex)
            {
                return false;
            }
            if (requirements.HasFlag(EvaluationEnum.MissionIsComplete) && !missionToEvaluate.completed)
            {
                return false;
            }
            if (requirements.HasFlag(EvaluationEnum.MissionNotComplete) && missionToEvaluate.completed)
            {
                return false;
            }
            if (requirements.HasFlag(EvaluationEnum.MissionStarted) && !missionToEvaluate.played)
            {
                return false;
            }
            // Only counts above 1 fail this requirement, so a load count of 0 also satisfies
            // FirstTimeLoaded here.
            if (requirements.HasFlag(EvaluationEnum.FirstTimeLoaded) && missionToEvaluate.TimesMissionLoaded > 1)
            {
                return false;
            }
        }
        return true;
    }

    void OnPassed()
    {
        onPassed.Invoke();
    }

    void OnFailed()
    {
        onFailed.Invoke();
    }
}
