/*
 * Plays a named clip on an Animation component when run. It raises preAnimationStart before the
 * clip and onAnimationFinished after it, either at once or, with waitForFinish, once the clip
 * stops playing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Actions/Play Animation")]
public class PlayAnimationAction : GameAction {

    [SerializeField]
    Animation ani;
    [SerializeField]
    bool waitForFinish;
    [SerializeField]
    string animationName = string.Empty;
    [SerializeField]
    UnityEvent preAnimationStart = new UnityEvent();
    [SerializeField]
    UnityEvent onAnimationFinished = new UnityEvent();

    protected override void OnAction() {
        // A disabled component or an inactive object skips everything, including both events.
        if (!enabled || !gameObject.activeInHierarchy) {
            return;
        }
        base.OnAction();
        if (ani) {
            StartCoroutine(WaitForFinish());
        }
    }

    IEnumerator WaitForFinish() {
        preAnimationStart.Invoke();
        ani.Play(animationName);
        if (waitForFinish) {
            while (ani.IsPlaying(animationName)) {
                yield return null;
            }
        }
        onAnimationFinished.Invoke();
    }
}
