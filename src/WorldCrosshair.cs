/*
 * Shows or hides a crosshair GameObject and, while it is shown, moves its highlight marker to the
 * end point and tints its first child Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldCrosshair : MonoBehaviour
{
    [SerializeField] private GameObject highlightedGO;

    private Image image;

    private void Awake()
    {
        image = GetComponentInChildren<Image>();
    }

    public void SetPosition(bool _active, Vector3 _start, Vector3 _end, bool _highlighted, Color _crosshairColour)
    {
        gameObject.SetActive(_active);

        // The move and tint happen only when shown; hiding leaves the last position and colour in
        // place.
        if (_active && highlightedGO != null && image)
        {
            highlightedGO.transform.position = _end + Vector3.up * 0.01f;
            image.color = _crosshairColour;
        }
    }
    
}
