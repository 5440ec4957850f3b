using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameCutscene.UI;
using Game.Abilities;

/// <summary>
/// A scripted sequence. Its timeline is an Animator state on a child object that also carries
/// @ref CutsceneEvents, whose animation events call the event methods below. Cutscenes register
/// with @ref CutsceneManager, which plays them one at a time from its queue; while one plays it
/// is Cutscene.current and its actors are held out of the normal game.
/// Events name their targets as text: "ActorN" is the actor at index N of the actor list (an
/// actor's object name works too); any other name is looked up in the scene object list, then
/// among this cutscene's children (inactive ones too), then in the scene. Events that need two
/// names take them as "Target,Value".
/// </summary>
public class Cutscene : MonoBehaviour
{
	/// <summary>
	/// The cutscene playing now, or null. Set from Play until the sequence ends.
	/// </summary>
	public static Cutscene current;

	#region Settings

	[Tooltip("The name other scripts use to find this cutscene.")]
	[SerializeField] private string cutsceneName = string.Empty;

	[Tooltip("The state of the timeline Animator that Play starts, on its base layer. The cutscene ends when that state has played to its end.")]
	[SerializeField] private string animatorState = "Cutscene";

	[Tooltip("The entities that take part. Events name them as Actor0, Actor1, ...")]
	[SerializeField] private List<Entity> actors = new List<Entity>();

	[Tooltip("Objects outside this cutscene (or inactive) that events name.")]
	[SerializeField] private List<GameObject> sceneObjects = new List<GameObject>();

	[Tooltip("Renderers that the Enable/DisableRenderers events toggle by object name.")]
	[SerializeField] private List<Renderer> renderers = new List<Renderer>();

	[Tooltip("The transform the camera follows between the Begin and End camera override events.")]
	[SerializeField] private Transform cameraOverride;

	[Tooltip("The wave spawner SpawnWave events start. Found in the scene when not set.")]
	[SerializeField] private WaveSpawner waveSpawner;

	[Tooltip("Can the player skip this cutscene?")]
	[SerializeField] private bool allowSkip = true;

	[Tooltip("Does Escape skip this cutscene (instead of pausing it)?")]
	public bool escapeSkipsCutscene = false;

	[Tooltip("How many times faster the game runs while a skip fast-forwards the cutscene.")]
	[SerializeField] private float skipTimeSpeed = 8f;

	[Tooltip("How many times faster camera pans run while the cutscene is skipped.")]
	[SerializeField] private float skipSpeed = 4f;

	[Tooltip("Can the player move the camera during the cutscene?")]
	[SerializeField] private bool allowInput = false;

	[Tooltip("Do units keep seeing and hearing (and reacting) during the cutscene?")]
	[SerializeField] private bool allowUnitSightHearing = false;

	[Tooltip("Are units that are not actors hidden during the cutscene?")]
	[SerializeField] private bool hideNonActors = false;

	[Tooltip("Are vision cones hidden during the cutscene?")]
	[SerializeField] private bool hideVisionCones = true;

	[Tooltip("Does the game HUD stay up during the cutscene?")]
	[SerializeField] private bool displayHUD = false;

	[Tooltip("Does the screen stay black at level start, so the cutscene's first camera moves are hidden until it fades in itself?")]
	[SerializeField] private bool hidePreCutsceneCameraChanges = false;

	[Tooltip("Does the camera go back to where it was before the cutscene when it ends?")]
	[SerializeField] private bool restoreCamera = true;

	#endregion

	/// <summary>
	/// Seconds of real time the screen takes to fade to black when a skip starts, and back.
	/// </summary>
	private const float skipFadeTime = 0.5f;

	private Animator animator;
	private bool isPlaying;
	private bool sceneComplete;
	private bool skipping;
	private bool fastSkip;
	private bool paused;
	private int playFrame;

	#region MonoBehaviour

