/*
 * Connects a Unity Animator to its owning Entity. The Mec_ handlers, several of which read Unity
 * AnimationEvent data, play or stop audio, particles, accessory effects and weapon actions, while
 * the typed wrappers let game code set animator parameters and skip names the controller lacks.
 * Awake finds the parent Entity, gives skinned meshes with missing bones a shared skeleton, and
 * hooks death so particles and accessory effects stop. Float parameters registered by SetParams
 * can be eased by SetDampedFloat, which LateUpdate applies each frame until SetFloat or SetInt
 * takes over. The WaitForAniEvent and WaitForAniEnd coroutines let callers yield until an event
 * name arrives or the current animation finishes.
 */
using Solnelix;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Solnelix;
using Game.Actions;


/// <summary>
/// Per-parameter easing state: while active is true, LateUpdate moves the animator float toward
/// target by dampSpeed units per second; new instances start inactive with speed 1.
/// </summary>
public class ParamController{
	public bool active;
	public float target;
	public float dampSpeed;

	public ParamController(){
		target = 0;
		active = false;
		dampSpeed = 1f;
	}

}

public class AnimatorController : MonoBehaviour {
	/// <summary>
	/// Multicast delegate that Mec_LifeformEvent invokes; WaitForAniEvent adds a listener for the
	/// length of its wait and removes it afterwards.
	/// </summary>
	private System.Action<string> onAniEvent;

	/// <summary>
	/// Filled by AddParticleSystemToDict; keys are the names that Mec_StartParticle and
	/// Mec_StopParticle receive.
	/// </summary>
	private Dictionary<string, ParticleSystem> particleDictionary = new Dictionary<string, ParticleSystem>();
	private Dictionary<string, ModelOption> accessoryDictionary = new Dictionary<string, ModelOption>();
	private int idleLoops;

	public EnvironmentAudio envAud;

	private Entity entity;
	private Animator animator;

	/// <summary>
	/// Holds only float parameters added by SetParams, so SetDampedFloat has no effect on a name
	/// until SetParams has registered it.
	/// </summary>
	private Dictionary<string, ParamController> paramTargets = new Dictionary<string, ParamController>();

   

    public void DoFootstep(string _restriction)
	{
		if(entity != null)
		{
			EntityAudio entityAudio = entity.GetEntityAudio;
			if(entityAudio != null)
			{
				entityAudio.DoFootstep(_restriction);
			}
		}
	}

	public void Mec_DoFootstep(string _restriction)
	{
		// Footsteps are suppressed while a save slot is loading or initialisation is running;
		// calling DoFootstep directly skips this check.
		if(!LoadLevel.LoadingFromSlot && !InitialisationManager.Initialising)
		{
			this.DoFootstep(_restriction);
		}
	}

	void Mec_IncreaseIdleCount()
	{
		idleLoops = idleLoops + 1;
	}

	void Mec_PlayAudio_OBJ(AnimationEvent _aniEvent)
	{
		if(!LoadLevel.LoadingFromSlot && !InitialisationManager.Initialising)
		{
			Object getObject = _aniEvent.objectReferenceParameter;
			string getString = _aniEvent.stringParameter;
			// A positive intParameter lets the sound play even when no Grid instance exists; for
			// example 1 with no grid plays, 0 stays silent.
			bool getBool = false;
			if (_aniEvent.intParameter > 0)
				getBool = true;

			if(getObject != null){
				// The event's object reference must be a GameObject that carries an AudioLibrary;
				// any other object is not played.
				AudioLibrary _lib = (getObject as GameObject).GetComponent<AudioLibrary>();
				if(_lib != null){
					if(Solnelix.Grid.Instance != null){
						this.PlayAudio(_lib,getString);
					}else{
						if(getBool)
							this.PlayAudio(_lib,getString);
					}
				}
			}
		}
	}

	void PlayAudio(AudioLibrary _audioLib, string _stringVar)
	{
		// Entity audio is preferred; the EnvironmentAudio on this object is the fallback and is
		// looked up once, then cached in envAud.
		EntityAudio entityAudio = (!(entity != null))? null : entity.GetEntityAudio;
		if(entityAudio != null)
		{
			entityAudio.PlayAudio(_audioLib, _stringVar);
		}
		else
		{
			
			if (envAud == null)
			{
				envAud = GetComponent<EnvironmentAudio>();
			}
			
			if (envAud != null)
			{
				envAud.audioLib = _audioLib;
				envAud.PlaySource();
			}	
		}
	}

