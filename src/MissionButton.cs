/*
 * Binds one mission to a menu button and decides which of three panels a click opens: stats for a
 * completed mission, details for the campaign's current mission, or the locked panel otherwise.
 * UpdateButton fills the matching panel at once. It also adds a click listener that refreshes that
 * panel, shows it, hides the other two and notifies the owning MissionButtons. Clicks arrive
 * through OnButtonClick, which MissionButtonVisuals calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class MissionButton : MonoBehaviour
{
    // Values
    [SerializeField] private Mission mission;
    private MissionButtonVisuals buttonVisuals;
    private MissionButtons missionButtons;
    private bool isSelected;

    /// <summary>
    /// Filled only by UpdateButton; each call adds another listener without removing earlier ones.
    /// </summary>
    private UnityEvent onButtonClick = new UnityEvent();

    // Properties
    public MissionButtons MissionButtons
    {
        get
        {
            return missionButtons;
        }
        set
        {
            missionButtons = value;
        }
    }
    public MissionButtonVisuals ButtonVisuals
    {
        get
        {
            return buttonVisuals;
        }
    }
    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            isSelected = value;
        }
    }
    public Mission Mission
    {
        get
        {
            return mission;
        }
    }

    // Methods
    private void Awake()
    {
        buttonVisuals = GetComponent<MissionButtonVisuals>();
    }
    public void OnButtonClick()
    {
        onButtonClick.Invoke();
    }
    public void UpdateButton(DisplayMissionDetails _missionDetails, DisplayMissionLocked _missionLocked, DisplayMissionStats _missionStats)
    {
        // A button with no mission assigned gets no click behaviour.
        if (!mission)
            return;

        if (mission.Completed)
        {
            if (!_missionStats)
                return;

            _missionStats.UpdateStatsDetails(mission);
            // The lambda also uses the other two panels, so all three must be assigned even though
            // only the stats panel is checked above.
            onButtonClick.AddListener(() => {
                _missionStats.UpdateStatsDetails(mission);
                HandlePanels(_missionStats.gameObject, new GameObject[] { _missionLocked.gameObject, _missionDetails.gameObject }); }
            );
        }
        else if (CampaignProgress.Instance.CurrentMission == mission)
        {
            if (!_missionDetails)
                return;

            _missionDetails.UpdateMissionDetails(mission);
            onButtonClick.AddListener(() => {
                _missionDetails.UpdateMissionDetails(mission);
                HandlePanels(_missionDetails.gameObject, new GameObject[] { _missionStats.gameObject, _missionLocked.gameObject }); }
            );
        }
        else
        {
            if (!_missionLocked)
                return;

            onButtonClick.AddListener(() => {
                HandlePanels(_missionLocked.gameObject, new GameObject[] { _missionStats.gameObject, _missionDetails.gameObject }); }
            );
        }
    }
    /// <summary>
    /// MissionButtons is used without a null check and must be set before any click. HideOtherUI
    /// runs before the panels switch, and OnMissionWindowOpen runs after.
    /// </summary>
    private void HandlePanels(GameObject _turnOn, GameObject[] _turnOff)
    {
        this.MissionButtons.HideOtherUI();

        _turnOn.SetActive(true);
        foreach (GameObject gb in _turnOff)
        {
            gb.SetActive(false);
        }

        this.MissionButtons.OnMissionWindowOpen();
    }
}
