using Solnelix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Handles finding and activating new tutorial prompts that have been added. Manages the UI flow of dismissal, activating previous prompts that have been seen etc.
/// </summary>
public class Tutorial : GameBehaviour
{
    public GameObject parent;
    [SerializeField] private Image prompt;
    [SerializeField] private Text text;
    [SerializeField] private Button nextButton;
    [SerializeField] AudioLibrary onTutorialShow;
    [SerializeField] bool allowOpenPrevious = true;
    /// <summary>
    /// Saved with the game so prompts stay allowed after loading once BeginPrompts has been called.
    /// </summary>
    [GameSave] protected bool allowPrompts = false;
    public static Tutorial Instance { get { return instance; } }

    /// <summary>
    /// Pending prompts, shown in order from index 0; saved so unshown prompts survive a load.
    /// </summary>
    [GameSave] private List<TutorialAction> tutorialQueue = new List<TutorialAction>();
    /// <summary>
    /// Every prompt ever queued, in first-seen order; previous/next browse this list, so its order
    /// defines navigation.
    /// </summary>
    [GameSave] private List<TutorialAction> allTutorials = new List<TutorialAction>();
    private static Tutorial instance;
    [GameSave] private TutorialAction current;

    /// <summary>
    /// Returns true if a tutorial prompt is currently diplaying on screen.
    /// </summary>
    public bool IsTutorialDisplaying
    {
        get
        {
            return Current != null;
        }
    }

