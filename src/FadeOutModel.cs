/*
 * On Start, captures the model renderer's material and its colour, and aims for the same colour
 * with zero alpha. FadeOut lerps _Color there over half a second and then calls Exile on the
 * entity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeOutModel : MonoBehaviour
{

    public Entity entity;

    public Material tempMaterial;
    public Color startColor;
    public Color endColor;
    Color tempColor;
    float duration = 0.5f;
    private void Start()
    {
        // entity has to be set before Start; otherwise tempMaterial stays as assigned in the
        // inspector.
        if (entity != null)
        {
            // The true argument lets the search include inactive children.
            tempMaterial = entity.AniConfig.ModelGO.GetComponentInChildren<Renderer>(true).material;
            startColor = tempMaterial.color;
            endColor = startColor;
            endColor.a = 0;
        }
    }


    private IEnumerator LerpColor(Color _startColor, Color _endColor)
    {
        float progress = 0;
        while (progress < duration)
        {
            tempColor = Color.Lerp(_startColor, _endColor, progress / duration);
            tempMaterial.SetColor("_Color", tempColor);
            progress += Time.deltaTime;
            yield return null;
        }
        entity.Exile();
    }
    public void FadeOut()
    {
        StartCoroutine(LerpColor(startColor, endColor));
    }
}
