/*
 * Turns audio option changes into a save flag. Each tagged handler ignores the new value and only
 * sets AudioOptions.needsSaved.
 */
using Solnelix.Options;
using UnityEngine;

public class AudioHandler : MonoBehaviour
{
    void Awake()
    {
        // Listeners are registered only when no GraphicsHandler singleton exists or it sits on
        // this same GameObject. All public methods are handed to Options, including the
        // OptionEvent handlers below.
        GraphicsHandler gh = Singleton.GetSingletonOfType<GraphicsHandler>();
        if (gh != null && gh.gameObject != gameObject)
        {
            return;
        }
        Options.AddListeners(this, GetType().GetMethods());
    }

     [OptionEvent("Audio/GlobalMute")]
    public void OnMuteChange(bool _state)
    {
        NeedsSaved();
    }

    [OptionEvent("Audio/MasterVolume")]
    public void OnMasterVolumeChange(int _value)
    {
        NeedsSaved();
    }

    [OptionEvent("Audio/MusicVolume")]
    public void OnMusicVolumeChange(int _value)
    {
        NeedsSaved();
    }

    [OptionEvent("Audio/SFXVolume")]
    public void OnSFXVolumeChange(int _value)
    {
        NeedsSaved();
    }

    [OptionEvent("Audio/UIVolume")]
    public void OnUIVolumeChange(int _value)
    {
        NeedsSaved();
    }

    [OptionEvent("Audio/VoiceVolume")]
    public void OnVoiceVolumeChange(int _value)
    {
        NeedsSaved();
    }

    public void NeedsSaved()
    {
        AudioOptions.needsSaved = true;
    }
}
