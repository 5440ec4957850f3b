using UnityEngine;

namespace Example
{
    /// <summary>
    /// What the game loads from its Resources folders by path, made in code: prefabs with the
    /// components their users read, and blank placeholders for art.
    /// </summary>
    public static class GameResources
    {
        /// <summary>The project's own layers (its Tags and Layers settings), after Unity's built-in ones.</summary>
        static readonly string[] layers = { "Floor", "UIWorld", "Fogged", "Greybox", "Units", "Vision" };

        public static void RegisterAll()
        {
            for (int i = 0; i < layers.Length; i++) LayerMask.SetLayerName(8 + i, layers[i]);
            Resources.Register("LifeformStatsBar", () => EngineLoop.NewPrefab("LifeformStatsBar"));
            Resources.Register("AttackHoverIcon", () => Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f)));
            Resources.Register("UIBoxOutlineEffect", () => { GameObject p = EngineLoop.NewPrefab("UIBoxOutlineEffect"); p.AddComponent<RectTransform>(); p.AddComponent<TrailRenderer>(); return p; });
            Resources.Register("ResourcesNoise", () => new Texture2D(1, 1));
            Resources.Register("ResourcesRamp", () => new Texture2D(1, 1));
        }
    }
}
