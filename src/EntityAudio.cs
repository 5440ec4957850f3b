using UnityEngine;
using Solnelix;
using Game.Abilities;

/// <summary>
/// Centralizes all entity attached audio
/// </summary>
[System.Serializable]
[RequireComponent(typeof(Entity))]
public class EntityAudio : MonoBehaviour {

    /// <summary>
    /// Different terrain sounds the entity can make when moving
    /// </summary>
    [SerializeField, ObjectPicker(new string[] { "Assets/Game/Audio/FootstepManagers" }, 1f, null)]
    private FootstepManager footstepManager;

    /// <summary>
    /// Different voice sounds the entity can make
    /// </summary>
    [SerializeField, ObjectPicker(new string[] { "Assets/Game/Audio/SimlishManagers" }, 1f, null)]
    private SimlishManager simlishManager;

    /// <summary>
    /// Sound to play when the entity is selected
    /// </summary>
    [SerializeField, ObjectPicker(new string[] { "Assets/Game/Audio/Libraries" }, 1f, null)]
	private AudioLibrary unitSelectedLibrary;
	
    /// <summary>
    /// Sound to play when a move command is received
    /// </summary>
    [SerializeField, ObjectPicker(new string[] { "Assets/Game/Audio/Libraries" }, 1f, null)]
	private AudioLibrary unitMoveConfirmLibrary;
	
    /// <summary>
    /// Sound to play when the entity has been attacked but not killed
    /// </summary>
    [SerializeField, ObjectPicker(new string[] { "Assets/Game/Audio/Libraries" }, 1f, null)]
	private AudioLibrary unitHurtLibrary;
	
    /// <summary>
    /// Sound to play when the entity dies
    /// </summary>
    [SerializeField, ObjectPicker(new string[] { "Assets/Game/Audio/Libraries" }, 1f, null)]
	private AudioLibrary unitDeathLibrary;

    /// <summary>
    /// Sound to play when the entity is dealt damage. More specific impact libraries should actually be
    /// attached to the weapons doing the impacting
    /// </summary>
    [SerializeField, ObjectPicker(new string[] { "Assets/Game/Audio/Libraries/Impacts" }, 1f, null)]
    private AudioLibrary unitImpactLibrary;

    /// <summary>
    /// Sound to play when the entity attack command is received
    /// </summary>
    [SerializeField, ObjectPicker(new string[] { "Assets/Game/Audio/Libraries" }, 1f, null)]
	private AudioLibrary unitAttackConfirmLibrary;

    /// <summary>
    /// The entity this script is attached to
    /// </summary>
    private Entity entity;

    /// <summary>
    /// The entity's current audio source
    /// </summary>
    private AudioSource audiosource;

    private void Awake () {
        entity = GetComponent<Entity>();

        entity.Events.onSelected.AddListener(EntitySelected);
        entity.Events.onStartMove.AddListener(ConfirmMovement);
        entity.Events.onTakeDamage.AddListener(EntityHurt);
        entity.Events.onImpact.AddListener(EntityImpacted);
        entity.Events.onDeathInternal.AddListener(EntityDeath);
        entity.Events.onAttackConfirm.AddListener(ConfirmAttack);
    }

    public void PlayAudio(AudioLibrary lib, string _additionalParam = "")
    {
        bool play = false;

        // Nothing plays for a null library or while the entity's renderer is hidden, so off-screen
        // units stay silent whatever the delay mode.
        if (lib != null && entity.IsRendererVisible)
        {
            if (lib.playDelay == AudioLibrary.PlayDelay.Immediate)
            {
                play = true;
            }
            else
            {
                if (lib.playDelay == AudioLibrary.PlayDelay.SelectedDelayed)
                {
                    // Ambient selection chatter only plays for the selected unit, and never while
                    // a cutscene is running.
                    if (entity.UI != null && entity.UI.IsCurrentlySelected && Cutscene.current == null)
                    {
                        // Fires on every fifth idle loop, counting loop zero. For example, loops
                        // 0, 5 and 10 play while 1 to 4 stay silent.
                        if (entity.AniController != null && entity.AniController.IdleLoops % 5 == 0) { play = true; }
                    }
                }

                if (lib.playDelay == AudioLibrary.PlayDelay.SelectedConstant)
                {
                    if (entity.UI != null && entity.UI.IsCurrentlySelected && Cutscene.current == null)
                    {
                        play = true;
                    }
                }

                // Only the entity that LifeformManager marks as talking can play this mode.
                if (lib.playDelay == AudioLibrary.PlayDelay.OnScreenVisible && entity == LifeformManager.Instance.TalkingEntity 
                    && Cutscene.current == null)
                {
                    // Unlike the SelectedDelayed branch, AniController is not null-checked here,
                    // so OnScreenVisible libraries need an animation controller. Plays on every
                    // eighth idle loop.
                    if (entity.AniController.IdleLoops % 8 == 0)
                    {
                        // An empty parameter means no alert filter. Otherwise only Human-faction
                        // units whose alert state name appears in the parameter will play.
                        if (_additionalParam != string.Empty)
                        {
                            //check specific alert state to match enum
                            if (entity.Faction == Faction.Human && _additionalParam.Contains(entity.Unit.alertState.ToString())) { play = true; }
                        }
                        else { play = true; }
                    }
                }
            }

            if (play)
            {
                if (SFXAudioManager.Instance != null)
                {
                    // Registering with SFXAudioManager is what lets StopSFX cut this sound off
                    // later on hurt or death.
                    SFXAudioManager.Instance.AddNewSFX(entity, lib);
                }
                SetUpAudiosource(lib, entity.transform.position);
            }
        }
    }

