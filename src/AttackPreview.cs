/*
 * Shows an attack preview while the pointer is on this entity and another unit is selected. The
 * attacker is either that selected unit or the occupier of a selected hiding spot. The preview
 * sets an attack cursor, shows a damage number and spawns sound-range waves. Hover events and
 * Update call TestShowAttackPreview, which builds the preview once or tears it down. If the
 * attacker is out of range, a path into range is planned and damage is computed from its last
 * tile. The static helpers add pre-hit stat modifiers to the main attack's multiplier and bonus.
 */
using Game;
using Game.Abilities;
using Game.Abilities.Effects;
using Solnelix;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class AttackPreview : MonoBehaviour, IInteractable
{
    /// <summary>
    /// The entity being previewed as a target, taken from this object or, failing that, from a
    /// parent.
    /// </summary>
    Entity user;
    GameObject defendWavesGO;
    GameObject attackWavesGO;
    Sprite attackHoverSprite;
    bool isHovered;
    bool showingAttackPreview; //can you see the damage preview without clicking on it?
    /// <summary>
    /// Set only when the selected object itself has an Entity, so selected hiding spots leave it
    /// null and skip the selection check in AllowShowAttackPreview.
    /// </summary>
    GameObject attackerObject;
    /// <summary>
    /// Replaced by GenerateAttackPath and can become null when no path is returned.
    /// </summary>
    List<PathNode> pathToAttack = new List<PathNode>();

    private void Awake()
    {
        user = GetComponent<Entity>();

        if (user == null)
        {
            user = GetComponentInParent<Entity>();
        }
        // Any new selection clears the wave objects; the handler is removed in OnDestroy.
        GlobalEventsManager.Instance.onSelect += OnSelectOther;
        attackHoverSprite = Resources.Load<Sprite>("AttackHoverIcon");
    }

    private void OnSelectOther(GameObject _go)
    {
        DestroyCurrentWaves();
    }

    /// <summary>
    /// Re-tested every frame while hovered, so the preview hides as soon as a unit starts acting or
    /// the pointer moves onto UI.
    /// </summary>
    private void Update()
    {
        if (isHovered)
        {
            TestShowAttackPreview();
        }
    }

    bool AllowShowAttackPreview
    {
        get
        {
            // Once hover ends, this stays allowed only while some preview is still recorded as
            // recent in CursorManager.
            if (!isHovered && CursorManager.Instance.RecentAttackPreview == null)
            {
                return false;
            }

            if (TurnManager.IsSomeoneDoingSomething)
            {
                return false;
            }
            //if interacta.selectable is someone who's not this atttacker and we're selecting someone (not on pause menus) then hide.
            GameObject _selectable = FindInteractableObjects.Instance.Selectable;

            // The preview is also hidden when the selection has changed to an object other than
            // the attacker it was built for.
            if (EventSystem.current.IsPointerOverGameObject() || (_selectable != null && attackerObject != null && _selectable != attackerObject))
            {
                return false;
            }

            return true;
        }
    }

    //checks distance between us and selected unit, and checks if they can attack this. Display attack icon, damage preview and sound preview
    void ShowAttackPreview()
    {
        if (showingAttackPreview)
        {
            return;
        }
        // This is set before any check below, so an early return still blocks rebuilding until
        // HideAttackPreview clears it.
        showingAttackPreview = true;
        DestroyCurrentWaves();
        Entity _attackerEntity = null;
        GameObject _selectable = FindInteractableObjects.Instance.Selectable;

        if (_selectable != null)
        {
            _attackerEntity = _selectable.GetComponent<Entity>();

            if (_attackerEntity != null)
            {
                attackerObject = _attackerEntity.gameObject;
            }
            else /// for hiding spots
            {
                // A selected hiding spot stands in for its occupier, who becomes the attacker.
                HidingSpot _hidingSpot = _selectable.GetComponent<HidingSpot>();

                if (_hidingSpot != null)
                {
                    _attackerEntity = _hidingSpot.Occupier;
                }
            }
        }

        if (_attackerEntity == null)
        {
            return;
        }

        // Targets whose renderer is not visible get no preview.
        if (user == null || user.IsRendererVisible == false)
        {
            return;
        }

        // If can't attack this, return
        if (user.CanBeAttacked == false)
        {
            return;
        }

        //return if _attackerEntity has its attack disabled by a DisableUnitActionPassiveEffect.
        if (DisableUnitActionPassiveEffect.IsActionDisabled(_attackerEntity, DefaultActions.Instance.attack))
        {
            return;
        }

        //only when no ability is in use; return if they can't afford the attack.
        if (_attackerEntity.Abilities && _attackerEntity.Abilities.AbilityInUse == null)
        {
            // Attackers of Faction.Human return here, so the preview is only built for other
            // factions.
            if (_attackerEntity.Faction == Faction.Human) //trollboys excluded
            {
                return;
            }
            AttackConfig _tempAttack = _attackerEntity.MainAttack;

            // The attacker must afford both the AP cost and the attack-action cost of its main
            // attack.
            if (_attackerEntity.AP.Current.Value < _tempAttack.APCost)
            {
                return;
            }

            if (_attackerEntity.AttackActions.Current.Value < _tempAttack.AttackActionCost)
            {
                return;
            }
            // Damage is computed from here unless a path moves the attack point to the path's last
            // tile.
            Vector3 _lastPosition = _attackerEntity.transform.position;

            // The attacker is out of range from its current position, so a route into range is
            // planned.
            if (!Game.Actions.Attack.CanAttack(_attackerEntity, _tempAttack, user, user.transform.position))
            {
                GenerateAttackPath(_attackerEntity, _tempAttack);

                // A null path means no route was found, so nothing is shown.
                if(pathToAttack == null)
                {
                    return;
                }

                // With an empty path and no hiding spot, nothing is shown, though
                // showingAttackPreview stays true.
                if (pathToAttack.Count > 0) //predict enemy path for predictions of overwatch events
                {
                    PathPrediction.Instance.PredictPath(_attackerEntity, pathToAttack.Last());
                    _lastPosition = pathToAttack.Last().transform.position;
                    ShowUIPreview(_attackerEntity, _tempAttack, _lastPosition);
                }                
                else if (_attackerEntity.HidingSpot != null) //if they're hiding , don't need a path; just show the preview
                {
                    ShowUIPreview(_attackerEntity, _tempAttack, _lastPosition);
                }
            }
            else if (_attackerEntity.HidingSpot != null)
            {
                // If can attack from one of the hiding spots (if hiding)
                if (Game.Actions.Attack.CanAttackFromPosition(_attackerEntity, _attackerEntity.HidingSpot.externalPoint.position, _tempAttack, user, user.transform.position))
                {
                    // The range check uses the hiding spot's external point, but damage is still
                    // computed from the attacker's own position.
                    ShowUIPreview(_attackerEntity, _tempAttack, _lastPosition);
                }
                else
                {
                    // The hidden attacker can't reach from the hiding spot's external point
                    // either, so it must move.
                    GenerateAttackPath(_attackerEntity, _tempAttack);

                    if (pathToAttack == null)
                    {
                        return;
                    }
                    if (pathToAttack.Count > 0)
                    {
                        PathPrediction.Instance.PredictPath(_attackerEntity, pathToAttack.Last());
                        _lastPosition = pathToAttack.Last().transform.position;
                    }
                    // Shown even when the path is empty, using the current position.
                    ShowUIPreview(_attackerEntity, _tempAttack, _lastPosition);
                }
            }
            else
            {
                // In range from where it stands, so no path is needed.
                ShowUIPreview(_attackerEntity, _tempAttack, _lastPosition);
            }
        }
    }

    void GenerateAttackPath(Entity _attacker, AttackConfig _attackConfig)
    {
        Vector3 _targetPos = user.transform.position;
        // A hidden target is approached through its hiding spot's external tile.
        Tile _targetTile = user.HidingSpot ? user.HidingSpot.ExternalTile : user.CurrentTile;
        AttackTargetTransforms _attackerTransforms = user.GetComponent<AttackTargetTransforms>();

        if (_attackerTransforms != null)
        {
            // When the target defines several attack points, the one closest to the attacker is
            // used, along with the tile under it.
            Transform _closestTransform = _attackerTransforms.ClosestTransform(_attacker.transform);

            if (_closestTransform)
            {
                _targetPos = _closestTransform.position;
                _targetTile = Grid.Instance.GetGridObjectsWithComponent<Tile>(_targetPos, null).First();
            }
        }

        // The attacker's current AP is passed as the movement budget for the path.
        pathToAttack = _attacker.Movement.GetPathInToAttackRange(_targetTile, _attackConfig, user, _targetPos, _attacker.AP.Current.Value);
    }

    void ShowUIPreview(Entity _attacker, AttackConfig _attackConfig, Vector3 _finalAttackPos)
    {
        CursorManager.Instance.SetToAttackIcon();
        // Keeps Update re-testing while the preview is up; HideAttackPreview clears it.
        isHovered = true;
        // Without this display flag, only the cursor changes: no damage number and no waves.
        if (!user.UI.DisplayDamagePreview)
        {
            return;
        }

        // Only an enemy target gets its hit-noise waves and a damage number.
        if (user != null && _attacker != null && user.Unit != null && _attacker.IsMyEnemy(user, true))
        {
            //enemy caller display waves/noise
            defendWavesGO = HearingSystem.Instance.GenerateSoundPreview(user.gameObject, user.transform.position, user.Unit.soundRangeOnEnemyHit, HearingSystem.SoundType.Investigatable, user.Unit.soundRangeEnum);
            // Show attack damage preview
            DamageInfo _damageInfo = Game.Actions.Attack.CalculateDamageInfo(_attacker, _attackConfig, user, _finalAttackPos, CalculateAbilityDamageMods, null);
            // The damage uses the final attack position and CalculateAbilityDamageMods as the
            // modifier callback.
            HUD.Instance.DamagePreview.DisplayDamagePreview(_damageInfo.Damage);
        }
        // Shows how far the attacker's own attack sound carries.
        if (_attacker.MainAttack != null)
        {
            //player display waves
            attackWavesGO = HearingSystem.Instance.GenerateSoundPreview(_attacker.gameObject, _attacker.transform.position, _attacker.MainAttack.AttackSoundRange, HearingSystem.SoundType.Investigatable, _attacker.MainAttack.soundRangeEnum);
        }
    }

    void HideAttackPreview()
    {
        // Hiding runs only once per shown preview, matching the guard in ShowAttackPreview.
        if (!showingAttackPreview)
        {
            return;
        }
        showingAttackPreview = false;
        CursorManager.Instance.SetBackToDefaultCursor();
        DestroyCurrentWaves();
        HUD.Instance.DamagePreview.HideDamagePreview();
        attackerObject = null;
        isHovered = false;
    }

    public void OnHoverEnter()
    {
        isHovered = true;
        // Records this as the latest preview, which keeps AllowShowAttackPreview true after hover
        // ends.
        CursorManager.Instance.RecentAttackPreview = this;
        TestShowAttackPreview();
    }

    public void OnHoverExit()
    {
        isHovered = false;

        // The entry is cleared only if it still points here, so a preview hovered since then keeps
        // its entry.
        if (CursorManager.Instance.RecentAttackPreview == this)
        {
            CursorManager.Instance.RecentAttackPreview = null;
        }
        TestShowAttackPreview();
    }

    public void OnClick()
    {

    }

    /// <summary>
    /// Called from Update, OnHoverEnter and OnHoverExit.
    /// </summary>
    void TestShowAttackPreview()
    {
        if (AllowShowAttackPreview)
        {
            ShowAttackPreview();
        }
        else
        {
            HideAttackPreview();
        }
    }

    /// <summary>
    /// Both references are nulled after destroying, so repeated calls do nothing.
    /// </summary>
    void DestroyCurrentWaves()
    {
        if (attackWavesGO != null)
        {
            Destroy(attackWavesGO);
            attackWavesGO = null;
        }

        if (defendWavesGO != null)
        {
            Destroy(defendWavesGO);
            defendWavesGO = null;
        }
    }

    /// <summary>
    /// Example: damage 20, main multiplier 100, bonus 2, one counted +50 multiplier and one +3
    /// bonus gives (int)(20 × 150 / 100) + 5 = 35. The product is truncated, so 15 × 1.5 gives 22,
    /// and the result never goes below 0.
    /// </summary>
    public static int CalculateAbilityDamageMods(Entity _attacker, int _damage, Game.Actions.Attack.DamageResult _result)
    {
        var _preHitStatMods = new List<AbilityEffect>();

        _attacker.Abilities.Instances.ForEach((x) => { _preHitStatMods.AddRange(GetPreHitStatMods(x, _result)); }); //gather stat mods for damage mod changes

        // The cast succeeds because GetPreHitStatMods only collects StatModEffect instances.
        var _statModEffects = _preHitStatMods.Cast<StatModEffect>().ToList();

        _statModEffects.RemoveDuplicates((x) => { return x.Ability.AllowMultiple == false; }); //removes duplicates of the same ability (ie distracted with different severities)

        // The multiplier is read as a percentage, since the sum is divided by 100 below.
        float _runningDamageMultiplier = _attacker.MainAttack.DamageMultiplier;
        int _runningDamageBonus = _attacker.MainAttack.DamageBonus;

        float _runningDamageModifier = 0; //additional multipliers; check for changes right now without changing the real multiplier
        int _runningDamageModifierBonus = 0; //additional multipliers; check for changes right now without changing the real multiplier

        foreach (var _statModEffect in _statModEffects) //add additional damage modifiers based on triggers
        {
            // Only effects whose ability the attacker does not already have are counted.
            if (!_attacker.Abilities.HasAbility(_statModEffect.Ability))
            {
                if (_statModEffect.ModifiedStat == StatModEffect.Stat.DamageBonus) //for bonus effects eg distract
                {
                    _runningDamageModifierBonus += ((int)_statModEffect.Value);
                }
                if (_statModEffect.ModifiedStat == StatModEffect.Stat.DamageMultiplier)
                {
                    _runningDamageModifier += _statModEffect.Value;
                }
            }
        }

        return Mathf.Clamp((int)(_damage * ((_runningDamageMultiplier + _runningDamageModifier) / 100)) + (_runningDamageBonus + _runningDamageModifierBonus), 0, int.MaxValue);
    }

    /// <summary>
    /// Returns an empty list unless the ability is Triggered, has an OnPreHitTrigger and meets its
    /// back-attack and unaware conditions. Otherwise it returns the ability's own StatModEffects
    /// plus those of abilities it adds.
    /// </summary>
    static List<AbilityEffect> GetPreHitStatMods(Ability _ab, Game.Actions.Attack.DamageResult _result)
    {
        List<AbilityEffect> _preHitStatMods = new List<AbilityEffect>();

        if (_ab.AbilityType != AbilityType.Triggered)
        {
            return _preHitStatMods;
        }

        var _trigger = _ab.GetComponent<Game.Abilities.Triggers.OnPreHitTrigger>();

        if (!_trigger)
        {
            return _preHitStatMods;
        }

        if (_trigger.OnlyIfBackAttack && !_result.backAttack)
        {
            return _preHitStatMods;
        }

        if (_trigger.OnlyIfUnaware && !_result.defenderUnaware) //if the trigger is only if the defender is unaware, and the attack is not unaware, skip
        {
            return _preHitStatMods;
        }

        _preHitStatMods.AddRange(_ab.AbilityEffects.Where((x) => { return x is StatModEffect; })); //get the stat mods from the effects on this ability; then get the stat mods from the effects its adding
        // Added abilities are followed only one level; their own AddAbilitiesEffects are not
        // expanded.
        var _addAbilities = _ab.AbilityEffects.Where((x) => { return x is AddAbilitiesEffect; }).Cast<AddAbilitiesEffect>().ToList();

        foreach (var _newAbEffect in _addAbilities)
        {
            foreach (var _ab2 in _newAbEffect.AbilitiesToAdd)
            {
                var _effectsFromAdd = _ab2.AbilityEffects.Where((x) => { return x is StatModEffect; }).ToList();
                _preHitStatMods.AddRange(_effectsFromAdd);
            }
        }
        return _preHitStatMods;
    }

    void OnDestroy()
    {
        // Matches the subscription in Awake so the global event no longer points at a destroyed
        // component.
        GlobalEventsManager.Instance.onSelect -= OnSelectOther;
    }
}