    /// <summary>
    /// Gets or sets current tutorial action. Current tutorial action is non-null only if its prompt is shown on screen. Returns null when dismissed, or if there is no prompt to display (ie dynamic event tutorials)
    /// </summary>
    public TutorialAction Current
    {
        get
        {
            //only non-null when you can actually see the displayed prefab
            if (current != null)
            {
                // A prompt without a prefab counts as current while set; a prefab prompt counts
                // only while its object is active in the hierarchy.
                if (current.prompt == null || current.prompt.gameObject.activeInHierarchy)
                {
                    return current;
                }
            }

            return null;
        }
        set
        {
            current = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        instance = this;

        //turn off tutorial panel
        parent.gameObject.SetActive(false);
        // Hides the built-in sprite/text/button fallback until a prompt without its own prefab
        // needs it.
        SetPlaceholderTutorialActive(false);

        nextButton.onClick.AddListener(() => { OnDismiss(true); });
    }

    /// <summary>
    /// Makes the loader reactivate the current tutorial prompt, if any.
    /// </summary>
    public override void OnPostLoad()
    {
        base.OnPostLoad();

        // Uses the raw field because Current returns null after load while the saved prompt object
        // is still inactive.
        if (current != null)
        {
            if (current.prompt)
            {
                BeginPrompts();
                ShowPrompt(current);
            }
            else
            {
                // A prompt without a prefab already reads as current, so it is cleared first to
                // avoid being closed by ShowPrompt before the placeholder is shown again.
                var _saved = current;
                current = null;
                BeginPrompts();
                ShowPrompt(_saved);
            }
        }
    }

    /// <summary>
    /// Adds a new tutorial prompt to the queue, if tutorials are enabled in options.
    /// </summary>
    /// <param name="_tutorialData"></param>
    public void AddPrompt(TutorialAction _tutorialData)
    {
        if (_tutorialData == null)
        {
            return;
        }

        if (SROptions.Current.IsTutorialEnabled)
        {
            // Duplicates are ignored so the same tip is never queued twice at once.
            if (!tutorialQueue.Contains(_tutorialData))
            {
                // The show sound plays only when the queue goes from empty to one, not for each
                // prompt stacked behind it.
                if (tutorialQueue.Count == 0)
                {
                    if (onTutorialShow)
                    {
                        onTutorialShow.PlayClipDirect();
                    }
                }

                tutorialQueue.Add(_tutorialData);
            }

            if (!allTutorials.Contains(_tutorialData))
            {
                Debug.Log("NEW PROMPT: " + _tutorialData.name);
                allTutorials.Add(_tutorialData);
            }

            // Refreshes the shown prompt's next button, since a new entry in allTutorials may now
            // follow it.
            UpdateButtons(Current);
        }
    }

    protected void Update()
    {
        if (PauseMenu.Instance != null && PauseMenu.Instance.IsPauseMenuActive)
        {
            return;
        }

        if (Current == null)
        {
            // Reopens the most recent tip through the queue, so it obeys the same gating as new
            // prompts.
            if (PlayerBindings.Instance.PlayerActions.viewTutorials.WasPressed && allowOpenPrevious)
            {
                AddPrompt(allTutorials.Last());
            }

            TryActivateNewPrompt();
        }
    }

    private void TryActivateNewPrompt()
    {
        // Prompts wait until loading and cutscenes are over, half a second of the level has
        // passed, and BeginPrompts has been called.
        if (Current == null && tutorialQueue != null && tutorialQueue.Count > 0 && !LoadLevel.LoadingFromMenu && !LoadLevel.LoadingFromSlot && Cutscene.current == null && Time.timeSinceLevelLoad > 0.5f && allowPrompts)
        {
            ShowPrompt(tutorialQueue[0]);
            // Removed only after showing, so Current is already set when the dismiss check below
            // reads it.
            tutorialQueue.RemoveAt(0);

            //For prompts that have no text or visual accompanyment. These prompts don't wait for input, they immediately resolve.
            if (Current.prompt == null && Current.sprite == null || Current.ImmediatelyDismiss)
            {
                OnDismiss(true);
            }
        }
    }

    public void BeginPrompts()
    {
        allowPrompts = true;
    }

    private void ShowPrompt(TutorialAction _prompt)
    {
        // Closes whatever is showing first; passing true only for a null prompt means ordinary
        // navigation does not fire close events.
        OnDismiss(_prompt == null); //check if currently showing; if the prompt being dismissed is null then the current action is currently showing and should be validated as dismissed, otherwise try the buttons etc

        if (_prompt != null)
        {
            Debug.Log("SHOWING PROMPT: " + _prompt.name);
            parent.gameObject.SetActive(true);

            if (_prompt.prompt != null)
            {
                var _buttons = _prompt.prompt.GetComponentInChildren<PromptButtons>(true);

                // Listeners are added only while the prompt is not yet parented to the panel, so
                // revisiting it does not stack duplicate handlers.
                if (_prompt.prompt.transform.parent != parent.transform && _buttons != null)
                {
                    _buttons.onNext.AddListener(OnNext);
                    _buttons.onPrevious.AddListener(OnPrevious);
                    _buttons.onDismiss.AddListener(() => { OnDismiss(true); });
                }

                // Reparenting resets the transform, so the prefab's local position is saved and
                // restored to keep its layout.
                Vector3 _pos = _prompt.prompt.transform.localPosition;
                _prompt.prompt.transform.Reset(parent.transform);
                _prompt.prompt.transform.localPosition = _pos;
                _prompt.prompt.gameObject.SetActive(true);
                UpdateButtons(_prompt);
            }
            else
            {
                SetPlaceholderTutorialActive(true);
                text.text = _prompt.text;
                prompt.sprite = _prompt.sprite;
            }
        }
        Current = _prompt;
    }

    private void UpdateButtons(TutorialAction _prompt)
    {
        if (_prompt != null)
        {
            if (_prompt.prompt != null)
            {
                var _buttons = _prompt.prompt.GetComponentInChildren<PromptButtons>(true);

                if (_buttons != null)
                {
                    int _ID = allTutorials.IndexOf(_prompt);
                    // Example: with 3 tutorials, index 0 enables only next, index 2 only previous;
                    // an unknown prompt (-1) enables neither.
                    _buttons.UpdateButtons(_ID > 0, _ID < allTutorials.Count - 1 && _ID != -1); //enable buttons depending if there are prompts before/after this one.
                }
            }
        }
    }

    private void OnNext()
    {
        if (Current == null)
        {
            return;
        }

        // With one or no tutorials there is nothing to step to.
        if (allTutorials.Count <= 1)
        {
            return;
        }

        // GetSafe is given an index one past the current, so the last prompt yields no next prompt
        // here.
        var _action = allTutorials.GetSafe(allTutorials.IndexOf(Current) + 1, false);

        if (_action != Current && _action != null)
        {
            ShowPrompt(_action);
        }
    }

    private void OnPrevious()
    {
        if (Current == null)
        {
            return;
        }

        if (allTutorials.Count <= 1)
        {
            return;
        }

        var _action = allTutorials.GetSafe(allTutorials.IndexOf(Current) - 1, false);

        if (_action != Current && _action != null)
        {
            ShowPrompt(_action);
        }
    }

    private void OnDismiss(bool _tryCloseEvent = false)
    {
        if (Current == null)
        {
            //return if tutorial not displaying anything
            return;
        }

        // Runs the panel-closed event on every close, including navigation between prompts.
        Current.onPanelClosed.Invoke();

        if (_tryCloseEvent)
        {
            // All-prompts events fire only once nothing is left queued.
            if (tutorialQueue.Count == 0)
            {
                Current.TryAllPromptsEvent();

                for (int i = 0; i < allTutorials.Count; ++i)
                {
                    // Rechecked each pass because a resolving event may queue a new prompt, which
                    // stops the remaining events.
                    if (tutorialQueue.Count == 0)//prevent new prompts of same type from occurring while the dismiss event resolves.
                    {
                        allTutorials[i].TryAllPromptsEvent();
                    }
                }
            }
        }

        if (Current.prompt != null)
        {
            Current.prompt.gameObject.SetActive(false);
        }

        parent.gameObject.SetActive(false);
        SetPlaceholderTutorialActive(false);
        Current = null;
    }

    private void SetPlaceholderTutorialActive(bool _active)
    {
        prompt.gameObject.SetActive(_active);
        text.gameObject.SetActive(_active);
        nextButton.gameObject.SetActive(_active);
    }
}