    private void SetUpAudiosource(AudioLibrary _audLib, Vector3 _worldPosition)
    {
        // Keeps only the most recent source. Earlier sources are not tracked once a new sound
        // starts.
        audiosource = _audLib.PlayWithEffects(_worldPosition);
        if (audiosource != null)
        {
            // Parenting makes the sound follow the entity as it moves.
            audiosource.transform.parent = this.transform;
        }
    }

    #region Custom audio library referenced methods

	/// <summary>
	/// Plays unitSelectedLibrary sound
	/// </summary>
 	public void EntitySelected()
    {
        if (this.unitSelectedLibrary != null && entity.IsAlive)
        {
            PlayAudio(this.unitSelectedLibrary);
        }
    }

	/// <summary>
	/// Plays unitDeathLibrary sound
	/// </summary>
	private void EntityDeath()
    {
        // Stops any sound this entity is already playing, so the death sound is not buried under
        // chatter or a hurt cry. There is no IsAlive check because the entity is already dead when
        // this runs.
        if (SFXAudioManager.Instance != null)
        {
            SFXAudioManager.Instance.StopSFX(entity);
        }

        if (this.unitDeathLibrary != null)
        {
            PlayAudio(this.unitDeathLibrary);
        }
    }

	/// <summary>
	/// Plays unitHurtLibrary sound
	/// </summary>
	private void EntityHurt()
    {
        // Damage that kills is voiced by EntityDeath, so the hurt sound is skipped for dead
        // entities.
        if (entity.IsAlive)
        {
            if (SFXAudioManager.Instance != null)
            {
                SFXAudioManager.Instance.StopSFX(entity);
            }

            if (this.unitHurtLibrary != null)
            {
                PlayAudio(this.unitHurtLibrary);
            }
        }
    }

	/// <summary>
	/// Plays unitImpactLibrary sound
	/// </summary>
	private void EntityImpacted(DamageInfo _dmgInfo)
    {
        AudioLibrary audLib = this.unitImpactLibrary;

        // A weapon's own impact sounds replace the entity default. Hits on armour above zero use
        // ArmourImpact, and armour-ignoring hits or zero armour use FleshImpact. Either one may be
        // null, and then nothing plays, not the default.
        if (_dmgInfo != null && _dmgInfo.attackingWeapon != null)
        {
            if (_dmgInfo.IgnoreArmour == false && entity.Armour.Current.Value > 0)
            {
                audLib = _dmgInfo.attackingWeapon.ArmourImpact;
            }
            else { audLib = _dmgInfo.attackingWeapon.FleshImpact; }
        }

        if (audLib != null)
        {
            PlayAudio(audLib);
        }
    }

	/// <summary>
	/// Plays unitMoveConfirmLibrary sound
	/// </summary>
	private void ConfirmMovement()
    {
        if (this.unitMoveConfirmLibrary != null && entity.IsAlive)
        {
            PlayAudio(this.unitMoveConfirmLibrary);
        }
    }

	/// <summary>
	/// Plays unitAttackConfirmLibrary sound
	/// </summary>
	private void ConfirmAttack()
    {
        if (this.unitAttackConfirmLibrary != null && entity.IsAlive)
        {
            PlayAudio(this.unitAttackConfirmLibrary);
        }
    }

	#endregion

	#region Footsteps

    public void DoFootstep(string _restriction)
    {
        // Entities outside any room make no footsteps and raise no warning.
        if (entity != null && entity.CurrentRoom != null)
        {
            if (footstepManager != null)
            {
                footstepManager.DoFootstep(entity.CurrentRoom, transform.position, _restriction);
            }
            else { Debug.LogWarning("No footstep manager set up for " + this.name); }
        }
    }

    public FootstepManager LF_FootstepManager
    {
        get { return this.footstepManager; }
        set { this.footstepManager = value; }
    }

    #endregion

    #region Simlish speech

    /// <summary>
    /// Always returns null, and _source is not used. Callers get no handle to the speech sound.
    /// </summary>
    public AudioSource PlaySimlish(string _emotion, AudioSource _source=null)
    {
        if (simlishManager != null)
        {
            //play specific emotion match audio library
            AudioLibrary lib = simlishManager.GetLibraryFromEmotion(_emotion);

            if (lib != null)
            {
                PlayAudio(lib);
            }
        }

        return null;
    }

    #endregion
}
