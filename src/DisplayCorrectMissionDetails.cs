/*
 * Shows the loaded mission's preview image and two-part localised title on the victory screen, and
 * refreshes the title whenever the localisation event fires, staying subscribed only while the
 * object is enabled.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Container class to help set the mission details text in the Victory splash screen
/// </summary>
public class DisplayCorrectMissionDetails : MonoBehaviour
{
    public Image missionImage;
    public TextMeshProUGUI tmpMissionTitle;

    [SerializeField]
    private TextMeshProUGUI overflowMissionTitle;

    void OnEnable()
    {
        LocaliseUtil.AddOnLocaliseEvent(UpdateMissionTitle);
    }

    void OnDisable()
    {
        LocaliseUtil.RemoveOnLocaliseEvent(UpdateMissionTitle);
    }

    void Start()
    {
        // Needs a level loaded under a Master scene, since LoadedMission is null otherwise.
        missionImage.sprite = CampaignProgress.Instance.LoadedMission.missionPreviewImage;

        UpdateMissionTitle();
    }

    void UpdateMissionTitle()
    {
        tmpMissionTitle.text = CampaignProgress.Instance.LoadedMission.MissionNameFirstHalf;
        // Halves the font size read from the localisation term, so a term of 64 gives 32.
        tmpMissionTitle.fontSize = CampaignProgress.Instance.LoadedMission.MissionNameFirstHalfFontSize * 0.5f;

        overflowMissionTitle.text = CampaignProgress.Instance.LoadedMission.MissionNameSecondHalf;
        overflowMissionTitle.fontSize = CampaignProgress.Instance.LoadedMission.MissionNameSecondHalfFontSize * 0.5f;
    }
}
