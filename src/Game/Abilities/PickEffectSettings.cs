/*
 * Inspector data for how target picking is displayed: whether the range and a crosshair show,
 * which combinable pick effects play, the sprite and the normal and highlight colours for selected
 * tiles, and the cursors for legal and illegal picks. All fields are private and serialized, and
 * each is exposed only through a read-only property.
 */
using Solnelix;
using UnityEngine;

namespace Game.Abilities {
    [System.Serializable]
    public class PickEffectSettings {
        [System.Flags]
        public enum PickEffect {
            /// <summary>
            /// Shifted bit values let Glow and RotateTileSprite be set together through the
            /// EnumFlags field; the default is Glow alone.
            /// </summary>
            Glow = 1 << 0,
            RotateTileSprite = 1 << 1
        }
        // Inspector settings
        [SerializeField]
        private bool showRange;
        [SerializeField]
        private bool showCrosshair;

        [EnumFlags]
        [SerializeField]
        private PickEffect pickEffect = PickEffect.Glow;
        [SerializeField]
        private Sprite tileSelectionSprite;
        [SerializeField]
        private Color normalTileColour = Color.white;
        [SerializeField]
        private Color highlightTileColour = Color.white;
        [SerializeField]
        private Texture2D legalPickCursor;
        [SerializeField]
        private Texture2D illegalPickCursor;

        // Properties
        public PickEffect Effect { get { return pickEffect; } }
        public Sprite TileSelectionSprite { get { return tileSelectionSprite; } }
        public Color NormalTileColour { get { return normalTileColour; } }
        public Color HighlightTileColour { get { return highlightTileColour; } }
        public Texture2D LegalPickCursor { get { return legalPickCursor; } }
        public Texture2D IllegalPickCursor { get { return illegalPickCursor; } }
        public bool ShowRange { get { return showRange; } }
        public bool ShowCrosshair { get { return showCrosshair; } }
    }
}
