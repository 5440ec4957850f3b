using UnityEngine;
using UnityEngine.Events;

public class AnalyticsOnQuit : MonoBehaviour {
    /// <summary>
    /// This class is attched to a game object and on quit, it triggers the event then desctroys itself
    /// 
    /// Currently used by other scripts to attach events to designers etc
    /// </summary>
    public UnityEvent onQuit = new UnityEvent();
    /// <summary>
    /// For quitting, this should be the one to attach events to
    /// </summary>
    /// 
    public static AnalyticsOnQuit Instance
    {
        get
        {
            if (instance == null)
            {
                Debug.Log("Null instance for Analytics Quit");
            }
            return instance;
        }
    }

    static AnalyticsOnQuit instance;

    /// <summary>
    /// The first instance becomes the shared one; a later duplicate removes only this component,
    /// not its game object.
    /// </summary>
    void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Invokes every listener attached to onQuit.
    /// </summary>
    public void TriggerEvent()
    {
        onQuit.Invoke();
    }
}