	public void Mec_StopAudio_OBJ(Object _audLib)
	{
		if(!LoadLevel.LoadingFromSlot && !InitialisationManager.Initialising)
		{
			if(_audLib != null)
			{
				var go = (GameObject)_audLib;
				AudioLibrary getAudio = go.GetComponent<AudioLibrary>();
				if(getAudio != null)
				{
					if(envAud == null)
					{
						envAud = GetComponent<EnvironmentAudio>();
					}
					if(envAud != null)
					{
						// Stops each AudioSource under the environment audio whose current clip
						// belongs to the given library, and leaves the others running.
						AudioSource[] sources = envAud.GetComponentsInChildren<AudioSource>();
						foreach(AudioSource aud in sources)
						{
							if(getAudio.clips.Contains(aud.clip))
							{
								aud.Stop();
							}
						}
					}
				}
			}
		}
	}

	public void Mec_PlaySimlishAudio(string _simlish)
	{
		EntityAudio entityAudio = entity.GetEntityAudio;
		if(entityAudio != null)
		{
			entityAudio.PlaySimlish(_simlish, null);		
		}
	}


	public void CancelCutsceneAnimation()
	{
		if(AnimatorComponent != null && AnimatorComponent.runtimeAnimatorController != null)
		{
			int _cutSceneLayer = -1;
			// GetLayerIndex returns -1 when the controller has no layer with that name, so the
			// weight is set only when such a layer exists.
			_cutSceneLayer = AnimatorComponent.GetLayerIndex("Cutscene");
			
			if(_cutSceneLayer != -1)
			{
				AnimatorComponent.SetLayerWeight(_cutSceneLayer, 0);		
			}	
		}
	}

	public void Mec_FireWeapon(AnimationEvent _animationEvent)
	{
		Weapon _activeWeapon = GetWeapon(_animationEvent);
		
		if(_activeWeapon != null)
		{
						
			// The event's intParameter is passed on unchanged to FireWeapon.
			_activeWeapon.FireWeapon(_animationEvent.intParameter);
		}
	}

	public void Mec_ReadyWeapon(AnimationEvent _animationEvent)
	{
		Weapon _activeWeapon = GetWeapon(_animationEvent);
		
		if(_activeWeapon != null)
		{
			_activeWeapon.ReadyWeapon();
						
		}
	}

	private Weapon GetWeapon(AnimationEvent _animationEvent)
	{

		Weapon _activeWeapon =  null;
		// Main is the default, so an empty or unmatched string selects the main weapon.
		Weapon.WeaponType _weaponType = Weapon.WeaponType.Main;
		
		string _getString = _animationEvent.stringParameter;
		
		Unit _unit = entity.Unit;
		
		if(_unit != null && _unit.equippedWeapons.Count > 0)
		{			
			if(_getString != string.Empty)
			{
				// The checks run in order, so a string that holds both "Main" and "Secondary"
				// resolves to Main.
				if(_getString.Contains("Main") || _getString.Contains("main"))
				{
					_weaponType = Weapon.WeaponType.Main;
				}
				else if(_getString.Contains("Secondary") || _getString.Contains("secondary"))
				{
					_weaponType = Weapon.WeaponType.Secondary;
				}
				else if(_getString.Contains("Thrown") || _getString.Contains("thrown"))
				{
					_weaponType = Weapon.WeaponType.Thrown;
				}
			}
			
			if(_unit.equippedWeapons.ContainsKey(_weaponType))
			{
				_activeWeapon = _unit.equippedWeapons[_weaponType];				
				// Finding the weapon also equips it, so every fire or ready event switches the
				// unit to the weapon the event names.
				_unit.EquipWeapon(_activeWeapon, true);
			}
		}		
		
		return _activeWeapon;
	}
	
	public void Mec_PlayInterestPointAudio()
	{
		if(entity.Unit != null)
		{
			InterestPoint _interestPoint = entity.Unit.CivInterestPoint;
			if(_interestPoint != null)
			{
				_interestPoint.PlayInterestPointAudio();
			}
		}
	}

