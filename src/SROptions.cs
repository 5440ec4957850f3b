/*
 * Holds the settings and actions shown in a debug options panel, grouped by CategoryAttribute and
 * ordered within a group by SortAttribute. A single shared instance is reached through Current.
 * Most toggles only store a flag in a private field, while the cheat, cinematic, mission and
 * cutscene members act at once on scene singletons such as CameraManager, LifeformManager and
 * CutsceneManager. Camera-speed properties find their component once and cache it, while the
 * field-of-view and vision-cone members search the cameras again on each use. Nested attributes
 * carry display name, range, increment and sort metadata, and OnPropertyChanged raises
 * PropertyChanged for subscribers.
 */
using UnityEngine;
using System.ComponentModel;
using Solnelix;
using Solnelix.Saving;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Game.Mutagen;
using System;

/// <summary>
/// These options are displayed in the debug view. eg: public string MyString { get; set; }
/// </summary>
public class SROptions
{
	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="SROptions"/> class.
	/// </summary>
	public SROptions()
	{
	}

	/// <summary>
	/// Gets the current instance of the options class.
	/// </summary>
	public static SROptions Current
	{
		// Returns the instance built by the static initializer; the public constructor can still
		// create others that do not share its state.
		get { return _current; }
	}

	#endregion // Constructors

	#region Data

	/// <summary>
	/// Created once, when the class is first used, so every caller of Current reads and writes the
	/// same settings.
	/// </summary>
	private static readonly SROptions _current = new SROptions();

	/// <summary>
	/// Backing flags for the properties below; none of their setters call OnPropertyChanged.
	/// </summary>
	private bool infiniteAP;
	private bool noCooldowns;
	private bool infiniteBiomass;
	private bool infiniteAttackActions;
	private bool allowDelete;
	private bool noAlertSounds;
	private bool fastEnabled;
	/// <summary>
	/// Written by SelectSelected with whatever object is currently selectable.
	/// </summary>
	public GameObject select;
	private bool followHumanTurns;
	private bool debugControlsEnabled = true;
	private bool tutorialPrompts = true;
	private float fastTime = 3f;

	#endregion // Data
	
	/// <summary>
	/// The getter and setter of each cheat flag simply read and write its private field, with no
	/// side effects.
	/// </summary>
	[CategoryAttribute("Cheats")]
	[Sort(1)]
	public bool InfiniteAP
	{
		get
		{
			return this.infiniteAP;
		}
		set
		{
			this.infiniteAP = value;
		}
	}

	[CategoryAttribute("Cheats")]
	[Sort(2)]
	public bool NoCooldowns
	{
		get
		{
			return this.noCooldowns;
		}
		set
		{
			this.noCooldowns = value;
		}
	}

	[CategoryAttribute("Cheats")]
	[Sort(3)]
	public bool InfiniteBiomass
	{
		get
		{
			return this.infiniteBiomass;
		}
		set
		{
			this.infiniteBiomass = value;
		}
	}

	[CategoryAttribute("Cheats")]
	[Sort(3)]
	public bool InfiniteAttackActions
	{
		get
		{
			return this.infiniteAttackActions;
		}
		set
		{
			this.infiniteAttackActions = value;
		}
	}

	[CategoryAttribute("Cheats")]
	[Sort(4)]
	public int Mutagen
	{
		get
		{
			// Reads OverwriteMutagen from the MutagenManager singleton and returns 0 when there is
			// no manager; the setter also does nothing without one.
			MutagenManager manager = Singleton.GetSingletonOfType<MutagenManager>(); 

			if (manager != null)
			{
				return manager.OverwriteMutagen;
			}

			return 0;

		}
		set
		{
			MutagenManager manager = Singleton.GetSingletonOfType<MutagenManager>();

			if (manager != null)
			{
				manager.OverwriteMutagen = value;
			}
			
		}
	}

	[CategoryAttribute("Cheats")]
	[Sort(5)]
	public void RevealLevel()
    {
	   FogOfWarManager.Instance.Recalculate(true);
	}

	[CategoryAttribute("Cheats")]
	[Sort(6)]
	public bool AllowDelete
	{
		get { return this.allowDelete; }
		set
		{
			this.allowDelete = value;
		}
	}

	[CategoryAttribute("Cheats")]
    [Sort(7)]
    public void KillAll()
    {
		// Sets health to zero on every entity that has a Game.Unit component and lacks the
		// Matriarch label; entities without a unit component are left untouched.
		foreach (Entity entity in LifeformManager.Instance.allEntities)
		{
			if (entity.HasLabel("Matriarch"))
				continue;

			if (entity.GetComponent<Game.Unit>() == null)
				continue;

			entity.Health.Current.Value = 0;
		}
    }

