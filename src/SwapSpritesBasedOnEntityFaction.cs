/*
 * Picks the HUD image's sprite once at start from the parent entity's faction.
 */
using Solnelix;
using UnityEngine;
using UnityEngine.UI;

public class SwapSpritesBasedOnEntityFaction : MonoBehaviour
{
    public Sprite humanSprite;
    public Sprite swarmerSprite;

    public Entity entity;
    public Image image;

    void Start()
    {
        // Replaces any inspector value; other factions, or no entity, leave the image's sprite
        // unchanged.
        entity = GetComponentInParent<Entity>();

        if (entity != null)
        {
            if (entity.Faction == Faction.Human)
            {
                image.sprite = humanSprite;
            }

            if (entity.Faction == Faction.Alien)
            {
                image.sprite = swarmerSprite;
            }
        }
    }
}
