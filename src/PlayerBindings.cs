/*
 * Keeps one scene-wide PlayerActions set: each enable builds the defaults and overlays bindings
 * stored in PlayerPrefs under Bindings, and each disable destroys the set.
 */
using AdvancedInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerBindings : MonoBehaviour
{
    private PlayerActions playerActions;
    private string saveData;
    private static PlayerBindings instance;
    public PlayerActions PlayerActions
    {
        get
        {
            return this.playerActions;
        }
    }

    private void Awake()
    {
        // The first instance wins; later copies destroy their whole game object.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(base.gameObject);
        }
    }

    public static PlayerBindings Instance
    {
        get
        {
            return instance;
        }
    }

    private void OnEnable()
    {
        playerActions = global::PlayerActions.CreateDefaultBindings();
        // Mouse buttons may be captured when listening for a new binding, and setting a binding
        // removes it from any other action.
        PlayerActions.ListenOptions.IncludeMouseButtons = true;
        PlayerActions.ListenOptions.UnsetDuplicateBindingsOnSet = true;
        // Loading after the defaults lets saved data replace them.
        LoadBindings();
    }

    private void OnDisable()
    {
        playerActions.Destroy();
    }

    private void SaveBindings()
    {
        saveData = playerActions.Save();
        PlayerPrefs.SetString("Bindings", saveData);
    }

    private void LoadBindings()
    {
        if (PlayerPrefs.HasKey("Bindings"))
        {
            this.saveData = PlayerPrefs.GetString("Bindings");
            playerActions.Load(this.saveData);
        }
    }
}