    [CategoryAttribute("Cheats")]
    [Sort(7)]
    public void ExileAll()
    {
        // Uses the same filter as KillAll but calls Exile on each matching unit instead of zeroing
        // its health.
        foreach (Entity entity in LifeformManager.Instance.allEntities)
        {
            if (entity.HasLabel("Matriarch"))
                continue;

            if (entity.GetComponent<Game.Unit>() == null)
                continue;

            entity.Exile();
        }
    }

    [CategoryAttribute("Cheats")]
	[Sort(8)]
	public bool NoAlertSounds {
		get { return this.noAlertSounds; } 
		set {
			this.noAlertSounds = value;
		}
	}

	[CategoryAttribute("Cheats")]
	[Sort(9)]
	public void WinGame()
	{
		// Finds every GameOverAction in the scene and runs the ones whose reason is one of the
		// four win reasons; LoseGame runs exactly the complementary set.
		GameOverAction[] goActions = GameObject.FindObjectsOfType<GameOverAction>();
		
		foreach(GameOverAction action in goActions)
		{
			if (action.reason == GameOverAction.GameOverReason.Win || action.reason == GameOverAction.GameOverReason.EndGameWin || action.reason == GameOverAction.GameOverReason.TutorialWin || action.reason == GameOverAction.GameOverReason.BetaLevelWin)
			{
				action.DoAction();
			}
		}
	}

	[CategoryAttribute("Cheats")]
	[Sort(10)]
	public void LoseGame()
	{
		GameOverAction[] goActions = GameObject.FindObjectsOfType<GameOverAction>();
		
		foreach(GameOverAction action in goActions)
		{
			// Any reason other than the four win reasons counts as a loss here, so each
			// GameOverAction is run by exactly one of WinGame and LoseGame.
			if (action.reason != GameOverAction.GameOverReason.Win && action.reason != GameOverAction.GameOverReason.EndGameWin && action.reason != GameOverAction.GameOverReason.TutorialWin && action.reason != GameOverAction.GameOverReason.BetaLevelWin)
			{
				action.DoAction();
			}
		}
	}

    [CategoryAttribute("Cinematics")]
	[Sort(1)]
    public void HideUI()
    {
        // Turns off both UI cameras, hides the UIWorld layer on the main camera and disables the
        // HUD and SystemHUD canvases; ShowUI undoes each of these steps in the same order.
        CameraManager.Instance.UICamera.gameObject.SetActive(false);
        CameraManager.Instance.UIWorldOverlayCamera.gameObject.SetActive(false);
        CameraManager.Instance.Cam.HideLayer("UIWorld");
        HUD.Instance.GetComponent<Canvas>().enabled = false;
        SystemHUD.Instance.GetComponent<Canvas>().enabled = false;
    }

    [CategoryAttribute("Cinematics")]
	[Sort(2)]
    public void ShowUI()
    {
        CameraManager.Instance.UICamera.gameObject.SetActive(true);
        CameraManager.Instance.UIWorldOverlayCamera.gameObject.SetActive(true);
        CameraManager.Instance.Cam.ShowLayer("UIWorld");
        HUD.Instance.GetComponent<Canvas>().enabled = true;
        SystemHUD.Instance.GetComponent<Canvas>().enabled = true;
    }
    /// <summary>
    /// Cached on the first use of GameCameraSpeed and reused afterwards.
    /// </summary>
    private LookAtPointCam lapc;
    [CategoryAttribute("Cinematics")]
	[Sort(3)]
    public float GameCameraSpeed
    {
        get
        {
            // Unity objects test as false when null or destroyed, so the lookup runs again after
            // the camera is destroyed; the setter writes only if a LookAtPointCam was found.
            if(!lapc)
            {
                lapc = CameraManager.Instance.GetComponentInChildren<LookAtPointCam>();
            }
            return lapc.movementSpeed;
        }
        set
        {
            if (!lapc)
            {
                lapc = CameraManager.Instance.GetComponentInChildren<LookAtPointCam>();
            }
            if (lapc)
            {
                lapc.movementSpeed = value;
            }
        }
    }

    private DebugCam dc;
    [CategoryAttribute("Cinematics")]
	[Sort(4)]
    public float DebugCameraSpeed
    {
        get
        {
            // Uses the same cache-then-look-up pattern as GameCameraSpeed, but for the DebugCam
            // normalSpeed.
            if(!dc)
            {
                dc = CameraManager.Instance.GetComponentInChildren<DebugCam>();
            }
            return dc.normalSpeed;
        }
        set
        {
            if (!dc)
            {
                dc = CameraManager.Instance.GetComponentInChildren<DebugCam>();
            }
            if (dc)
            {
                dc.normalSpeed = value;
            }
        }
    }

