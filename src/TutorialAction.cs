/*
 * Supplies the image, text and prompt for a tutorial panel and registers itself with the Tutorial
 * singleton when triggered. A saved flag lets its once-only event fire a single time and also
 * feeds the bool stat that SaveAPIKey writes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[GameSave]
public class TutorialAction : GameAction
{
    [SerializeField]
    public Sprite sprite;

    [SerializeField]
    [Multiline]
    public string text;

    [SerializeField]
    public RectTransform prompt;
    [SerializeField]
    private string statAPIKey;

    [SerializeField]
    public Button.ButtonClickedEvent onPanelClosed;
    [SerializeField]
    public Button.ButtonClickedEvent onAllPromptsCloseOnce;
    /// <summary>
    /// Saved, so onAllPromptsCloseOnce stays spent across loads.
    /// </summary>
    [GameSave]
    private bool allPromptsEventOnce = false;

    protected override void OnAction()
    {
        Tutorial.Instance.AddPrompt(this);
    }

    public void BeginPrompts()
    {
        // Does nothing if no Tutorial instance exists.
        if(Tutorial.Instance != null)
        {
            Tutorial.Instance.BeginPrompts();
        }
    }

    public void TryAllPromptsEvent()
    {
        if (!allPromptsEventOnce)
        {
            allPromptsEventOnce = true;
            onAllPromptsCloseOnce.Invoke();
        }
    }

    public void SaveAPIKey()
    {
        // An empty key skips the stat update.
        if (statAPIKey != string.Empty)
        {
            Achievements.Instance.UpdateBoolStat(statAPIKey, BeenClosedOnce);
        }
    }

    public bool ImmediatelyDismiss
    {
    get
        {
            return false;
        }
    }

    public bool BeenClosedOnce
    {
        get
        {
            return allPromptsEventOnce;
        }
    }
}
