/*
 * Invokes one of two events when TriggerEvent is called, depending on whether the campaign mission
 * looked up by index 13 is completed.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialDependantTrigger : MonoBehaviour
{
    /// <summary>
    /// Static, so all instances share it. Each Awake that finds CampaignProgress overwrites it;
    /// otherwise the earlier value is kept.
    /// </summary>
    private static Mission tutorialMission;

    [Header("Tutorial Completed")]
    [SerializeField] UnityEvent tutorialCompleted = new UnityEvent();
    [Header("No Tutorial Completed")]
    [SerializeField] UnityEvent noTutorialCompleted = new UnityEvent();

    private void Awake()
    {
        
        if(CampaignProgress.Instance != null)
        {
            tutorialMission = CampaignProgress.Instance.GetMissionWithIndex(13);
        }
    }

    public void TriggerEvent()
    {
        // If the mission reference tests false, neither event fires.
        if (tutorialMission)
        {
            if (tutorialMission.Completed)
            {
                tutorialCompleted.Invoke();
            }
            else
            {
                noTutorialCompleted.Invoke();
            }
        }

    }
}
