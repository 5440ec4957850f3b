/*
 * Adds unscaled frame time to the referenced PlayTime each frame, so setting timeScale to zero
 * does not stop the count.
 */
using UnityEngine;

public class PlayTimer : MonoBehaviour
{
    // Values
    [SerializeField] private PlayTime playTime;

    // Properties
    public PlayTime PlayTime { get { return playTime; } }

    // Methods
    private void Update()
    {
        IncrementPlayTime();
    }
    private void IncrementPlayTime()
    {
        playTime.SecondsPlayed += Time.unscaledDeltaTime;
    }
}
