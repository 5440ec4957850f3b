/*
 * Holds references to a tile's selection sprite and overwatch object.
 */
using UnityEngine;

public class TileEffects : MonoBehaviour
{
    public SpriteRenderer tileSelect;
    public GameObject overwatch;
}
