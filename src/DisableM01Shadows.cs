/*
 * When doIt is set, Awake disables shadows if the active scene or the scene being loaded names
 * Level_1_Mission01, and enables all shadows otherwise.
 */
using Solnelix.Saving;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DisableM01Shadows : MonoBehaviour
{
    [SerializeField]
    private bool doIt = true;

    private void Awake()
    {
        if (doIt)
        {
            QualitySettings.shadows = !SceneManager.GetActiveScene().name.Contains("Level_1_Mission01") && !LoadLevelManager.sceneToLoad.Contains("Level_1_Mission01") ? ShadowQuality.All : ShadowQuality.Disable;
        }
    }
}
