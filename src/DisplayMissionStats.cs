/*
 * Fills the completed-mission stats panel with the title halves, preview image and score lines
 * taken from the mission and its most recent stats. UpdateStatsDetails stores the mission, draws
 * every field, then picks a font for three lines by comparing values. UpdateText re-applies only
 * the title text and font sizes, both on each update and whenever localisation changes while the
 * panel is enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DisplayMissionStats : MonoBehaviour
{
    // Values
    [SerializeField] private TextMeshProUGUI missionTitleText;
    [SerializeField] private TextMeshProUGUI missionTitleOverflowText;
    [SerializeField] private Image missionImage;

    [SerializeField] private TextMeshProUGUI baseScore;
    [SerializeField] private TextMeshProUGUI unitsKilled;
    [SerializeField] private TextMeshProUGUI deathPenalty;
    [SerializeField] private TextMeshProUGUI turnsPar;
    [SerializeField] private TextMeshProUGUI turnsTaken;
    [SerializeField] private TextMeshProUGUI parBonus;
    [SerializeField] private TextMeshProUGUI subObjectiveBonus;
    [SerializeField] private TextMeshProUGUI missionScore;
    [SerializeField] private TMP_FontAsset defaultStatFont;
    [SerializeField] private TMP_FontAsset positiveStatFont;
    [SerializeField] private TMP_FontAsset negativeStatFont;
    [SerializeField] private Button backButton;
    /// <summary>
    /// Set by UpdateStatsDetails and read by UpdateText, so a localise event must not come before
    /// the first update.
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
    public void UpdateStatsDetails(Mission _mission)
    {
        if (_mission == null)
        {
            return;
        }

        currentMission = _mission;
        UpdateText();

        // Updates mission image
        if (missionImage)
        {
            missionImage.sprite = _mission.missionPreviewImage;
        }

        // Redraws the titles that UpdateText just set; only UpdateText also applies the font
        // sizes.
        DrawText(missionTitleText, _mission.MissionNameFirstHalf);
        DrawText(missionTitleOverflowText, _mission.MissionNameSecondHalf);
        DrawText(baseScore, _mission.BaseScore);
        // Kills are capped at maxKillUnits, so 12 kills against a maximum of 10 shows as "10/10".
        DrawText(
            unitsKilled,
            Mathf.Min(_mission.RecentStats.UnitsKilled, _mission.maxKillUnits).ToString() +
            "/" +
            _mission.maxKillUnits
        );
        DrawText(deathPenalty, _mission.RecentStats.UnitsLostMutagen);
        DrawText(turnsPar, _mission.ParTurns);
        DrawText(turnsTaken, _mission.RecentStats.TurnsTaken);
        DrawText(parBonus, _mission.RecentStats.TurnsMutagen(_mission));
        DrawText(subObjectiveBonus, _mission.RecentStats.OptionalObjectivesMutagen(_mission));
        DrawText(missionScore, _mission.RecentStats.TotalMutagen);
        // Colour Line Items
        ColourText(deathPenalty, _mission.RecentStats.UnitsLostMutagen, 0);
        ColourText(turnsTaken, _mission.ParTurns, _mission.RecentStats.TurnsTaken);
        ColourText(parBonus, _mission.RecentStats.TurnsMutagen(_mission), 0);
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
    }
    /// <summary>
    /// Exactly one branch matches: a lower left value picks negativeStatFont, equal values pick
    /// defaultStatFont, and a higher left value picks positiveStatFont.
    /// </summary>
    private void ColourText(TextMeshProUGUI _text, int _LHSCompaisonValue, int _RHSComparisonValue)
    {
        if (_LHSCompaisonValue < _RHSComparisonValue)
        {
            _text.font = negativeStatFont;
        }
        if (_LHSCompaisonValue == _RHSComparisonValue)
        {
            _text.font = defaultStatFont;
        }
        if (_LHSCompaisonValue > _RHSComparisonValue)
        {
            _text.font = positiveStatFont;
        }
    }
    /// <summary>
    /// Both overloads skip unassigned fields; the int overload writes the value with ToString.
    /// </summary>
    private void DrawText(TextMeshProUGUI _text, int _value)
    {
        if (_text != null)
            _text.text = _value.ToString();
    }
    private void DrawText(TextMeshProUGUI _text, string _value)
    {
        if (_text != null)
            _text.text = _value;
    }

}
