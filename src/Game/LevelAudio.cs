/*
 * Starts and controls a level's music and ambient loops by passing calls on to
 * BackgroundMusicManager and SFXAudioManager. On post-load it plays the defaults unless the game
 * is loading from a save slot. Ambient libraries are kept in ambiences, and the AudioSource
 * started for each one is kept in ambientSources. That dictionary lets PlayAmbience start a
 * library only once, until StopAmbience removes it.
 */
using UnityEngine;
using System.Collections.Generic;
using Solnelix.Saving;

namespace Game
{
    /// <summary>
    /// Used to change audio per level
    /// </summary>
    public class LevelAudio : GameBehaviour
    {
        public AudioLibrary backgroundMusicLibrary;
        public List<AudioLibrary> ambiences;
        public bool doMixerTransition;
        public bool playDefaultOnStart = true;
        /// <summary>
        /// Each library maps to the source PlayClip returned for it; an entry here means that
        /// library is already playing.
        /// </summary>
        private Dictionary<AudioLibrary, AudioSource> ambientSources = new Dictionary<AudioLibrary, AudioSource>();

        public override void OnPostLoad()
        {
            base.OnPostLoad();

            // Default audio is skipped when loading from a slot or when playDefaultOnStart is
            // false.
            if (!LoadLevelManager.loadingFromSlot && playDefaultOnStart)
                PlayDefaultAudio();
        }

        public void PlayDefaultAudio()
        {
            // Clears any global pause on the AudioListener before any music or ambience starts.
            AudioListener.pause = false;

            if (BackgroundMusicManager.Instance != null)
            {
                BackgroundMusicManager.Instance.CurrentLevelAudio = this;

                if (backgroundMusicLibrary != null)
                {
                    // The level's music starts at once when there is no current song, no current
                    // source, or a source that is not playing; otherwise it is queued behind the
                    // current music.
                    if (BackgroundMusicManager.Instance.CurrentSong == null || BackgroundMusicManager.Instance.CurrentMusicAudSource == null || (BackgroundMusicManager.Instance.CurrentMusicAudSource != null && !BackgroundMusicManager.Instance.CurrentMusicAudSource.isPlaying))
                    {
                        BackgroundMusicManager.Instance.StartBGM(backgroundMusicLibrary);
                    }
                    else
                    {
                        BackgroundMusicManager.Instance.AddMusicToQueue(backgroundMusicLibrary);
                    }
                }
            }

            if (ambiences.Count > 0)
            {
                // Each library here is already in ambiences, so PlayAmbience does not add to the
                // list while it is being iterated.
                foreach (AudioLibrary _lib in ambiences)
                    PlayAmbience(_lib);
            }

            if (doMixerTransition && SFXAudioManager.Instance != null)
            {
                SFXAudioManager.Instance.GameStartTransition(1f);
            }
        }

        public void ChangeMusic(AudioLibrary _newMusic)
        {
            if (BackgroundMusicManager.Instance != null)
            {
                // Songs are compared by name, so a library with the same name as the current song
                // does not restart it.
                if (BackgroundMusicManager.Instance.CurrentSong == null || BackgroundMusicManager.Instance.CurrentSong.name != _newMusic.name)
                {
                    BackgroundMusicManager.Instance.ChangeBGM(_newMusic);
                }
            }
        }

        public void ForceMusicChange(AudioLibrary _newMusic)
        {
            if (BackgroundMusicManager.Instance != null)
            {
                // Unlike ChangeMusic, this calls ChangeBGM even when the same song is already
                // current.
                BackgroundMusicManager.Instance.ChangeBGM(_newMusic);
            }
        }

        public void FadeOutMusic(bool _stopOnFade)
        {
            if (BackgroundMusicManager.Instance != null)
            {
                BackgroundMusicManager.Instance.FadeOutBGM(_stopOnFade);
            }
        }

        public void FadeOutMusicOverTime(float _fadeTime)
        {
            if (BackgroundMusicManager.Instance != null)
            {
                BackgroundMusicManager.Instance.FadeOutBGM(_fadeTime);
            }
        }

        public void FadeInMusic()
        {
            if (BackgroundMusicManager.Instance != null)
            {
                BackgroundMusicManager.Instance.FadeBGMIn(BackgroundMusicManager.Instance.CurrentSong, 1, 0);
            }
        }

        public void CrossFadeAtTime(AudioLibrary _audLib)
        {
            if (BackgroundMusicManager.Instance != null)
            {
                BackgroundMusicManager.Instance.Crossfade(_audLib, 1);
            }
        }

        public void AddToQueue(AudioLibrary _audLib)
        {
            BackgroundMusicManager.Instance.AddMusicToQueue(_audLib);
        }

        public void PlayNextInQueue(float _fadeTime = 1f)
        {
            if (BackgroundMusicManager.Instance != null)
            {
                BackgroundMusicManager.Instance.PlayNextInQueue(_fadeTime);
            }
        }

        public void AddAmbience(AudioLibrary _lib)
        {
            // Rejects null and duplicate libraries, so each library appears in ambiences at most
            // once.
            if (_lib != null && !ambiences.Contains(_lib))
                ambiences.Add(_lib);
        }

        private void RemoveAmbience(AudioLibrary _lib)
        {
            if (_lib != null && ambiences.Contains(_lib))
                ambiences.Remove(_lib);
        }

        public void PlayAmbience(AudioLibrary _lib)
        {
            if (_lib != null)
            {
                if (!ambiences.Contains(_lib))
                    AddAmbience(_lib);

                if (!ambientSources.ContainsKey(_lib))
                {
                    // The returned source is parented under this object and recorded, so a second
                    // PlayAmbience call for the same library does nothing.
                    AudioSource audS = _lib.PlayClip(Vector3.zero);
                    audS.transform.parent = this.transform;
                    ambientSources.Add(_lib, audS);
                }
            }
        }

        public void StopAmbience(AudioLibrary _lib)
        {
            // Only libraries in ambiences are stopped; any other library is ignored.
            if (_lib != null && ambiences.Contains(_lib))
            {
                // Stops the sound by library name and removes it from the list and from
                // ambientSources, so PlayAmbience can start this library again later.
                SFXAudioManager.Instance.StopSFX(_lib.name);
                RemoveAmbience(_lib);
                ambientSources.Remove(_lib);
            }
        }
    }
}
