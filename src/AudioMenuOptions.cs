/*
 * Every LateUpdate pushes the five volume settings from Options.audio into exposed AudioMixer
 * parameters. Each 0–100 value maps linearly onto -40..0 dB, and the result is forced to -80 dB
 * when the value is zero or global mute is on.
 */
using UnityEngine;
using Solnelix.Options;
using UnityEngine.Audio;

public class AudioMenuOptions : MonoBehaviour
{
    [SerializeField] AudioMixer audioMixer;

    void LateUpdate()
    {
        SetVolume("masterVol",  Options.audio.masterVolume);
        SetVolume("musicVol",   Options.audio.musicVolume);
        SetVolume("SFXVol",     Options.audio.sfxVolume);
        SetVolume("UIVol",      Options.audio.uiVolume);
        SetVolume("voiceVol",   Options.audio.voiceVolume);
    }

    void SetVolume(string _volumeSlider, float _volumeValue)
    {
        if (Mathf.Approximately(_volumeValue, 0.0f) || Options.audio.globalMute)
        {
            SetMixerVolume(_volumeSlider, -80f);
        }
        else
        {
            float minVolume = -40.0f;
            float maxVolume = 0.0f;
            // Example: a value of 50 gives a ratio of 0.5, and Lerp(-40, 0, 0.5) gives -20 dB;
            // Mathf.Lerp clamps the ratio, so values above 100 stay at 0 dB.
            float sliderPercentAsRatio = _volumeValue / 100.0f;
            float logVolume = Mathf.Lerp(minVolume, maxVolume, sliderPercentAsRatio);
            SetMixerVolume(_volumeSlider, logVolume);
        }
    }

    public void SetMixerVolume(string _sliderName, float _volValue)
    {
        audioMixer.SetFloat(_sliderName, _volValue);
    }
}
