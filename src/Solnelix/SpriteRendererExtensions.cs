/*
 * Changes only a SpriteRenderer's alpha by copying its color struct, setting a, and assigning it
 * back.
 */
using UnityEngine;

namespace Solnelix
{
    public static class SpriteRendererExtensions
    {
        public static void SetAlpha( this SpriteRenderer _spriteRenderer, float _alpha = 1f )
        {
            Color color = _spriteRenderer.color;
            color.a = _alpha;
            _spriteRenderer.color = color;
        }
    }
}