	void Awake()
	{
		entity = GetComponentInParent<Entity>();

		// Inactive renderers are included so that hidden meshes also receive the shared skeleton.
		List<SkinnedMeshRenderer> _all = GetComponentsInChildren<SkinnedMeshRenderer>(true).ToList();

		if (_all.Count > 0)
		{
			if (_all.Exists (x => x.bones.Length > 0 && x.bones [0] != null)) {

				// The first renderer whose first bone is set becomes the bone source; any other
				// renderer whose first bone is null takes its whole bone array.
				SkinnedMeshRenderer _boneSource = _all.Where (x => x.bones.Length > 0 && x.bones [0] != null).First ();

				foreach (SkinnedMeshRenderer _skin in _all)
				{
					if (_skin == _boneSource)
					{
						continue;
					}
					if (_skin.bones.Length > 0 && _skin.bones [0] == null)
					{
						_skin.bones = _boneSource.bones;
					}
				}
			}
		}
		if(entity)
		{
			// On death, particles are stopped and accessory effects switched off through the two
			// methods below.
			entity.Events.onDeathInternal.AddListener(StopAllParticles);
			entity.Events.onDeathInternal.AddListener(StopAllAccessoryEffects);
		}
	}

	public void TriggerAnimationEvent(string _eventName)
	{
		if(entity && entity.AniConfig){
			entity.AniConfig.TriggerAnimationEvent(_eventName);
		}
	}

	public void Mec_LifeformEvent(string _parameter){
		if(onAniEvent != null){
			onAniEvent(_parameter);
		}
	}

	public IEnumerator WaitForAniEvent(string _waitForAniEvent, float _timeout){
		// Exits at once only when entity and AniConfig exist but AniController is null; a null
		// entity still enters the waiting branch.
		if(entity != null && entity.AniConfig!= null && entity.AniConfig.AniController == null){
			yield break;
		}else{
			bool finished = false;

			System.Action<string> stop = (string _aniEvent)=>{
				if(_aniEvent == _waitForAniEvent){
					finished = true;
				}
			};
			onAniEvent += stop;

			while(!finished){
				// The timeout counts down by frame time, so for example a 2-second timeout at 0.1
				// s per frame ends after about 20 frames if no matching event arrives.
				_timeout -= Time.deltaTime;
				if(_timeout < 0)
				{
					Debug.Log (_waitForAniEvent + " Finished with Timeout");
					finished = true;
				}else{
					yield return null;
				}
			}
			// Removing the listener after every exit, whether matched or timed out, stops stale
			// closures from piling up on onAniEvent.
			onAniEvent -= stop;
		}
	}
	
	public IEnumerator WaitForAniEnd(string _animation = "", float timeout = 5f){
		float currentTimeout = timeout;
		if(entity != null && entity.AniConfig!= null && entity.AniConfig.AniController == null){
			yield break;
		}else{

			// Waits one frame first so that an animation started in the same frame has time to
			// show up in the state info.
			yield return null;
			
			AnimatorStateInfo ASI = animator.GetCurrentAnimatorStateInfo(0);
			
			if(_animation != string.Empty)
			{
				// First phase waits for the named animation to start and second phase waits for it
				// to stop; both draw on one budget, so with 5 s, a 1 s start leaves 4 s to finish.
				while(entity.AniConfig.CurrentAnimation != _animation && ASI.IsName(_animation) == false && currentTimeout > 0)
				{
					ASI = animator.GetCurrentAnimatorStateInfo(0);
					currentTimeout -= Time.deltaTime;
					yield return null;
				}

				while((entity.AniConfig.CurrentAnimation == _animation || ASI.IsName(_animation)) && currentTimeout > 0)
				{
					ASI = animator.GetCurrentAnimatorStateInfo(0);
					currentTimeout -= Time.deltaTime;
					yield return null;
				}
			}
			
			else
			{				
				// With no name given, "playing" means AniConfig.CurrentAnimation is non-empty, and
				// the same two phases apply.
				while(entity.AniConfig.CurrentAnimation == string.Empty && currentTimeout > 0)
				{
					currentTimeout -= Time.deltaTime;
					yield return null;
				}

				while(entity.AniConfig.CurrentAnimation != string.Empty && currentTimeout > 0)
				{
					currentTimeout -= Time.deltaTime;
					yield return null;
				}
			}
		}
		// Every path that does not exit early adds a fixed 0.2 s pause after the wait.
		yield return new WaitForSeconds(0.2f);
	}

