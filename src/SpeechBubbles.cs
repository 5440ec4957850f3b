/*
 * Shows timed, localised speech bubbles above an entity. ShowSpeechBubble stores the raw text as a
 * localisation key, colours the bubble and runs a timer coroutine that shows, then hides, the
 * child object. The text is re-resolved whenever the language changes while enabled, and a bubble
 * already showing is hidden when its entity's tile stops being visible.
 */
using UnityEngine;
using Solnelix;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class SpeechBubbles : MonoBehaviour
{
    public Text bubbleText;
    public Image bubbleImage;
    public TextMeshProUGUI tmpText;
    public GameObject child;

    Entity entity;

    string currentText = string.Empty;

    void Awake()
    {
        // The legacy Text is cleared here; displayed text goes through tmpText.
        bubbleText.text = string.Empty;
        HideCurrentBubble();
    }

    void OnEnable()
    {
        LocaliseUtil.AddOnLocaliseEvent(UpdateBubbleText);
    }


    void OnDisable()
    {
        LocaliseUtil.RemoveOnLocaliseEvent(UpdateBubbleText);
    }

    void Start()
    {
        entity = GetComponentInParent<Entity>();
        if (entity != null)
        {
            // Only entity-bound bubbles listen for visibility changes, since bubbles without an
            // entity are never hidden by fog.
            GlobalEventsManager.Instance.onTileVisibilityChange += EntityTileCheck;
        }
    }

    public void ShowSpeechBubble(string _text, Color _color, float _timeOnScreen)
    {
        // Inactive bubbles ignore requests because coroutines cannot start on them.
        if (isActiveAndEnabled)
        {
            // Stopping the previous timer first keeps an older bubble's timeout from hiding the
            // new one.
            HideCurrentBubble();

            // The bubble is only shown when the speaker has no entity or its tile is currently
            // visible, so hidden units never reveal themselves through speech.
            if (entity == null || entity.CurrentTile.TileFOW.FOWState == TileVisibilityState.Visible)
            {
                currentText = _text;
                UpdateBubbleText();
                bubbleImage.color = _color;
                StartCoroutine(Bubble(_timeOnScreen));
            }
        }
    }

    void UpdateBubbleText()
    {
        // currentText is used as the term key; when the text reads back as null after the lookup,
        // the raw string is shown instead.
        tmpText.text = LocaliseUtil.GetTerm(currentText, false);

        if (tmpText.text == null)
        {
            tmpText.text = currentText;
        }
    }

    public void HideCurrentBubble()
    {
        StopAllCoroutines();
        Hide();
    }

    IEnumerator Bubble(float _time)
    {
        Show();

        // While a cutscene is being skipped no wait happens, so the bubble is shown and hidden in
        // the same frame.
        if (Cutscene.current == null || !Cutscene.current.Skipping)
        {
            yield return new WaitForSeconds(_time);
        }

        Hide();
    }

    void Show()
    {
        child.SetActive(true);
    }

    void Hide()
    {
        child.SetActive(false);
    }

    void EntityTileCheck()
    {
        if (child.activeSelf && entity != null)
        {
            if (entity.CurrentTile.TileFOW.FOWState != TileVisibilityState.Visible)
            {
                HideCurrentBubble();
            }
        }

    }
}
