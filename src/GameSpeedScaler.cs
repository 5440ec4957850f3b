/*
 * Forwards game-speed changes to TimeManager. An instant change passes 0 as the SlowMo duration, a
 * timed change takes its duration and target from a GameSpeedVars, and a reset runs at once or
 * over time. Each call does nothing if there is no TimeManager instance.
 */
using UnityEngine;

public class GameSpeedScaler : MonoBehaviour
{
    // ================================================================================
	
    
    // ================================================================================

	void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}

    public void SetSpeedInstant(float _gameSpeed)
    {
        if(TimeManager.Instance != null)
        {
            TimeManager.Instance.SlowMo(0f, _gameSpeed);    //instantly alter
        }
    }

    public void SetSpeed(GameSpeedVars _speedVars)
    {
        if(TimeManager.Instance != null && _speedVars != null)
        {
            TimeManager.Instance.SlowMo(_speedVars.timeToAlter, _speedVars.desiredGameSpeed); //alter time
        }
    }

    public void ResetToNormal(float _timeToTake)
    {
        if(TimeManager.Instance != null)
        {
            if(_timeToTake <= 0)
            {
                TimeManager.Instance.ResetTimeInstant();
            }
            else
            {
                // The coroutine is started on TimeManager, so it belongs to TimeManager rather
                // than to this component.
                TimeManager.Instance.StartCoroutine(TimeManager.Instance.ResetTimeOverTime(_timeToTake));
            }
        }
    }
}