	public int IdleLoops
	{
		get{
			return idleLoops;
		}
	}

	public void Mec_UseRadio(){
		
	}

	public void AddParticleSystemToDict(string _name, ParticleSystem _system)
	{
		// Dictionary.Add throws when the name is already registered, so each particle name can be
		// added only once.
		particleDictionary.Add(_name, _system);
	}

	public void Mec_StartParticle(string particle)
	{
		if(particleDictionary.ContainsKey(particle))
		{
			ParticleSystem _system = particleDictionary[particle];
			
			if(_system != null)
			{
				// A FollowTargetCustom in the parents follows only while the particle plays;
				// Mec_StopParticle switches it back off.
				FollowTargetCustom followTargetCustom = _system.GetComponentInParent<FollowTargetCustom> ();
				if(followTargetCustom != null)
					followTargetCustom.followTransform = true;
				_system.Play();		
				// The name is recorded in AniConfig.activeParticleSystems so that the stop calls
				// can remove it later.
				entity.AniConfig.activeParticleSystems.Add(particle);
			}
		}		
	}



	public void Mec_StopParticle(string particle)
	{
		if(particleDictionary.ContainsKey(particle))
		{
			ParticleSystem _system = particleDictionary[particle];
			
			if(_system != null)
			{
				FollowTargetCustom followTargetCustom = _system.GetComponentInParent<FollowTargetCustom> ();
				if(followTargetCustom != null)
					followTargetCustom.followTransform = false;
				
				_system.Stop();	
				
				entity.AniConfig.activeParticleSystems.Remove(particle);
			}
		}		
	}

	public void StopAllParticles()
	{
		// Stops every registered system by name on death, whether or not it was started.
		foreach(string _key in particleDictionary.Keys)
		{
			particleDictionary[_key].Stop();
			entity.AniConfig.activeParticleSystems.Remove(_key);
		}
	}


	public void AddAccessoryToDict(string _name, ModelOption _accessory)
	{
		// Only ModelOptions of type Accessory are stored; null or other types are ignored without
		// error.
		if (_accessory != null && _accessory.modelOptionType == ModelOption.ModelOptionType.Accessory)
		{
			accessoryDictionary.Add(_name, _accessory);
		}
	}

	public void Mec_ActivateAccessory(string _accessoryName)
	{
		entity.AniConfig.ToggleAccessory (_accessoryName, true); 

	}
	public void Mec_DisableAccessory(string _accessoryName)
	{
		entity.AniConfig.ToggleAccessory (_accessoryName, false); 
	}

	public void Mec_ToggleAccessoryEffectOn(string _effectName)
	{
		ToggleAccessoryEffect (_effectName, true);
	}

	public void Mec_ToggleAccessoryEffectOff(string _effectName)
	{
		ToggleAccessoryEffect (_effectName, false);
	}

	public void Mec_PlayAccessoryAnimation(string _accessoryAnimNames)
	{
		entity.AniConfig.PlayAccessoryAnimation (_accessoryAnimNames);
	}


	public void Mec_DeparentAccessory(string _accessoryName)
	{
		entity.AniConfig.DeparentAccessory (_accessoryName);
	}

	public void StopAllAccessoryEffects()
	{
		// Searches only active child objects and passes each effect's own name, so every effect
		// found there is switched off.
		foreach(ModelOption _option in entity.AniConfig.ActiveAccessories)
		{
			if(_option != null)
			{
				AccessoryEffect[] effects = _option.gameObject.GetComponentsInChildren<AccessoryEffect>();
				foreach(AccessoryEffect effect in effects)
				{
					if(effect != null){
						ToggleAccessoryEffect(effect, effect.effectName, false);
					}
				}
			}
		}
	}

