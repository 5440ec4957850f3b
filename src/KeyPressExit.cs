/*
 * Each frame that Space goes down, asks the linked LoadSceneByName to load its configured scene.
 */
using UnityEngine;

public class KeyPressExit : MonoBehaviour
{
    // ================================================================================

    public LoadSceneByName loadSceneByName;


    // ================================================================================

    void Start()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
            loadSceneByName.LoadScene();
    }
}
