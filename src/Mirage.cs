using UnityEngine.SceneManagement;
using UnityEngine.AI;
using Solnelix;
using UnityEngine;

using UnityEngine.UI;



using AdvancedInspector;
using TMPro;

/// <summary>
/// Empty behaviour with no fields or logic.
/// </summary>
public class Mirage : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