	//Toggles any Referenced Effects on Active Accessories
	private void ToggleAccessoryEffect(string _effectName, bool _boolVal)
	{
		// Unlike StopAllAccessoryEffects, this also searches inactive children, so effects on
		// disabled objects can be turned on.
		foreach(ModelOption _option in entity.AniConfig.ActiveAccessories)
		{
			AccessoryEffect[] effects = _option.gameObject.GetComponentsInChildren<AccessoryEffect>(true);
			foreach(AccessoryEffect effect in effects)
			{
				if(effect != null){
					ToggleAccessoryEffect(effect, _effectName, _boolVal);
				}
			}
		}
	}

	private void ToggleAccessoryEffect(AccessoryEffect _accessoryEffect, string _effectName, bool _boolVal)
	{
		// Matching is by exact effectName, so one name can switch several effects across
		// accessories at the same time.
		if(_accessoryEffect != null && _accessoryEffect.effectName == _effectName)
		{
			_accessoryEffect.ToggleEffect(_effectName, _boolVal);
			
		}	
	}

    public void SetParams()
	{
		if(AnimatorComponent != null && AnimatorComponent.runtimeAnimatorController != null)
		{
			// Culling is forced to AlwaysAnimate so that parameters and events keep updating when
			// the model is off screen.
			AnimatorComponent.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			foreach(AnimatorControllerParameter _param in AnimatorComponent.parameters)
			{
				if(_param.type == AnimatorControllerParameterType.Float)
				{
					ParamController _paramControl = new ParamController();
					// The registered target starts at the parameter's current value, and existing
					// entries are kept, so calling this more than once does not reset easing
					// state.
					_paramControl.target = AnimatorComponent.GetFloat(_param.name);
                    if (!paramTargets.ContainsKey(_param.name))
					{
                        paramTargets.Add(_param.name, _paramControl);
					}
				}
			}

			if(entity != null && entity.MainAttack != null)
			{
				// The enum value of the main attack's animation type is written as a float so that
				// the controller can branch on weapon type.
				SetFloat("WeaponType", (int)entity.MainAttack.attackAnimations);
			}
			
		}	
	}

	public void SetFloat(string _paramName, float _value)
	{
		if(AnimatorComponent.HasParam(_paramName, AnimatorControllerParameterType.Float))
		{
			AnimatorComponent.SetFloat (_paramName, _value);
            if (paramTargets.ContainsKey(_paramName))
			{
                // A direct set turns off any easing in progress; otherwise LateUpdate would drag
                // the value back toward the old damped target.
                paramTargets[_paramName].active = false;
                paramTargets[_paramName].target = _value;
			}
		}	
	}

	public void SetDampedFloat(string _paramName, float _value, float _dampSpeed)
	{
        if (paramTargets.ContainsKey(_paramName))
        {
            // Only the target is stored here; the animator value itself changes later in
            // LateUpdate.
            paramTargets[_paramName].active = true;
            paramTargets[_paramName].dampSpeed = _dampSpeed;
            paramTargets[_paramName].target = _value;
        }
    }

	public float GetFloat(string _paramName)
	{
		if(AnimatorComponent.HasParam(_paramName, AnimatorControllerParameterType.Float))
		{
			return AnimatorComponent.GetFloat(_paramName);
		}
		// Returns 0 when the controller has no float parameter of that name.
		return 0;
	}

	public void SetInt(string _paramName, int _value)
	{
        if (AnimatorComponent.HasParam(_paramName, AnimatorControllerParameterType.Int))
        {
            AnimatorComponent.SetInteger(_paramName, _value);
            if (paramTargets.ContainsKey(_paramName))
            {
                paramTargets[_paramName].active = false;
                paramTargets[_paramName].target = _value;
            }
        }
	}

	public bool HasBool(string _paramName)
	{
		return AnimatorComponent.HasParam(_paramName, AnimatorControllerParameterType.Bool);
	}

	public void SetBool(string _paramName, bool _value)
	{
		if(AnimatorComponent.HasParam(_paramName, AnimatorControllerParameterType.Bool))
		{
			AnimatorComponent.SetBool(_paramName, _value);
		}
	}

	public bool GetBool(string _paramName)
	{
		if(AnimatorComponent.HasParam (_paramName, AnimatorControllerParameterType.Bool))
		{
			return AnimatorComponent.GetBool(_paramName);
		}
		return false;
	}