    private Camera[] cams;
    [CategoryAttribute("Cinematics")]
	[Sort(5)]
    public float CameraFOV
    {
        get
        {
            // Searches again on every access, so cameras added later are included; the getter
            // reports the first camera's field of view, while the setter applies the value to all
            // of them.
            cams = CameraManager.Instance.GetComponentsInChildren<Camera>();
            
            return cams[0].fieldOfView;
        }
        set
        {
            cams = CameraManager.Instance.GetComponentsInChildren<Camera>();
            
            foreach (Camera cam in cams)
            {
                cam.fieldOfView = value;
            }
        }
    }

    private bool showCones = true;
    [CategoryAttribute("Cinematics")]
	[Sort(6)]
    public bool ShowVisionCones
    {
        get
        {
            return showCones;
        }
        set
        {
            showCones = value;
            
            // Passing true includes inactive cameras, so LOSCam is found even while disabled; only
            // a camera with exactly that name has its Floor layer shown or hidden.
            cams = CameraManager.Instance.GetComponentsInChildren<Camera>(true);
            
            foreach (Camera cam in cams)
            {
                if (cam.gameObject.name == "LOSCam")
                {
                    if (showCones)
		            {
                        cam.ShowLayer("Floor");
                    }
                    else
                    {
                        cam.HideLayer("Floor");
                    }
                }
            }
        }
    }

    private bool showObjectives = true;
    [CategoryAttribute("Cinematics")]
	[Sort(7)]
    public bool ShowObjectives
    {
        get
        {
            return showObjectives;
        }
        set
        {
            showObjectives = value;

            // Toggles the parent of the objective text, so the whole container appears or
            // disappears with it.
            ObjectiveText.Instance.transform.parent.gameObject.SetActive(showObjectives);
        }
    }

    private bool showBlackBars = true;
    [CategoryAttribute("Cinematics")]
	[Sort(8)]
    public bool ShowBlackBars
    {
        get
        {
            return showBlackBars;
        }
        set
        {
            showBlackBars = value;
            // Activates or deactivates the BlackBarsController GameObject itself, not just its
            // visuals.
            BlackBarsController.Instance.gameObject.SetActive(showBlackBars);
        }
    }

    private bool debugEnabled = true;

	[CategoryAttribute("Debug")]
    public bool DebugControlsEnabled
    {
        get
        {
            return debugControlsEnabled;
        }
        set
        {
            debugControlsEnabled = value;
        }
    }

	/// <summary>
	/// FastTime is listed under "DebugSettings", a category separate from "Debug", where IsFastTime
	/// appears.
	/// </summary>
	[CategoryAttribute("DebugSettings")]
	[Sort(5)]
	public float FastTime
	{ 
		get { return this.fastTime; }
		set 
		{
			this.fastTime = value;
		}
	}
	
	[CategoryAttribute("Debug")]
	[Sort(5)]
	public bool IsFastTime
	{
		get { return this.fastEnabled; }
		set 
        {
			this.fastEnabled = value;
		}
	}


	[CategoryAttribute("Debug")]
	[Sort(6)]
	public void SelectSelected()
    {
        // Copies the current selectable object into the public select field.
        select = Solnelix.FindInteractableObjects.Instance.Selectable;
    }

	[CategoryAttribute("Debug")]
	[Sort(7)]
	public bool IsTutorialEnabled
	{
		get { return this.tutorialPrompts; }
		set
		{
			this.tutorialPrompts = value;
		}
	}

	[CategoryAttribute("Debug")]
	[Sort(8)]
	public void DisplayAllTutorialPrompts()
	{
		List<TutorialAction> actions = new List<TutorialAction>(GameObject.FindObjectsOfType<TutorialAction>());
		
		actions.Sort((TutorialAction x, TutorialAction y) => {
			// Orders by name with string.CompareTo, and for equal names puts the smaller delay
			// first; for example, two actions named Intro with delays 2 and 0.5 run the 0.5 one
			// first.
			return x.name.CompareTo(y.name) != 0 ? x.name.CompareTo(y.name) : x.delay < y.delay ? -1 : 1; });
		
		foreach (TutorialAction action in actions)
		{
			// Runs every TutorialAction in the scene in that order within a single call.
			action.DoAction();
		}
	}

