/*
 * When run, queues the assigned cutscene with CutsceneManager instead of playing it at once; an
 * unset cutscene is ignored.
 */
using UnityEngine;

public class PlayCutsceneAction : GameAction {

    public Cutscene cutsceneName;

    protected override void OnAction() {
        PlayCutscene();
    }

    void PlayCutscene() {
        if (cutsceneName != null) {
            CutsceneManager.Instance.QueueCutscene(cutsceneName);
        }
    }
}
