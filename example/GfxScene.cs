using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Example
{
    /// <summary>
    /// What the graphics options apply to: the image effects on the rig's main camera that
    /// GraphicsHandler switches and sets (anti-aliasing, SSAO, bloom, fog, vignette and chromatic
    /// aberration), LoadOptions on the rig (it takes the camera tagged MainCamera below it for the
    /// effects and loads the saved options), and the brightness camera with its BrightnessEffect
    /// that GraphicsHandler reads. The host prints what the options change.
    /// </summary>
    public static class GfxScene
    {
        /// <summary>Every option of the GFX category, in GraphicsOptions' order, with its widget: "d" dropdown, "t" toggle, "s" slider.</summary>
        public static readonly string[] Options =
        {
            "Preset d", "Fullscreen t", "Resolution d", "TextureQuality d", "ShadowsToggle t", "ShadowResolution d",
            "PixelLights s", "SoftParticles t", "AnisoFiltering t", "AAToggle t", "AAMode d", "Brightness s",
            "SSAOToggle t", "SSAOSamples d", "Bloom t", "ChromaticAberration t", "VSync d"
        };

        public static void Rig(CameraManager _manager, Camera _main)
        {
            GameObject go = _main.gameObject;
            go.AddComponent<Antialiasing>();
            go.AddComponent<ScreenSpaceAmbientOcclusion>();
            go.AddComponent<BloomAndFlares>();
            go.AddComponent<GlobalFog>();
            go.AddComponent<VignetteAndChromaticAberration>();
            _manager.gameObject.AddComponent<LoadOptions>();
        }

        /// <summary>GraphicsHandler's brightness camera, under the option handlers' object.</summary>
        public static void Handlers(GameObject _handlers)
        {
            var camera = Wire.Add<Camera>("BrightnessCamera", _handlers.transform);
            camera.gameObject.AddComponent<BrightnessEffect>();
            _handlers.GetComponent<GraphicsHandler>().Set("brightnessCam", camera);
        }

        static readonly Dictionary<string, string> shown = new Dictionary<string, string>();

        /// <summary>At the end of a frame: prints the graphics settings that changed (the quality settings, the screen, the camera's effects, the brightness).</summary>
        public static void Report()
        {
            var now = new Dictionary<string, string>
            {
                ["screen"] = Screen.width + "x" + Screen.height + (Screen.fullScreen ? " fullscreen" : " windowed"),
                ["textures"] = "limit " + QualitySettings.masterTextureLimit,
                ["shadows"] = QualitySettings.shadows + ", " + QualitySettings.shadowResolution,
                ["pixel lights"] = QualitySettings.pixelLightCount.ToString(),
                ["soft particles"] = QualitySettings.softParticles.ToString(),
                ["anisotropic"] = QualitySettings.anisotropicFiltering.ToString(),
                ["vsync"] = QualitySettings.vSyncCount.ToString(),
            };
            Camera camera = LoadOptions.optionsCamera;
            if (camera != null)
                foreach (PostEffectsBase effect in camera.GetComponents<PostEffectsBase>())
                    now[effect.GetType().Name] = (effect.enabled ? "on" : "off")
                        + (effect is Antialiasing aa ? ", " + aa.mode : effect is ScreenSpaceAmbientOcclusion ssao ? ", " + ssao.m_SampleCount + " samples" : "");
            BrightnessEffect brightness = UnityEngine.Object.FindObjectOfType<BrightnessEffect>();
            if (brightness != null) now["brightness"] = brightness.Brightness.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            bool first = shown.Count == 0;
            List<string> changed = now.Where(p => !shown.TryGetValue(p.Key, out string old) || old != p.Value).Select(p => p.Key + " " + p.Value).ToList();
            foreach (KeyValuePair<string, string> pair in now) shown[pair.Key] = pair.Value;
            if (!first && changed.Count > 0) Console.WriteLine("[gfx] " + string.Join("; ", changed));
        }
    }
}
