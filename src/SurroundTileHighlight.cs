/*
 * Exposes one sprite renderer for the inspector or other scripts to set.
 */
using UnityEngine;

public class SurroundTileHighlight : MonoBehaviour
{
    public SpriteRenderer sprite;
}
