using UnityEngine;

/// <summary>
/// Sets the mouse cursor image for hovering, hiding spots, doors and ability targeting.
/// </summary>
public class CursorManager : MonoBehaviour
{
    public Texture2D defaultCursorTexture;
    public Texture2D enterHidingCursorTexture;
    public Texture2D cantHideCursor;
    public Texture2D abilityTargettingTexture;
    public Texture2D abilityTargettingTransparent;

    /// <summary>
    /// The attack preview the cursor last hovered, cleared when the cursor leaves it.
    /// </summary>
    private AttackPreview recentAttackPreview;

    private static CursorManager instance;

    void Awake()
    {
        instance = this;
        SetBackToDefaultCursor();
    }

    public static CursorManager Instance
    {
        get
        {
            // Created on demand like the other managers, so callers never need a null check; an
            // empty manager sets the system cursor.
            if (instance == null && Application.isPlaying)
            {
                GameObject instanceGO = new GameObject("CursorManager");
                instance = instanceGO.AddComponent<CursorManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Sets the cursor image with its hotspot at the top left corner.
    /// </summary>
    public void SetCursor(Texture2D _texture)
    {
        SetCursor(_texture, Vector2.zero);
    }

    /// <summary>
    /// Sets the cursor image. A null texture falls back to the default cursor.
    /// </summary>
    /// <param name="_hotspot">The pixel of the image that points, from its top left corner.</param>
    public void SetCursor(Texture2D _texture, Vector2 _hotspot)
    {
        if (_texture == null)
        {
            _texture = defaultCursorTexture;
            _hotspot = Vector2.zero;
        }

        Cursor.SetCursor(_texture, _hotspot, CursorMode.Auto);
    }

    public void SetBackToDefaultCursor()
    {
        SetCursor(defaultCursorTexture, Vector2.zero);
    }

    /// <summary>
    /// The targeting reticle, centred on the mouse position.
    /// </summary>
    public void SetToAttackIcon()
    {
        Vector2 hotspot = Vector2.zero;
        if (abilityTargettingTexture != null)
        {
            hotspot = new Vector2(abilityTargettingTexture.width, abilityTargettingTexture.height) * 0.5f;
        }
        SetCursor(abilityTargettingTexture, hotspot);
    }

    /// <summary>
    /// The enter-hiding cursor when the selected unit can hide here, the can't-hide one otherwise.
    /// </summary>
    public void SetToHideIcon(bool _canHide)
    {
        SetCursor(_canHide ? enterHidingCursorTexture : cantHideCursor);
    }

    public AttackPreview RecentAttackPreview
    {
        get { return recentAttackPreview; }
        set { recentAttackPreview = value; }
    }
}
