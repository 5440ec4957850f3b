/*
 * Fills the mission-details panel for one mission: a title split over two text fields with a font
 * size per half, a blurb and a preview image. UpdateMissionDetails stores the mission, and
 * UpdateText re-reads it then and on every localisation change while the panel is enabled. The
 * deploy button is wired only when the shown mission is the campaign's current one; mission index
 * 1 loads directly, and others go to a menu scene through the button's LoadSceneByName.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DisplayMissionDetails : MonoBehaviour
{

    // Values
    [SerializeField] private TextMeshProUGUI missionTitleText;
    [SerializeField] private TextMeshProUGUI missionTitleOverflowText;
    [SerializeField] private TextMeshProUGUI missionStatsBlurb;
    [SerializeField] private Button deployButton;
    [SerializeField] private Button backButton;
    [SerializeField] private Image missionPreviewImage;

    /// <summary>
    /// Must be set by UpdateMissionDetails before UpdateText runs, including when UpdateText runs
    /// from a localise event.
    /// </summary>
    private Mission currentMission;

    // Properties
    public TextMeshProUGUI MissionTitleText
    {
        get
        {
            return missionTitleText;
        }
    }
    public TextMeshProUGUI MissionTitleOverflowText
    {
        get
        {
            return missionTitleOverflowText;
        }
    }
    public Button BackButton
    {
        get
        {
            return backButton;
        }
    }

    // Methods
    private void OnEnable()
    {
        LocaliseUtil.AddOnLocaliseEvent(UpdateText);
    }
    private void OnDisable()
    {
        LocaliseUtil.RemoveOnLocaliseEvent(UpdateText);
    }
    public void UpdateMissionDetails(Mission _mission)
    {
        if (_mission == null)
        {
            return;
        }

        currentMission = _mission;
        UpdateText();

        // Hooks up the deploy button only for the current mission
        deployButton.onClick.RemoveListener(LoadMission);
        if (deployButton && CampaignProgress.Instance.CurrentMission == currentMission)
        {
            deployButton.onClick.AddListener(LoadMission);
        }

        // Updates mission image
        if (missionPreviewImage)
        {
            missionPreviewImage.sprite = _mission.missionPreviewImage;
        }
    }
    private void LoadMission()
    {
        // Mission index 1 skips the menu scene and loads straight away with the default
        // transition.
        if (currentMission.missionIndex == 1)
        {
            currentMission.Load("DefaultTransition");
            return;
        }

        LoadSceneByName loadScene = deployButton.GetComponent<LoadSceneByName>();
        // Without a LoadSceneByName on the deploy button, clicking deploy does nothing for other
        // missions.
        if (!loadScene)
        {
            return;
        }

        loadScene.SetExitType("MissionDetails");
        loadScene.sceneName = "MutagenMenu";
        loadScene.LoadScene();
    }
    private void UpdateText()
    {
        if (missionTitleText != null)
        {
            missionTitleText.text = currentMission.MissionNameFirstHalf;
            missionTitleText.fontSize = currentMission.MissionNameFirstHalfFontSize;
        }
        if (missionTitleOverflowText != null)
        {
            missionTitleOverflowText.text = currentMission.MissionNameSecondHalf;
            missionTitleOverflowText.fontSize = currentMission.MissionNameSecondHalfFontSize;
        }
        if (missionStatsBlurb != null)
        {
            missionStatsBlurb.text = currentMission.CurrentBlurb;
        }

    }
}