	private void Awake()
	{
		animator = GetComponentInChildren<Animator>(true);
		// The timeline waits for Play.
		if (animator != null)
		{
			animator.enabled = false;
		}

		CutsceneManager.Instance.Add(this);
	}

	private void Update()
	{
		if (!isPlaying)
		{
			return;
		}

		UpdatePauseInput();

		// The frame Play ran on is skipped: the animator reports the new state only once it has
		// evaluated.
		if (Time.frameCount > playFrame && TimelineFinished)
		{
			Complete();
		}
	}

	private void OnDestroy()
	{
		if (current == this)
		{
			current = null;
		}
	}

	#endregion

	#region Playback

	/// <summary>
	/// Adds this cutscene to the manager's queue; it plays once the ones before it have ended.
	/// </summary>
	public void QueueCutscene()
	{
		CutsceneManager.Instance.QueueCutscene(this);
	}

	/// <summary>
	/// Starts the sequence at once. CutsceneManager calls this for the cutscene at the head of its
	/// queue. Does nothing while already playing.
	/// </summary>
	public void Play()
	{
		if (isPlaying)
		{
			return;
		}

		// A scene whose actors are gone is dropped, so the manager moves on to the next one.
		if (IsInterrupted)
		{
			Debug.LogWarning("Cutscene " + name + " was interrupted and will not play", gameObject);
			CutsceneManager.Instance.OnCutsceneFinish(this);
			return;
		}

		current = this;
		isPlaying = true;
		sceneComplete = false;
		skipping = false;
		fastSkip = false;
		paused = false;
		playFrame = Time.frameCount;

		// Actors are taken off AI and ambient chatter for the length of the scene.
		foreach (Entity actor in actors)
		{
			if (actor != null && actor.IsAlive && actor.Unit != null)
			{
				actor.Unit.IsAnActor = true;
			}
		}

		if (CutsceneCam.Instance != null)
		{
			CutsceneCam.Instance.StartCutscene();
		}

		if (CutsceneOverlay.Instance != null)
		{
			CutsceneOverlay.Instance.UpdateSkipText(allowSkip);
		}

		if (HasTimeline)
		{
			animator.enabled = true;
			animator.Play(animatorState, 0, 0f);
		}

		// Dialogues set up inside the cutscene start with it.
		foreach (DialogueAction dialogue in GetComponentsInChildren<DialogueAction>(true))
		{
			if (dialogue.StartWithCutscene)
			{
				dialogue.DoAction();
			}
		}

		RefreshEntityDisplay();

		// The HUD's controls are hidden for the scene unless it keeps them; the overlays show them
		// again when the manager reports its end.
		if (!displayHUD && HandleScreenOverlays.Instance != null)
		{
			HandleScreenOverlays.Instance.DisplayButtons(false);
		}

		CutsceneManager.Instance.onCutsceneStart.Invoke();
	}

	/// <summary>
	/// Skips the rest of the cutscene: the screen fades to black and the sequence fast-forwards
	/// (time runs at SkipTimeSpeed) to its end, so every event still happens. Does nothing when
	/// not playing, already skipping, or the cutscene can't be skipped.
	/// </summary>
	public void SkipStart()
	{
		if (!isPlaying || skipping || !allowSkip)
		{
			return;
		}

		if (paused)
		{
			SetPaused(false);
		}

		skipping = true;

		if (CutsceneOverlay.Instance != null)
		{
			CutsceneOverlay.Instance.UpdateSkipText(false);
		}

		if (SFXAudioManager.Instance != null)
		{
			SFXAudioManager.Instance.SkipCutsceneTransition(skipFadeTime);
		}

		StartCoroutine(SkipFade());
	}

	private IEnumerator SkipFade()
	{
		if (FadePanel.Instance != null)
		{
			yield return StartCoroutine(FadePanel.Instance.FadeInPanel(skipFadeTime));
		}

		// The scene may have ended during the fade.
		if (isPlaying)
		{
			fastSkip = true;
		}
	}

