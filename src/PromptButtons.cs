using Solnelix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Attach this to a tutorial prompt to spawn the prev/next/dismiss buttons during runtime. This saves duplicating this button setup across many prompts, and also allows you to keep your tutorial prompt prefabs free of these buttons (to avoid duplicate buttons in prefab variants) 
/// </summary>
public class PromptButtons : MonoBehaviour
{
    /// <summary>
    /// Prefab holding the previous/next/dismiss buttons; a copy is instantiated under this prompt
    /// on first use.
    /// </summary>
    [SerializeField]
    private RectTransform promptButtons;
    private RectTransform prompts;
    private Button previousButton;
    private Button nextButton;
    private Button dismissButton;

    public UnityEvent onPrevious;
    public UnityEvent onNext;
    public UnityEvent onDismiss;

    private void Awake()
    {
        SpawnButtons();
    }

    /// <summary>
    /// The anchor argument is not applied here; only the click listener is wired. Includes inactive
    /// children so buttons in disabled prompts are still found.
    /// </summary>
    private Button PrepareButton(RectTransform _button, UnityAction _onPress, Vector2 _anchor)
    {
        Button _b = _button.GetComponentInChildren<Button>(true);

        _b.onClick.AddListener(_onPress);

        return _b;
    }

    private void SpawnButtons()
    {
        // Guards against spawning a second button set, since UpdateButtons may call this before
        // Awake has run or after it already did.
        if (previousButton == null)
        {
            prompts = Instantiate(promptButtons);
            prompts.ResetRectTransform(this.transform);

            // PREVIOUS is searched under this prompt's whole hierarchy, while NEXT and DISMISS are
            // searched only inside the spawned copy.
            previousButton = PrepareButton(this.transform.FindDescendant("PREVIOUS") as RectTransform, () => { onPrevious.Invoke(); }, new Vector2(0.25f, 0.5f));
            // Each button gets its own material copy so setting the grey-out effect on one does
            // not change every image sharing the material.
            previousButton.image.material = new Material(previousButton.image.material);
            nextButton = PrepareButton(prompts.FindDescendant("NEXT") as RectTransform, () => { onNext.Invoke(); }, new Vector2(0.75f, 0.5f));
            nextButton.image.material = new Material(previousButton.image.material);
            dismissButton = PrepareButton(prompts.FindDescendant("DISMISS") as RectTransform, () => { onDismiss.Invoke(); }, new Vector2(0.5f, 0.5f));
        }
    }

    /// <summary>
    /// Updates this tutorial prompt's previous/next buttons: greys out the button and disables it if not available.
    /// </summary>
    /// <param name="_enablePrevious"></param>
    /// <param name="_enableNext"></param>
    public void UpdateButtons(bool _enablePrevious, bool _enableNext)
    {
        // Ensures the buttons exist even if this is called before Awake has run on a prompt that
        // was inactive.
        SpawnButtons();

        Color _activeColor = Color.white;
        Color _deactiveColor = Color.white;
        // Disabled buttons are drawn at 10% opacity on top of the greyscale effect.
        _deactiveColor.a = 0.1f;

        if (previousButton != null)
        {
            // 1 applies the full grey effect when the button is unavailable, 0 removes it.
            previousButton.image.material.SetFloat("_EffectAmount", (_enablePrevious == false) ? 1f : 0f);
            previousButton.interactable = _enablePrevious;
            previousButton.image.color = (_enablePrevious == false) ? _deactiveColor : _activeColor;
        }

        if (nextButton != null)
        {
            nextButton.image.material.SetFloat("_EffectAmount", (_enableNext == false) ? 1f : 0f);
            nextButton.interactable = _enableNext;
            nextButton.image.color = (_enableNext == false) ? _deactiveColor : _activeColor;
        }
    }
}
