/*
 * Drives the Loading scene. On Awake it loads the slot in LoadLevelManager.slotToLoad, or
 * otherwise the scene in sceneToLoad, additively, and it reports one 0 to 1 progress value to a
 * LoadingBar. A game load adds Master (0.2 of the bar), then the level (0.5), then waits for
 * InitialisationManager (0.3). A load whose target equals defaultLevel skips Master and
 * initialisation and jumps from 0.5 to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Events;
using Solnelix;
using Solnelix.Saving;

public class LoadLevel : MonoBehaviour {

    public LoadingBar loadingBar;
    public string defaultLevel = string.Empty;
    public static JSONObject levelJSON = null;
    public static bool isLoadingSceneLevel = false;
    public static UnityEvent onPostLoad = new UnityEvent();
    private float progress = 0f;

    private void Awake(){
        isLoadingSceneLevel = true;
        Load(LoadLevelManager.slotToLoad);
    }
    public void Load(string _slot){
        StartCoroutine(LoadCo(_slot));
    }
    IEnumerator LoadCo(string _slot){

        // A fresh event for each load drops listeners added during earlier loads, so listeners
        // must subscribe after this line to hear this load's onPostLoad.
        onPostLoad = new UnityEvent();

        LoadingProgress = 0f;
        Time.timeScale = 1f;
        // An empty target falls back to defaultLevel, which makes this a menu load (see
        // LoadingToMenu).
        if(LoadLevelManager.sceneToLoad == string.Empty)
            LoadLevelManager.sceneToLoad = defaultLevel;

        Mission mission = null;
        if(_slot != string.Empty){
            LoadLevelManager.loadingFromSlot = true;
            // A missing file leaves mission null and sceneToLoad unchanged; a mission hash that
            // matches no mission sends the load to defaultLevel.
            var _filepath = SaveManager.slotPath + _slot + ".txt";
            if (System.IO.File.Exists(_filepath)){
                levelJSON = new JSONObject(System.IO.File.ReadAllText(_filepath));
                string _missionHash = string.Empty;
                levelJSON["LEVELDATA"].GetField(out _missionHash, "MISSIONHASH");
                mission = Mission.Hash2Mission(_missionHash);
                LoadLevelManager.sceneToLoad = mission != null ? mission.sceneName : defaultLevel;
            }
        }
        if(mission == null)
            mission = CampaignProgress.Instance.GetMissionWithScene(LoadLevelManager.sceneToLoad);

        if(mission != null){
            mission.Played = true;
            mission.TimesMissionLoaded += 1;
        }

        Timer.StartTimer("loading");

        LoadLevelManager.loadingFromMenu = true;

        GlobalEventsManager.Reset();
        Reactions.Reset();
        PrefabInstance.Reset();
        JGUIDs.Reset();

        // Scene loading waits until any running transition has finished.
        while (Transitions.IsTransitioning)
            yield return null;

        if(!LoadingToMenu){
            yield return StartCoroutine(LoadMasterScene());
            SFXAudioManager.Instance.SkipCutsceneTransition();
        }

        yield return StartCoroutine(LoadLevelScene(0.5f));

        yield return null;
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(LoadLevelManager.sceneToLoad));

        isLoadingSceneLevel = false;

        Timer.OutputTimer("loading");

        // For a menu load from a slot, the save is applied by a transition running
        // SaveManager.LoadGameFromSlotCo, and this waits for its onProcessingFinished; a null
        // transition skips the wait.
        if(LoadingToMenu && LoadingFromSlot){
            bool finished = false;

            var trans = Transitions.LoadSceneWithTransition<SceneTransition>(Transitions.defaultTransition, 
                                (SaveManager.LoadGameFromSlotCo(LoadLevelManager.slotToLoad)),
                                x =>{
                                    x.onProcessingFinished.AddListener(() => finished = true);
                                }
                            );
            while(trans != null && !finished)
                yield return null;
        }

        // Initialisation fills the last 0.3. For example, after Master and the level the bar sits
        // at 0.7, and InitialisationManager.progress 0.5 gives 0.85.
        float currentProgress = LoadingProgress;
        float endProgress = currentProgress + 0.3f;
        if(!LoadingToMenu){
            Timer.StartTimer("init");
            while(InitialisationManager.Initialising){
                LoadingProgress = Mathf.Lerp(currentProgress, endProgress, InitialisationManager.progress);
                yield return null;
            }
            Timer.OutputTimer("init");
            yield return null;
        }
        LoadingProgress = 1f;
        onPostLoad.Invoke();

        // The Loading scene unloads itself only after the onPostLoad listeners have run.
        SceneManager.UnloadScene("Loading");

        // The slot and menu flags stay set after a game load and are cleared only when the target
        // was the menu.
        if(LoadingToMenu){
            LoadLevelManager.loadingFromSlot = false;
            LoadLevelManager.loadingFromMenu = false;
        }
    }
    private bool LoadingToMenu {
        get { return LoadLevelManager.sceneToLoad == defaultLevel; }
    }
    private IEnumerator LoadMasterScene(float _totalPercentage = 0.2f){
        AsyncOperation masterLoadASync = SceneManager.LoadSceneAsync("Master", LoadSceneMode.Additive);
        masterLoadASync.allowSceneActivation = false;

        float currentProgress = LoadingProgress;
        float endProgress = currentProgress + _totalPercentage;

        // While allowSceneActivation is false, Unity holds progress at 0.9, so progress/0.9 spans
        // this band. For example, progress 0.45 with a start of 0 and a band of 0.2 gives 0.1.
        while(masterLoadASync.progress < 0.9f){
            LoadingProgress = Mathf.Lerp(currentProgress, endProgress, masterLoadASync.progress/0.9f);
            yield return null;
        }
        LoadingProgress = endProgress;

        masterLoadASync.allowSceneActivation = true;
        while(!masterLoadASync.isDone)
            yield return null;
    }
    private IEnumerator LoadLevelScene(float _totalPercentage = 0.8f){
        AsyncOperation levelLoadASync = SceneManager.LoadSceneAsync(LoadLevelManager.sceneToLoad, LoadSceneMode.Additive);
        levelLoadASync.allowSceneActivation = false;

        float currentProgress = LoadingProgress;
        float endProgress = currentProgress + _totalPercentage;
        while(levelLoadASync.progress < 0.9f){
            LoadingProgress = Mathf.Lerp(currentProgress, endProgress, levelLoadASync.progress/0.9f);
            yield return null;
        }
        LoadingProgress = endProgress;

        levelLoadASync.allowSceneActivation = true;
        while(!levelLoadASync.isDone)
            yield return null;
    }
    public static bool LoadingFromSlot {
        get { return LoadLevelManager.loadingFromSlot; }
    }
    public static bool LoadingFromMenu {
        get { return LoadLevelManager.loadingFromMenu; }
    }
    /// <summary>
    /// Setting the value also forwards it to the loading bar, which animates toward it.
    /// </summary>
    public float LoadingProgress {
        get { return progress; }
        set { 
            progress = value; 
            OnProgressChanged(value); 
        }
    }
    public void OnProgressChanged(float _percent){
        if(loadingBar != null)
            loadingBar.SetLoadingBar(_percent);
    }

}
