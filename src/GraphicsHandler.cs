/*
 * Applies graphics option changes to the screen, QualitySettings and the image effects on the
 * options camera. Options calls its OptionEvent methods by option path, and most of them call
 * BreakPreset and then NeedsSaved before applying the value. BreakPreset switches the GFX preset
 * to Custom unless GraphicsOptions.LoadFromPreset is running. Screen mode and size are cached on
 * Awake, load, save and graphics-menu opening so that a revert can restore them. Effect handlers
 * depend on LoadOptions.optionsCamera having been found and do nothing while it is null.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

using Solnelix;
using Solnelix.Options;

public class GraphicsHandler : MonoBehaviour
{
	/// <summary>
	/// Camera carrying the BrightnessEffect; brightness changes are ignored while this is
	/// unassigned, whatever LoadOptions.optionsCamera holds.
	/// </summary>
	[SerializeField] private Camera brightnessCam;

	/// <summary>
	/// Screen mode and size from the last cache point, replayed by the onRevert listener; the size
	/// is (-1,-1) until Awake fills it.
	/// </summary>
	private bool lastFullScreen;
	private IntVector2 lastResolution = new IntVector2(-1, -1);

	private void Awake()
	{
		// Only the instance on the registered GraphicsHandler's GameObject goes on to subscribe,
		// which keeps other instances from adding a second set of listeners.
		GraphicsHandler h = Singleton.GetSingletonOfType<GraphicsHandler>();
		if(h != null)
			if(h.gameObject != gameObject)
				return;

		Options.AddListeners(this, GetType().GetMethods());
		
		lastFullScreen = Screen.fullScreen;
		lastResolution = new IntVector2(Screen.width, Screen.height);

		// Revert restores the resolution first and fullscreen second, from the cached values; both
		// calls also set the needs-saved flag.
		Options.onRevert.AddListener(() => {
			OnResolutionChanged(lastResolution);
			OnFullscreenToggle(lastFullScreen);
		});
		// Re-caching on load, save and graphics-menu opening means a revert returns to the screen
		// state at the most recent of those events, not the start-up state.
		Options.onLoad.AddListener(CacheFullscreenResolution);
		Options.onLoad.AddListener(() => Invoke("FixAberration", 0.1f));
		Options.onSave.AddListener(CacheFullscreenResolution);
		Options.gfx.onOpenGraphicsMenu.AddListener(CacheFullscreenResolution);
	}

	public void CacheFullscreenResolution()
	{
		lastFullScreen = Screen.fullScreen;
		lastResolution = new IntVector2(Screen.width, Screen.height);
	}

	[OptionEvent("GFX/Resolution")]
	public void OnResolutionChanged(IntVector2 _resolution)
	{
		// Skips the (-1,-1) placeholder from GraphicsOptions.GetResolutions, and any non-positive
		// size, without setting the save flag.
		if(_resolution.x > 0 && _resolution.y > 0)
		{
			NeedsSaved();
			// Passes the current Screen.fullScreen, so a size change leaves the window mode as it
			// is.
			Screen.SetResolution(_resolution.x, _resolution.y, Screen.fullScreen);
		}
	}

	public void FixAberration()
	{
	}

	private void RevertVACA()
	{
		if(!LoadOptions.optionsCamera)
			return;

		VignetteAndChromaticAberration vaca = LoadOptions.optionsCamera.GetComponent<VignetteAndChromaticAberration>();
		if(vaca)
			vaca.enabled = false;
	}

	[OptionEvent("GFX/Fullscreen")]
	public void OnFullscreenToggle(bool _fullscreen)
	{
		// Screen mode, resolution, VSync, brightness and fog set the save flag without calling
		// BreakPreset, so a named preset stays selected when they change.
		NeedsSaved();
		Debug.Log("Setting fullscreen via fullscreen: " + _fullscreen);
		Screen.fullScreen = _fullscreen;
	}

	[OptionEvent("GFX/AnisoFiltering")]
	public void OnAnisoToggle(bool _state)
	{
		BreakPreset();
		NeedsSaved();
		// true maps to ForceEnable, false to Disable.
		QualitySettings.anisotropicFiltering = !_state ? AnisotropicFiltering.Disable : AnisotropicFiltering.ForceEnable;
	}

	[OptionEvent("GFX/TextureQuality")]
	public void OnTextureQualityChange(int _quality)
	{
		BreakPreset();
		NeedsSaved();
		// The value goes straight to masterTextureLimit: 0 keeps full-size textures, 1 halves
		// them, 3 gives an eighth.
		QualitySettings.masterTextureLimit = _quality;
	}

	[OptionEvent("GFX/ShadowsToggle")]
	public void OnShadowsToggle(bool _state)
	{
		BreakPreset();
		NeedsSaved();
		QualitySettings.shadows = !_state ? ShadowQuality.Disable : ShadowQuality.All;
	}

	[OptionEvent("GFX/ShadowResolution")]
	public void OnShadowResChange(ShadowResolution _res)
	{
		BreakPreset();
		NeedsSaved();
		QualitySettings.shadowResolution = _res;
	}

	[OptionEvent("GFX/VSync")]
	public void OnVSyncChange(int _state)
	{
		NeedsSaved();
		QualitySettings.vSyncCount = _state;
	}

	[OptionEvent("GFX/PixelLights")]
	public void OnPixelLightChange(int _count)
	{
		BreakPreset();
		NeedsSaved();
		QualitySettings.pixelLightCount = _count;
	}

	[OptionEvent("GFX/SoftParticles")]
	public void OnSoftParticlesToggle(bool _state)
	{
		BreakPreset();
		NeedsSaved();
		QualitySettings.softParticles = _state;
	}


	
	[OptionEvent("GFX/AAToggle")]
	public void OnAAToggle(bool _state)
	{
		// Returning before BreakPreset and NeedsSaved means an event that arrives while no options
		// camera exists leaves the preset and the save flag untouched.
		if(LoadOptions.optionsCamera == null)
			return;

		BreakPreset();
		NeedsSaved();
		Antialiasing aa = LoadOptions.optionsCamera.GetComponent<Antialiasing>();
		if(aa)
			aa.enabled = _state;
	}

	[OptionEvent("GFX/AAMode")]
	public void OnAAModeChange(AAMode _mode)
	{
		if(LoadOptions.optionsCamera == null)
			return;

		BreakPreset();
		NeedsSaved();
		Antialiasing aa = LoadOptions.optionsCamera.GetComponent<Antialiasing>();
		if(aa)
			aa.mode = _mode;
	}

	[OptionEvent("GFX/Brightness")]
	public void OnBrightnessChange(int _value)
	{
		if(brightnessCam == null)
			return;

		NeedsSaved();
		// The 20 to 180 slider value is divided by 100 to get the factor: 100 gives 1.0, 20 gives
		// 0.2, 180 gives 1.8.
		BrightnessEffect brightness = brightnessCam.GetComponent<BrightnessEffect>();
		if(brightness)
			brightness.Brightness = _value / 100f;
	}

	[OptionEvent("GFX/SSAOToggle")]
	public void OnSSAOToggle(bool _state)
	{
		if(LoadOptions.optionsCamera == null)
			return;

		BreakPreset();
		NeedsSaved();
		ScreenSpaceAmbientOcclusion ssao = LoadOptions.optionsCamera.GetComponent<ScreenSpaceAmbientOcclusion>();
		if(ssao)
			ssao.enabled = _state;
	}

	[OptionEvent("GFX/SSAOSamples")]
	public void OnSSAOSamplesChange(ScreenSpaceAmbientOcclusion.SSAOSamples _samples)
	{
		if(LoadOptions.optionsCamera == null)
			return;

		BreakPreset();
		NeedsSaved();
		ScreenSpaceAmbientOcclusion ssao = LoadOptions.optionsCamera.GetComponent<ScreenSpaceAmbientOcclusion>();
		if(ssao)
			ssao.m_SampleCount = _samples;
	}

	[OptionEvent("GFX/Bloom")]
	public void OnBloomToggle(bool _state)
	{
		if(LoadOptions.optionsCamera == null)
			return;

		BreakPreset();
		NeedsSaved();
		// Every BloomAndFlares component on the camera is switched, not just the first one.
		BloomAndFlares[] flares = LoadOptions.optionsCamera.GetComponents<BloomAndFlares>();
		foreach(BloomAndFlares flare in flares)
			flare.enabled = _state;
	}

	[OptionEvent("GFX/GlobalFog")]
	public void OnFogToggle(bool _state)
	{
		if(LoadOptions.optionsCamera == null)
			return;

		NeedsSaved();
		GlobalFog fog = LoadOptions.optionsCamera.GetComponent<GlobalFog>();
		if(fog)
			fog.enabled = _state;
	}

	[OptionEvent("GFX/ChromaticAberration")]
	public void OnAberrationToggle(bool _state)
	{
		if(LoadOptions.optionsCamera == null)
			return;

		BreakPreset();
		NeedsSaved();
		VignetteAndChromaticAberration vaca = LoadOptions.optionsCamera.GetComponent<VignetteAndChromaticAberration>();
		if(vaca)
			vaca.enabled = _state;
	}

	[OptionEvent("GFX/Preset")]
	public void OnLoadPreset(GraphicsOptions.Preset _preset)
	{
		switch(_preset)
		{
			// Custom loads nothing; it is the value BreakPreset writes when a single setting
			// changes outside a preset load.
			case GraphicsOptions.Preset.Custom:
				break;

			case GraphicsOptions.Preset.Fast:
				GraphicsOptions.LoadFromPreset(GraphicsOptions.Fast);
				break;

			case GraphicsOptions.Preset.Low:
				GraphicsOptions.LoadFromPreset(GraphicsOptions.Low);
				break;

			case GraphicsOptions.Preset.Medium:
				GraphicsOptions.LoadFromPreset(GraphicsOptions.Medium);
				break;

			case GraphicsOptions.Preset.High:
				GraphicsOptions.LoadFromPreset(GraphicsOptions.High);
				break;

			case GraphicsOptions.Preset.Ultra:
				GraphicsOptions.LoadFromPreset(GraphicsOptions.Ultra);
				break;
		}
	}

	public void BreakPreset()
	{
		// allowBreakPreset is raised while GraphicsOptions.LoadFromPreset applies values, so
		// handlers that run during that load leave the chosen preset selected.
		if(GraphicsOptions.allowBreakPreset > 0)
			return;

		// With no GFX category registered there is nothing to reset.
		OptionsCategory cat = Options.GetCategory("GFX");
		if(cat != null)
			cat.SetOptionValue("Preset", GraphicsOptions.Preset.Custom);
	}

	public void NeedsSaved()
	{
		// This is a static flag on GraphicsOptions; this class only ever sets it.
		GraphicsOptions.needsSaved = true;
	}
}	
