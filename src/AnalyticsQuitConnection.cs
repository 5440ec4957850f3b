using UnityEngine;
using UnityEngine.Events;

public class AnalyticsQuitConnection : MonoBehaviour {
    [SerializeField]
    UnityEvent onQuit = new UnityEvent();

	// Use this for initialization
	void Start () {
        // The listener is refreshed on every game start and removed in OnDestroy, so the connection
        // is added to onQuit only once, and not at all once its level is left.
        InitialisationManager.Instance.onGameStartEvery += () =>
        {
            if (AnalyticsOnQuit.Instance)
            {
                AnalyticsOnQuit.Instance.onQuit.RemoveListener(InvokeQuit);
                AnalyticsOnQuit.Instance.onQuit.AddListener(InvokeQuit);
            }
        };
	}

    private void InvokeQuit()
    {
        onQuit.Invoke();
    }

    void OnDestroy()
    {
        if (AnalyticsOnQuit.Instance)
            AnalyticsOnQuit.Instance.onQuit.RemoveListener(InvokeQuit);
    }
}
