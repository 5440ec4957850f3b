/*
 * Paints every image in the list with either the default or the highlight colour, starting with
 * the default in Start; each call recolours all images at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetButtonImagesColours : MonoBehaviour
{
    public List<Image> images;
    public Color defaultColor;
    public Color highlightColor;

    void Start()
    {
        RevertImagesColor();
    }

    public void HighlightImagesColor()
    {
        SetColor(highlightColor);
    }

    public void RevertImagesColor()
    {
        SetColor(defaultColor);
    }

    private void SetColor(Color _color)
    {
        for (int i = 0; i < images.Count; i++)
        {
            images[i].color = _color;
        }
    }
}
