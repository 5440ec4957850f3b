// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera
// effects that draw nothing here; each keeps the settings the game sets, and is switched on and off
// like any component.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>The base of the camera effects: checks that the effect can run and makes its materials.</summary>
    [RequireComponent(typeof(Camera))]
    public class PostEffectsBase : MonoBehaviour
    {
        /// <summary>Whether the effect can run on this machine; set by CheckSupport.</summary>
        protected bool isSupported = true;

        protected void Start()
        {
            CheckResources();
        }

        /// <summary>Checks the effect's shaders and makes its materials; true if it can run.</summary>
        public virtual bool CheckResources()
        {
            return isSupported;
        }

        /// <summary>Whether the machine supports image effects (and, with _needDepth, the depth texture); the stand-in supports both.</summary>
        protected bool CheckSupport(bool _needDepth)
        {
            isSupported = true;
            return isSupported;
        }

        /// <summary>The material for _shader: _existing if it already uses that shader, else a new one; null without a shader.</summary>
        protected Material CreateMaterial(Shader _shader, Material _existing)
        {
            if (_shader == null) return null;
            if (_existing != null && _existing.shader == _shader) return _existing;
            return new Material(_shader);
        }
    }

    public enum AAMode
    {
        FXAA2 = 0,
        FXAA3Console = 1,
        FXAA1PresetA = 2,
        FXAA1PresetB = 3,
        NFAA = 4,
        SSAA = 5,
        DLAA = 6
    }

    public class Antialiasing : PostEffectsBase
    {
        public AAMode mode = AAMode.FXAA3Console;
    }

    /// <summary>Twists the image around a centre point.</summary>
    public class Vortex : PostEffectsBase
    {
        /// <summary>The twist in degrees.</summary>
        public float angle = 50f;

        /// <summary>The centre of the twist in viewport units (0 to 1).</summary>
        public Vector2 center = new Vector2(0.5f, 0.5f);
    }

    public class ScreenSpaceAmbientOcclusion : PostEffectsBase
    {
        public enum SSAOSamples
        {
            Low = 0,
            Medium = 1,
            High = 2
        }

        public SSAOSamples m_SampleCount = SSAOSamples.Medium;
    }

    public class BloomAndFlares : PostEffectsBase
    {
    }

    public class GlobalFog : PostEffectsBase
    {
    }

    public class VignetteAndChromaticAberration : PostEffectsBase
    {
    }
}
