/*
 * FadeIn and FadeOut set a target alpha and a signed speed from fadeDuration, then start Fade.
 * Fade waits fadeDelay and steps canvasGroup.alpha toward the target before raising onFadeIn or
 * onFadeOut. Unscaled time is used throughout, so fades still run while timeScale is 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class FadeCanvasGroup : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private float fadeDelay;
    [SerializeField] private float fadeDuration = 1f;
    [SerializeField] private UnityEvent onFadeIn = new UnityEvent();
    [SerializeField] private UnityEvent onFadeOut = new UnityEvent();

    private float currentDelay;

    /// <summary>
    /// A running Fade reads this on every frame, so a later FadeIn or FadeOut call also changes the
    /// direction of a fade already in progress.
    /// </summary>
    private float fadeSpeed = 1f;
    private float fadeLimit = 1f;

    public void FadeIn()
    {
        // A zero duration returns before anything starts, so no event fires.
        if (Mathf.Approximately(0, fadeDuration)) return;
        fadeLimit = 1f;
        // Duration 2 gives 0.5 alpha per second, about two seconds from 0 to 1.
        fadeSpeed = 1f / fadeDuration;
        StartCoroutine(Fade());
    }

    public void FadeOut()
    {
        if (Mathf.Approximately(0, fadeDuration)) return;
        fadeLimit = 0f;
        fadeSpeed = -1f / fadeDuration;
        StartCoroutine(Fade());
    }

    private IEnumerator Fade()
    {
        if (Mathf.Approximately(0, fadeSpeed)) yield break;
        currentDelay = 0;
        while (currentDelay < fadeDelay)
        {
            currentDelay += Time.unscaledDeltaTime;
            yield return null;
        }
        while ((fadeSpeed > 0 && canvasGroup.alpha < fadeLimit) || (fadeSpeed < 0 && canvasGroup.alpha > fadeLimit))
        {
            canvasGroup.alpha += fadeSpeed * Time.unscaledDeltaTime;
            yield return null;
        }
        if (fadeSpeed < 0) onFadeOut.Invoke();
        if (fadeSpeed > 0) onFadeIn.Invoke();
    }
}
