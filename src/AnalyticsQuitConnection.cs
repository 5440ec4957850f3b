using UnityEngine;
using UnityEngine.Events;

public class AnalyticsQuitConnection : MonoBehaviour {
    [SerializeField]
    UnityEvent onQuit = new UnityEvent();

	// Use this for initialization
	void Start () {
        // The listener is added on every game start, so the same connection can be added to onQuit
        // more than once.
        InitialisationManager.Instance.onGameStartEvery += () =>
        {
            if (AnalyticsOnQuit.Instance)
            {
                AnalyticsOnQuit.Instance.onQuit.AddListener(() =>
                {
                    onQuit.Invoke();
                });
            }
        };
	}
}
