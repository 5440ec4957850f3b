/*
 * MarkTile swaps the sprite and tint of this object's SpriteRenderer, and does nothing if Start
 * found no renderer.
 */
using UnityEngine;

public class TileMarking : MonoBehaviour
{
    private SpriteRenderer spriteRender;

	void Start ()
    {
        spriteRender = GetComponent<SpriteRenderer>();
	}

    public void MarkTile(Sprite _sprite, float _alpha, bool _white)
    {
        if (spriteRender != null)
        {
            spriteRender.sprite = _sprite;
            Color tempColor = spriteRender.color;
            tempColor.a = _alpha;

            // Both branches end with alpha equal to _alpha; they differ only in where the RGB
            // values come from.
            if (_white == false)
            {
                tempColor.r = 255;
                tempColor.g = 255;
                tempColor.b = 255;
            }
            else
            {
                tempColor = Color.white;
                tempColor.a = _alpha;
            }
            spriteRender.color = tempColor;
        }
    }
}
