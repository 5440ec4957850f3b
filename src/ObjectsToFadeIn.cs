/*
 * Fades the alpha of the listed Image, Text and TextMeshProUGUI graphics. Awake records their
 * configured colors and makes them fully transparent, and Start fades them in over one second when
 * autoFadeIn is set. FadeToAlpha stops any running fade and starts a new one from the current
 * colors, changing only alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class ObjectsToFadeIn : MonoBehaviour
{
    public List<Image> images = new List<Image>();
    public List<Text> texts = new List<Text>();
    public List<TextMeshProUGUI> textsTMP = new List<TextMeshProUGUI>();

    public bool autoFadeIn = true;
    private float fadeTime = 1f;

    /// <summary>
    /// Keyed by graphic through ILayoutElement, which all three types share. Listing the same
    /// graphic twice makes Dictionary.Add throw.
    /// </summary>
    Dictionary<ILayoutElement, Color> startColors = new Dictionary<ILayoutElement, Color>();

    void Awake()
    {
        SaveColors(startColors);
        // Lerp 1 to alpha 0 leaves every graphic fully transparent before its first frame.
        SetAlpha(startColors, 1.0f, 0.0f);
    }

    // Use this for initialization
    void Start()
    {
        if (autoFadeIn)
        {
            FadeIn();
        }
    }

    public void FadeToAlpha(float _alpha, float _fadeTime)
    {
        StopAllCoroutines();
        StartCoroutine(FadeAlpha(_alpha, _fadeTime));
    }

    public void FadeIn()
    {
        FadeToAlpha(1f, fadeTime);
    }

    public void FadeOut()
    {
        FadeToAlpha(0f, fadeTime);
    }

    IEnumerator FadeAlpha(float _targetAlpha, float _fadeTime)
    {
        float t = 0;

        // A fresh snapshot per fade, so a fade interrupted halfway continues from its intermediate
        // color.
        Dictionary<ILayoutElement, Color> colors = new Dictionary<ILayoutElement, Color>();
        SaveColors(colors);

        while (t < 1f)
        {
            // t is normalised progress. At 60 fps a one-second fade takes about 60 frames, and a
            // zero _fadeTime gives infinity and ends after one pass. Color.Lerp clamps overshoot,
            // and the final SetAlpha lands exactly on the target.
            t += Time.deltaTime / _fadeTime;
            SetAlpha(colors, t, _targetAlpha);
            yield return null;
        }
        SetAlpha(colors, 1f, _targetAlpha);
    }

    void SaveColors(Dictionary<ILayoutElement, Color> _colors)
    {
        foreach (Image image in images)
        {
            _colors.Add(image, image.color);
        }

        foreach (Text text in texts)
        {
            _colors.Add(text, text.color);
        }

        foreach (TextMeshProUGUI text in textsTMP)
        {
            _colors.Add(text, text.color);
        }
    }

    /// <summary>
    /// RGB stays at the snapshot, and only alpha moves toward _alpha by _lerp.
    /// </summary>
    void SetAlpha(Dictionary<ILayoutElement, Color> _colors, float _lerp, float _alpha)
    {
        for (int i = 0; i < images.Count; i++)
        {
            Color targetColor = _colors[images[i]];
            targetColor.a = _alpha;
            images[i].color = Color.Lerp(_colors[images[i]], targetColor, _lerp);
        }
        for (int i = 0; i < texts.Count; i++)
        {
            Color targetColor = _colors[texts[i]];
            targetColor.a = _alpha;
            texts[i].color = Color.Lerp(_colors[texts[i]], targetColor, _lerp);
        }
        for (int i = 0; i < textsTMP.Count; i++)
        {
            Color targetColor = _colors[textsTMP[i]];
            targetColor.a = _alpha;
            textsTMP[i].color = Color.Lerp(_colors[textsTMP[i]], targetColor, _lerp);
        }
    }
}
