/*
 * Declares the GFX option category: each option field or property carries its key, display name
 * and dropdown or slider source, and GraphicsHandler reacts to changes by that key. Dropdown
 * options store plain ints cast from Unity or image-effect enums, each paired with one method that
 * lists the allowed values and another that turns a value into localised text. Five static
 * properties build preset instances by overriding field defaults on a new GraphicsOptions.
 * LoadFromPreset copies a preset's values into the live Options.gfx while the allowBreakPreset
 * counter is raised.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

namespace Solnelix.Options
{
	[OptionCategory("GFX")]
	public class GraphicsOptions : OptionsCategory
	{
		/// <summary>
		/// Values step by ten from Fast, with Custom at 0; they are stored as ints in the preset
		/// field and cast back in Int2Preset and OnLoadPreset.
		/// </summary>
		public enum Preset
		{
			Custom = 0,
			Fast = 20,
			Low = 30,
			Medium = 40,
			High = 50,
			Ultra = 60
		}

		/// <summary>
		/// Defaults to Medium, the same preset that LoadDefault applies.
		/// </summary>
		[Option("Preset", displayName="menus/options/graphics/presets/title")]
		[OptionDropdown("GetPresets", "Int2Preset")]
		public int preset = (int)Preset.Medium;

		/// <summary>
		/// Dropdown order is Custom first, then fastest to richest.
		/// </summary>
		public List<int> GetPresets()
		{
			List<int> _list = new List<int>();
			_list.Add((int)Preset.Custom);
			_list.Add((int)Preset.Fast);
			_list.Add((int)Preset.Low);
			_list.Add((int)Preset.Medium);
			_list.Add((int)Preset.High);
			_list.Add((int)Preset.Ultra);

			return _list;
		}
		public string Int2Preset(int _int)
		{
			// An int that is not a Preset member falls through to an empty label.
			switch((Preset)_int)
			{
				case Preset.Custom:
					return LocaliseUtil.GetTerm("menus/options/graphics/presets/custom");
				case Preset.Fast:
					return LocaliseUtil.GetTerm("menus/options/graphics/presets/fast");
				case Preset.Low:
					return LocaliseUtil.GetTerm("general/low");
				case Preset.Medium:
					return LocaliseUtil.GetTerm("general/medium");
				case Preset.High:
					return LocaliseUtil.GetTerm("general/high");
				case Preset.Ultra:
					return LocaliseUtil.GetTerm("menus/options/graphics/presets/ultra");
			}
			return string.Empty;
		}

		/// <summary>
		/// Reads and writes Screen.fullScreen directly, so the value reflects the live window mode
		/// rather than any stored state.
		/// </summary>
		[Option("Fullscreen", displayName="menus/options/graphics/fullscreen")]
		public bool fullScreen
		{
			get { return Screen.fullScreen; }
			set { Screen.fullScreen = value; }
		}
		/// <summary>
		/// Get-only and read from the current screen size; choosing a new size goes through the
		/// GFX/Resolution event in GraphicsHandler.
		/// </summary>
		[Option("Resolution", displayName="menus/options/graphics/resolution")]
		[OptionDropdown("GetResolutions", "Resolution2String")]
		public IntVector2 resolution
		{
			get { return new IntVector2(Screen.width, Screen.height); }
		}

		public List<IntVector2> GetResolutions()
		{
			// Copies Screen.resolutions so the list extensions can drop duplicates and order the
			// entries by width.
			List<Resolution> resolutions = new List<Resolution>(Screen.resolutions);
			resolutions.RemoveDuplicates();
			resolutions.SortByOrder(x => x.width);
			
			List<IntVector2> intVectors = resolutions.ConvertAll(x => new IntVector2(x.width, x.height));
			// Index 0 holds a (-1,-1) placeholder, which is shown as "-" and ignored by
			// OnResolutionChanged because it is not positive.
			intVectors.Insert(0, new IntVector2(-1, -1));
			
			return intVectors;
		}
		public string Resolution2String(IntVector2 _resolution)
		{
			// A negative width marks the placeholder; otherwise a value such as (1280,720) becomes
			// "1280x720".
			if(_resolution.x < 0)
				return "-";

			return _resolution.x + "x" + _resolution.y;
		}

		/// <summary>
		/// The stored value is the texture limit passed to QualitySettings.masterTextureLimit, so 0
		/// is full size and 3 is an eighth.
		/// </summary>
		[Option("TextureQuality", displayName="menus/options/graphics/texture_quality/title")]
		[OptionDropdown("GetTextureQualities", "Int2TextureQuality")]
		public int textureQuality = 0;

		public List<int> GetTextureQualities()
		{
			List<int> _list = new List<int>();
			_list.Add(0); //Full
			_list.Add(1); //Half
			_list.Add(2); //Quarter
			_list.Add(3); //Eighth
			
			return _list;
		}
		public string Int2TextureQuality(int _int)
		{
			switch(_int)
			{
				case 0:
					return LocaliseUtil.GetTerm("menus/options/graphics/texture_quality/full");
				case 1:
					return LocaliseUtil.GetTerm("menus/options/graphics/texture_quality/half");
				case 2:
					return LocaliseUtil.GetTerm("menus/options/graphics/texture_quality/quarter");
				case 3:
					return LocaliseUtil.GetTerm("menus/options/graphics/texture_quality/eighth");
			}
			return string.Empty;
		}

		/// <summary>
		/// These defaults follow SystemInfo when the instance is constructed, so a preset built on
		/// a machine without shadow support starts with shadows off.
		/// </summary>
		[Option("ShadowsToggle", displayName="menus/options/graphics/shadows")]
		public bool toggleShadows = SystemInfo.supportsShadows;

		/// <summary>
		/// Stored as the int of Unity's ShadowResolution and cast back in Int2ShadowRes and in the
		/// handler.
		/// </summary>
		[Option("ShadowResolution", displayName="menus/options/graphics/shadow_res")]
		[OptionDropdown("GetShadowResolutions", "Int2ShadowRes")]
		public int shadowResolution = (int)ShadowResolution.Medium;

		public List<int> GetShadowResolutions()
		{
			List<int> _list = new List<int>();
			_list.Add((int)ShadowResolution.Low);
			_list.Add((int)ShadowResolution.Medium);
			_list.Add((int)ShadowResolution.High);
			_list.Add((int)ShadowResolution.VeryHigh);
			
			return _list;
		}
		public string Int2ShadowRes(int _int)
		{
			switch((ShadowResolution)_int)
			{
				case ShadowResolution.Low:
					return LocaliseUtil.GetTerm("general/low");
				case ShadowResolution.Medium:
					return LocaliseUtil.GetTerm("general/medium");
				case ShadowResolution.High:
					return LocaliseUtil.GetTerm("general/high");
				case ShadowResolution.VeryHigh:
					return LocaliseUtil.GetTerm("general/very_high");
			}
			return string.Empty;
		}

		/// <summary>
		/// The slider's upper bound of 20 equals the Ultra preset's pixel light count.
		/// </summary>
		[Option("PixelLights", displayName="menus/options/graphics/pixel_lights")]
		[OptionSlider(0, 20)]
		public int pixelLightCount = 4;

		[Option("SoftParticles", displayName="menus/options/graphics/soft_particles")]
		public bool softParticles = true;

		[Option("AnisoFiltering", displayName="menus/options/graphics/aniso_filtering")]
		public bool toggleAniso = true;

		/// <summary>
		/// Image-effect toggles default to whether the platform supports image effects.
		/// </summary>
		[Option("AAToggle", displayName="menus/options/graphics/aa")]
		public bool toggleAA = SystemInfo.supportsImageEffects;

		/// <summary>
		/// Holds an AAMode int; GetAAModes lists the seven modes offered.
		/// </summary>
		[Option("AAMode", displayName="menus/options/graphics/aa_mode/title")]
		[OptionDropdown("GetAAModes", "Int2AAMode")]
		public int aaMode = (int)AAMode.FXAA1PresetB;

		public List<int> GetAAModes()
		{
			List<int> _list = new List<int>();
			_list.Add((int)AAMode.FXAA2);
			_list.Add((int)AAMode.FXAA3Console);
			_list.Add((int)AAMode.FXAA1PresetA);
			_list.Add((int)AAMode.FXAA1PresetB);
			_list.Add((int)AAMode.NFAA);
			_list.Add((int)AAMode.SSAA);
			_list.Add((int)AAMode.DLAA);
			
			return _list;
		}
		public string Int2AAMode(int _int)
		{
			switch((AAMode)_int)
			{
				case AAMode.FXAA2:
					return LocaliseUtil.GetTerm("menus/options/graphics/aa_mode/fxaa2");
				case AAMode.FXAA3Console:
					return LocaliseUtil.GetTerm("menus/options/graphics/aa_mode/fxaa3console");
				case AAMode.FXAA1PresetA:
					return LocaliseUtil.GetTerm("menus/options/graphics/aa_mode/fxaa1preseta");
				case AAMode.FXAA1PresetB:
					return LocaliseUtil.GetTerm("menus/options/graphics/aa_mode/fxaa1presetb");
				case AAMode.NFAA:
					return LocaliseUtil.GetTerm("menus/options/graphics/aa_mode/nfaa");
				case AAMode.SSAA:
					return LocaliseUtil.GetTerm("menus/options/graphics/aa_mode/ssaa");
				case AAMode.DLAA:
					return LocaliseUtil.GetTerm("menus/options/graphics/aa_mode/dlaa");
			}
			return string.Empty;
		}

		/// <summary>
		/// A percent value from 20 to 180; GraphicsHandler divides it by 100 to get the brightness
		/// factor, and presets leave it unchanged.
		/// </summary>
		[Option("Brightness", displayName="menus/options/graphics/brightness")]
		[OptionSlider(20, 180)]
		public int brightness = 100;
		
		[Option("SSAOToggle", displayName="menus/options/graphics/ssao")]
		public bool toggleSSAO = SystemInfo.supportsImageEffects;

		[Option("SSAOSamples", displayName="menus/options/graphics/ssao_samples")]
		[OptionDropdown("GetSSAOSamples", "Int2SSAOSample")]
		public int ssaoSamples = (int)UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion.SSAOSamples.Medium;

		public List<int> GetSSAOSamples()
		{
			List<int> _list = new List<int>();
			_list.Add((int)UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion.SSAOSamples.Low);
			_list.Add((int)UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion.SSAOSamples.Medium);
			_list.Add((int)UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion.SSAOSamples.High);
			
			return _list;
		}
		public string Int2SSAOSample(int _int)
		{
			switch((UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion.SSAOSamples)_int)
			{
				case UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion.SSAOSamples.Low:
					return LocaliseUtil.GetTerm("general/low");
				case UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion.SSAOSamples.Medium:
					return LocaliseUtil.GetTerm("general/medium");
				case UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion.SSAOSamples.High:
					return LocaliseUtil.GetTerm("general/high");
			}
			return string.Empty;
		}

		[Option("Bloom", displayName="menus/options/graphics/bloom")]
		public bool toggleBloom = SystemInfo.supportsImageEffects;

		[Option("ChromaticAberration", displayName="menus/options/graphics/chrom_aber")]
		public bool toggleAberration = SystemInfo.supportsImageEffects;

		/// <summary>
		/// Used as QualitySettings.vSyncCount: 0 is off, 1 waits for each vertical blank, 2 waits
		/// for every second one.
		/// </summary>
		[Option("VSync", displayName="menus/options/graphics/vsync/title")]
		[OptionDropdown("GetVSyncs", "Int2VSync")]
		public int vsync = 0;
		
		public List<int> GetVSyncs()
		{
			List<int> _list = new List<int>();
			_list.Add(0); //off
			_list.Add(1); //frame blank
			_list.Add(2); //2 frame blanks

			return _list;
		}
		public string Int2VSync(int _int)
		{
			switch(_int)
			{
				case 0:
					return LocaliseUtil.GetTerm("menus/options/graphics/vync/off");
				case 1:
					return LocaliseUtil.GetTerm("menus/options/graphics/vsync/blank");
				case 2:
					return LocaliseUtil.GetTerm("menus/options/graphics/vsync/second_blank");
			}
			
			return string.Empty;
		}

		/// <summary>
		/// These three methods return the toggle that gates AA mode, shadow resolution and SSAO
		/// samples respectively.
		/// </summary>
		public bool AAModeVisibility()
		{
			return toggleAA;
		}
		public bool ShadowResolutionVisibility()
		{
			return toggleShadows;
		}
		public bool SSAOSamplesVisibility()
		{
			return toggleSSAO;
		}

		/// <summary>
		/// A null preset is ignored. Only quality-related values are copied; resolution,
		/// fullscreen, VSync, brightness and fog keep their current settings.
		/// </summary>
		public static void LoadFromPreset(GraphicsOptions _options)
		{
			if(_options == null)
				return;

			// A counter rather than a flag, so BreakPreset stays off until every nested load has
			// decremented it.
			++allowBreakPreset;
			GraphicsOptions options = Options.gfx;
			
			// The preset field is assigned directly, while every other value goes through
			// SetOptionValue under its option key.
			options.preset = _options.preset;
			options.SetOptionValue("AAMode", _options.aaMode);
			options.SetOptionValue("PixelLights", _options.pixelLightCount);
			options.SetOptionValue("ShadowResolution", _options.shadowResolution);
			options.SetOptionValue("SSAOSamples", _options.ssaoSamples);
			options.SetOptionValue("TextureQuality", _options.textureQuality);
			options.SetOptionValue("AAToggle", _options.toggleAA);
			// Chromatic aberration is set from platform support rather than from the preset, so
			// every preset turns it on wherever image effects are supported.
			options.SetOptionValue("ChromaticAberration", SystemInfo.supportsImageEffects);
			options.SetOptionValue("AnisoFiltering", _options.toggleAniso);
			options.SetOptionValue("Bloom", _options.toggleBloom);
			options.SetOptionValue("ShadowsToggle", _options.toggleShadows);
			options.SetOptionValue("SSAOToggle", _options.toggleSSAO);
			options.SetOptionValue("SoftParticles", _options.softParticles);
			
			--allowBreakPreset;
		}

		/// <summary>
		/// Each preset starts from a new instance carrying the field defaults and overrides only
		/// what differs. Fast turns off shadows, SSAO, AA, bloom and anisotropic filtering, and
		/// uses 3 pixel lights and half-size textures.
		/// </summary>
		public static GraphicsOptions Fast
		{
			get
			{
				GraphicsOptions _options = new GraphicsOptions();
				
				_options.preset = (int)Preset.Fast;
				_options.toggleShadows = false;
				_options.toggleSSAO = false;
				_options.toggleAA = false;
				_options.pixelLightCount = 3;
				_options.textureQuality = 1;
				_options.toggleBloom = false;
				_options.toggleAniso = false;
				
				return _options;
			}
		}
		/// <summary>
		/// Low keeps AA and bloom at their defaults but drops shadows, SSAO and anisotropic
		/// filtering.
		/// </summary>
		public static GraphicsOptions Low
		{
			get
			{
				GraphicsOptions _options = new GraphicsOptions();
				
				_options.preset = (int)Preset.Low;
				_options.toggleShadows = false;
				_options.toggleSSAO = false;
				_options.pixelLightCount = 4;
				_options.textureQuality = 0;
				_options.toggleAniso = false;
				
				return _options;
			}
		}
		/// <summary>
		/// Medium is the field defaults, unchanged apart from the preset id.
		/// </summary>
		public static GraphicsOptions Medium
		{
			get
			{
				GraphicsOptions _options = new GraphicsOptions();
				
				_options.preset = (int)Preset.Medium;
				
				return _options;
			}
		}
		/// <summary>
		/// High and Ultra both enable shadows and SSAO with the High sample count; Ultra also
		/// raises shadow resolution to VeryHigh and pixel lights to 20.
		/// </summary>
		public static GraphicsOptions High
		{
			get
			{
				GraphicsOptions _options = new GraphicsOptions();
				
				_options.preset = (int)Preset.High;
				_options.toggleShadows = true;
				_options.shadowResolution = (int)ShadowResolution.High;
				_options.toggleSSAO = true;
				_options.ssaoSamples = (int)UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion.SSAOSamples.High;
				_options.pixelLightCount = 6;
				_options.textureQuality = 0;
				
				return _options;
			}
		}
		public static GraphicsOptions Ultra
		{
			get
			{
				GraphicsOptions _options = new GraphicsOptions();
				
				_options.preset = (int)Preset.Ultra;
				_options.toggleShadows = true;
				_options.shadowResolution = (int)ShadowResolution.VeryHigh;
				_options.toggleSSAO = true;
				_options.ssaoSamples = (int)UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion.SSAOSamples.High;
				_options.pixelLightCount = 20;
				_options.textureQuality = 0;
				
				return _options;
			}
		}

		/// <summary>
		/// LoadFromPreset does not touch brightness, so the default also resets it to the Medium
		/// instance's 100.
		/// </summary>
		public static void LoadDefault()
		{
			GraphicsOptions med = Medium;
			LoadFromPreset(med);
			Options.gfx.SetOptionValue("Brightness", med.brightness);
		}

		/// <summary>
		/// GraphicsHandler subscribes so that, whenever this fires, the screen mode and size are
		/// re-cached for revert.
		/// </summary>
		public UnityEngine.Events.UnityEvent onOpenGraphicsMenu = new UnityEngine.Events.UnityEvent();

		/// <summary>
		/// Raised by LoadFromPreset for its whole duration; BreakPreset does nothing while it is
		/// above zero.
		/// </summary>
		public static int allowBreakPreset;

		/// <summary>
		/// Set by GraphicsHandler.NeedsSaved whenever a graphics setting is applied.
		/// </summary>
		public static bool needsSaved;
	}
}
