/*
 * Builds a tooltip box from a tooltip's tagged text, places it beside a target rect or at the
 * mouse, and fades it through a CanvasGroup. AddTooltip clears the previous box and lets
 * CreateTooltip pick either a prefab template or an automatically nested layout. It then forces a
 * layout rebuild so the box has its final size, shifts the box by half sizes scaled by
 * OffsetMultiplier, and, when enabled, mirrors it back on screen through ApplyOffset and
 * ScreenTest. HideTooltip only drops the current tooltip; LateUpdate then fades the box out, and
 * the next AddTooltip destroys it. Awake sets the static Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Solnelix;

public class Tooltips : MonoBehaviour 
{
    public float delay = 1f;
    /// <summary>
    /// Seconds for a full fade in or out; 0 makes the change instant.
    /// </summary>
    public float fadeInTime;
    public float fadeOutTime;

    public GameObject tooltipPrefab;
    public GameObject tooltipTextBoxPrefab;

	[SerializeField]
	private List<TooltipTemplate> templates = new List<TooltipTemplate>();
    public List<TooltipFont> fonts = new List<TooltipFont>();

    /// <summary>
    /// HideTooltip clears tooltip, while cachedTooltip keeps the last one shown. Together they let
    /// LateUpdate tell fading in from fading out, and stay idle before any tooltip has appeared.
    /// </summary>
    private Tooltip tooltip;
    private Tooltip cachedTooltip;
    private RectTransform connectedRect;

    private CanvasGroup canvasGroup;
    private Canvas canvas;

    private string translatedName;

    private static Tooltips instance;

    public float Alpha
    {
        get { return canvasGroup.alpha; }
        set { canvasGroup.alpha = value; }
    }
    public static Tooltips Instance
    {
        get { return instance; }
    }
    public Tooltip Current
    {
        get { return tooltip; }
    }

    public static string TooltipBreak
    {
        // A fixed underscore rule followed by a blank line, for separating sections inside tooltip
        // text.
        get{ return "______________________________\n\n"; }
    }

    private RectTransform CreateTooltip(string _text)
    {
        // Children are detached before Destroy because Destroy only takes effect at the end of the
        // frame. Without this, the old box would still be found by the GetComponentsInChildren and
        // layout calls that follow in AddTooltip.
        foreach (Transform t in transform)
        {
            t.SetParent(null);
            Destroy(t.gameObject);
        }

        // The code treats a non-null tag as one starting at the beginning of the text. A template
        // tag whose template can't be built falls back to the automatic layout.
        RichTextTag tag = _text.GetRichText();

        // Try template tooltips first.
        if (tag != null && tag.key == "template")
        {
            RectTransform template = CreateTemplateTooltip(_text);
            if (template != null)
            {
                return template;
            }
        }

        return CreateAutoTooltip(_text);
    }

    private RectTransform CreateTemplateTooltip(string _text)
    {
        RichTextTag tag = _text.GetRichText();

        // Make sure the first tag is a template.
        if (tag == null)
        {
            return null;
        }
        if (tag.key != "template")
        {
            return null;
        }

        // Look up which template we are trying to use.
        TooltipTemplate tooltipTemplate = templates.Find(x => x.name == tag.value);
        // Entries are matched by name to the tag value, so <template=Item> uses the entry named
        // Item. A missing entry, or one with no template object, returns null.
        if (tooltipTemplate == null)
        {
            return null;
        }
        if (tooltipTemplate.template == null)
        {
            return null;
        }

        // Instantiate the template so we have all the objects.
        RectTransform rect = Instantiate(tooltipTemplate.template).GetComponent<RectTransform>();
        if (rect == null)
        {
            return null;
        }
        rect.Reset(transform);

        // Find all the TextMeshProUGUI components.
        List<TextMeshProUGUI> textmeshes = new List<TextMeshProUGUI>(rect.GetComponentsInChildren<TextMeshProUGUI>());
        List<Transform> children = new List<Transform>(rect.GetComponentsInChildren<Transform>(true));

        // Remove all text from them.
        HashSet<TextMeshProUGUI> usedMeshes = new HashSet<TextMeshProUGUI>();

        TextMeshProUGUI current = null;

        // Walks the text one character at a time. A known tag is skipped whole, and any other
        // character, including those of tags not handled here, is appended to the current text
        // box. Text before the first <tooltip=...> is dropped because no box is selected yet.
        for (int i = 0; i < _text.Length; i++)
        {
            bool escape = false;
            string inString = _text.Substring(i);
            tag = inString.GetRichText();
            if (tag != null)
            {
                // Skip this tag we already know what this is.
                if (tag.key == "template"
                || tag.key == "/template")
                {
                    escape = true;
                }
                // <tooltip=...>
                // Use this object for this text.
                else if (tag.key == "tooltip")
                {
                    escape = true;
                    string searchStr = "tooltip:" + tag.value;

                    // A box is found by the name tooltip: plus the tag value, so
                    // <tooltip=body>Sharp</tooltip> writes Sharp into the object named
                    // tooltip:body. If none is found, the previous box stays selected.
                    TextMeshProUGUI searchMesh = textmeshes.Find(x => x.name == searchStr);

                    if (searchMesh == null)
                    {
                        print("Looked for textbox named: " + searchStr + " but did not find one :(");
                    }

                    if (searchMesh != null)
                    {
                        // A box loses its template text only the first time it is selected, so
                        // several sections aimed at the same box append to each other.
                        if (!usedMeshes.Contains(searchMesh))
                        {
                            usedMeshes.Add(searchMesh);
                            searchMesh.text = string.Empty;
                        }
                        
                        current = searchMesh;
                    }
                }
                // <enable=...>
                // Enables a child object by name.
                else if (tag.key == "enable")
                {
                    escape = true;
                    Transform searchEnable = children.Find(x => x.name == tag.value);
                    if (searchEnable != null)
                    {
                        searchEnable.gameObject.SetActive(true);
                    }
                }
                // End tag for tooltip.
                else if (tag.key == "/tooltip")
                {
                    escape = true;
                }
                else if (tag.key == "/enable")
                {
                    escape = true;
                }
            }

            if (escape)
            {
                // Jumps to the tag's last character; the loop's increment then moves past it.
                i += tag.length - 1;
            }
            else if (current != null)
            {
                current.text += _text[i];
            }
        }

        return rect;
    }

    private RectTransform CreateAutoTooltip(string _text)
    {
        // First instantiate our default prefab.
        RectTransform prefabRect = Instantiate(tooltipPrefab).GetComponent<RectTransform>();
        prefabRect.transform.Reset(transform);

        // Wraps the whole text, and each font section, in invisible text boxes. For example,
        // "A<font=x>B</font>C" becomes
        // "<textbox=false>A<textbox=false><font=x>B</font></textbox>C</textbox>", so the font
        // change stays inside the inner box.
        _text = "<textbox=false>" + _text + "</textbox>";
        _text = _text.Replace("<font=", "<textbox=false><font=");
        _text = _text.Replace("</font>", "</font></textbox>");

        RectTransform parentTextBoxRect = prefabRect;

        // Loop through all the text.
        for (int i = 0; i < _text.Length; i++)
        {
            string inString = _text.Substring(i);
            RichTextTag tag = inString.GetRichText();
            bool escape = false;
            if (tag != null)
            {
                // <font=...>
                // Change the font to the fonts registered inside the tooltip.
                if (tag.key == "font"
                || tag.key == "/font")
                {
                    // The font is applied to every text object under the current box, nested boxes
                    // included. A value with no registered font changes nothing.
                    TooltipFont font = fonts.Find(x => x.fontName == tag.value);
                    if (font != null && font.font != null)
                    {
                        TextMeshProUGUI[] textMeshes = parentTextBoxRect.GetComponentsInChildren<TextMeshProUGUI>(true);
                        foreach (TextMeshProUGUI txt in textMeshes)
                        {
                            txt.font = font.font;
                        }
                    }

                    escape = true;
                }
                // <textbox=...>
                // Change which text box we are writing to by instantiating a new text box.
                else if (tag.key == "textbox" 
                      || tag.key == "/textbox")
                {
                    RectTransform useParent = parentTextBoxRect;
                    if (tag.key == "/textbox")
                    {
                        // A closing tag opens a fresh box two transform levels above the current
                        // one, so the text after it continues outside the closed box. Reaching the
                        // prefab's own parent means the outermost wrapper has closed, and parsing
                        // stops.
                        useParent = parentTextBoxRect.parent.parent as RectTransform;
                        if (useParent == prefabRect.parent)
                        {
                            break;
                        }
                    }
                    
                    RectTransform textBoxRect = Instantiate(tooltipTextBoxPrefab).GetComponent<RectTransform>();
                    textBoxRect.transform.Reset(useParent);
                    textBoxRect.transform.localPosition = Vector3.back * 0.001f;

                    TextMeshProUGUI[] textMeshes = textBoxRect.GetComponentsInChildren<TextMeshProUGUI>(true);
                    foreach (TextMeshProUGUI txt in textMeshes)
                    {
                        txt.text = string.Empty;
                    }

                    // <textbox=false>
                    // Disable the textures and margins on this box so its invisible.
                    if (tag.value == "false"
                    || useParent == prefabRect)
                    {
                        // Boxes placed straight under the prefab are made invisible whatever the
                        // tag value says.
                        Image[] images = textBoxRect.GetComponentsInChildren<Image>(true);
                        foreach (Image img in images)
                        {
                            img.enabled = false;
                        }

                        TextMeshProUGUI[] meshes = textBoxRect.GetComponentsInChildren<TextMeshProUGUI>(true);
                        foreach (TextMeshProUGUI mesh in meshes)
                        {
                            mesh.margin = Vector4.zero;
                        }
                    }

                    parentTextBoxRect = textBoxRect;

                    escape = true;
                }
                // <pheight=...>
                // Set the preferred height of the textbox.
                else if (tag.key == "pheight"
                      || tag.key == "/pheight")
                {
                    TextMeshProUGUI[] textMeshes = parentTextBoxRect.GetComponentsInChildren<TextMeshProUGUI>(true);
                    foreach (TextMeshProUGUI txt in textMeshes)
                    {
                        int height = 0;
                        // A value that doesn't parse as an integer leaves heights unchanged; the
                        // closing tag goes through the same parse.
                        if (int.TryParse(tag.value, out height))
                        {
                            LayoutElement element = txt.GetComponent<LayoutElement>();
                            if (element != null)
                            {
                                element.preferredHeight = height;
                            }
                        }
                    }

                    escape = true;
                }
            }

            if (escape)
            {
                i += tag.length - 1;
            }
            else if (parentTextBoxRect != null)
            {
                // Plain characters go to the first text object found under the current box,
                // inactive ones included in the search.
                TextMeshProUGUI mesh = parentTextBoxRect.GetComponentInChildren<TextMeshProUGUI>(true);
                if (mesh != null)
                {
                    mesh.text += _text[i];
                }
            }
        }

        // Try and see if we have any empty boxes.
        {
            string[] lines = _text.Split('\n');

            TextMeshProUGUI[] textMeshes = prefabRect.GetComponentsInChildren<TextMeshProUGUI>(true);
            foreach (TextMeshProUGUI mesh in textMeshes)
            {
                // A text object left blank is hidden, and then its childless siblings are hidden
                // too. If the parent box has nothing active left, its top and bottom padding is
                // removed so the empty box takes no vertical space.
                if (mesh.text.IsBlank("\r\n"))
                {
                    mesh.gameObject.SetActive(false);
                    mesh.enabled = false;

                    Transform parentTextbox = mesh.transform.parent;
                    foreach (Transform child in parentTextbox)
                    {
                        if (child.childCount == 0)
                        {
                            child.gameObject.SetActive(false);
                        }
                    }

                    bool hasAnyActiveChildren = false;
                    foreach (Transform child in parentTextbox)
                    {
                        if (child.gameObject.activeSelf)
                        {
                            hasAnyActiveChildren = true;
                            break;
                        }
                    }
                    
                    if (!hasAnyActiveChildren)
                    {
                        VerticalLayoutGroup vlg = parentTextbox.GetComponent<VerticalLayoutGroup>();
                        if (vlg != null)
                        {
                            vlg.padding = new RectOffset(vlg.padding.left, vlg.padding.right, 0, 0);
                        }
                    }
                }
            }

            return prefabRect;
        }
    }

    private void Awake()
    {
        instance = this;

        // The CanvasGroup must sit on this same object, because Alpha reads and writes it
        // directly.
        canvas = GetComponentInParent<Canvas>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void AddTooltip(Tooltip _tooltip, RectTransform _connectedRect = null)
    {
        // A null tooltip is ignored and leaves the current one untouched.
        if (_tooltip == null)
        {
            return;
        }

        tooltip = _tooltip;
        cachedTooltip = _tooltip;
        connectedRect = _connectedRect;

        translatedName = LocaliseUtil.GetTerm(cachedTooltip.tooltip, false);

        RectTransform tooltipBox = CreateTooltip(_tooltip.Text);
        if (tooltipBox == null)
        {
            // We failed to make the tooltip, just bail.
            return;
        }

        // The box starts transparent and LateUpdate fades it in. Every RectTransform, inactive
        // ones included, is rebuilt before placement; otherwise layout groups would size the new
        // box later in the frame and sizeDelta would still be stale here.
        canvasGroup.alpha = 0f;

        RectTransform[] rects = GetComponentsInChildren<RectTransform>(true);
        foreach (RectTransform r in rects)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(r);
        }
        Canvas.ForceUpdateCanvases();

        Vector2 offsetMultiplyer = OffsetMultiplier(tooltip.Location);

        // Half sizes scaled by the multiplier move the box's center past the target's edge. For a
        // 200x100 box at TopLeft, the multiplier (-1, 1) gives (-100, 50), and a 40x40 target adds
        // (-20, 20).
        Vector2 tooltipBoxOffset = 0.5f * tooltipBox.sizeDelta;
        tooltipBoxOffset.x = tooltipBoxOffset.x * offsetMultiplyer.x;
        tooltipBoxOffset.y = tooltipBoxOffset.y * offsetMultiplyer.y;

        if (connectedRect != null)
        {
            Vector2 targetOffset = (0.5f) * connectedRect.sizeDelta;
            targetOffset.x = targetOffset.x * offsetMultiplyer.x;
            targetOffset.y = targetOffset.y * offsetMultiplyer.y;

            tooltipBox.transform.position = connectedRect.position;
            Debug.DrawRay(tooltipBox.transform.position, Vector3.up, Color.yellow, 3f);
            // ApplyOffset only adds the two offsets together, so their order in this call doesn't
            // change the result.
            ApplyOffset(tooltipBox, targetOffset, tooltipBoxOffset, tooltip.Offset, _tooltip.ScreenResolverEnabled);
        }
        else
        {
            Vector3 pos = Vector3.zero;

            // Without a target the box goes to the mouse, converted to a point on this object's
            // rect with a null camera. Its local z is then reset to 0.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), (Vector2)Input.mousePosition, null, out pos);

            tooltipBox.position = pos;
            tooltipBox.localPosition = new Vector3(tooltipBox.localPosition.x, tooltipBox.localPosition.y, 0f);
            ApplyOffset(tooltipBox, Vector2.zero, tooltipBoxOffset, tooltip.Offset, _tooltip.ScreenResolverEnabled);
        }

        // The cast truncates toward zero, so a local position of (12.7, -3.6) becomes (12, -3).
        tooltipBox.localPosition = new Vector3((int)tooltipBox.localPosition.x, (int)tooltipBox.localPosition.y, 0f);
    }

    public void ScreenTest(RectTransform _tooltipBox, Vector2 _totalOffset)
    {
        Vector2 anchoredPosition = _tooltipBox.anchoredPosition;

        Vector2 sizeDelta = (_tooltipBox.sizeDelta * 0.5f);
        
        Vector3[] corners = new Vector3[4];
        // World corners are compared directly with Screen.width and Screen.height, so the test
        // holds when world units equal screen pixels, as on a screen space overlay canvas.
        _tooltipBox.GetWorldCorners(corners);

        bool overflowX = false;
        bool overflowY = false;

        foreach (Vector3 v in corners)
        {
            Vector2 pos = new Vector2(v.x, v.y);

            // If we are getting overflow checks.
            if (!overflowX)
            {
                // The first corner outside the screen on an axis moves the box back by twice the
                // total offset on that axis, mirroring it to the other side of its anchor. For a
                // total x offset of 120 that is 240 units left. Each axis flips at most once, and
                // a corner exactly at the width or height counts as outside.
                if (pos.x < 0f || pos.x >= Screen.width)
                {
                    overflowX = true;
                    anchoredPosition.x = anchoredPosition.x - (_totalOffset.x * 2f);
                }
            }
            if (!overflowY)
            {
                if (pos.y < 0f || pos.y >= Screen.height)
                {
                    overflowY = true;
                    // Invert the Y
                    anchoredPosition.y = anchoredPosition.y - (_totalOffset.y * 2f);
                }
            }
        }

        _tooltipBox.anchoredPosition = anchoredPosition;
    }

    public Vector2 OffsetMultiplier(TooltipLocation _offset)
    {
        // Any location without a case keeps (1, 1), which places the box up and to the right. A -1
        // flips an axis and a 0 centers the box on it.
        Vector2 multiply = Vector2.one;
        switch (_offset)
        {
            case (TooltipLocation.TopLeft):
                {
                    multiply.x = multiply.x * -1;
                    break;
                }
            case (TooltipLocation.TopMiddle):
                {
                    multiply.x = 0f;
                    break;
                }
            case (TooltipLocation.MiddleRight):
                {
                    multiply.y = 0f;
                    break;
                }
            case (TooltipLocation.BottomRight):
                {
                    multiply.y = multiply.y * -1;
                    break;
                }
            case (TooltipLocation.BottomMiddle):
                {
                    multiply.x = 0;
                    multiply.y = multiply.y * -1;
                    break;
                }
            case (TooltipLocation.BottomLeft):
                {
                    multiply.x = multiply.x * -1;
                    multiply.y = multiply.y * -1;
                    break;
                }
            case (TooltipLocation.MiddleLeft):
                {
                    multiply.y = 0f;
                    multiply.x = multiply.x * -1;
                    break;
                }
        }
        return multiply;
    }

    public void ApplyOffset(RectTransform _tooltipBox, Vector2 _tooltipBoxOffset, Vector2 _targetOffset, Vector2 _offset, bool _screenResolverEnabled)
    {
        Vector2 totalOffset = _tooltipBoxOffset + _targetOffset + _offset;

        Debug.DrawRay(_tooltipBox.transform.position, Vector3.up * 0.1f, Color.yellow, 3f);

        _tooltipBox.localPosition = _tooltipBox.localPosition + new Vector3(totalOffset.x, totalOffset.y, 0f);

        Debug.DrawRay(_tooltipBox.transform.position, Vector3.up * 0.1f, Color.yellow, 3f);

        // The screen check runs only when the tooltip asks for it, and it mirrors by the same
        // total offset that was just applied.
        if (!_screenResolverEnabled)
        {
            return;
        }

        ScreenTest(_tooltipBox, totalOffset);
    }

    public void HideTooltip()
    {
        // Only the current tooltip is dropped. The box stays in place while LateUpdate fades it
        // out, and the next AddTooltip destroys it.
        tooltip = null;
    }

    void LateUpdate()
    {
        if (cachedTooltip == null)
        {
            return;
        }

        if (tooltip != null)
        {
            if (fadeInTime == 0f)
            {
                Alpha = 1f;
            }
            else
            {
                // Alpha changes each frame by deltaTime divided by the fade time. A fadeInTime of
                // 0.5 at 60 frames per second adds about 0.033 per frame and reaches 1 after about
                // 30 frames. The clamp at the end keeps Alpha between 0 and 1.
                Alpha = Alpha + Time.deltaTime / fadeInTime;
            }
        }
        else
        {
            // With a zero fade out time the box hides at once and the division below is skipped.
            if (Mathf.Approximately(fadeOutTime, 0f))
            {
                Alpha = 0f;
            }
            else
            {
                Alpha = Alpha - Time.deltaTime / fadeOutTime;
            }
        }

        Alpha = Mathf.Clamp01(Alpha);
    }
}

[Serializable]
public class TooltipTemplate
{
    /// <summary>
    /// Matched against the value of a &lt;template=...&gt; tag.
    /// </summary>
    public string name;
    public GameObject template;
}

[Serializable]
public class TooltipFont
{
    /// <summary>
    /// Matched against the value of a &lt;font=...&gt; tag.
    /// </summary>
    public string fontName = string.Empty;
    public TMP_FontAsset font;
}