	public void SetTrigger(string _paramName, float _resetTime = -1)
	{
		if(AnimatorComponent.HasParam (_paramName, AnimatorControllerParameterType.Trigger))
		{
			AnimatorComponent.SetTrigger(_paramName);

			// The default of -1 and infinity both mean the trigger stays set; for example 0.5
			// resets it half a second after firing.
			if(_resetTime>=0 && _resetTime!=float.PositiveInfinity)
				StartCoroutine(ResetTriggerAfter(_paramName, _resetTime));
		}
	}

	public int GetInteger(string _paramName)
	{
        if (AnimatorComponent.HasParam(_paramName, AnimatorControllerParameterType.Int))
        {
            return AnimatorComponent.GetInteger(_paramName);
        }
		return 0;
	}
		
	public void ResetTrigger(string _paramName)
	{
		if(AnimatorComponent.HasParam (_paramName, AnimatorControllerParameterType.Trigger))
		{
			AnimatorComponent.ResetTrigger(_paramName);
		}
	}
	
	public Animator AnimatorComponent
	{
		get{
			if(animator == null)
			{
				// The Animator is searched in children on first use and cached; it is looked up
				// again only while the cached reference is null.
				animator = GetComponentInChildren<Animator>();
			}
			return animator;
		}
	}
	
	public RuntimeAnimatorController RuntimeController
	{
		get{
			return AnimatorComponent.runtimeAnimatorController;
		}
		set{
			AnimatorComponent.runtimeAnimatorController = value;
		}
	}
	
	public void PlayInFixedTime(string _stateName, int _layer, float _fixedTime)
	{
		AnimatorComponent.PlayInFixedTime(_stateName, _layer, _fixedTime);
	}
	
	/// <summary>
	/// Crossfade the specified _stateName, _layer and _time.
	/// </summary>
	/// <param name="_stateName">_state name.</param>
	/// <param name="_layer">Layer.</param>
	/// <param name="_time">Time.</param>
	public void Crossfade(string _stateName, int _layer, float _time)
	{
		// Unity's CrossFade takes duration before layer, so the arguments are reordered from this
		// method's own order.
		AnimatorComponent.CrossFade(_stateName, _time, _layer);
	}
	
	
	/// <summary>
	/// Play the specified _stateName, _layer and _time.
	/// </summary>
	/// <param name="_stateName">_state name.</param>
	/// <param name="_layer">Layer.</param>
	/// <param name="_time">Time.</param>
	public void Play(string _stateName, int _layer, float _time)
	{
		AnimatorComponent.Play(_stateName, _layer, _time);
	}
	
	/// <summary>
	/// Gets the index of the layer.
	/// </summary>
	/// <returns>The layer index.</returns>
	/// <param name="_stateName">_state name.</param>
	public int GetLayerIndex(string _stateName)
	{
		return AnimatorComponent.GetLayerIndex(_stateName);
		
	}

	/// <summary>
	/// Play the specified Motion or Animation State.
	/// </summary>
	/// <param name="_stateName">_state name.</param>
	/// <param name="_layer">Layer.</param>
	/// <param name="_transitionDuration">_transition duration.</param>
	/// <param name="_startNormalizedTime">_start normalized time.</param>
	public void SetState(string _stateName, int _layer, float _transitionDuration = 1f, float _startNormalizedTime = 0)
	{
		// With the default values, the state crossfades over a duration of 1 and starts from its
		// beginning.
		AnimatorComponent.CrossFade(_stateName, _transitionDuration, _layer, _startNormalizedTime);
		
	}
	
	
	private IEnumerator ResetTriggerAfter(string _param, float _time)
	{
		yield return new WaitForSeconds(_time);
		ResetTrigger(_param);
	}

    void LateUpdate()
    {
        foreach (KeyValuePair<string, ParamController> _pair in paramTargets)
        {
            if (_pair.Value.active == true)
            {
                float _start = AnimatorComponent.GetFloat (_pair.Key);
                // MoveTowards never overshoots: with start 0, target 1, dampSpeed 2 and 0.1 s
                // frames it steps 0.2 a frame and reaches 1 after five frames, then holds.
                AnimatorComponent.SetFloat(_pair.Key, Mathf.MoveTowards(_start, _pair.Value.target, Time.deltaTime*_pair.Value.dampSpeed));
                
            }

        }
    }

}
