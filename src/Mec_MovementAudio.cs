/*
 * Starts a movement sound when the animator state is entered, fades it in each frame up to the
 * library's volume, and stops it on exit. PlayClip supplies the AudioSource, which is stored in
 * playingSource and shared by all three callbacks.
 */
using UnityEngine;

public class Mec_MovementAudio : StateMachineBehaviour
{
    public AudioLibrary movementAudLib;
    AudioSource playingSource;

    public float volIncreasePerSec = 0.1f;
   
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // A source left over from an earlier entry is stopped before the new one replaces it.
        if (playingSource != null)
        {
            if (playingSource.isPlaying)
            {
                playingSource.Stop();
            }
        }
        if (movementAudLib != null)
        {
            playingSource =
            movementAudLib.PlayClip(animator.transform.position);
            // Starting silent lets OnStateUpdate fade it in, and parenting keeps the sound moving
            // with the animated object.
            playingSource.volume = 0;
            playingSource.transform.parent = animator.transform;
            
           
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (playingSource != null)
        {
            // At 0.1 per second and 60 fps, each frame adds about 0.0017, so reaching a library
            // volume of 0.5 takes five seconds; the clamp then holds it there.
            playingSource.volume += volIncreasePerSec * Time.deltaTime;
            playingSource.volume = Mathf.Clamp(playingSource.volume, 0, movementAudLib.volume);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (playingSource != null)
        {
            // Only a source that is still playing is stopped and passed to ClearSound under the
            // library's name.
            if (playingSource.isPlaying)
            {
                playingSource.Stop();
                SFXAudioManager.Instance.ClearSound(movementAudLib.name, playingSource);
            }
        }
      
    }
}
