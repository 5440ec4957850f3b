/*
 * Singleton victory screen that starts hidden. Enable shows it, hides the end-turn and menu
 * buttons, sets the game state to Victory and marks the loaded mission completed, keeping it for
 * later reads through RecentlyCompletedMission.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinScreen : MonoBehaviour
{
	public GameObject ui;
    public GameObject endTurnButton;
    public GameObject menuButton;
    public GameObject nextLevelContinue;
    public GameObject endGameContinue;
    public GameObject betaLevelContinue;

    private static WinScreen instance;
	private Mission lastCompletedMission;
    private Canvas canvas;

    void Awake()
    {
		// A later WinScreen's Awake replaces this reference.
		instance = this;
        canvas = GetComponent<Canvas>();
        Disable();
    }

    public void Disable()
    {
        ui.SetActive(false);
        // Net change to sortingOrder is zero, e.g. 3 becomes 4 then 3 again; both assignments
        // still go through the Canvas setter.
        AdjustSortOrder();
    }

    public void Enable()
    {
        ui.SetActive(true);
        AdjustSortOrder();
        endTurnButton.SetActive(false);
        menuButton.SetActive(false);
        CompleteMission();
    }

    /// <summary>
    /// Sets current mission as completed, and also saves the completed mission to lastCompletedMission.
    /// </summary>
    public void CompleteMission()
    {
        GameStateManager.Instance.CurrentGameState = GameState.Victory;
        Mission currentMission = CampaignProgress.Instance.LoadedMission;
        if (currentMission != null)
        {
            currentMission.Completed = true;
            lastCompletedMission = currentMission;
        }
        else
        {
            // With no loaded mission the state is still Victory and lastCompletedMission keeps its
            // previous value, which may be null.
            Debug.Log("Won game but there was no loaded mission!?");
        }
    }

    private void AdjustSortOrder()
    {
        canvas.sortingOrder += 1;
        canvas.sortingOrder -= 1;
    }

    public static WinScreen Instance
    {
        get { return instance; }
    }

    public Mission RecentlyCompletedMission
    {
        // Null until CompleteMission runs with a loaded mission.
        get { return lastCompletedMission; }
    }
}
