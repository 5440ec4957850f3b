/*
 * Fills the end-of-mission score panel once. It picks the first mission flagged for evaluation,
 * plays the panel's animation, hides the HUD, writes each stat and its mutagen value into the text
 * fields, and colours the turn figures by sign. Clearing the flag stops the panel from showing the
 * same result again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DisplayMissionEvaluation : MonoBehaviour
{
    public Color onParColour = Color.white;
    public Color positiveColour = Color.green;
    public Color negativeColour = Color.red;

    public MissionEvaluation missionEvaluation;
    
    public TextMeshProUGUI baseScore;
    public TextMeshProUGUI turnsTaken;
    public TextMeshProUGUI parTurns;
    public TextMeshProUGUI turnsTakenMutagen;
    public TextMeshProUGUI optionalObjectivesCompleted;
    public TextMeshProUGUI optionalObjectivesCompletedMutagen;
    public TextMeshProUGUI unitsKilled;
    public TextMeshProUGUI unitsKilledMutagen;
    public TextMeshProUGUI unitsLost;
    public TextMeshProUGUI unitsLostMutagen;
    public TextMeshProUGUI finalMutagen;
    public bool pauseGameInBackground = false;

    private Animation anim;

    private void Start()
    {
        // With no MissionEvaluation assigned, or no flagged mission, nothing is shown and the HUD
        // stays visible.
        if(missionEvaluation == null)
        {
            return;
        }

        // The flag is set by MissionStats.StoreStats, and list order decides which mission is
        // picked if several are flagged.
        Mission mission = CampaignProgress.Instance.missions.Find(x => x.DoMissionEvaluation);
        if(mission == null)
        {
            return;
        }
        
        anim = GetComponent<Animation>();

        if (pauseGameInBackground)
        {
            // This Play overload runs as a coroutine with a completion callback that only logs.
            StartCoroutine(anim.Play(anim.clip.name, false, () =>
            {
                Debug.Log("onComplete");

            }));
        }
        else
        {
            anim.Play();
        }

        mission.DoMissionEvaluation = false;
        HUD.Instance.gameObject.SetActive(false);
        
        Draw(baseScore, mission.BaseScore);

        // With par 20, 23 turns is negative, 20 is on par and 18 is positive.
        if (mission.RecentStats.TurnsTaken > mission.ParTurns)
        {
            turnsTaken.color = negativeColour;
        }
        else if (mission.RecentStats.TurnsTaken == mission.parTurns)
        {
            turnsTaken.color = onParColour;
        }
        else
        {
            turnsTaken.color = positiveColour;
        }

        Draw(turnsTaken, mission.RecentStats.TurnsTaken);
        Draw(parTurns, mission.ParTurns);

        // TurnsMutagen is (par − taken) clamped to ±10, times 20, so 23 turns at par 20 gives −60
        // and the negative colour.
        if (mission.RecentStats.TurnsMutagen(mission) < 0)
        {
            turnsTakenMutagen.color = negativeColour;
        }
        else if (mission.RecentStats.TurnsMutagen(mission) == 0)
        {
            turnsTakenMutagen.color = onParColour;
        }
        else
        {
            turnsTakenMutagen.color = positiveColour;
        }

        Draw(turnsTakenMutagen, mission.RecentStats.TurnsMutagen(mission));
        Draw(optionalObjectivesCompleted, mission.RecentStats.OptionalObjectivesComplete);
        Draw(optionalObjectivesCompletedMutagen, mission.RecentStats.OptionalObjectivesMutagen(mission));
        Draw(unitsKilled, mission.RecentStats.UnitsKilledClamped(mission));
        Draw(unitsKilledMutagen, mission.RecentStats.UnitsKilledMutagen(mission));
        Draw(unitsLost, mission.RecentStats.UnitsLost);

        // UnitsLostMutagen is never positive, so only a zero result is recoloured and any penalty
        // keeps the field's existing colour.
        if(mission.RecentStats.UnitsLostMutagen == 0)
        {
            unitsLostMutagen.color = onParColour;
        }

        Draw(unitsLostMutagen, mission.RecentStats.UnitsLostMutagen);
        Draw(finalMutagen, mission.RecentStats.TotalMutagen);
    }

    private void Draw(TextMeshProUGUI _text, int _value)
    {
        // Unassigned text fields are skipped, so any stat can be left off the panel.
        if (_text != null)
        {
            _text.text = _value.ToString();
        }
    }
}
