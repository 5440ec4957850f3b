/*
 * Fires the inherited onTriggered event again and again, each time after a random delay between
 * minTime and maxTime seconds, redrawn after every firing. Time only builds up while the component
 * is active and enabled, and resetting to zero drops any overshoot.
 */
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;

/// <summary>
/// Invoke the 'UnityEvent' at any point between two times
/// </summary>

[AddComponentMenu("Triggers/Timed Event")]
[AdvancedInspector(false, false)]
public class TimedEvent : Trigger {
    [Inspect(-100)]
    public float minTime;

    [Inspect(-100)]
    public float maxTime;

    private float timeSinceLastTrigger = 0;
    private float randomTime = 0;


    void Start() {
        randomTime = Random.Range(minTime, maxTime);
    }

    void Update() {
        if(isActiveAndEnabled) {
            timeSinceLastTrigger += Time.deltaTime;

            if(timeSinceLastTrigger >= randomTime) {
                onTriggered.Invoke();
                randomTime = Random.Range(minTime, maxTime);
                timeSinceLastTrigger = 0;
            }
        }
    }
}
