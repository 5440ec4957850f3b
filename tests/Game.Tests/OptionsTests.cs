/*
 * Exercises the options menu from the main menu, with the option groups as static fields on
 * Options. The constructor and Dispose both reset those statics, so each test starts from, and
 * leaves behind, new-run values. The tests check that sliders, toggles and dropdowns change the
 * live options and engine settings, and that Keep stores the audio options in PlayerPrefs for the
 * next start. They also check that Back asks only after a change, that Discard restores the saved
 * values, and how the graphics preset and individual settings override each other.
 */
using System;
using Example;
using Solnelix.Options;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The options menu: its widgets change the options, Keep/Apply save them, Discard reverts them, the handlers apply them.</summary>
    public class OptionsTests : EngineHost, IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test.
        /// </summary>
        public OptionsTests()
        {
            FreshOptions();
        }

        /// <summary>
        /// Declared with new, this hides the base Dispose. It runs the base clean-up first and then
        /// resets the statics again.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            FreshOptions();
        }

        /// <summary>The option values a new run of the game starts with (they live in static fields).</summary>
        static void FreshOptions()
        {
            Options.gfx = new GraphicsOptions();
            Options.gameplay = new GameplayOptions();
            Options.audio = new AudioOptions();
            Options.input = new InputOptions();
            Options.misc = new MiscOptions();
            // The needsSaved flags are static as well and are cleared with the values.
            AudioOptions.needsSaved = GraphicsOptions.needsSaved = false;
        }

        static void StartMainMenu()
        {
            Scenes.RegisterAll();
            SceneManager.LoadScene(Scenes.MainMenu);
            EngineLoop.Run(3, 1f / 30f);
        }

        static void Click(string _name)
        {
            Assert.Contains(MenuCommands.Clickables(), g => g.name == _name);
            MenuCommands.Click(_name);
            // Three frames after each click let the menu switch panels before the next lookup.
            EngineLoop.Run(3, 1f / 30f);
        }

        static float MixerVolume(string _name)
        {
            // GetFloat returns false when the mixer has no parameter by that name, and the
            // assertion turns that into a test failure.
            Assert.True(OptionsScene.Mixer.GetFloat(_name, out float db));
            return db;
        }

        [Fact]
        public void AVolumeSetOnItsSliderIsSavedOnKeepAndReadBackOnTheNextStart()
        {
            StartMainMenu();
            Click("Options");
            Click("Audio");
            // The master volume slider starts at 90.
            Assert.Equal(90f, OptionsCommands.Widget<Slider>("MasterVolume").value);

            OptionsCommands.Slide("MasterVolume", "50");
            EngineLoop.Step(1f / 30f);
            Assert.Equal(50, Options.audio.masterVolume);
            // A master volume of 50 sets the mixer's masterVol parameter to -20 dB.
            Assert.Equal(-20f, MixerVolume("masterVol"));
            Click("AudioBack");
            Click("Keep");
            // Keep stores the audio options as JSON under the key OPTIONS:Audio.
            Assert.Equal(50, JsonUtility.FromJson<AudioOptions>(PlayerPrefs.GetString("OPTIONS:Audio")).masterVolume);
            Assert.Contains(MenuCommands.Clickables(), g => g.name == "Audio");

            // The next start: fresh values in memory, the stored ones loaded by LoadOptions.
            EngineLoop.Reset();
            // The in-memory options and the mixer are both reset, so a 50 and -20 seen after the
            // restart must come from the stored PlayerPrefs.
            FreshOptions();
            OptionsScene.Mixer.SetFloat("masterVol", 0f);
            StartMainMenu();
            Assert.Equal(50, Options.audio.masterVolume);
            Assert.Equal(-20f, MixerVolume("masterVol"));
            Click("Options");
            Click("Audio");
            Assert.Equal(50f, OptionsCommands.Widget<Slider>("MasterVolume").value);
        }

        [Fact]
        public void BackAsksOnlyAfterAChangeAndDiscardRestoresTheSavedValues()
        {
            StartMainMenu();
            Click("Options");
            Click("Audio");
            OptionsCommands.Slide("MasterVolume", "50");
            Click("AudioBack");
            Click("Keep");

            // Unchanged: Back leaves without asking.
            Click("Audio");
            Click("AudioBack");
            // With no change since Keep, the Keep prompt does not appear and the Audio button is
            // clickable again at once.
            Assert.DoesNotContain(MenuCommands.Clickables(), g => g.name == "Keep");
            Assert.Contains(MenuCommands.Clickables(), g => g.name == "Audio");

            // Changed (and muted): Back asks, Discard restores the saved values and the mixer.
            Click("Audio");
            OptionsCommands.Slide("MasterVolume", "10");
            OptionsCommands.Toggle("GlobalMute");
            EngineLoop.Step(1f / 30f);
            // While muted, the mixer reads -80 dB, whatever the slider shows.
            Assert.Equal(-80f, MixerVolume("masterVol"));
            Click("AudioBack");
            Click("Discard");
            Assert.Equal(50, Options.audio.masterVolume);
            Assert.False(Options.audio.globalMute);
            // Discard brings back both the saved option values and the mixer level they map to.
            Assert.Equal(-20f, MixerVolume("masterVol"));
            Assert.Contains(MenuCommands.Clickables(), g => g.name == "Audio");
        }

        [Fact]
        public void ASettingChangedByHandMakesThePresetCustomAndAPresetSetsItsValues()
        {
            StartMainMenu();
            Click("Options");
            Click("Graphics");
            // The graphics options open on the Medium preset.
            Assert.Equal((int)GraphicsOptions.Preset.Medium, Options.gfx.preset);

            // Choosing index 2 for texture quality sets QualitySettings.masterTextureLimit to 2
            // and switches the preset to Custom. The Preset dropdown then shows Custom at index 0.
            MenuCommands.Choose("TextureQuality", "2");
            EngineLoop.Step(1f / 30f);
            Assert.Equal(2, QualitySettings.masterTextureLimit);
            Assert.Equal((int)GraphicsOptions.Preset.Custom, Options.gfx.preset);
            Assert.Equal(0, OptionsCommands.Widget<TMPro.TMP_Dropdown>("Preset").value);

            // Choosing index 4 selects High. High sets texture quality 0, six pixel lights and
            // high-resolution shadows, overriding the hand-set texture value.
            MenuCommands.Choose("Preset", "4");
            EngineLoop.Step(1f / 30f);
            Assert.Equal((int)GraphicsOptions.Preset.High, Options.gfx.preset);
            Assert.Equal(0, Options.gfx.textureQuality);
            Assert.Equal(0, QualitySettings.masterTextureLimit);
            Assert.Equal(6, QualitySettings.pixelLightCount);
            Assert.Equal(6f, OptionsCommands.Widget<Slider>("PixelLights").value);
            Assert.Equal(ShadowResolution.High, QualitySettings.shadowResolution);
        }
    }
}