	/// <summary>
	/// Without an Animator and controller there is no timeline, and the cutscene ends on the frame
	/// after it starts.
	/// </summary>
	private bool HasTimeline
	{
		get { return animator != null && animator.runtimeAnimatorController != null; }
	}

	/// <summary>
	/// True once the timeline state has played to its end or the animator has left it.
	/// </summary>
	private bool TimelineFinished
	{
		get
		{
			if (!HasTimeline)
			{
				return true;
			}

			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			return !state.IsName(animatorState) || state.normalizedTime >= 1f;
		}
	}

	/// <summary>
	/// Ends the sequence: gives the actors and the camera back, clears the overlays and tells the
	/// manager, which then plays the next queued cutscene.
	/// </summary>
	private void Complete()
	{
		bool wasSkipping = skipping;

		isPlaying = false;
		sceneComplete = true;
		skipping = false;
		fastSkip = false;

		if (paused)
		{
			SetPaused(false);
		}

		foreach (Entity actor in actors)
		{
			// Dead actors keep their (cinematic) death pose.
			if (actor != null && actor.IsAlive)
			{
				if (actor.Unit != null)
				{
					actor.Unit.IsAnActor = false;
				}
				if (actor.AniController != null)
				{
					actor.AniController.CancelCutsceneAnimation();
				}
			}
		}

		if (CutsceneCam.Instance != null)
		{
			CutsceneCam.Instance.EndCutscene(restoreCamera, restoreCamera, restoreCamera);
		}

		if (CutsceneOverlay.Instance != null)
		{
			CutsceneOverlay.Instance.UpdateSkipText(false);
			CutsceneOverlay.Instance.UpdatePauseOverlay(false);
		}

		if (wasSkipping)
		{
			if (SFXAudioManager.Instance != null)
			{
				SFXAudioManager.Instance.TransitionToSnapshot("Snapshot");
			}
			if (FadePanel.Instance != null)
			{
				FadePanel.Instance.FadeOut(skipFadeTime);
			}
		}

		if (current == this)
		{
			current = null;
		}

		RefreshEntityDisplay();

		CutsceneManager.Instance.OnCutsceneFinish(this);
	}

	/// <summary>
	/// The pause key (the pause overlay's, Escape without one) pauses and resumes the cutscene,
	/// unless Escape skips this one.
	/// </summary>
	private void UpdatePauseInput()
	{
		if (skipping)
		{
			return;
		}

		KeyCode pauseKey = CutscenePauseOverlay.Instance != null ? CutscenePauseOverlay.Instance.PauseKey : KeyCode.Escape;
		if (escapeSkipsCutscene && pauseKey == KeyCode.Escape)
		{
			return;
		}

		if (Input.GetKeyDown(pauseKey))
		{
			SetPaused(!paused);
		}
	}

	private void SetPaused(bool _paused)
	{
		paused = _paused;

		if (TimeManager.Instance != null)
		{
			if (_paused)
			{
				TimeManager.Instance.Pause();
			}
			else
			{
				TimeManager.Instance.UnPause();
			}
		}

		if (CutsceneOverlay.Instance != null)
		{
			CutsceneOverlay.Instance.UpdatePauseOverlay(_paused);
			CutsceneOverlay.Instance.UpdateSkipText(!_paused && allowSkip && !skipping && isPlaying);
		}
	}

	/// <summary>
	/// Unit visibility and vision cones depend on the playing cutscene, so they are worked out
	/// again when it starts and ends.
	/// </summary>
	private void RefreshEntityDisplay()
	{
		if (!hideNonActors && !hideVisionCones)
		{
			return;
		}

		foreach (Entity entity in LifeformManager.Instance.allEntities)
		{
			if (entity == null)
			{
				continue;
			}
			if (hideNonActors && entity.AniConfig != null)
			{
				entity.AniConfig.UpdateVisiblity();
			}
			if (hideVisionCones && entity.Vision != null)
			{
				entity.Vision.UpdateVisionCone();
			}
		}
	}

	#endregion

	#region Lookups

