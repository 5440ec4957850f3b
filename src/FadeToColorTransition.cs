/*
 * A scene transition that builds its own screen-space overlay canvas with a full-screen Image in
 * Awake, then fades that image between configurable colours. Begin sets the fade-in start colour
 * and activates the image. TransitionIn and TransitionOut are coroutines stepping on
 * Time.unscaledDeltaTime, so they advance even when timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Solnelix;

public class FadeToColorTransition : SceneTransition
{
    // ================================================================================

    public Sprite texture;

    public int sortingOrder;

    public bool raycastTarget;

    public float fadeInTime = 1f;
    public float fadeOutTime = 1f;

    public Color fadeInStart = Color.clear;
    public Color fadeInEnd = Color.black;

    public Color fadeOutStart = Color.black;
    public Color fadeOutEnd = Color.clear;


    private Image image;

    /// <summary>
    /// False until Awake has created the image, and every other method does nothing while it is
    /// false.
    /// </summary>
    public override bool IsValid { get { return image != null; } }


    // ================================================================================

    void Awake()
    {
        //canvas
        GameObject canvasObject = new GameObject("Canvas");
        canvasObject.transform.Reset(transform);
        Canvas canvas = canvasObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // Read only in Awake, so later changes to sortingOrder do not reach the canvas.
        canvas.sortingOrder = sortingOrder;

        //image and set type
        GameObject imageObject = new GameObject();
        imageObject.transform.Reset(canvasObject.transform);
        image = imageObject.AddComponent<Image>();

        image.sprite = texture;
        // Anchors at 0 and 1 with zero offsets stretch the image over the whole canvas, and so
        // over the whole screen.
        image.rectTransform.anchorMin = Vector2.zero;
        image.rectTransform.anchorMax = Vector2.one;

        image.rectTransform.offsetMin = Vector2.zero;
        image.rectTransform.offsetMax = Vector2.zero;

        // Starts transparent, so the overlay is invisible until Begin applies fadeInStart.
        image.color = Color.clear;
        image.raycastTarget = raycastTarget;
    }

    public override void Begin()
    {
        base.Begin();

        if (IsValid)
        {
            image.color = fadeInStart;
            image.gameObject.SetActive(true);
        }
    }

    protected override IEnumerator TransitionIn()
    {
        if (!IsValid)
            yield break;

        float timer = 0f;

        // The loop exits once the colour equals fadeInEnd, which Color.Lerp's clamp of t at 1
        // ensures once timer reaches 1; with fadeInTime 1 at 60 fps, that is about 60 frames.
        while(image.color != fadeInEnd)
        {
            // Durations at or below 0.001 snap straight to the end colour rather than dividing by
            // a near-zero time.
            if (fadeInTime <= 0.001f)
            {
                image.color = fadeInEnd;
            }
            else
            {
                timer += Time.unscaledDeltaTime / fadeInTime;
                image.color = Color.Lerp(fadeInStart, fadeInEnd, timer);
            }

            yield return null;
        }
    }

    protected override IEnumerator TransitionOut()
    {
        if (!IsValid)
            yield break;

        float timer = 0f;

        // The fade-out snaps to fadeOutStart first, whatever colour the image currently has.
        image.color = fadeOutStart;

        while (image.color != fadeOutEnd)
        {
            if (fadeOutTime <= 0.001f)
            {
                image.color = fadeOutEnd;
            }
            else
            {
                timer += Time.unscaledDeltaTime / fadeOutTime;
                image.color = Color.Lerp(fadeOutStart, fadeOutEnd, timer);
            }
            
            yield return null;
        }
    }
}
