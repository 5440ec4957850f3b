using UnityEngine;
using UnityEngine.UI;

public class TutorialPanel : MonoBehaviour
{
    public GameObject tutorialPanel;
    public bool pauseMenuTutorial;
    public Button exitToPauseMenu;
    public Button instructionsMenuButton;

    private void Start()
    {

    }

    private void Update()
    {
        if (!pauseMenuTutorial)
        {
            // Shift toggles the panel only while the game is unpaused; the component stays
            // enabled so this branch remains reachable to reopen the panel.
            if (!TimeManager.Instance.paused && Input.GetKeyDown(KeyCode.LeftShift))
            {
                tutorialPanel.SetActive(!tutorialPanel.activeSelf);
            }
        }
        else if (TimeManager.Instance.paused)
        {
            // In the pause menu, Shift returns to the pause menu when this panel is open,
            // otherwise opens the instructions menu.
            if (exitToPauseMenu != null)
            {
                if (tutorialPanel.activeSelf)
                {
                    if (Input.GetKeyDown(KeyCode.LeftShift))
                    {
                        exitToPauseMenu.onClick.Invoke();
                    }
                }
                else if (Input.GetKeyDown(KeyCode.LeftShift))
                {
                    instructionsMenuButton.onClick.Invoke();
                }
            }
        }
    }
    /// <summary>
    /// Shows or hides the panel; this component stays enabled so Shift keeps working.
    /// </summary>
    public void TurnOnPanel(bool _enabled)
    {
        tutorialPanel.SetActive(_enabled);
    }
}
