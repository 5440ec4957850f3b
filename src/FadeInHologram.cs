/*
 * Lerps the renderer's _Color from startColour to endColor over duration seconds on Start; FadeOut
 * runs the same lerp in reverse.
 */
using System.Collections;
using UnityEngine;

public class FadeInHologram : MonoBehaviour
{

    public Color startColour;
    public Color endColor;
    Color tempColor;
    public float duration = 1;
    public Material tempMat;
    // Use this for initialization
    void Start()
    {
        // Renderer.material returns this renderer's own instance, so other objects sharing the
        // material are unaffected.
        tempMat = gameObject.GetComponent<Renderer>().material;
        StartCoroutine(LerpColor(startColour, endColor));
    }

    private IEnumerator LerpColor(Color _startColor, Color _endColor)
    {
        float progress = 0;
        while (progress < duration)
        {
            // With duration 2, progress 0.5 gives a colour a quarter of the way along.
            tempColor = Color.Lerp(_startColor, _endColor, progress / duration);
            tempMat.SetColor("_Color", tempColor);
            progress += Time.deltaTime;
            yield return null;
        }
    }

    public void FadeOut()
    {
        StartCoroutine(LerpColor(endColor, startColour));
    }

}
