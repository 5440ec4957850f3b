/*
 * Shows this object's tooltip through the shared Tooltips instance after a hover delay and hides
 * it when the hover ends or the object is disabled. UI pointer events and IInteractable hover
 * calls both set the same hovered flag that the show routine polls. Text builds the displayed
 * string from localised text, raw text or a callback, with "%break%" replaced by a divider line.
 */
using UnityEngine;
using System.Collections;
using Solnelix;
using System;
using UnityEngine.EventSystems;
using AdvancedInspector;

[AdvancedInspector()]
public class Tooltip : MonoBehaviour, IInteractable, IPointerEnterHandler, IPointerExitHandler {
    [Inspect]
    [Multiline]
    public string tooltip = string.Empty;
    [Inspect]
    [SerializeField]
    private TooltipLocation location = TooltipLocation.TopRight;
    [Inspect]
    [SerializeField]
    private Vector2 offset = Vector2.zero;
    [Inspect]
    [SerializeField]
    private bool enableScreenResolver = true;
 
    /// <summary>
    /// When set, its result replaces both the localised and the raw tooltip text.
    /// </summary>
    public Func<string> getTooltip = null;

    private bool hovered = false;
    private GridObject gridO;

    void Awake() {
        gridO = GetComponentInParent<GridObject>();
    }

    public void OnHoverEnter() {
        hovered = true;
        if (TurnManager.Instance != null) {
            // With a TurnManager present tooltips only start during the Alien turn; without one
            // they always do.
            if (TurnManager.Instance.CurrentTurn == TurnManager.TurnType.Alien) {
                StartCoroutine(TooltipShow());
            }
        }
        else { StartCoroutine(TooltipShow()); }
    }

    public void OnHoverExit() {
        hovered = false;
    }

    public void OnPointerEnter(PointerEventData _eventData) {
        OnHoverEnter();
    }

    public void OnPointerExit(PointerEventData _eventData) {
        OnHoverExit();
    }

    void OnDisable() {
        HideTooltip();
    }

    public void OnClick() { }

    IEnumerator TooltipShow() {
        // Waits while the tile under fog of war is not visible, then starts the delay from zero.
        while (hovered && IsFogged) {
            yield return null;
        }

        float timer = 0;
        // Leaving before the delay passes ends the routine without showing anything.
        while (timer < Tooltips.Instance.delay && hovered) {
            timer += Time.deltaTime;
            yield return null;
        }

        if (hovered) {
            ShowToolip();
            while (hovered) { yield return null;  }
            HideTooltip();
        }
    }

    private void ShowToolip() {
        Tooltips.Instance.AddTooltip(this, GetComponent<RectTransform>());
    }

    private void HideTooltip() {
        // Only closes the tooltip if it is this one, so another object's tooltip is left open.
        if(Tooltips.Instance != null && Tooltips.Instance.Current == this) {
            Tooltips.Instance.HideTooltip();
        }        
    }

    public string Text {
        get {
            // Falls back to the raw text when GetTerm returns null.
            string _tooltip = LocaliseUtil.GetTerm(tooltip, false);
            if (_tooltip == null) { _tooltip = tooltip; }
            if(getTooltip != null) { _tooltip = getTooltip(); }
            _tooltip = _tooltip.Replace("%break%", LineBreak(13, 140, "#55"));
            return _tooltip;
        }
    }

    /// <summary>
    /// Builds a rich-text divider of _length dash characters inside alpha and size tags.
    /// </summary>
    public string LineBreak(int _length, int _size, string _alpha) {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("<alpha=" + _alpha + "><size=" + _size + "%>");
        for (int i = 0; i < _length; i++) { builder.Append("—"); }
        builder.Append("</size></color>");
        return builder.ToString();
    }

    private bool IsFogged {
        get {
            // With no grid object or tile the tooltip counts as unfogged; any state other than
            // Visible counts as fogged.
            if(gridO == null || gridO.tile == null) { return false; }
            return !(gridO.tile.TileFOW.FOWState == TileVisibilityState.Visible);
        }
    }

    public TooltipLocation Location {
        get { return location; }
    }

    public Vector2 Offset {
        get { return offset; }
    }

    public bool ScreenResolverEnabled {
        get { return enableScreenResolver; }
    }
}
