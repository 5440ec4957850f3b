/*
 * Lerps the colour of every Image in images between startColour and endColor over duration
 * seconds. FadeIn runs it forward, also at Start if fadeInAtStart is set, and FadeOut runs it
 * backward. SetToAlpha instead makes each image fully transparent while keeping its RGB.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeInOutImages : MonoBehaviour
{

    public Color startColour;
    public Color endColor;
    Color tempColor;
    public float duration = 1;

    public bool fadeInAtStart;
    // Use this for initialization
    void Start()
    {
        if (fadeInAtStart)
        {
            FadeIn();
        }
    }

    private IEnumerator LerpColor(Color _startColor, Color _endColor)
    {
        float progress = 0;
        while (progress < duration)
        {
            tempColor = Color.Lerp(_startColor, _endColor, progress / duration);
            // Every image gets the same colour each frame, overwriting whatever colour it had.
            for (int i = 0; i < images.Count; i++)
            {
                images[i].color = tempColor;
            }
            // Progress is counted in seconds and divided by duration above, so a duration of 0
            // skips the loop entirely.
            progress += Time.deltaTime;
            yield return null;
        }
    }

    public void FadeOut()
    {
        StartCoroutine(LerpColor(endColor, startColour));
    }

    public void FadeIn()
    {
        StartCoroutine(LerpColor(startColour, endColor));
    }

    public void SetToAlpha()
    {
        for (int i = 0; i < images.Count; i++)
        {
            images[i].color = new Color(images[i].color.r, images[i].color.g, images[i].color.b, 0);
        }
    }

    public List<Image> images = new List<Image>();
}
