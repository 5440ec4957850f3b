using UnityEngine;

namespace Example
{
    /// <summary>The smallest level that lets the jobs run: a few tiles, one unit a side.</summary>
    public static class TestLevelScene
    {
        public static void Build()
        {
            var grid = Scenes.Make("Grid").AddComponent<Solnelix.Grid>();
        }
    }
}
