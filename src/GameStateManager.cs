/*
 * Holds the match state behind a static instance and raises onWin or onLose when the state changes
 * to Victory or Loss.
 */
using UnityEngine;
using Game.UI;
using UnityEngine.Events;

public class GameStateManager : MonoBehaviour
{
    [GameSave]
    private GameState currentGameState;

    public UnityEvent onWin;
    public UnityEvent onLose;

    [SerializeField]
    private string defaultLevel = "Level_4_Mission04_INVPreview";

    private static GameStateManager gsm;

    private void Awake()
    {
        gsm = this;
        currentGameState = GameState.InProgress;
    }

    public GameState CurrentGameState
    {
        get
        {
            return currentGameState;
        }
        set
        {
            // Events fire only on a real change, so assigning the same state twice raises them
            // once, and listeners run before the field updates, so they still read the previous
            // state.
            if (currentGameState != value)
            {
                HandleEvents(value);
            }

            currentGameState = value;
        }
    }

    private void HandleEvents(GameState _gameState)
    {
        switch (_gameState)
        {
            case GameState.Loss:
                onLose.Invoke();
                break;

            case GameState.Victory:
                onWin.Invoke();
                break;
        }
    }

    public static GameStateManager Instance
    {
        get
        {
            return gsm;
        }
    }
}
