using System.Collections;
using System.Collections.Generic;
using Solnelix;
using UnityEngine;
using UnityEngine.SceneManagement;
using Solnelix.Saving;

/// <summary>
/// Manager that signals different initialisation events durnig Start events ( order of events )
/// 
/// Currently Events order of execution: 
/// 1. onTileInitialise
/// 2. onUnitInitialise
/// 3. onEnviroInitialise 
/// 4. PostGameLoad
/// 5. GameStart
/// </summary>
public class InitialisationManager : MonoBehaviour
{
    /// <summary>
    /// Initialisation delegate for tiles
    /// </summary>
    public delegate void Initialise();
    /// <summary>
    /// Initialisation event for manager. Fires before anything else.
    /// </summary>
    public event Initialise onManagerInitialise;
    /// <summary>
    /// Fires, during Start, after the first tile has been initialised, but before others.
    /// </summary>
    public event Initialise onTileInitialise;
    /// <summary>
    /// onFOWinit fires after tile initialisation and before the save is loaded.
    /// </summary>
    public event Initialise onFOWinit;
    /// <summary>
    /// Fires, during Start, after TileInitialise.
    /// </summary>
    public event Initialise onUnitInitialise;
    /// <summary>
    /// Fires, during Start, after UnitInitialise
    /// </summary>
    public event Initialise onEnviroInitialise;

    /// <summary>Used to initilaise a game start not during a load from a save. Will not invoke during a load.</summary>
    public event Initialise onGameStartOnce;
    /// <summary>Used to reset game starts after save. Will always invoke.</summary>
    public event Initialise onGameStartEvery;

    /// <summary>
    /// initialising is static and starts true in Awake, so other scripts can check it before Start
    /// runs.
    /// </summary>
    static bool        initialising;
    public static float progress;

    // InitialisationManager instance.
    private static InitialisationManager instance;

    /// <summary>Junk behaviours to load in the correct order.</summary>
    private List<SolnelixBehaviour> junkBehaviours;
    /// <summary>
    /// Behaviours registered here get OnPostLoadFirst and OnPostLoad in list order.
    /// </summary>
    public List<SolnelixBehaviour> JunkBehaviours { get { return junkBehaviours; } }

