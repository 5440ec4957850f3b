using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Linq;

/// <summary>
/// A Singleton manager class that is used to tell when cutscenes are running. Useful for avoid implementing cutscene-specific
/// logic into existing systems.
/// </summary>
public class CutsceneManager : MonoBehaviour 
{
	/// <summary>
	/// A queue of cutscenes that play one after another.
	/// </summary>
    static List<Cutscene> cutsceneQueue = new List<Cutscene>();
	private Cutscene currentCutscene;

	/// <summary>
	/// All cutscenes contained in the level. For convenience/events to allocate specific cutscenes.
	/// </summary>
	private List<Cutscene> allCutscenes = new List<Cutscene>();

	/// <summary>
	/// Hidden from the inspector and filled in code in Start, so listeners set in the editor are
	/// not used.
	/// </summary>
	[HideInInspector]
	public UnityEvent onCutsceneStart = new UnityEvent();
	[HideInInspector]
	public UnityEvent onCutsceneFinish = new UnityEvent();

	// Should non-cutscene objects hide vision cones during this cutscene?
	private bool hideVisionCones;

	/// <summary>
	/// The reference to the singleton instance.
	/// </summary>
	private static CutsceneManager cm;

	/// <summary>
	/// Automatically creates itself upon accessing if it hasn't already been instantiated. This ensures
	/// any cutscene class referenced instance is available.
	/// </summary>
	public static CutsceneManager Instance
	{
		get
		{
			// The getter creates the manager on demand, so reading Instance is never null but can
			// spawn an object.
			if (cm == null)
			{
				GameObject manager = new GameObject();
				manager.name = "CutsceneManager";

				cm = manager.AddComponent<CutsceneManager>();
				// Keeps the manager in the Master scene when it is loaded, so it outlives
				// unloading of level scenes.
				Scene sceneParent = SceneManager.GetSceneByName("Master");
				if (sceneParent.isLoaded)
				{
					SceneManager.MoveGameObjectToScene(cm.gameObject, sceneParent);
				}
			}
			return cm;
		}
	}

	public static List<Cutscene> GetCutsceneQueue
	{
		get {return cutsceneQueue; }
	}

	public List<Cutscene> AllLevelCutscenes
	{
		get { return allCutscenes; }
	}

    public bool KeepVisionConesHidden
    {
        get { return hideVisionCones; }
        set { hideVisionCones = value; }
    }

	private void Awake()
	{		
		if (cm == null)
		{
			cm = this;
			// The queue is static, so it is reset here to drop cutscenes from an earlier level.
			cutsceneQueue = new List<Cutscene>();
			hideVisionCones = false;
		}
	}
	
	private void Start()
	{
		if (onCutsceneStart != null)
		{
			if(PauseMenuButton.Instance != null)
			{
				onCutsceneStart.AddListener(PauseMenuButton.Instance.UpdateVisibility);
			}

			if(VRManager.Instance != null)
			{
				onCutsceneStart.AddListener(VRManager.Instance.RecenterVR);
			}

			onCutsceneStart.AddListener(PathPrediction.HidePath);
		}

		if(onCutsceneFinish != null)
		{
			if(PauseMenuButton.Instance != null)
			{
				onCutsceneFinish.AddListener(PauseMenuButton.Instance.UpdateVisibility);
			}
		}
	}

    private void Update()
	{
		PlayNextInQueue();
	}

	/// <summary>
	/// Add to a list of all alive cutscenes.
	/// </summary>
	public void Add(Cutscene _cutscene)
	{
		allCutscenes.Add(_cutscene);
		// Kept sorted by hierarchy order so the indices used by QueueCutscene(int) follow the
		// editor layout.
		allCutscenes = allCutscenes.OrderBy(x => x.transform.GetSiblingIndex()).ToList();
	}

    /// <summary>
    /// Add cutscene to queue and it will play as soon as the previous cutscene stops playing (leaving the queue).
    /// </summary>
    /// <param name="_cutscene">Add cutscene to queue.</param>
    public void QueueCutscene(Cutscene _cutscene)
    {
        // Duplicates and interrupted cutscenes are ignored, so queuing is safe to repeat.
        if (!cutsceneQueue.Contains(_cutscene) && !_cutscene.IsInterrupted)
        {
            cutsceneQueue.Add(_cutscene);
        }
    }

	/// <summary>
	/// Queue a cutscene by index order in the editor.
	/// </summary>
	public void QueueCutscene(int _index)
	{
		if (_index >= 0 && _index < allCutscenes.Count)
		{
			var cutscene = allCutscenes[_index];
			// An index out of range is ignored without warning.
			this.QueueCutscene(cutscene);
		}
	}

    private void PlayNextInQueue()
    {
        if (cutsceneQueue.Count > 0) 
		{
			// Only one cutscene runs at a time; the next is picked up only after OnCutsceneFinish
			// clears currentCutscene.
			if (currentCutscene == null)
			{
				currentCutscene = cutsceneQueue[0];
				// A cutscene already playing becomes current without being restarted.
				if (!currentCutscene.IsPlaying)
				{
					cutsceneQueue[0].Play();
				}
			}
		}
    }

    /// <summary>
    /// Is the current cutscene being skipped?
    /// </summary>
    public bool IsCutsceneSkipping
    {
        get { return Cutscene.current != null && Cutscene.current.Skipping; }
    }

	/// <summary>
	/// Returns if a cutscene is active or not, also detects if the scene is skipping.
	/// </summary>
	public bool IsCutsceneActive
	{
		get
		{ 
			return Cutscene.current != null ? (Cutscene.current.Skipping || Cutscene.current.IsPlaying) : false; 
		}
	}

	public void OnCutsceneFinish(Cutscene _cutscene)
	{
		// The finished cutscene must leave the queue here, or it would be picked up again next
		// frame.
		cutsceneQueue.Remove(_cutscene);
		currentCutscene = null;
		onCutsceneFinish.Invoke();
	}

	public bool CutscenePlaying
	{
		get { return Current != null && Current.IsPlaying; }
	}

	public Cutscene Current
	{
		get { return currentCutscene; }
	}

	public bool AlreadyInQueue(Cutscene _cutscene)
	{
	  return cutsceneQueue.Contains(_cutscene);	
	}
}
