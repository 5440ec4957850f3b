/*
 * Waits time seconds after Awake, then activates or enables every listed GameObject and behaviour
 * when mode is Enable, and deactivates or disables them otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnableAfterTime : MonoBehaviour
{
    public float time;
    public Mode mode;
    public List<GameObject> gameObjects = new List<GameObject>();
    public List<MonoBehaviour> monoBehaviours = new List<MonoBehaviour>();

    public enum Mode
    {
        Enable, Disable
    }

    void Awake()
    {
        // Invoke finds the method by its string name, so renaming Enable stops the delayed call.
        Invoke("Enable", time);
    }

    void Enable()
    {
        foreach (GameObject g in gameObjects)
        {
            g.SetActive(mode == Mode.Enable ? true : false);
        }

        foreach (MonoBehaviour m in monoBehaviours)
        {
            m.enabled = (mode == Mode.Enable ? true : false);
        }
    }

}
