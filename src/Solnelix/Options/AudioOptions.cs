/*
 * Declares the Audio option category: a global mute toggle plus master, music, SFX, UI and voice
 * volume sliders ranging from 0 to 100, each starting at 90.
 */
using UnityEngine;

namespace Solnelix.Options
{
	[OptionCategory("Audio")]
	public class AudioOptions : OptionsCategory
	{
		[Option("GlobalMute", displayName="menus/options/audio/mute")]
		public bool globalMute;

		/// <summary>
		/// OptionVisibility names IsNotMuted, which ties each volume slider's visibility to mute
		/// being off.
		/// </summary>
		[Option("MasterVolume", displayName="menus/options/audio/master")]
		[OptionSlider(0, 100)]
		[OptionVisibility("IsNotMuted")]
		public int masterVolume = 90;
		[Option("MusicVolume", displayName="menus/options/audio/music")]
		[OptionSlider(0, 100)]
		[OptionVisibility("IsNotMuted")]
		public int musicVolume = 90;
		[Option("SFXVolume", displayName="menus/options/audio/sfx")]
		[OptionSlider(0, 100)]
		[OptionVisibility("IsNotMuted")]
		public int sfxVolume = 90;
		[Option("UIVolume", displayName="menus/options/audio/ui")]
		[OptionSlider(0, 100)]
		[OptionVisibility("IsNotMuted")]
		public int uiVolume = 90;
		[Option("VoiceVolume", displayName="menus/options/audio/voice")]
		[OptionSlider(0, 100)]
		[OptionVisibility("IsNotMuted")]
		public int voiceVolume = 90;

		/// <summary>
		/// Static, so one flag is shared by every AudioOptions instance.
		/// </summary>
		public static bool needsSaved;

		public bool IsNotMuted()
		{
			return !globalMute;
		}
	}
}
