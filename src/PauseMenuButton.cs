using Solnelix;
using UnityEngine;
using UnityEngine.UI;

//
// Pause menu button.
//
// Allows the UI to be toggled.
//
public class PauseMenuButton : MonoBehaviour {

	private Button pauseButton;
	public bool isCutsceneSkipping;

    private static PauseMenuButton pmb;
    public static PauseMenuButton Instance { get { return pmb;}}

    private void Awake()
    {
        // The first instance becomes the singleton; later copies are kept but get no Button
        // reference.
        if (!pmb)
        {
            pmb = this;
			
            pauseButton = GetComponent<Button>();
        }
    }

    public void UpdateVisibility()
    {
        gameObject.SetActive(IsVisible);
    }

    // Update is called once per frame
    void Update()
    {
		//Set pause menu button state.
		isCutsceneSkipping = false;
		if(CutsceneManager.Instance.Current != null){
			if(CutsceneManager.Instance.Current.Skipping){
				isCutsceneSkipping = true;
			}
		}

        // Do not allow players to open pause menu during initialisation, cutscenes, fading, etc.
		if (!isCutsceneSkipping && !FadePanel.Instance.IsFading && !InitialisationManager.Initialising) {
			// The pause input is ignored while already paused, so this path only opens the menu by
			// clicking the attached button.
			if (PlayerBindings.Instance.PlayerActions.pause.WasReleased && !TimeManager.Instance.paused) { // If pause was input.
				pauseButton.onClick.Invoke();
			}
        }
    }

    public bool IsVisible {
        get { 
			// Visible only while no cutscene plays and the game state is InProgress.
			return !CutsceneManager.Instance.CutscenePlaying && GameStateManager.Instance.CurrentGameState == GameState.InProgress;
        }
    }
}