    /// <summary>The instance of the script</summary>
    public static InitialisationManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject instanceGO = new GameObject("InitialisationManager");
                instance = instanceGO.AddComponent<InitialisationManager>();
            }

            return (instance);
        }
    }

    /// <summary>
    /// Lets you know if the Initialisation manager is running. Do not run any Start functions that use this.
    /// </summary>
    public static bool Initialising { get { return initialising; } }

    /// <summary>
    /// Run on startup. Ensures that there can only be one instance of the game manager, and destroys others that enter the scene.
    /// </summary>
    void Awake()
    {
        // If this is the only instance, keep it.
        if (instance == null)
        {
            instance = this;
            // Only the surviving instance gets a list, so duplicates must never be asked for
            // JunkBehaviours.
            junkBehaviours = new List<SolnelixBehaviour>();
        }
        else
        {
            enabled = false;
            Destroy(gameObject);
            gameObject.SetActive(false);
        }

        // This runs for duplicates too, so a late duplicate resets progress to zero.
        initialising = true;
        progress = 0.0f;
    }

    IEnumerator Start()
    {
        // Wait for the load
        while (LoadLevel.isLoadingSceneLevel) { yield return null; }

        // Get transition
        Mission mission = null;
        // Outside a campaign there is no mission, so the fades below are skipped.
        if (CampaignProgress.Instance != null) mission = CampaignProgress.Instance.LoadedMission;

        // Mission
        if (mission != null) mission.Played = true;

        // Tiles and fog must exist before the save is applied, so this step comes before Load.
        PreGameSaveLoad();
        progress        = 0.1f;

        yield return StartCoroutine(Load());
        progress        = 0.3f;

        // Units and environment initialise after the save is applied, so they see the loaded
        // state.
        PostGameSaveLoad();
        progress        = 0.4f;

        // Wait for all activated abilities to finish.
        while (LifeformManager.Instance.allEntities.Exists(_ => _.Abilities && _.Abilities.HasAbilityInUse)) yield return null;

        progress = 1.0f;

        // Fade in, if a mission is set.
        if (mission != null && FadePanel.Instance != null) yield return StartCoroutine(FadePanel.Instance.FadeInPanel(1.0f));

        // GameStart reads LoadingFromSlot, so it has to run before the load flags are cleared
        // below.
        GameStart();

        LoadLevelManager.loadingFromSlot = false;
        LoadLevelManager.loadingFromMenu = false;

        // initialising turns false before the loading scene unloads and before the fade out.
        initialising = false;

        // Wait until the LevelManager unloads it.
        while (IsLoadingActive) yield return null;
        // One extra frame after the loading scene unloads, before the start sound and the fade
        // out.
        yield return null;


        // Start transition
        if (SFXAudioManager.Instance) SFXAudioManager.Instance.GameStartTransition(1);

        // Fade out
        if (mission != null && CutsceneManager.Instance != null && FadePanel.Instance != null)
        {
            // Fade out completely
            if (!CutsceneManager.Instance.CutscenePlaying) yield return StartCoroutine(FadePanel.Instance.FadeOutPanel(1.0f));
            // Fade out half
            else if (!CutsceneManager.Instance.Current.HidePreCutsceneCameraChanges) yield return StartCoroutine(FadePanel.Instance.FadeOutPanel(0.5f));
        }

    }

     
    private bool IsLoadingActive
    {
        get
        {
            // A scene named exactly "Loading" counts as the loading screen; renaming it ends this
            // wait at once.
            return SceneManager.GetSceneByName("Loading").isLoaded;
        }

    }


    /// <summary>
    /// A fresh start yields nothing here and goes straight to PostGameSaveLoad.
    /// </summary>
    IEnumerator Load()
    {
        // Load slot
        if (LoadLevel.LoadingFromSlot)
            // Load the saved game
            yield return StartCoroutine(SaveManager.LoadGameFromSlotCo(LoadLevelManager.slotToLoad));
    }

    // Function to signal all the events, as well as signal all the GameBehaviours in the scene.
    public void PreGameSaveLoad()
    {
        // Manager Initialisation
        if (onManagerInitialise != null)
            onManagerInitialise();

        // Tile Initialisation
        if (onTileInitialise != null)
            onTileInitialise();

        // FOW Initalisation
        if (onFOWinit != null)
            onFOWinit();

    }

    // Function to signal all the events, as well as signal all the GameBehaviours in the scene.
    public void PostGameSaveLoad()
    {
        // Unit Initialisation
        if (onUnitInitialise != null)
            onUnitInitialise();

        // Environment Initalisation
        if (onEnviroInitialise != null)
            onEnviroInitialise();

        // Load in the correct order.
        for (int i = 0; i < junkBehaviours.Count; i++)
        {
            // OnPostLoadFirst runs only on a fresh start; every behaviour gets it before any gets
            // OnPostLoad.
            if (!LoadLevel.LoadingFromSlot)
                junkBehaviours[i].OnPostLoadFirst();
        }

        // OnPostLoad runs on every start, loaded or not.
        for (int i = 0; i < junkBehaviours.Count; i++)
            junkBehaviours[i].OnPostLoad();

        // FOW Initialisation
        // this needs to happen after loading
        if (FogOfWarManager.Instance != null)
            FogOfWarManager.Instance.Recalculate();

       
    }

    // Function to signal all the game start events, as well as signal all the junk behaviours in the scene.
    public void GameStart()
    {
        // Non-save game starts.
        if (onGameStartOnce != null && !LoadLevel.LoadingFromSlot)
            onGameStartOnce();  //we always want this to be for honest GameStart

        // Save game starts.
        if (onGameStartEvery != null)
            onGameStartEvery();
    }
}
