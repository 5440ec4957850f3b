/*
 * Keeps the AspectRatioFitter's ratio equal to the assigned Image's sprite width over height. It
 * recomputes in Awake, Start, every Update and on Image assignment, including in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ImageAspectRatioFitter : AspectRatioFitter
{
    [SerializeField]
    Image image;

    protected override void Awake()
    {
        base.Awake();
        UpdateAspectRatio();
    }

    protected override void Start()
    {
        base.Start();
        UpdateAspectRatio();
    }

    void UpdateAspectRatio()
    {
        if (image != null && image.sprite != null)
        {
            // Example: a 200×100 sprite rect gives 2. With no image or sprite, the previous ratio
            // is kept.
            aspectRatio = (image.sprite.rect.width / image.sprite.rect.height);
        }
    }

    void Update()
    {
        UpdateAspectRatio();
    }

    public Image Image
    {
        get
        {
            return image;
        }

        set
        {
            image = value;
            UpdateAspectRatio();
        }
    }
}
