/*
 * Singleton defeat screen that starts hidden and, after an optional delay, shows itself, hides the
 * end-turn and menu buttons, switches the game state to Loss and plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoseScreen : MonoBehaviour
{
	public GameObject ui;
	
	public GameObject endTurnButton;
	public GameObject menuButton;
	
	public AudioLibrary loseSound;

	private static LoseScreen instance;
	private Canvas canvas;

	void Awake()
	{
		instance = this;
        canvas = GetComponent<Canvas>();
		Disable();
	}

	public void Disable()
	{
		ui.SetActive(false);
        AdjustSortOrder();
    }

	public void Enable(float _delay = 0f )
	{
		// Invoke finds Do by name, so the string must match the method name; each call schedules
		// another run of Do.
		Invoke( "Do", _delay );
	}
	
	void Do()
	{
		ui.SetActive(true);
        AdjustSortOrder();
        endTurnButton.SetActive(false);
		menuButton.SetActive(false);
		GameStateManager.Instance.CurrentGameState = GameState.Loss;
		
		if( loseSound != null )
			loseSound.PlayClip( transform.position );
	}

    private void AdjustSortOrder()
    {
        // Net change to sortingOrder is zero, e.g. 5 becomes 6 then 5 again; each assignment still
        // passes through the Canvas setter.
        canvas.sortingOrder += 1;
        canvas.sortingOrder -= 1;
    }

    public static LoseScreen Instance
	{
		get { return instance; }
	}
}
