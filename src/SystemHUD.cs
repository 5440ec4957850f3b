/*
 * Keeps a static reference to the most recently awakened instance, read through Instance.
 */
using UnityEngine;

public class SystemHUD : MonoBehaviour {

    private static SystemHUD instance;

    void Awake() {
        instance = this;
    }

    public static SystemHUD Instance {
        get {
            return instance;
        }
    }
}