	/// <summary>
	/// The actor at _index, or null (with an error) when there is none.
	/// </summary>
	private Entity GetActor(int _index)
	{
		if (_index >= 0 && _index < actors.Count && actors[_index] != null)
		{
			return actors[_index];
		}

		Debug.LogError("Cutscene " + name + " has no actor " + _index, gameObject);
		return null;
	}

	/// <summary>
	/// The actor named "ActorN" (by index) or by its object name, or null.
	/// </summary>
	private Entity FindActor(string _name)
	{
		_name = _name.Trim();
		const string actorString = "Actor";

		int index;
		if (_name.StartsWith(actorString) && int.TryParse(_name.Substring(actorString.Length), out index))
		{
			return GetActor(index);
		}

		return actors.Find(x => x != null && x.name == _name);
	}

	/// <summary>
	/// The object an event names: an actor, a scene object, a child of this cutscene (inactive ones
	/// included), or an active object in the scene. Null, with an error, when nothing matches.
	/// </summary>
	private GameObject FindObject(string _name)
	{
		_name = _name.Trim();

		Entity actor = FindActor(_name);
		if (actor != null)
		{
			return actor.gameObject;
		}

		GameObject found = sceneObjects.Find(x => x != null && x.name == _name);
		if (found != null)
		{
			return found;
		}

		foreach (Transform child in GetComponentsInChildren<Transform>(true))
		{
			if (child.name == _name)
			{
				return child.gameObject;
			}
		}

		found = GameObject.Find(_name);
		if (found == null)
		{
			Debug.LogError("Cutscene " + name + " could not find \"" + _name + "\"", gameObject);
		}
		return found;
	}

	/// <summary>
	/// Splits "Target,Value" event data. Logs an error and returns false when there are fewer
	/// than _count parts.
	/// </summary>
	private bool SplitData(string _data, int _count, out string[] _parts)
	{
		_parts = (_data ?? string.Empty).Split(',');
		for (int i = 0; i < _parts.Length; i++)
		{
			_parts[i] = _parts[i].Trim();
		}

		if (_parts.Length < _count)
		{
			Debug.LogError("Cutscene " + name + " event data \"" + _data + "\" needs " + _count + " comma separated parts", gameObject);
			return false;
		}
		return true;
	}

	/// <summary>
	/// The Animator an event names: an actor's model animator or the named object's.
	/// </summary>
	private Animator FindAnimator(string _name)
	{
		Entity actor = FindActor(_name);
		if (actor != null)
		{
			return actor.AniController != null ? actor.AniController.AnimatorComponent : null;
		}

		GameObject go = FindObject(_name);
		return go != null ? go.GetComponentInChildren<Animator>(true) : null;
	}

	#endregion

	#region Camera events

	/// <summary>
	/// Stops the camera following CameraOverride.
	/// </summary>
	public void EndOverride()
	{
		if (CutsceneCam.Instance != null)
		{
			CutsceneCam.Instance.DisableCutsceneCamera();
		}
	}

	/// <summary>
	/// Marks where a skipped cutscene drops the camera override, so the camera does not race
	/// through the fast-forwarded shots.
	/// </summary>
	public void CAMERA_OVERRIDE_SKIP()
	{
		if (skipping)
		{
			EndOverride();
		}
	}

	/// <summary>
	/// Puts the camera back where it was when the cutscene started.
	/// </summary>
	public void ResetCameraTransform()
	{
		if (CutsceneCam.Instance != null)
		{
			CutsceneCam.Instance.ResetCameraTransform();
		}
	}

	/// <summary>
	/// Pans the camera to the named @ref FocusPoint.
	/// </summary>
	public void SetFocusPoint(string _name)
	{
		GameObject go = FindObject(_name);
		FocusPoint focusPoint = go != null ? go.GetComponent<FocusPoint>() : null;
		if (focusPoint != null)
		{
			focusPoint.Begin();
		}
	}