	[CategoryAttribute("Debug")]
	[Sort(9)]
	public bool EnableDebugCamera
	{
		get
		{
			// Reports false when there is no DebugCam instance, and the setter is ignored in that
			// case.
			return DebugCam.Instance != null && DebugCam.Instance.enabled;
		}
		set
		{
			if (DebugCam.Instance != null)
			{
				DebugCam.Instance.enabled = value;
			}
		}
	}

	private bool fadeDuringCutsceneSkip = true;

	[CategoryAttribute("Debug")]
	[Sort(10)]
	public bool FadeDuringCutsceneSkip
	{
		get { return this.fadeDuringCutsceneSkip; }
		set { this.fadeDuringCutsceneSkip = value; }
	}
	private bool showAllUnits;

	[CategoryAttribute("Debug")]
	[Sort(11)]
	public bool ShowAllUnits
	{
		get { return this.showAllUnits; }
		set { this.showAllUnits = value; }
	}
	
	private bool controlHumans;

	[CategoryAttribute("Debug")]
	[Sort(12)]
	public bool ControlHumans
	{
		get { return this.controlHumans; }
		set { this.controlHumans= value; }
	}

	[CategoryAttribute("Debug")]
	[Sort(13)]
	public void ClearAchievements()
	{
		// Both achievement buttons do nothing when there is no Achievements instance.
		if (Achievements.Instance != null)
		{
			Achievements.Instance.ClearAchievements();
		}
	}

	[CategoryAttribute("Debug")]
	[Sort(14)]
	public void ClearStats()
	{
		if (Achievements.Instance != null)
		{
			Achievements.Instance.ClearStats();
		}
	}

    [CategoryAttribute("Missions")]
	[Sort(1)]
    public void LoadTutorial()
    {
        // Each mission button passes a fixed scene name to LoadMission.
        LoadMission("Level_0_MissionTutorial");
    }

    [CategoryAttribute("Missions")]
	[Sort(2)]
    public void LoadM01()
    {
        LoadMission("Level_1_Mission01");
    }

    [CategoryAttribute("Missions")]
	[Sort(3)]
    public void LoadM02()
    {
        LoadMission("Level_2_Mission02");
    }

    [CategoryAttribute("Missions")]
	[Sort(4)]
    public void LoadM03()
    {
        LoadMission("Level_3_Mission03");
    }

    [CategoryAttribute("Missions")]
	[Sort(5)]
    public void LoadM04()
    {
        LoadMission("Level_4_Mission04");
    }

    [CategoryAttribute("Missions")]
	[Sort(6)]
    public void LoadM05()
    {
        LoadMission("Level_5_Mission05");
    }

    [CategoryAttribute("Missions")]
	[Sort(7)]
    public void LoadM06()
    {
        LoadMission("Level_6_Mission06");
    }

    [CategoryAttribute("Missions")]
	[Sort(8)]
    public void LoadM07()
    {
        LoadMission("Level_7_Mission07");
    }

    
    private void LoadMission(string _sceneName)
    {
        // Both static LoadLevelManager fields are set before the transition starts: the chosen
        // scene name is stored and slotToLoad is cleared.
        LoadLevelManager.sceneToLoad = _sceneName;
        LoadLevelManager.slotToLoad = string.Empty; 
        Transitions.LoadSceneWithTransition<SceneTransition>(Transitions.defaultTransition, "Loading", null, null);
    }
    

    [CategoryAttribute("Cutscenes")]
	[Sort(1)]
    public void PlayCutscene1()
    {
        // Cutscene buttons pass zero-based indices, so PlayCutscene1 queues index 0 and
        // PlayCutscene15 queues index 14.
        CutsceneManager.Instance.QueueCutscene(0);
    }

    [CategoryAttribute("Cutscenes")]
	[Sort(2)]
    public void PlayCutscene2()
    {
        CutsceneManager.Instance.QueueCutscene(1);
    }

    [CategoryAttribute("Cutscenes")]
	[Sort(3)]
    public void PlayCutscene3()
    {
        CutsceneManager.Instance.QueueCutscene(2);
    }

    [CategoryAttribute("Cutscenes")]
	[Sort(4)]
    public void PlayCutscene4()
    {
        CutsceneManager.Instance.QueueCutscene(3);
    }

    [CategoryAttribute("Cutscenes")]
	[Sort(5)]
    public void PlayCutscene5()
    {
        CutsceneManager.Instance.QueueCutscene(4);
    }

    [CategoryAttribute("Cutscenes")]
	[Sort(6)]
    public void PlayCutscene6()
    {
        CutsceneManager.Instance.QueueCutscene(5);
    }
    
