/*
 * Stores the latest awakened instance statically and subscribes OnManagerInitialise to
 * InitialisationManager's initialise event.
 */
using UnityEngine;

public class EnvironmentManager : MonoBehaviour {
    //Singleton
    static EnvironmentManager em;
    public static EnvironmentManager Instance { get { return em; } }

    // Use this for initialization
    void Awake () {
        em = this;
        InitialisationManager.Instance.onManagerInitialise += OnManagerInitialise; 
	}

    public void OnManagerInitialise()
    {
    }
}
