/*
 * Plays an AudioLibrary at the origin. Play accepts either the library itself or a GameObject that
 * carries one.
 */
using UnityEngine;

[AddComponentMenu("Actions/Play Audio")]
public class PlayAudioAction : GameAction {

    public AudioLibrary audioLibrary;
    protected override void OnAction() {
        Play(audioLibrary);
    }

    public void Play(Object _audioLibrary ) {
        AudioLibrary al = _audioLibrary as AudioLibrary;
        if (al == null && _audioLibrary is GameObject) {
            al = (_audioLibrary as GameObject).GetComponent<AudioLibrary>();
        }
        if (al != null) {
            al.PlayClip(Vector3.zero, null);
        }
    }
}
