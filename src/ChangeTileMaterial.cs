/*
 * Holds one TileMaterials.Materials choice on a GameObject and has no behaviour of its own.
 */
using UnityEngine;
using AdvancedInspector;

public class ChangeTileMaterial : MonoBehaviour
{
    // ================================================================================

    public TileMaterials.Materials material;
}
