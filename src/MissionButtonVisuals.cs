/*
 * Drives how a mission button's mesh and label look in response to pointer events. Hover raises
 * the mesh alpha and lights up the font, selection holds an enlarged scale, and an optional pulse
 * cycles the mesh colour between two colours. Update runs the pulse, then eases the mesh scale
 * toward a target built from the pulse, hover and selection flags. Clicks go through the shared
 * MissionButtons to deselect the other buttons, and a click on an unselected button is passed on
 * to the sibling MissionButton.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class MissionButtonVisuals : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler
{
    // Values
    [SerializeField] private MeshRenderer meshRend;
    /// <summary>
    /// The alpha restored when the pointer leaves; it is re-read whenever a new material is
    /// assigned.
    /// </summary>
    private float originalAlpha;
    [SerializeField] private float hoverHighlightMultiplier = 1.2f;
    [SerializeField] private float scaleSpeed = 10f;
    [SerializeField] private float scaleValue = 1.1f;
    [SerializeField] TextMeshProUGUI buttonText;
    public bool pulse;
    [SerializeField] private float pulseSpeed = 10f;
    [SerializeField] private Color pulseColorA = Color.yellow;
    [SerializeField] private Color pulseColorB = Color.blue;
    [SerializeField] private Color currentPulseColor = Color.clear;
    
    private Vector3 originalMeshScale;
    private Color originalColour;
    private Color originalFontColor;
    private Color highlightFontColour;
    private bool isSelected = false;
    private bool isHovered = false;
    private MissionButtons missionButtons;
    private MissionButton mb;
    /// <summary>
    /// Climbs from 0 past 1 on each colour sweep; reversePulse flips at each wrap to swap the lerp
    /// direction.
    /// </summary>
    private float pulseTime = 0f;
    private bool reversePulse = false;

    // Properties
    public MissionButtons MissionButtons
    {
        set
        {
            missionButtons = value;
        }
    }
    public bool IsHovered
    {
        get
        {
            return isHovered;
        }
    }

    // Methods
    private void Awake()
    {
        if (buttonText == null)
        {
            // Falls back to the first text found among the children when none is set in the
            // Inspector.
            buttonText = GetComponentInChildren<TextMeshProUGUI>();
        }

        // Without a mesh renderer, setup stops here, and mb and the cached colours and scale are
        // left unset.
        if (!meshRend)
            return;

        mb = GetComponent<MissionButton>();

        originalColour = meshRend.material.color;
        originalAlpha = meshRend.material.color.a;
        originalFontColor = buttonText.fontMaterial.GetColor("_FaceColor");
        // The highlight font colour is the original face colour made fully opaque.
        highlightFontColour = originalFontColor;
        highlightFontColour.a = 1f;
        originalMeshScale = meshRend.transform.localScale;
    }
    public void AssignButtonMaterial(Material _mat)
    {
        if (!meshRend)
            return;

        meshRend.material = _mat;
        // Re-caches alpha and colour so that leaving the button restores the new material's values
        // instead of the old one's.
        originalAlpha = meshRend.material.color.a;
        originalColour = meshRend.material.color;
    }
    public void AssignButtonFont(TMP_FontAsset _newFont)
    {
        if (!buttonText || !_newFont)
            return;
            
        buttonText.font = _newFont;
        originalFontColor = buttonText.fontMaterial.GetColor("_FaceColor");
        highlightFontColour = originalFontColor;
        highlightFontColour.a = 1f;
    }
    public void Deselect()
    {
        // While the pointer is still over the button, the hover highlight stays; the scale snaps
        // back only if the button was selected.
        if (!isHovered)
        {
            RevertRendererColour();
        }
        if (isSelected)
        {
            ResetButtonScale();
        }

        isSelected = false;
    }
    private void Update()
    {
        PulseButton();
        ScaleButton();
    }
    public void OnPointerEnter(PointerEventData _data)
    {
        isHovered = true;

        if (!isSelected)
            HighlightButton();
    }
    public void OnPointerExit(PointerEventData _data)
    {
        isHovered = false;

        if (!isSelected)
        {
            RevertRendererColour();
            ResetButtonScale();
        }
    }
    public void OnPointerClick(PointerEventData _data)
    {
        // Resets bevel properties
        buttonText.fontMaterial.SetFloat("_BevelClamp", 0f);
        buttonText.fontMaterial.SetFloat("_Diffuse", 0.1f);

        // Clicking a button that is already selected deselects all buttons and closes the mission
        // window instead of opening it again.
        if (isSelected)
        {
            if (missionButtons)
            {
                missionButtons.DeselectButtons();
                missionButtons.OnMissionWindowClose();
            }

            return;
        }

        if (missionButtons)
        {
            missionButtons.DeselectButtons();
        }
        // isSelected is false here, so the button ends up selected; this runs after
        // DeselectButtons, so that call cannot clear it.
        isSelected = !isSelected;

        if (mb)
        {
            mb.OnButtonClick();
        }
    }
    public void OnPointerDown(PointerEventData _data)
    {
        // Press effect; OnPointerClick sets these back to 0 and 0.1.
        buttonText.fontMaterial.SetFloat("_BevelClamp", 1f);
        buttonText.fontMaterial.SetFloat("_Diffuse", 1f);
    }
    private void PulseButton()
    {
        if (!pulse)
            return;

        // Pulse
        if (reversePulse)
        {
            // With pulseSpeed 10, each colour sweep takes about 0.1 s before pulseTime wraps to 0
            // and the direction flips.
            currentPulseColor = Color.Lerp(pulseColorA, pulseColorB, pulseTime);
        }
        else
        {
            currentPulseColor = Color.Lerp(pulseColorB, pulseColorA, pulseTime);
        }

        if (isHovered || isSelected)
        {
            // Hover or selection raises the pulse alpha by half, so an alpha of 0.6 becomes 0.9.
            currentPulseColor.a *= 1.5f;
        }

        meshRend.material.color = currentPulseColor;
        pulseTime += Time.deltaTime * pulseSpeed;

        if (pulseTime > 1)
        {
            pulseTime = 0f;
            reversePulse = !reversePulse;
        }
    }
    private void HighlightButton()
    {
        if (!meshRend)
            return;

        float alpha;
        // Scales the current alpha rather than the original, clamped to 1: 0.5 times the default
        // 1.2 gives 0.6.
        alpha =Mathf.Clamp(meshRend.material.color.a * hoverHighlightMultiplier, 0f, 1f);

        Color col;
        col = new Color(meshRend.material.color.r, meshRend.material.color.g, meshRend.material.color.b, alpha);
        meshRend.material.color = col;

        buttonText.fontMaterial.SetFloat("_GlowPower", 0.4f);
        buttonText.fontMaterial.SetColor("_FaceColor", highlightFontColour);
    }
    private void RevertRendererColour()
    {
        if (!meshRend)
            return;

        // Only the alpha is restored; RGB keeps its current value, such as a pulse colour.
        meshRend.material.color = new Color(meshRend.material.color.r, meshRend.material.color.g, meshRend.material.color.b, originalAlpha);

        buttonText.fontMaterial.SetFloat("_GlowPower", 0f);
        buttonText.fontMaterial.SetColor("_FaceColor", originalFontColor);
    }
    private void ScaleButton()
    {
        // Later branches override earlier ones. A pulse alone gives a scale from 1 to 1.08 at the
        // slow rate of 0.22. Hover or selection sets scaleValue (1.1 by default), plus 0.04 when
        // pulsing, at scaleSpeed.
        Vector3 originalScale = originalMeshScale;
        float newScale = 1f;
        float pulseAmount = 0.08f;

        // Default
        float scaleModifier = scaleSpeed;

        float scalar = 0f;
        if (pulse)
        {
            // The scale peaks when the colour reaches pulseColorB and is smallest at pulseColorA:
            // the scalar falls from 1 to 0 on a forward sweep and rises on a reverse one.
            scalar = Mathf.Clamp01(!reversePulse ? (1 - pulseTime) : pulseTime);
            scalar = Mathf.Lerp(0f, pulseAmount, scalar);
            newScale += scalar;
            scaleModifier = 0.22f;
        }

        // Highlight
        if (isHovered)
        {
            newScale = scaleValue;
            scaleModifier = scaleSpeed;
        }

        // Highlight + Pulse
        if (isHovered && pulse) 
        {
            newScale += pulseAmount * 0.5f;
            scaleModifier = scaleSpeed;
        }

        // Select
        if (isSelected)
        {
            newScale = scaleValue;
            scaleModifier = scaleSpeed;
        }

        // Select + Pulse
        if (isSelected && pulse) 
        {
            newScale += pulseAmount * 0.5f;
            scaleModifier = scaleSpeed;
        }

        // Moves at most deltaTime × scaleModifier per frame, so at scaleSpeed 10 and 60 fps each
        // step is about 0.17.
        meshRend.transform.localScale = Vector3.MoveTowards(meshRend.transform.localScale, originalScale * newScale, Time.deltaTime * scaleModifier);
    }
    private void ResetButtonScale()
    {
        // Restarts the pulse cycle and snaps to the enlarged scale; ScaleButton then eases toward
        // the target for the current flags.
        pulseTime = 0f;
        reversePulse = false;

        meshRend.transform.localScale = originalMeshScale * scaleValue;
    }
}
