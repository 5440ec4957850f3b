/*
 * Changes material properties of a TextMeshPro label for glow, hold and release. It works with two
 * colours taken from the face colour in Start: a default that uses defaultAlphaValue as its alpha,
 * and a highlighted copy at full alpha.
 */
using UnityEngine;
using TMPro;

public class TextEffectsForButtonEvents : MonoBehaviour
{
    public TextMeshProUGUI textMeshPro;
    private Color defaultColor;
    private Color highlightedColor;
    public bool useColorForPressed;
    public Color pressedColor;
    public float defaultAlphaValue = 1;

    void Start()
    {
        // Reading fontMaterial gives this label its own material instance, so these edits affect
        // this label only.
        defaultColor = textMeshPro.fontMaterial.GetColor("_FaceColor");
        defaultColor.a = defaultAlphaValue;

        highlightedColor = defaultColor;
        highlightedColor.a = 1;

        TurnOffGlow();
    }

    public void TurnOnGlow()
    {
        textMeshPro.fontMaterial.SetFloat("_GlowPower", 0.4f);
        textMeshPro.fontMaterial.SetColor("_FaceColor", highlightedColor);
    }

    public void TurnOffGlow()
    {
        textMeshPro.fontMaterial.SetFloat("_GlowPower", 0);
        textMeshPro.fontMaterial.SetColor("_FaceColor", defaultColor);
    }


    public void ButtonHoldDown()
    {
        textMeshPro.fontMaterial.SetFloat("_BevelClamp", 1);
        textMeshPro.fontMaterial.SetFloat("_Diffuse", 1);

        // Without this flag the face colour stays as it was; only the bevel and diffuse values
        // change.
        if (useColorForPressed == true)
        {
        textMeshPro.fontMaterial.SetColor("_FaceColor", pressedColor);
        }
    }

    public void ButtonRelease()
    {
        textMeshPro.fontMaterial.SetFloat("_BevelClamp", 0);
        textMeshPro.fontMaterial.SetFloat("_Diffuse", 0.1f);
        // Release always sets the highlighted colour, whatever colour was showing before the
        // press.
        textMeshPro.fontMaterial.SetColor("_FaceColor", highlightedColor);
    }
}
