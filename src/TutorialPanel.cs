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
            // Shift toggles the panel only while the game is unpaused; disabling this component
            // still leaves the branch reachable because enabled is read before Update stops.
            if (!TimeManager.Instance.paused && Input.GetKeyDown(KeyCode.LeftShift))
            {
                this.enabled = !this.enabled;
                tutorialPanel.SetActive(this.enabled);
            }
        }
        else if (TimeManager.Instance.paused)
        {
            // In the pause menu, Shift returns to the pause menu when this panel is open,
            // otherwise opens the instructions menu.
            if (exitToPauseMenu != null)
            {
                if (this.enabled)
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
    /// Keeps the panel's visibility and this component's enabled flag in step.
    /// </summary>
    public void TurnOnPanel(bool _enabled)
    {
        tutorialPanel.SetActive(_enabled);
        this.enabled = _enabled;
    }
}
