/*
 * Defines settings assets for an image-sequence processing chain. ProcessorInfo pairs a display
 * name and an enabled flag with one settings object, and each ProcessorSettingsBase subclass
 * supplies its own Default values. CreateDefault builds both assets: it creates the info, creates
 * a settings instance of the requested type, then calls Default so fields start from set values
 * rather than zeros. All objects are ScriptableObjects made through CreateInstance, not
 * constructors.
 */
using UnityEngine;

namespace UnityEngine.VFXToolbox.ImageSequencer
{
    public class ProcessorInfo : ScriptableObject
    {
        public string ProcessorName;
        public bool Enabled;
        public ProcessorSettingsBase Settings;

        /// <summary>
        /// The settings object is a separate asset linked by reference, and Default must run after
        /// it is created because these classes declare no field initialisers.
        /// </summary>
        public static ProcessorInfo CreateDefault<T>(string name, bool enabled)
            where T : ProcessorSettingsBase
        {
            var info = ScriptableObject.CreateInstance<ProcessorInfo>();
            info.ProcessorName = name;
            info.Enabled = enabled;
            info.Settings = ScriptableObject.CreateInstance<T>();
            info.Settings.Default();
            return info;
        }

        /// <summary>
        /// Disabled entries get "Disabled" appended directly, so "Crop" becomes "CropDisabled";
        /// enabled entries return the bare name.
        /// </summary>
        public override string ToString() { return ProcessorName + (Enabled ? "" : "Disabled"); }
    }

    public abstract class ProcessorSettingsBase : ScriptableObject
    {
        /// <summary>
        /// Each subclass below assigns every field it declares, which CreateDefault relies on to
        /// initialise new settings.
        /// </summary>
        public abstract void Default();
    }

    public class AlphaFromRGBProcessorSettings : ProcessorSettingsBase
    {
        public Color BWFilterTint;

        public override void Default()
        {
            BWFilterTint = Color.white;
        }
    }

    public class AssembleProcessorSettings : ProcessorSettingsBase
    {
        /// <summary>
        /// The default 5 by 5 grid holds 25 cells, the same count used by the looping and retime
        /// sequence-length defaults.
        /// </summary>
        public int FlipbookNumU;
        public int FlipbookNumV;
        public AssembleMode Mode;

        public enum AssembleMode
        {
            FullSpriteSheet,
            VerticalSequence
        }

        public override void Default()
        {
            FlipbookNumU = 5;
            FlipbookNumV = 5;
            Mode = AssembleMode.FullSpriteSheet;
        }
    }

    public class BreakFilpbookProcessorSettings : ProcessorSettingsBase
    {
        public int FlipbookNumU;
        public int FlipbookNumV;

        public override void Default()
        {
            FlipbookNumU = 5;
            FlipbookNumV = 5;
        }
    }

    public class ColorCorrectionProcessorSettings : ProcessorSettingsBase
    {
        /// <summary>
        /// All three are limited to 0 to 2 and start at 1, the middle of that range.
        /// </summary>
        [FloatSlider(0, 2)]
        public float Brightness;
        [FloatSlider(0, 2)]
        public float Contrast;
        [FloatSlider(0, 2)]
        public float Saturation;
        public AnimationCurve AlphaCurve;

        public override void Default()
        {
            Brightness = 1;
            Contrast = 1;
            Saturation = 1;

            DefaultCurve();
        }
        public void DefaultCurve()
        {
            // Linear(0, 0, 1, 1) maps each input to itself, so an alpha of 0.5 stays 0.5.
            AlphaCurve = AnimationCurve.Linear(0, 0, 1, 1);
        }
    }

    public class CropProcessorSettings : ProcessorSettingsBase
    {
        /// <summary>
        /// Unsigned, so no crop amount can be negative; all four start at zero.
        /// </summary>
        public uint Crop_Top;
        public uint Crop_Bottom;
        public uint Crop_Left;
        public uint Crop_Right;

        public override void Default()
        {
            Crop_Top = 0;
            Crop_Bottom = 0;
            Crop_Left = 0;
            Crop_Right = 0;
        }
    }

    public class DecimateProcessorSettings : ProcessorSettingsBase
    {
        /// <summary>
        /// A ushort allows 0 to 65535, and the default is 3.
        /// </summary>
        public ushort DecimateBy;

        public override void Default()
        {
            DecimateBy = 3;
        }
    }

    public class FadeProcessorSettings : ProcessorSettingsBase
    {
        public AnimationCurve FadeCurve;
        public Color FadeToColor;

        public override void Default()
        {
            // Starts with no keys, unlike the linear AlphaCurve default above.
            FadeCurve = new AnimationCurve();
            // A 25% grey with zero alpha, the same default colour RemoveBackgroundSettings uses.
            FadeToColor = new Color(.25f, .25f, .25f, 0f);
        }
    }

    public class FixBordersProcessorSettings : ProcessorSettingsBase
    {
        public Vector4 FixFactors;
        public Color FadeToColor;
        public float FadeToAlpha;
        /// <summary>
        /// The default of 1.5 lies inside this 0.5 to 4 range.
        /// </summary>
        [FloatSlider(0.5f, 4f)]
        public float Exponent;

        public override void Default()
        {
            FixFactors = Vector4.zero;
            FadeToColor = new Color(0f, 0f, 0f, 0f);
            FadeToAlpha = 0;
            Exponent = 1.5f;
        }
    }

    public class LoopingProcessorSettings : ProcessorSettingsBase
    {
        public AnimationCurve curve;
        /// <summary>
        /// Both start at 25 frames.
        /// </summary>
        public int syncFrame;
        public int outputSequenceLength;

        public override void Default()
        {
            curve = new AnimationCurve();
            syncFrame = 25;
            outputSequenceLength = 25;
        }
    }

    public class PremultiplyAlphaProcessorSettings : ProcessorSettingsBase
    {
        public bool RemoveAlpha;
        public float AlphaValue;

        public override void Default()
        {
            RemoveAlpha = false;
            AlphaValue = 1;
        }
    }

    public class RemoveBackgroundSettings : ProcessorSettingsBase
    {
        public Color BackgroundColor;

        public override void Default()
        {
            BackgroundColor = new Color(.25f, .25f, .25f, 0f);
        }
    }

    public class ResizeProcessorSettings : ProcessorSettingsBase
    {
        /// <summary>
        /// Each dimension is a ushort capped at 65535, and the default is 256 by 256.
        /// </summary>
        public ushort Width;
        public ushort Height;

        public override void Default()
        {
            Width = 256;
            Height = 256;
        }
    }

    public class RetimeProcessorSettings : ProcessorSettingsBase
    {
        public AnimationCurve curve;
        public int outputSequenceLength;
        /// <summary>
        /// Starts true even though the curve starts with no keys.
        /// </summary>
        public bool useCurve;

        public override void Default()
        {
            curve = new AnimationCurve();
            outputSequenceLength = 25;
            useCurve = true;
        }
    }

    public class RotateProcessorSettings : ProcessorSettingsBase
    {
        public RotateMode FrameRotateMode;

        /// <summary>
        /// Declared in rotation order, so the underlying values 0 to 3 count quarter turns.
        /// </summary>
        public enum RotateMode
        {
            None,
            Rotate90,
            Rotate180,
            Rotate270,
        }
        public override void Default()
        {
            FrameRotateMode = RotateMode.None;
        }
    }
}
