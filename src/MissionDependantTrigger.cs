/*
 * Compares a chosen mission with the campaign's loaded mission, or checks whether the chosen
 * mission is completed, and raises onPassed or onFailed with the result. The check runs from Awake
 * when checkOnAwake is set, or whenever DoCheck is called from elsewhere. If either the chosen
 * mission or the loaded mission is null, neither event is raised.
 */
using AdvancedInspector;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

public class MissionDependantTrigger : MonoBehaviour
{
    public Mission missionToEvaluate;
    public enum EvaluationEnum
    {
        CurrentIsThis,
        CurrentNotThis,
        MissionIsComplete
    }
    public EvaluationEnum checkParameter;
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
        if (missionToEvaluate != null)
        {
            // Missions are matched by missionIndex, not by reference.
            var currentMission = CampaignProgress.Instance.LoadedMission;
            if (currentMission != null)
            {
                switch (checkParameter)
                {
                    case EvaluationEnum.CurrentIsThis:
                        if (currentMission.missionIndex == missionToEvaluate.missionIndex)
                        {
                            OnPassed();
                        }
                        else
                        {
                            OnFailed();
                        }
                        break;
                    case EvaluationEnum.CurrentNotThis:
                        if (currentMission.missionIndex != missionToEvaluate.missionIndex)
                        {
                            OnPassed();
                        }
                        else
                        {
                            OnFailed();
                        }
                        break;
                    // This case ignores which mission is loaded, yet still runs only when one is
                    // loaded.
                    case EvaluationEnum.MissionIsComplete:
                        if (missionToEvaluate.Completed)
                        {
                            OnPassed();
                        }
                        else
                        {
                            OnFailed();
                        }
                        break;
                    default:
                        break;
                }
            }
        }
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
