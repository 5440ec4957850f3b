/*
 * Tracks playing sound effects and drives audio mixer snapshots. Each AudioLibrary name maps to
 * the AudioSource that most recently registered under it, and each entity maps to the library name
 * it last used, so StopSFX can reach an entity's sound through those two lookups.
 * ScheduleSFXRemoval waits out a clip's length, clears its reference and then destroys the
 * source's object. The transition methods cross-fade from the remembered current snapshot to a
 * named one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public class SFXAudioManager : GameBehaviour 
{
    /// <summary>
    /// Static instance assigned in Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    private static SFXAudioManager sfxMan;
    public static SFXAudioManager Instance { get { return sfxMan; } }

    public AudioMixer audioMixer;
    private GameObject levelAudioParent;

    /// <summary>
    /// Maps a library name to the latest AudioSource registered for it; the value becomes null once
    /// that source is cleared.
    /// </summary>
    private Dictionary<string, AudioSource> mostRecentLibraryRefence = new Dictionary<string, AudioSource>();
    
    private Dictionary<Entity, string> entitySoundRefs = new Dictionary<Entity, string>();

    private AudioMixerSnapshot currentSnapshot;
    
    public GameObject LevelAudioParent { get { return levelAudioParent; } set { levelAudioParent = value; } }

    protected override void Awake()
    {
        base.Awake();
        mostRecentLibraryRefence = new Dictionary<string, AudioSource>();
        entitySoundRefs = new Dictionary<Entity, string>();
        sfxMan = this;
    }    

    public void AddNewSFX(AudioLibrary _Lib, AudioSource _audSource)
    {
        //override last sound added to AudioLibrary
        if(mostRecentLibraryRefence.ContainsKey(_Lib.name) == false)
        {
            mostRecentLibraryRefence.Add(_Lib.name, _audSource);
        }
        else
        {
            mostRecentLibraryRefence[_Lib.name] = _audSource;
        }        
    }

    public void AddNewSFX(Entity _soundmaker, AudioLibrary _lib)
    {
        if(entitySoundRefs.ContainsKey(_soundmaker) == false)
        {
            entitySoundRefs.Add(_soundmaker, _lib.name);
        }
        else
        {
            entitySoundRefs[_soundmaker] = _lib.name;
        }
    }

    public void StopSFX(Entity _entity)
    {
        // Stops the latest source of the entity's library, then nulls the entry so that a second
        // call does nothing until AddNewSFX sets it again.
        if(entitySoundRefs.ContainsKey(_entity) && entitySoundRefs[_entity] != null)
        {
            StopSFX(entitySoundRefs[_entity]);

            entitySoundRefs[_entity] = null;
        }
    }

    public void StopSFX(string _nameRef)
    {
        if (mostRecentLibraryRefence.ContainsKey(_nameRef) && mostRecentLibraryRefence[_nameRef] != null)
        {
            mostRecentLibraryRefence[_nameRef].Stop();
        }
    }

    public void ScheduleSFXRemoval(string _nameRef, AudioSource _source)
    {
        float lengthOfAudio = 0;            

        // Nothing is scheduled for a name never registered through AddNewSFX. The wait is clip
        // length divided by pitch: a 4 s clip at pitch 2 waits 2 s.
        if (mostRecentLibraryRefence.ContainsKey(_nameRef))
        {           
            lengthOfAudio = _source.clip.length / _source.pitch;
            StartCoroutine(WaitForRemoval(_nameRef, _source, lengthOfAudio));
        }
    }

    IEnumerator WaitForRemoval(string _nameRef, AudioSource _source, float _timeToWait)
    {
        float t = 0f;  

        bool useRealTime = false;

        // Time scale is checked once, at the start: if the game is paused then, the wait counts
        // unscaled time so that it still finishes.
        if (Mathf.Approximately(Time.timeScale, 0f))
        {
            useRealTime = true; 
        }

        while (t < _timeToWait)
        {
            if (useRealTime)
            {
                t += Time.unscaledDeltaTime;
            }
            else
            {
                t += Time.deltaTime;
            }             
            yield return null;
        }

        // If this clip is the background music's current song, the music manager moves to the next
        // queued track.
        if (BackgroundMusicManager.Instance != null && BackgroundMusicManager.Instance.CurrentSongNameRef == _nameRef)
        {
            BackgroundMusicManager.Instance.PlayNextInQueue(0f, 1f);
        }

        // A newer sound registered under the same name survives this, because ClearSound only
        // nulls a matching source.
        ClearSound(_nameRef, _source);

        yield return new WaitForSeconds(0.5f); //get buffer to let it finish
        if(_source != null && _source.gameObject != null)
            Destroy(_source.gameObject);
        
    }

    public void ClearSound(string _nameRef, AudioSource _source)
    {
        // Indexes the map directly, so _nameRef must already be registered.
        if (mostRecentLibraryRefence[_nameRef] == _source)
        {
            mostRecentLibraryRefence[_nameRef] = null;
        }
    }
    
    public void SkipCutsceneTransition(float _transitionTime = 0.5f)
    {
        // With no remembered snapshot, the one named Snapshot is faded out.
        if(currentSnapshot == null)
        {
            currentSnapshot = audioMixer.FindSnapshot("Snapshot");
        }

        AudioMixerSnapshot fadeOut = currentSnapshot;
        AudioMixerSnapshot fadeIn = audioMixer.FindSnapshot("SkipCutscene");

        SnapShotTransition(fadeIn, fadeOut, _transitionTime);
    }

    /// <summary>
    /// When game actually starts.
    /// </summary>
    public void GameStartTransition(float _transitionTime = 0.5f)
    {
        // Unlike the other transitions, this one fades out from GameOver whatever snapshot is
        // remembered.
        AudioMixerSnapshot fadeIn = audioMixer.FindSnapshot("Snapshot");
        AudioMixerSnapshot fadeOut = audioMixer.FindSnapshot("GameOver");

        SnapShotTransition(fadeIn, fadeOut, _transitionTime);
    }

    /// <summary>
    /// Transition called when someone loses the game.
    /// </summary>
    public void GameOverTransition(float _transitionTime = 0.5f)
    {
        if(currentSnapshot == null)
        {
            currentSnapshot = audioMixer.FindSnapshot("Snapshot");
        }

        AudioMixerSnapshot fadeOut = currentSnapshot;
        AudioMixerSnapshot fadeIn = audioMixer.FindSnapshot("GameOver");

        SnapShotTransition(fadeIn, fadeOut, _transitionTime);
    }

    public void VideoCutsceneTransition(float _transitionTime = 0.5f)
    {
        if(currentSnapshot == null)
        {
            currentSnapshot = audioMixer.FindSnapshot("Snapshot");
        }

        AudioMixerSnapshot fadeOut = currentSnapshot;
        AudioMixerSnapshot fadeIn = audioMixer.FindSnapshot("VideoCutscene");

        SnapShotTransition(fadeIn, fadeOut, _transitionTime);
    }

    public void TransitionToSnapshot(string _snapshotString)
    {
        if(currentSnapshot == null)
        {
            currentSnapshot = audioMixer.FindSnapshot("Snapshot");
        }

        var fadeIn = audioMixer.FindSnapshot(_snapshotString);

        // FindSnapshot returns null for unknown names, so the transition is skipped and the
        // current snapshot is kept.
        if(currentSnapshot != null && fadeIn != null)
        {
            SnapShotTransition(fadeIn, currentSnapshot, 1f);
        }
    }

    public void SnapShotTransition(AudioMixerSnapshot _fadeIn, AudioMixerSnapshot _fadeOut, float _transitionTime = 0.5f)
    {        
        AudioMixerSnapshot[] snapShots = new AudioMixerSnapshot[2];
        snapShots[0] = _fadeOut;
        snapShots[1] = _fadeIn;

        // Weight 0 goes to the outgoing snapshot and 1 to the incoming one, so the mixer ends
        // fully on _fadeIn.
        float[] weights = new float[2];
        weights[0] = 0;
        weights[1] = 1;

        if (snapShots[0] != null && snapShots[1] != null)
        {
            // Unscaled time lets the blend proceed while Time.timeScale is 0.
            audioMixer.updateMode = AudioMixerUpdateMode.UnscaledTime;
            audioMixer.TransitionToSnapshots(snapShots, weights, _transitionTime);
        }

        // Recorded even when the transition was skipped for a null snapshot, and it becomes the
        // next fade-out source.
        currentSnapshot = _fadeIn;
    }

    public void SetVolume(string _sliderName, float _volValue)
    {
        audioMixer.SetFloat(_sliderName, _volValue);
    }

}
