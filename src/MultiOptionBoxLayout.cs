/*
 * Applies a serialisable style record to a multiple-choice box. PrepareLayout stores a
 * MultiOptionBoxLayoutData, sets the blurb through LocaliseUtil, swaps in an optional font and
 * styles the fill and border images. While the component is enabled, UpdateBlurb is subscribed to
 * the localisation event, so the stored blurb key is resolved again when the language changes;
 * OnDisable unsubscribes it. Each path that touches the serialized references checks NullError
 * first, which logs a warning and stops when one of the four is unassigned.
 * MultiOptionBoxLayoutData and its nested ImageData only carry inspector-set values behind
 * read-only accessors.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A multiple choice box containing buttons and text.
/// </summary>
public class MultiOptionBoxLayout : MonoBehaviour
{
    [SerializeField]
    GameObject buttonParent;

    [SerializeField]
    TextMeshProUGUI layoutBlurb;

    [SerializeField]
    Image fillImage;

    [SerializeField]
    Image borderImage;

    // --------------------------------------------------------------------------
    public GameObject ButtonParent { get { return buttonParent; } }

    /// <summary>
    /// Null until PrepareLayout runs, so an OnEnable before then leaves the blurb text as it was
    /// authored.
    /// </summary>
    MultiOptionBoxLayoutData layoutData;
    public MultiOptionBoxLayoutData LayoutData { get { return layoutData; } private set { layoutData = value; } }

    // --------------------------------------------------------------------------
    void OnEnable()
    {
        // The blurb is refreshed straight away because the listener is removed while disabled, so
        // a language change made during that time was never heard.
        UpdateBlurb();
        LocaliseUtil.AddOnLocaliseEvent(UpdateBlurb);
    }

    // --------------------------------------------------------------------------
    void OnDisable()
    {
        LocaliseUtil.RemoveOnLocaliseEvent(UpdateBlurb);
    }

    // --------------------------------------------------------------------------
    void UpdateBlurb()
    {
        // Early out
        if (NullError) { return; }

        // Set blurb.
        if (LayoutData != null) { layoutBlurb.text = LocaliseUtil.GetTerm(LayoutData.LayoutBlurb, false); }
    }

    // --------------------------------------------------------------------------
    /// <summary>
    /// Sets layout using data from MultiOptionBoxLayoutData.
    /// </summary>
    public void PrepareLayout(MultiOptionBoxLayoutData _mobld)
    {
        // Store layout
        LayoutData = _mobld;

        // Early out
        if (NullError) { return; }

        // Update blurb
        UpdateBlurb();

        // Set font.
        if (LayoutData.LayoutFont)
        {
            // The font is only overridden when the data has one; a null font keeps whatever font
            // the text already uses.
            layoutBlurb.font = LayoutData.LayoutFont;
        }

        // Set images.
        SetImageData(fillImage, LayoutData.FillImage);
        SetImageData(borderImage, LayoutData.BorderImage);
    }

    // --------------------------------------------------------------------------
    /// <summary>
    /// Sets sprite, material and colour for image.
    /// </summary>
    void SetImageData(Image _image, MultiOptionBoxLayoutData.ImageData _imageData)
    {
        // Sprite
        if (_imageData.ImageSprite)
        {
            // A missing sprite or material in the data leaves the image's current one in place,
            // but the colour below is always written.
            _image.sprite = _imageData.ImageSprite;
        }

        // Material
        if (_imageData.ImageMaterial)
        {
            _image.material = _imageData.ImageMaterial;
        }

        // Colour
        _image.color = _imageData.ImageColour;
    }

    // --------------------------------------------------------------------------
    private bool NullError
    {
        get
        {
            // The checks stop at the first missing reference, so each call logs at most one
            // warning even when several references are unassigned.
            if (layoutBlurb == null) { Debug.LogWarning("No 'layoutBlurb' passed in."); return true; }
            if (buttonParent == null) { Debug.LogWarning("No 'buttonParent' passed in."); return true; }
            if (fillImage == null) { Debug.LogWarning("No 'fillImage' passed in."); return true; }
            if (borderImage == null) { Debug.LogWarning("No 'borderImage' passed in."); return true; }
            return false;
        }
    }
}

[Serializable]
public class MultiOptionBoxLayoutData
{
    /// <summary>
    /// Holds a localisation term rather than display text; UpdateBlurb resolves it through
    /// LocaliseUtil.GetTerm.
    /// </summary>
    [SerializeField, Multiline]
    string layoutBlurb;

    [SerializeField]
    TMP_FontAsset layoutFont;

    [SerializeField]
    ImageData fillImage;

    [SerializeField]
    ImageData borderImage;

    public string LayoutBlurb { get { return layoutBlurb; } }
    public TMP_FontAsset LayoutFont { get { return layoutFont; } }
    public ImageData FillImage { get { return fillImage; } }
    public ImageData BorderImage { get { return borderImage; } }

    [Serializable]
    public class ImageData
    {
        [SerializeField]
        Sprite imageSprite;

        [SerializeField]
        Material imageMaterial;

        /// <summary>
        /// White by default, so an untouched ImageData keeps the sprite's own colours when
        /// SetImageData writes it.
        /// </summary>
        [SerializeField]
        Color imageColour = Color.white;

        public Sprite ImageSprite { get { return imageSprite; } }
        public Material ImageMaterial { get { return imageMaterial; } }
        public Color ImageColour { get { return imageColour; } }
    }
}
