/*
 * Ends the level. DoAction sets the game state and raises the global victory or loss events at
 * once, then lets the base class run OnAction, possibly after the delay, to show the matching end
 * screen and fade the audio. Win, EndGameWin, TutorialWin and Lose move the state away from
 * InProgress, so any later game-over action returns early. Draw, Quit and BetaLevelWin leave the
 * state as it is.
 */
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Actions/Game Over")]
public class GameOverAction : GameAction {

    public enum GameOverReason {
        Win,
        Lose,
        Draw,
        Quit,
        EndGameWin,
        TutorialWin,
        BetaLevelWin
    }

    public GameOverReason reason;
    public bool stopMusic = true;
    [SerializeField]
    UnityEvent onGameOver = new UnityEvent();

    public override void DoAction() {
        // A missing GameStateManager does not stop the action at this point.
        if (GameStateManager.Instance != null && GameStateManager.Instance.CurrentGameState != GameState.InProgress) {
            return;
        }

        // Draw, Quit and BetaLevelWin set no state and raise neither event.
        switch (reason) {
            case GameOverReason.Win:
                GameStateManager.Instance.CurrentGameState = GameState.Victory;
                GlobalEventsManager.Instance.onVictory.Invoke();
                break;
            case GameOverReason.EndGameWin:
                GameStateManager.Instance.CurrentGameState = GameState.Victory;
                GlobalEventsManager.Instance.onVictory.Invoke();
                break;
            case GameOverReason.TutorialWin:
                GameStateManager.Instance.CurrentGameState = GameState.Victory;
                GlobalEventsManager.Instance.onVictory.Invoke();
                break;
            case GameOverReason.Lose:
                GameStateManager.Instance.CurrentGameState = GameState.Loss;
                GlobalEventsManager.Instance.onLoss.Invoke();
                break;
        }
        // The onGameOver events fire right after this call without waiting for any delay, so with
        // a positive delay they come before the end screen.
        base.DoAction();
        onGameOver.Invoke();
        GlobalEventsManager.Instance.onGameOver.Invoke();
    }

    /// <summary>
    /// Picks the end screen by reason. Win, EndGameWin and BetaLevelWin each enable the WinScreen
    /// with exactly one of its three continue objects active. TutorialWin calls CompleteMission
    /// instead, Lose enables the LoseScreen, and Draw and Quit show no screen.
    /// </summary>
    protected override void OnAction() {
        switch (reason) {
            case GameOverReason.Win:
                if (WinScreen.Instance != null) {
                    WinScreen.Instance.Enable();
                    if (WinScreen.Instance.nextLevelContinue != null) {
                        WinScreen.Instance.nextLevelContinue.SetActive(true);
                    }
                    if (WinScreen.Instance.endGameContinue != null) {
                        WinScreen.Instance.endGameContinue.SetActive(false);
                    }
                    if (WinScreen.Instance.betaLevelContinue != null) {
                        WinScreen.Instance.betaLevelContinue.SetActive(false);
                    }
                }
                break;
            case GameOverReason.Lose:
                if (LoseScreen.Instance != null) {
                    LoseScreen.Instance.Enable(0f);
                }
                break;
            case GameOverReason.EndGameWin:
                if (WinScreen.Instance != null) {
                    WinScreen.Instance.Enable();
                    if (WinScreen.Instance.nextLevelContinue != null) {
                        WinScreen.Instance.nextLevelContinue.SetActive(false);
                    }
                    if (WinScreen.Instance.endGameContinue != null) {
                        WinScreen.Instance.endGameContinue.SetActive(true);
                    }
                    if (WinScreen.Instance.betaLevelContinue != null) {
                        WinScreen.Instance.betaLevelContinue.SetActive(false);
                    }
                }
                break;
            case GameOverReason.TutorialWin:
                if (WinScreen.Instance != null) {
                    WinScreen.Instance.CompleteMission();
                } 
                break;
            case GameOverReason.BetaLevelWin:
                if (WinScreen.Instance != null) {
                    WinScreen.Instance.Enable();
                    if (WinScreen.Instance.nextLevelContinue != null) {
                        WinScreen.Instance.nextLevelContinue.SetActive(false);
                    }
                    if (WinScreen.Instance.endGameContinue != null) {
                        WinScreen.Instance.endGameContinue.SetActive(false);
                    }
                    if (WinScreen.Instance.betaLevelContinue != null) {
                        WinScreen.Instance.betaLevelContinue.SetActive(true);
                    }
                }
                break;
        }
        // The audio transition below runs for every reason, including Draw and Quit.
        if (stopMusic && BackgroundMusicManager.Instance != null) {
            BackgroundMusicManager.Instance.FadeOutBGM(false);
        }
        SFXAudioManager.Instance.GameOverTransition(0.5f);
    }
}
