using UnityEngine;

namespace Example
{
    /// <summary>
    /// The "Loading" scene's bar, as the editor wires it: a LoadingBar whose rect's right anchor
    /// follows LoadLevel's progress; the host prints how far it has filled.
    /// </summary>
    public static class LoadingScene
    {
        static LoadingBar shown;
        static int lastQuarter;

        public static void Bar(LoadLevel _loader)
        {
            var canvas = Wire.Add<Canvas>("Loading Canvas");
            var bar = Wire.Add<LoadingBar>("LoadingBar", canvas.transform);
            bar.rect = Wire.Add<RectTransform>("Fill", bar.transform);
            bar.speed = 4f;
            _loader.loadingBar = bar;
        }

        /// <summary>At the end of a frame: prints the loading bar's fill each time it passes a quarter.</summary>
        public static void Report()
        {
            LoadingBar bar = Object.FindObjectOfType<LoadingBar>();
            if (bar == null) return;
            if (bar != shown)
            {
                shown = bar;
                lastQuarter = 0;
            }
            int quarter = Mathf.FloorToInt(bar.rect.anchorMax.x * 4f + 0.001f);
            if (quarter <= lastQuarter) return;
            lastQuarter = quarter;
            System.Console.WriteLine("[loading] bar " + Mathf.RoundToInt(bar.rect.anchorMax.x * 100f) + "%");
        }
    }
}