    [CategoryAttribute("Cutscenes")]
	[Sort(7)]
    public void PlayCutscene7()
    {
        CutsceneManager.Instance.QueueCutscene(6);
    }
    
    [CategoryAttribute("Cutscenes")]
	[Sort(8)]
    public void PlayCutscene8()
    {
        CutsceneManager.Instance.QueueCutscene(7);
    }

    [CategoryAttribute("Cutscenes")]
	[Sort(9)]
    public void PlayCutscene9()
    {
        CutsceneManager.Instance.QueueCutscene(8);
    }

    [CategoryAttribute("Cutscenes")]
	[Sort(10)]
    public void PlayCutscene10()
    {
        CutsceneManager.Instance.QueueCutscene(9);
    }

    [CategoryAttribute("Cutscenes")]
	[Sort(11)]
    public void PlayCutscene11()
    {
        CutsceneManager.Instance.QueueCutscene(10);
    }

    [CategoryAttribute("Cutscenes")]
	[Sort(12)]
    public void PlayCutscene12()
    {
        CutsceneManager.Instance.QueueCutscene(11);
    }

    [CategoryAttribute("Cutscenes")]
	[Sort(13)]
    public void PlayCutscene13()
    {
        CutsceneManager.Instance.QueueCutscene(12);
    }

    [CategoryAttribute("Cutscenes")]
	[Sort(14)]
    public void PlayCutscene14()
    {
        CutsceneManager.Instance.QueueCutscene(13);
    }

    [CategoryAttribute("Cutscenes")]
	[Sort(15)]
    public void PlayCutscene15()
    {
        CutsceneManager.Instance.QueueCutscene(14);
    }

    bool fastAI = true;
    [CategoryAttribute("Experimental")]
    public bool FastAITurns
    {
        get
        {
            return this.fastAI;
        }
        set
        {
            this.fastAI = value;
		}
	}
    
    bool simultaniousMovement = true;

    [CategoryAttribute("Game")]
    public void ResetCamera()
    {
        // Places the camera at the world origin with no rotation.
        CameraManager.Instance.SetCameraPositionRotation(Vector3.zero, Quaternion.identity);
    }

    [CategoryAttribute("Graphics")]
    public float ShadowDistance
    {
        get
        {
            // Reads and writes Unity's global QualitySettings.shadowDistance, so the change
            // affects all cameras, not one.
            return QualitySettings.shadowDistance;
        }
        set
        {
            QualitySettings.shadowDistance = value;
        }
    }

    [CategoryAttribute("Level")]
    public void RestartLevel()
    {
        // Reloads the active scene by name, then hides the debug panel.
        SceneLoader.LoadScene(SceneManager.GetActiveScene().name);
        SRDebug.Instance.HideDebugPanel();
    }

    [CategoryAttribute("Level")]
    public void Quit()
    {
        // Application.Quit has no effect inside the Unity editor.
        Application.Quit();
    }

    #region INotifyPropertyChanged Members

    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged with this instance as the sender; the null check makes it do nothing
    /// when there are no subscribers.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, propertyName);
        }
    }

    #endregion

    #region Nested type: DisplayName

    /// <summary>
    /// Attribute to specify to display a different name in the debug view. By default setting attribute= does not change any functionality in the code, only the title in the debug view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        /// <summary>
        /// The label shown in the panel in place of the member name.
        /// </summary>
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            this.Name = name;
        }
    }

    #endregion

    #region Nested type: NumberRange

    /// <summary>
    /// Attribute to specify a minimum or maximum range of values accepted to set in the debug view. (Value still wont be clamped if the value is manually set via code ie: instance.MyValue = 0;
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public readonly double Max;
        public readonly double Min;

        /// <summary>
        /// The arguments come in (min, max) order, although Max is declared first.
        /// </summary>
        public NumberRangeAttribute(double min, double max)
        {
            this.Min = min;
            this.Max = max;
        }
    }

    #endregion

    #region Nested type: Increment

    /// <summary>
    /// Attribut to specify how much a number should increment by in the debug view
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        /// <summary>
        /// The step by which the panel changes the value.
        /// </summary>
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            this.Increment = increment;
        }
    }

    #endregion

    #region Nested type: Sort

    /// <summary>
    /// Attribute to make a member of a category display in a specific order
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        /// <summary>
        /// The value given in [Sort(n)] on the members above.
        /// </summary>
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            this.SortPriority = priority;
        }
    }

    #endregion
}

/// <summary>
/// Handler signature for PropertyChanged: the sender and the name of the property that changed.
/// </summary>
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
