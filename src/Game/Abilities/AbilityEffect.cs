/*
 * Base component for one effect of an ability, sitting on the same GameObject as its Ability and
 * any sibling effects, whose component order decides which area config each effect uses. Derived
 * effects override the virtual hooks (preview, target picking, the OnActivate coroutine, OnFinish)
 * and register per-target EffectInstance objects through AddEffectInstance, which puts each one at
 * the front of this effect's list and of the shared EffectInstanceManager list. OnPrepare and
 * OnFinish bracket a use: they raise the user's begin and end events and keep the counter behind
 * InUse. The rest supplies editor warnings, default plain-English text fragments and optional
 * camera tracking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Solnelix.Reflection;
using System.Reflection;
using Game;

namespace Game.Abilities {
    
    [Serializable]
    public class AbilityEffect : GameBehaviour {
        public enum CostMode {
            Default,
            Custom
        }

        // Turn
        public enum TurnTick {
            User = 0, 
            Opponent
        }
       
        #region Serializable Properties
        [SerializeField]
        protected bool waitForFinish = false;

        [SerializeField]
        private float delay = 0.0f;

        /// <summary>
        /// EffectInstance treats a duration of -1 or less as never expiring, while 0 leaves new
        /// instances inactive at once.
        /// </summary>
        [SerializeField, IntRange(-1, int.MaxValue)]
        protected int duration;

        /// <summary>
        /// Ignored on the first effect component; a later effect with this set borrows the config
        /// of the nearest earlier effect that has it cleared (see AoE).
        /// </summary>
        [SerializeField]
        private bool usePreviousAoE = true;

        [SerializeField]
        private AoEConfig aoeConfig = new AoEConfig();

        /// <summary>
        /// EffectInstance.Init maps User to the user's own turn and Opponent to the other side's
        /// turn, and that turn drives the duration countdown.
        /// </summary>
        [SerializeField]
        private TurnTick tickTurn = TurnTick.Opponent;

        [SerializeField]
        private bool cameraPan;
        #endregion

        private Ability ability;

        /// <summary>
        /// Set by Init and read only for the begin and end events; the public User property reads
        /// the current user from the Ability instead.
        /// </summary>
        [GameSave]
        private Entity user = null;
        [GameSave]
        protected List<EffectInstance> effectInstances = new List<EffectInstance>();

        /// <summary>
        /// A per-component field, so InUse reflects only this effect's open uses; it is reset to
        /// zero on disable.
        /// </summary>
        private int totalAbilitiesInUse = 0;

        public virtual string PlainEnglish { get { return string.Empty; } }

        public float Delay {
            get { return delay; }
        }

        protected override void Awake() {
            base.Awake();

            ability = GetComponent<Ability>();
        }

        protected override void OnDisable() {
            base.OnDisable();

            totalAbilitiesInUse = 0;
        }

        #region Methods
        public virtual void Init(Entity _user) {
            user = _user;            
        }

        public virtual void OnPrepare() {
            // Counted before the event fires, so listeners already see InUse as true; without a
            // user from Init the event is skipped but the count still rises.
            totalAbilitiesInUse++;
            if(user) {
                user.Events.onAbilityEffectBegin.Invoke(ability.Prefab, ability, this);
            }
        }

        public override void OnPostLoad() {
            base.OnPostLoad();
            // Forwards the post-load call to each stored instance after the base handling has run.
            foreach (var f in EffectInstances) {
                f.OnPostLoad();
            }
        }

        public virtual void OnPreview() { }
        public virtual void OnBeginPickTargets() { }
        public virtual void OnChangePickTarget(GameObject _target) { }
        public virtual void OnEndPickTargets() { }
        public virtual void OnEndPreview() { }

        public virtual IEnumerator OnActivate(Target _target) {
            yield break;
        }

        public virtual bool EffectConditions(Target _target) {
            return true;
        }

        public virtual void OnFinish() {
            // Decrements even when the early return below fires, so each OnPrepare needs exactly
            // one matching OnFinish to keep the count balanced.
            totalAbilitiesInUse--;

            if(ability == null || user == null || user.Events == null) {
                return;
            }
            user.Events.onAbilityEffectEnd.Invoke(ability.Prefab, ability, this);            
        }

        // Does the effect support the ability's ability type
        // Orginally this checked the ability type's method scope
        // But this didn't work well when deriving classes, since
        // ex. CharacterTransformEffect is the derived class of TransformEffect
        // All the check stuff was in TransformEffect
        // Easiest fix was to check if the class's version of OnActivate is an override
        // Which it would be if the base class did not define it.
        public bool Supports(AbilityType _abilityType) {
            // && binds tighter than ||, so any type other than Activated and Triggered is
            // supported; those two need an overridden OnActivate, e.g. an Activated ability whose
            // effect only has the base OnActivate returns false.
            return _abilityType != AbilityType.Activated && _abilityType != AbilityType.Triggered || HasOnActivatedMethod;
        }

        public bool HasOnActivatedMethod {
            get {
                // Make sure this class's OnActivated is an override
                var method = this.GetType().GetMethod("OnActivate");
                if (method != null && method.IsOverride()) {
                    return true;
                }

                return false;
            }
        }

        // Should be called by a derived class into all the effect instances
        public void RefreshEffectInstances() {
            for (int i = 0; i < effectInstances.Count; i++) {
                effectInstances[i].RefreshActivation();
            }
        }

        // Helper function to do all the base submits for effect instances
        protected void AddEffectInstance(EffectInstance _effectInstance, Target _target) {
            // Index 0 in both lists keeps the newest instance first. Init runs after insertion and
            // assigns the hash that EffectInstance.Cancel uses to remove the instance from both
            // lists.
            effectInstances.Insert(0, _effectInstance);
            EffectInstanceManager.Instance.effectInstances.Insert(0, _effectInstance);
            _effectInstance.Init(this, _target);            
        }

        public void ClearEffectInstances() {
            // Null entries are dropped from both lists first, so Cancel is never called on a null
            // slot.
            EffectInstanceManager.Instance.effectInstances.RemoveAll(x => x == null);
            effectInstances.RemoveAll(x => x == null);

            for (int i = 0; i < effectInstances.Count; i--,i++) {
                effectInstances[i].Cancel();
            }
        }

        public TrackTarget BeginTracking(Transform _transform) {
            if (!CameraPanEnabled) {
                return null;
            }
            // Returns null when camera pan is off; the tracking label is the effect's type name
            // and the ability's name on two lines.
            return TrackingCam.Instance.BeginTracking(User, _transform, GetType().Name + "\n" + ability.name);
        }
        public bool IsPanning(TrackTarget _tracking) {
            return TrackingCam.Instance.IsPanning(_tracking);             
        }

        public void EndTracking(TrackTarget _tracking) {
            TrackingCam.Instance.EndTracking(_tracking);
        }
        #endregion

        #region Properties
        public List<EffectInstance> EffectInstances { get { return effectInstances; } }

        public string Warning(Ability _ability) {
            // Generate a warning if necessary
            string warning = string.Empty;
            if (!Supports(_ability.AbilityType)) {
                warning += "  <warning>Warning: " + GetType().Name + " is not supported by the " + _ability.GetType().ToString() + " ability type.</warning>";
            }
            // The ability must offer the origin target type of the resolved AoE, which may come
            // from an earlier effect's config.
            if (!_ability.AvailableTargets.Contains(AoE.AoEOrigin)) {
                warning += "  <warning>Warning: The ability does not provide a " + AoE.AoEOrigin.ToString() + " target to use as the origin for the effect!.  Ability Effect will not work!</warning>";
            }

            // Empty when both checks pass; each failing check appends its own tagged message.
            return warning;
        }

        // Default PlainEnglish Properties
        protected string DefaultDelayText {
            get {
                // A delay of 2 gives "2 seconds after activating", 1 gives "1 second after
                // activating" through the approximate compare, and 0 or less gives "Immediately".
                return delay > 0f ? "" + delay + " second" + (!Mathf.Approximately(delay, 1.0f) ? "s" : "") + " after activating" :
                "Immediately";
            }
        }


         protected string DefaultDurationText {
            get {
                // A duration of 3 with TickTurn Opponent gives " at the start of the Opponent's
                // turn for 3 turns.", a duration of 1 ends in "turn.", and 0 or -1 gives just ".".
                return duration > 0 ? " at the start of the " + tickTurn.ToString() + "'s turn for " + duration 
                    + " turn" + (duration <= 1 ? "." : "s.") : ".";
            }
        }

        protected Ability CheckAbilityPrefab(Entity _ent, Ability _comparison) {
            // If this effect is the same ability as the _ent's prefab
            // return the prefab, otherwise return the same _ent's ability
            // because the _ent derives from that reference
            if (this.Ability == _comparison) {
                return this.Ability.Prefab;
            }
            return _comparison;
        }

        public bool UsePreviousAoE {
            // The first effect component always returns false here, which makes the AoE search
            // stop at index 0 at the latest.
            get { return usePreviousAoE && !IsFirstAbilityEffect; }
        }

        public List<AbilityEffect> AllAbilityEffects {
            // Builds a new list in component order on every call, so each index-based property
            // rescans the GameObject.
            get { return new List<AbilityEffect>(gameObject.GetComponents<AbilityEffect>()); }
        }
        public int AbilityEffectIndex {
            get {
                var allaes = AllAbilityEffects;
                return allaes.IndexOf(this);
            }
        }
        public bool IsFirstAbilityEffect {
            get { 
                return AbilityEffectIndex == 0; 
            }
        }
        // Should never return null, because if no previous AoE config is used
        // this returns the original Aoe
        public AoEConfig AoE {
            get {
                // look backwards, to find the first AoE
                // if not found use the original
                var idx = AbilityEffectIndex;
                var allaes = AllAbilityEffects;
                // Example: with components A, B and C, where B and C use the previous AoE, C walks
                // C, B, A and takes A's config; if B had the flag cleared, C would take B's
                // config. The final fallback runs only when this effect is not found among the
                // components (index -1).
                for (var i = idx; i >= 0; i--) {
                    if(!allaes[i].UsePreviousAoE) {
                        return allaes[i].aoeConfig;
                    }
                }
                return aoeConfig;
            }
        }

        public bool InUse { get { return totalAbilitiesInUse > 0; } }
        public bool WaitForFinish { get { return waitForFinish; } }

        public Entity User { get{ return Ability.User; } } // must be retrieved as ability can update reference

        public int Duration { get { return duration; } set { duration = value; } }

        /// <summary>
        /// True if any instance still has turns left or has a duration of -1 or less.
        /// </summary>
        public bool IsActive { get { return effectInstances.Find(x => x.IsActive) != null; } }

        public TurnTick TickTurn { get { return tickTurn; } }
        #endregion

        public bool CameraPanEnabled { get { return cameraPan; } }
        public virtual bool UseDefaultCameraPan {
            get {
                // Panning on with a manual pan and no forcing gives false; forcing gives true
                // again, and panning off always gives false.
                return CameraPanEnabled && (!HasManualCameraPan || ForceDefaultCameraPan);
            }
        }
        public virtual bool ForceDefaultCameraPan { get { return false; } }
        public virtual bool HasManualCameraPan { get { return false; } }

        public Ability Ability {
            get {
                // Fetched lazily so a call made before Awake still returns the Ability.
                if (ability == null) {
                    ability = GetComponent<Ability>();
                }
                return ability;
            }
        }

        public virtual bool IsUsable {
            get {
                // Uses the target-less check; derived effects add their conditions by overriding
                // IsUsableWithTargets.
                return IsUsableWithTargets(null);
            }
        }

        public virtual bool IsUsableWithTargets(List<Target> _targets = null) {
            return true;
        }
    }
}
