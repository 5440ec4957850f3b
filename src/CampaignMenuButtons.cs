/*
 * Gives a menu button its hover and press look by changing text alpha, fill colour and scale from
 * pointer events. Press and release are also passed on to a TextEffectsForButtonEvents on the same
 * object when one is present. Two flags, hovered and clicked, decide which look is restored: a
 * press keeps its look while the pointer leaves, and release falls back to the hover or the
 * default look depending on where the pointer is.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CampaignMenuButtons : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private TextMeshProUGUI buttonText;
    [SerializeField] private Image fillImage;
    [SerializeField] private float normalAlpha = 0.8f;
    [SerializeField] private float highlightedAlpha = 1f;
    [SerializeField] private Vector3 hoverScale = Vector3.one;
    [SerializeField] private Color fillDefaultColour = Color.clear;
    [SerializeField] private Color fillHoverColour = Color.clear;
    [SerializeField] private Color fillClickColour = Color.clear;
    private bool isClicked;
    private bool isHovered;
    private TextEffectsForButtonEvents tefbe;
    private Vector3 defaultScale;

    private void Awake()
    {
        // Captured in Awake, before Start or OnEnable call OnPointerExit, so the scale restored
        // later is the one set in the scene.
        defaultScale = transform.localScale;
    }

    void Start()
    {
        tefbe = GetComponent<TextEffectsForButtonEvents>();
        OnPointerExit(null);
    }

    void OnEnable()
    {
        isClicked = false;
        isHovered = false;
        // Clearing both flags first lets OnPointerExit apply the full default look when the button
        // is re-enabled.
        OnPointerExit(null);
    }

    public void OnPointerEnter(PointerEventData _data)
    {
        isHovered = true;

        if (buttonText)
        {
            buttonText.alpha = highlightedAlpha;
        }
       
        // While the button is pressed the fill keeps the click colour, but the text alpha and
        // scale still change.
        if (!isClicked && fillImage)
        {
            fillImage.color = fillHoverColour;
        }

        transform.localScale = hoverScale;
    }

    public void OnPointerExit(PointerEventData _data)
    {
        isHovered = false;

        // Leaving while pressed changes nothing here; OnPointerUp then restores the default look
        // because isHovered is false.
        if (!isClicked)
        {
            if (buttonText)
            {
                buttonText.alpha = normalAlpha;
            }

            if (fillImage)
            {
                fillImage.color = fillDefaultColour;
            }

            transform.localScale = defaultScale;
        }
    }

    public void OnPointerUp(PointerEventData _data)
    {
        isClicked = false;
        if (fillImage)
        {
            fillImage.color = !isHovered ? fillDefaultColour : fillHoverColour;
        }

        if (!isHovered)
        {
            if (buttonText)
            {
                buttonText.alpha = normalAlpha;
            }

            transform.localScale = defaultScale;
        }

        if (tefbe)
        {
            tefbe.ButtonRelease();
        }
    }

    public void OnPointerDown(PointerEventData _data) 
    {
        isClicked = true;

        if(fillImage)
        {
            fillImage.color = fillClickColour;
        }

        if (buttonText)
        {
            buttonText.alpha = highlightedAlpha;
        }

        if(tefbe)
        {
            tefbe.ButtonHoldDown();
        }
    }
}
