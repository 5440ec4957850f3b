/*
 * Fires onCampaignMenuOpen when the campaign's current mission has the configured index. It checks
 * once at Start, unless a slot load is in progress, and again after every level load through the
 * onPostLoad listener.
 */
using UnityEngine;
using UnityEngine.Events;

public class ChangeCampaignSceneState : Solnelix.SolnelixBehaviour
{
    // Values
    [SerializeField] private int missionIndex = -1;
    [SerializeField] private UnityEvent onCampaignMenuOpen = new UnityEvent();

    // Methods
    protected override void Start()
    {
        base.Start();

        // When loading from a slot, the first check is left to the onPostLoad listener added
        // below.
        if (!LoadLevel.LoadingFromSlot)
            UpdateCampaignMenuVisuals();
        LoadLevel.onPostLoad.AddListener(UpdateCampaignMenuVisuals);
    }
    private void UpdateCampaignMenuVisuals()
    {
        if (CampaignProgress.Instance.CurrentMission && CampaignProgress.Instance.CurrentMission.missionIndex == missionIndex)
            onCampaignMenuOpen.Invoke();
    }
}
