/*
 * Plays sounds for one objective's UI. Init subscribes to the objective's reveal, success and fail
 * events and to the counter events, sending each through TryPlaySound. A static list records
 * requests so that same-time, same-reason sounds can be matched across objectives. A sub-objective
 * skips a match, while a top-level objective stops matches and plays its own. Complete and fail
 * sounds start after 1.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIObjectiveSounds : MonoBehaviour{
    [SerializeField]
    AudioLibrary completeSound;
    [SerializeField]
    AudioLibrary failSound;
    [SerializeField]
    AudioLibrary revealSound;
    [SerializeField]
    AudioLibrary updateSound;

    ObjectiveUI objectiveUI;

    float completeSoundDelay = 1.2f;
    float failSoundDelay = 1.2f;

    /// <summary>
    /// Static, so requests from every instance are compared against each other.
    /// </summary>
    static List<PlayingObjectiveSound> playingSounds = new List<PlayingObjectiveSound>();

    public class PlayingObjectiveSound {
        public AudioSource source;
        public AudioLibrary library;
        public Objective objective;
        public ObjectiveSoundReason reason;

        /// <summary>
        /// Time.time of the request; entries match only when requested at the same frame time.
        /// </summary>
        public float timePlayed;

        public bool cancelled;

        public void Stop() {
            if (source != null) {
                source.Stop();
            }
            // Marking cancelled also stops a delayed sound that has no source yet.
            cancelled = true;
        }
    }
    public enum ObjectiveSoundReason {
        Revealed, Completed, Failed, Update
    }

    // Setup.
    public void Init(){
        // Requires an ObjectiveUI on this object. Reveal is wired twice, and success and fail each
        // queue their delayed sound plus an immediate update sound.
        objectiveUI = GetComponent<ObjectiveUI>();

        // Reveal.
        objectiveUI.connectedObjective.OnObjectiveReveal.AddListener(() => { TryPlaySound(revealSound, ObjectiveSoundReason.Revealed); });
        // Completed.
        objectiveUI.connectedObjective.OnObjectiveSuccess.AddListener(() => { TryPlaySound(completeSound, ObjectiveSoundReason.Completed, completeSoundDelay); });
        // Failed.
        objectiveUI.connectedObjective.OnObjectiveFail.AddListener(() => { TryPlaySound(failSound, ObjectiveSoundReason.Failed, failSoundDelay); });

        // Reveal.
		objectiveUI.connectedObjective.OnObjectiveReveal.AddListener(() => { TryPlaySound(revealSound, ObjectiveSoundReason.Revealed); });
        // Completed.
		objectiveUI.connectedObjective.OnObjectiveSuccess.AddListener(() => { TryPlaySound(updateSound, ObjectiveSoundReason.Update); });
        // Failed.
		objectiveUI.connectedObjective.OnObjectiveFail.AddListener(() => { TryPlaySound(updateSound, ObjectiveSoundReason.Update); });

        objectiveUI.onCounterUp.AddListener(x => { TryPlaySound(updateSound, ObjectiveSoundReason.Update); });
        objectiveUI.onCounterDown.AddListener(x => { TryPlaySound(updateSound, ObjectiveSoundReason.Update); });
    }

    /// <summary> Try and play sound </summary>
    void TryPlaySound(AudioLibrary _library, ObjectiveSoundReason _reason, float _soundDelay = -1f){
        // A null library plays and records nothing.
        if(_library != null){
            // Check parent finished displaying.
            if(_reason == ObjectiveSoundReason.Revealed){
                // A revealed sub-objective stays silent while its parent is still displaying.
                Objective parent = objectiveUI.connectedObjective.ParentObjective;
                if(parent != null && parent.IsFinishedDisplaying == false){
                    return;
                }
            }

            // Remove any null instances.
            playingSounds.RemoveAll(x => x.source == null && x.timePlayed != Time.time);

            // The pruning above keeps a sourceless entry only during its own frame. A delayed
            // sound leaves the list after that, and its coroutine still plays it.
            if(objectiveUI.connectedObjective.IsSubObjective){
                // Check if already played on parent.
                bool alreadyPlayed = playingSounds.Exists(x => x.timePlayed == Time.time && x.reason == _reason);
                // Any same-reason entry from this frame, whichever objective made it, makes the
                // sub-objective skip.
                if(alreadyPlayed == false){
                    PlaySound(_library, _reason, _soundDelay);
                }
            }
            else{
                // Kill any instances of this sound type.
                playingSounds.ForEach(x => {
                    // Only requests from this frame are stopped, including delayed ones that are
                    // not yet playing.
                    if(x.timePlayed == Time.time && x.reason == _reason){
                        x.Stop();
                    }
                });

                PlaySound(_library, _reason, _soundDelay);
            }
        }
    }

    void PlaySound(AudioLibrary _library, ObjectiveSoundReason _reason, float _soundDelay){
        PlayingObjectiveSound pos = new PlayingObjectiveSound();
        pos.source = null;
        pos.library = _library;
        pos.timePlayed = Time.time;
        pos.reason = _reason;
        // Recorded before playback so that later calls in the same frame see it, even when it is
        // delayed.
        playingSounds.Add(pos);

        // Only a positive delay uses the coroutine; the default -1 plays at once.
        if(_soundDelay > 0){
            StartCoroutine(PlaySoundDelay(_soundDelay, pos));
        }
        else{
            pos.source = pos.library.PlayClip(Vector3.zero);
        }
    }

    IEnumerator PlaySoundDelay(float _delay, PlayingObjectiveSound _playingSound){
        yield return new WaitForSeconds(_delay);
        // Skips playback if the sound was stopped during the wait.
        if(_playingSound.cancelled == false){
            _playingSound.source = _playingSound.library.PlayClip(Vector3.zero);
        }
    }
}