	/// <summary>
	/// Fades the screen to black over _duration seconds of real time.
	/// </summary>
	public void FadeToBlack(float _duration)
	{
		if (FadePanel.Instance != null)
		{
			FadePanel.Instance.FadeIn(_duration);
		}
	}

	/// <summary>
	/// Fades the screen in from black over _duration seconds of real time.
	/// </summary>
	public void FadeFromBlack(float _duration)
	{
		if (FadePanel.Instance != null)
		{
			FadePanel.Instance.FadeOut(_duration);
		}
	}

	#endregion

	#region Scene events

	/// <summary>
	/// Plays a sound effect library.
	/// </summary>
	/// <param name="_audio">An AudioLibrary, or a GameObject holding one.</param>
	/// <param name="_target">Where it plays: an actor or object name; empty plays at this cutscene.</param>
	/// <param name="_attach">Not zero: the sound moves with the target.</param>
	public void PlayAudio(Object _audio, string _target, int _attach)
	{
		AudioLibrary library = _audio as AudioLibrary;
		GameObject libraryObject = _audio as GameObject;
		if (library == null && libraryObject != null)
		{
			library = libraryObject.GetComponent<AudioLibrary>();
		}
		if (library == null)
		{
			Debug.LogError("Cutscene " + name + " PlayAudio has no audio library", gameObject);
			return;
		}

		Transform at = transform;
		if (!string.IsNullOrEmpty(_target))
		{
			GameObject target = FindObject(_target);
			if (target != null)
			{
				at = target.transform;
			}
		}

		AudioSource source = library.PlayClip(at.position);
		if (source == null)
		{
			return;
		}

		if (_attach != 0)
		{
			source.transform.SetParent(at);
		}

		// Registered by library name, so a StopAudio event can stop it.
		if (SFXAudioManager.Instance != null)
		{
			SFXAudioManager.Instance.AddNewSFX(library, source);
			if (!source.loop)
			{
				SFXAudioManager.Instance.ScheduleSFXRemoval(library.name, source);
			}
		}
	}

