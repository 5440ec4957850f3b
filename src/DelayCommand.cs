/*
 * Pauses dialogue for the seconds in data, losing one frame's Time.deltaTime per yield; it stops
 * early if the pool is interrupted, and unparsable data means no wait.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class DelayCommand : DialogueCommand
{
    #region Properties
    #endregion
    
    #region Invocations
    public override IEnumerator DoCommand()
    {
        float delayTime = 0;

        float.TryParse(this.data, out delayTime);

        while (delayTime > 0 && !pool.IsInterrupted)
        {
            delayTime -= Time.deltaTime;
            yield return null;
        }
    }
    #endregion
}
