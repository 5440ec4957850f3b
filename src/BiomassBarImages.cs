/*
 * Holds three sprites for the default, empty and full biomass bar.
 */
using UnityEngine;

public class BiomassBarImages : MonoBehaviour
{
    public Sprite defaultBiomassSprite;
    public Sprite emptyBiomassSprite;
    public Sprite fullBiomassSprite;

}
