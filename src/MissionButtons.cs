using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Sets up the mission selection buttons and closes the info panels when the player clicks empty
/// space.
/// </summary>
public class MissionButtons : MonoBehaviour
{
    // ================================================================================

    [SerializeField] List<MissionButton> missionButtons;

    [SerializeField] DisplayMissionDetails displayMissionDetails;
    [SerializeField] DisplayMissionLocked displayMissionLocked;
    [SerializeField] DisplayMissionStats displayMissionStats;

    [SerializeField] GameObject mutagenUpgradeObject;
    [SerializeField] GameObject computerScreenCanvas;
    [SerializeField] GameObject unlockedComputerScreen;
    [SerializeField] GameObject lockedComputerScreen;

    [SerializeField] Material lockedMaterial;
    [SerializeField] Material currentMissionMaterial;
    [SerializeField] Material completedMissionMaterial;

    [SerializeField] TMP_FontAsset lockedMissionFont;
    [SerializeField] TMP_FontAsset currentMissionFont;
    [SerializeField] TMP_FontAsset completedMissionFont;

    [SerializeField] Color currentMissionPulseColour;
    [SerializeField] float currentMissionPulseSpeed;

    [SerializeField] AudioLibrary onMissionPanelAppear;
    [SerializeField] AudioLibrary onMissionPanelDisappear;


    // ================================================================================

    void Start()
    {
        //dont try to allocate values, because they wont be loaded from CampaignProgress yet
        if (!LoadLevel.LoadingFromSlot)
        {
            // Right after a load from a slot, CampaignProgress is not filled yet, so styling is
            // left until onPostLoad.
            InitButtons();
        }

        //this listener will either be called straight away after the manual initialisation, or on the event when loading from slot
        LoadLevel.onPostLoad.AddListener(InitButtons);
    }

    /// <summary>
    /// Runs each time it is called, so it has to work when repeated; each button's material, font
    /// and pulse are simply set again.
    /// </summary>
    void InitButtons()
    {
        foreach (MissionButton missionButton in missionButtons)
        {
            // Empty entries in the list are skipped here, as they are in DeselectButtons.
            if (!missionButton)
                continue;

            missionButton.MissionButtons = this;                //get a reference to this to add back into the mission button
            missionButton.UpdateButton(displayMissionDetails, displayMissionLocked, displayMissionStats);

            if (missionButton.ButtonVisuals)
            {
                missionButton.ButtonVisuals.MissionButtons = this;

                // Completed takes priority over current; every other mission is styled as locked.
                if (missionButton.Mission.Completed)
                {
                    missionButton.ButtonVisuals.AssignButtonMaterial(completedMissionMaterial);
                    missionButton.ButtonVisuals.AssignButtonFont(completedMissionFont);
                    missionButton.ButtonVisuals.pulse = false;
                }
                else if (CampaignProgress.Instance.CurrentMission == missionButton.Mission)
                {
                    missionButton.ButtonVisuals.AssignButtonMaterial(currentMissionMaterial);
                    missionButton.ButtonVisuals.AssignButtonFont(currentMissionFont);
                    missionButton.ButtonVisuals.pulse = true;
                }
                else
                {
                    missionButton.ButtonVisuals.AssignButtonMaterial(lockedMaterial);
                    missionButton.ButtonVisuals.AssignButtonFont(lockedMissionFont);
                    missionButton.ButtonVisuals.pulse = false;
                }
            }
        }
    }

    /// <summary>
    /// Checks on mouse release, so a click on a UI button has already selected that button.
    /// </summary>
    public void Update()
    {
        //close all info windows when clicking mouse off the buttons
        if(Input.GetMouseButtonUp(0))
        {
            ClickNonUIObject();
        }
    }


    // ================================================================================
    // ----- UTILITY FUNCTIONS -----
    // ================================================================================

    public void HideOtherUI()
    {
        // Switches to the mission selector view: hides the terminal canvas and shows the locked
        // screen in place of the unlocked one.
        computerScreenCanvas.SetActive(false);                      //hide the whole canvas we see when viewing terminal

        lockedComputerScreen.SetActive(true);                       //so we dont disable stuff in the canvas, we want to re-enable
        unlockedComputerScreen.SetActive(false);                    //other stuff like the midground and the shared UI we dont need in the mission selector

        if(mutagenUpgradeObject)                                    //just in case we dont have a mutagen upgrade in the project
        {
            mutagenUpgradeObject.SetActive(false);                  //we dont need this in the mission selector
        }
    }

    void ClickNonUIObject()
    {
        // Both checks are needed: the pointer has to be off the UI and nothing can be selected,
        // otherwise a button click would also close the panels.
        if (!EventSystem.current.IsPointerOverGameObject() &&       //not hovering over UI
            EventSystem.current.currentSelectedGameObject == null)  //nothing is currenlty selected (which it would be after clicking a button)
        {
            // Each open panel is closed through its own back button so its close logic runs.
            if(displayMissionDetails.gameObject.activeInHierarchy)
            {
                displayMissionDetails.BackButton.onClick.Invoke();
            }

            if(displayMissionLocked.gameObject.activeInHierarchy)
            {
                displayMissionLocked.BackButton.onClick.Invoke();
            }

            if(displayMissionStats.gameObject.activeInHierarchy)
            {
                displayMissionStats.BackButton.onClick.Invoke();
            }

            DeselectButtons();
        }
    }

    /// <summary>
    /// Reverses HideOtherUI and puts back the terminal view.
    /// </summary>
    public void DeselectButtons()
    {
        foreach (MissionButton missionButton in missionButtons)
        {
            // Empty entries and buttons without visuals are skipped.
            if (missionButton && missionButton.ButtonVisuals)
                missionButton.ButtonVisuals.Deselect();
        }

        displayMissionDetails.gameObject.SetActive(false);
        displayMissionLocked.gameObject.SetActive(false);
        displayMissionStats.gameObject.SetActive(false);

        unlockedComputerScreen.SetActive(true);
        lockedComputerScreen.SetActive(false);
        if (mutagenUpgradeObject)
            mutagenUpgradeObject.SetActive(true);
        computerScreenCanvas.SetActive(true);
    }


    // ================================================================================
    // ----- SFX -----
    // ================================================================================

    public void OnMissionWindowOpen()
    {
        if (onMissionPanelAppear != null)
            onMissionPanelAppear.PlayClipDirect();
    }

    public void OnMissionWindowClose()
    {
        if (onMissionPanelDisappear != null)
            onMissionPanelDisappear.PlayClipDirect();
    }
}
