/*
 * Mirrors its renderer's camera visibility onto the parent Tile's isVisible flag; once the
 * application starts quitting, updates stop, since visibility callbacks can still fire during
 * teardown.
 */
using UnityEngine;

public class TileCulling : MonoBehaviour
{
    private Tile tile;
    private bool isQuitting;
    private Camera mainCamera;

    private void Awake()
    {
        tile = transform.GetComponentInParent<Tile>();
        mainCamera = Camera.main;
    }

    private void OnBecameVisible()
    {
        if (!isQuitting)
        {
            tile.isVisible = true;
        }
    }

    private void OnBecameInvisible()
    {
        if (!isQuitting)
        {
            tile.isVisible = false;
        }
    }

    private void OnApplicationQuit()
    {
        isQuitting = true;
    }
}