	/// <summary>
	/// Calls the method _senderFunction on every script of this cutscene and its children (e.g.
	/// StartHighlight on a @ref CutsceneHighlight).
	/// </summary>
	public void Broadcast(string _senderFunction)
	{
		gameObject.BroadcastMessage(_senderFunction, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Starts wave _waveNumber of the wave spawner.
	/// </summary>
	public void SpawnWave(int _waveNumber)
	{
		if (waveSpawner == null)
		{
			waveSpawner = FindObjectOfType<WaveSpawner>();
		}

		if (waveSpawner != null)
		{
			waveSpawner.Begin(_waveNumber);
		}
		else
		{
			Debug.LogError("Cutscene " + name + " has no wave spawner", gameObject);
		}
	}

	/// <summary>
	/// Switches the level's scheme: the int field is the scheme index, the float field the delay.
	/// </summary>
	public void ChangeScheme(AnimationEvent _event)
	{
		if (SchemeManager.Instance != null)
		{
			SchemeManager.Instance.StartSchemeChange(_event.intParameter, _event.floatParameter);
		}
	}

	public void EnableGameObject(string _name)
	{
		GameObject go = FindObject(_name);
		if (go != null)
		{
			go.SetActive(true);
		}
	}

	public void DisableGameObject(string _name)
	{
		GameObject go = FindObject(_name);
		if (go != null)
		{
			go.SetActive(false);
		}
	}

	/// <summary>
	/// Shows or hides an actor's model, or the renderers of the renderer list on objects named
	/// _name.
	/// </summary>
	public void AlterRenderersState(string _name, bool _state)
	{
		Entity actor = FindActor(_name);
		if (actor != null && actor.Unit != null)
		{
			actor.Unit.AlterRenderersState(_state);
			return;
		}

		string trimmed = _name.Trim();
		foreach (Renderer rend in renderers)
		{
			if (rend != null && rend.name == trimmed)
			{
				rend.enabled = _state;
			}
		}
	}

	/// <summary>
	/// Data "Target,State": plays the state on the target's Animator. An actor plays it on its
	/// "Cutscene" layer when its controller has one.
	/// </summary>
	public void PlayAnimatorState(string _animation)
	{
		string[] parts;
		if (!SplitData(_animation, 2, out parts))
		{
			return;
		}

		Entity actor = FindActor(parts[0]);
		if (actor != null)
		{
			if (actor.AniController == null)
			{
				return;
			}
			int layer = actor.AniController.GetLayerIndex("Cutscene");
			if (layer >= 0)
			{
				actor.AniController.AnimatorComponent.SetLayerWeight(layer, 1f);
				actor.AniController.Play(parts[1], layer, 0f);
			}
			else
			{
				actor.AniController.Play(parts[1], 0, 0f);
			}
			return;
		}

		Animator anim = FindAnimator(parts[0]);
		if (anim != null)
		{
			anim.Play(parts[1], 0, 0f);
		}
	}

	/// <summary>
	/// The string field is "Target,Parameter". The value comes from the field matching the
	/// parameter's type: float for floats, int for ints, int not zero for bools; triggers are set.
	/// </summary>
	public void SetAnimatorParameter(AnimationEvent _event)
	{
		string[] parts;
		if (!SplitData(_event.stringParameter, 2, out parts))
		{
			return;
		}

		Animator anim = FindAnimator(parts[0]);
		if (anim == null)
		{
			return;
		}

		string parameter = parts[1];
		foreach (AnimatorControllerParameter par in anim.parameters)
		{
			if (par.name != parameter)
			{
				continue;
			}

			switch (par.type)
			{
				case AnimatorControllerParameterType.Float: anim.SetFloat(parameter, _event.floatParameter); break;
				case AnimatorControllerParameterType.Int: anim.SetInteger(parameter, _event.intParameter); break;
				case AnimatorControllerParameterType.Bool: anim.SetBool(parameter, _event.intParameter != 0); break;
				case AnimatorControllerParameterType.Trigger: anim.SetTrigger(parameter); break;
			}
			return;
		}

		Debug.LogError("Cutscene " + name + ": " + parts[0] + " has no animator parameter " + parameter, gameObject);
	}

	/// <summary>
	/// Data "Target" or "Target,Clip": plays the clip (or the default clip) of the target's legacy
	/// Animation.
	/// </summary>
	public void PlayAnimation(string _animation)
	{
		string[] parts;
		if (!SplitData(_animation, 1, out parts))
		{
			return;
		}

		GameObject go = FindObject(parts[0]);
		Animation anim = go != null ? go.GetComponentInChildren<Animation>(true) : null;
		if (anim != null)
		{
			if (parts.Length > 1)
			{
				anim.Play(parts[1]);
			}
			else
			{
				anim.Play();
			}
		}
	}

	/// <summary>
	/// Data "Target": stops the target's legacy Animation.
	/// </summary>
	public void StopAnimation(string _animation)
	{
		string[] parts;
		if (!SplitData(_animation, 1, out parts))
		{
			return;
		}

		GameObject go = FindObject(parts[0]);
		Animation anim = go != null ? go.GetComponentInChildren<Animation>(true) : null;
		if (anim != null)
		{
			anim.Stop();
		}
	}

	/// <summary>
	/// Data "Target" or "ActorN,Particle": starts or stops the named particle effect of an actor,
	/// or every particle system on the target object.
	/// </summary>
	public void ParticleEmmission(string _data, bool _state)
	{
		string[] parts;
		if (!SplitData(_data, 1, out parts))
		{
			return;
		}

		if (parts.Length > 1)
		{
			Entity actor = FindActor(parts[0]);
			if (actor != null && actor.AniController != null)
			{
				if (_state)
				{
					actor.AniController.Mec_StartParticle(parts[1]);
				}
				else
				{
					actor.AniController.Mec_StopParticle(parts[1]);
				}
			}
			return;
		}

		GameObject go = FindObject(parts[0]);
		if (go == null)
		{
			return;
		}

		foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>(true))
		{
			if (_state)
			{
				ps.Play();
			}
			else
			{
				ps.Stop();
			}
		}
	}

	#endregion

	#region Actor events

	/// <summary>
	/// Kills the actor with an ordinary death.
	/// </summary>
	public void KillUnit(int _unitIndex)
	{
		Kill(GetActor(_unitIndex), null);
	}

	/// <summary>
	/// Kills the actor with its cinematic death: the damage comes from this cutscene, which makes
	/// it cinematic damage.
	/// </summary>
	public void KillUnitCinematic(int _unitIndex)
	{
		Kill(GetActor(_unitIndex), gameObject);
	}

	private void Kill(Entity _actor, GameObject _attacker)
	{
		if (_actor == null || !_actor.IsAlive)
		{
			return;
		}

		_actor.Damage(new DamageInfo(_actor.Health.Current.Value, DamageType.None, _attacker, _actor.gameObject, gameObject, true));
	}

	/// <summary>
	/// Removes the actor from the level (as when a unit escapes).
	/// </summary>
	public void ExileUnit(int _unitIndex)
	{
		Entity actor = GetActor(_unitIndex);
		if (actor != null)
		{
			actor.Exile();
		}
	}

	/// <summary>
	/// Data "ActorN,Target": the actor walks to the tile under the target.
	/// </summary>
	public void MoveUnit(string _string)
	{
		string[] parts;
		if (!SplitData(_string, 2, out parts))
		{
			return;
		}

		Entity actor = FindActor(parts[0]);
		GameObject target = FindObject(parts[1]);
		if (actor == null || target == null || DefaultActions.Instance == null)
		{
			return;
		}

		Tile tile = target.GetComponent<Tile>();
		if (tile == null && Solnelix.Grid.Instance != null)
		{
			tile = Solnelix.Grid.Instance.GetGridObject<Tile>(target.transform.position);
		}
		if (tile == null)
		{
			Debug.LogError("Cutscene " + name + ": no tile under " + parts[1], gameObject);
			return;
		}

		actor.StartCoroutine(actor.Actions.DoAction(DefaultActions.Instance.move, tile.gameObject));
	}

	/// <summary>
	/// Data "ActorN,Target": the actor is put on the target's position and rotation at once.
	/// </summary>
	public void TeleportUnit(string _string)
	{
		string[] parts;
		if (!SplitData(_string, 2, out parts))
		{
			return;
		}

		Entity actor = FindActor(parts[0]);
		GameObject target = FindObject(parts[1]);
		if (actor != null && target != null)
		{
			actor.Movement.TeleportUnit(target.transform);
		}
	}

	/// <summary>
	/// Data "ActorN,Target": the actor turns to face the target (snapping while skipped).
	/// </summary>
	public void RotateUnitToFaceObject(string _data)
	{
		string[] parts;
		if (!SplitData(_data, 2, out parts))
		{
			return;
		}

		Entity actor = FindActor(parts[0]);
		GameObject target = FindObject(parts[1]);
		if (actor != null && target != null)
		{
			EntityRotation.RotationMethod method = skipping ? EntityRotation.RotationMethod.Snap : EntityRotation.RotationMethod.Lerp;
			actor.StartCoroutine(actor.Rotation.RotateToFace(method, target));
		}
	}

	/// <summary>
	/// The string field names the actor; int field not zero shows its vision cone, zero hides it.
	/// </summary>
	public void ChangeActorVisionConeState(AnimationEvent _ae)
	{
		Entity actor = FindActor(_ae.stringParameter ?? string.Empty);
		if (actor != null && actor.Vision != null)
		{
			actor.Vision.ShowVisionCone = _ae.intParameter != 0;
		}
	}

	public void SetActorToCalm(string _actor)
	{
		SetActorAlertState(_actor, Game.Unit.AlertState.Calm);
	}

	public void SetActorToSuspicious(string _actor)
	{
		SetActorAlertState(_actor, Game.Unit.AlertState.Suspicious);
	}

	public void SetActorToAlert(string _actor)
	{
		SetActorAlertState(_actor, Game.Unit.AlertState.Alert);
	}

	private void SetActorAlertState(string _actor, Game.Unit.AlertState _state)
	{
		Entity actor = FindActor(_actor);
		if (actor != null && actor.Unit != null)
		{
			// Without interrupting, so the actor stays in the scene.
			actor.Unit.SetAlertState(_state, false);
		}
	}

	/// <summary>
	/// Whether the actor blocks other units' paths.
	/// </summary>
	public void SetObstruction(string _actor, bool _isObstruction)
	{
		Entity actor = FindActor(_actor);
		if (actor != null)
		{
			actor.Movement.SetEntityObstruction(_isObstruction);
		}
	}

	/// <summary>
	/// Data "ActorN,Ability" or "ActorN,Ability,Target": the actor uses its ability (matched by
	/// prefab name) on itself, or on the target.
	/// </summary>
	public void UseAbility(string _abilityData)
	{
		string[] parts;
		if (!SplitData(_abilityData, 2, out parts))
		{
			return;
		}

		Entity actor = FindActor(parts[0]);
		if (actor == null || actor.Abilities == null)
		{
			return;
		}

		List<Ability> abilities = actor.Abilities.GetAbility(parts[1]);
		if (abilities.Count == 0)
		{
			Debug.LogError("Cutscene " + name + ": " + parts[0] + " has no ability " + parts[1], gameObject);
			return;
		}

		List<Target> targets = new List<Target>();
		if (parts.Length > 2)
		{
			GameObject target = FindObject(parts[2]);
			if (target == null)
			{
				return;
			}
			targets.Add(new Target(target, TargetType.PickTarget));
		}
		targets.Add(new Target(actor.gameObject, TargetType.User));

		abilities[0].OnActivate(targets);
	}

	#endregion

	#region Properties

	public string CutsceneName { get { return cutsceneName; } }

	/// <summary>
	/// True from Play until the sequence ends.
	/// </summary>
	public bool IsPlaying { get { return isPlaying; } }

	/// <summary>
	/// True once the sequence has played to its end; false again if it is replayed.
	/// </summary>
	public bool SceneComplete { get { return sceneComplete; } }

	/// <summary>
	/// True from a skip request until the end of the sequence.
	/// </summary>
	public bool Skipping { get { return skipping; } }

	/// <summary>
	/// True while a skip fast-forwards the sequence; the TimeManager then runs time at SkipTimeSpeed.
	/// </summary>
	public bool FastSkip { get { return fastSkip; } }

	public float SkipTimeSpeed { get { return skipTimeSpeed; } }

	public float SkipSpeed { get { return skipSpeed; } }

	/// <summary>
	/// True when the cutscene can no longer play sensibly: one of its actors is gone (dead or
	/// exiled) or has been interrupted, before the scene was completed.
	/// </summary>
	public bool IsInterrupted
	{
		get
		{
			if (sceneComplete || isPlaying)
			{
				return false;
			}
			return actors.Exists(x => x == null || !x.IsAlive || (x.Unit != null && x.Unit.IsInterrupted));
		}
	}

	public bool HasActor(Entity _entity)
	{
		return _entity != null && actors.Contains(_entity);
	}

	public Transform CameraOverride { get { return cameraOverride; } }

	public bool IsInputAllowed { get { return allowInput; } }

	public bool AllowUnitSightHearing { get { return allowUnitSightHearing; } }

	public bool ShouldHideNonActors { get { return hideNonActors; } }

	public bool ShouldHideVisionCones { get { return hideVisionCones; } }

	public bool DisplayHUD { get { return displayHUD; } }

	public bool HidePreCutsceneCameraChanges { get { return hidePreCutsceneCameraChanges; } }

	#endregion
}
