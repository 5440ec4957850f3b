using System.Collections.Generic;

using UnityEngine;
using Solnelix;

namespace Game.Abilities {
    /// <summary>
    /// Base for components that fire a Triggered ability; subclasses hook their events in Init.
    /// </summary>
    public class AbilityTrigger : MonoBehaviour {
        private Ability ability;
        private List<Target> triggerTargets;

        protected virtual void Awake() {
            ability = GetComponent<Ability>();
        }

        // Use this for initialization
        protected virtual void Start() {
            // A local copy of the ability shadows the field set in Awake.
            Ability ability = GetComponent<Ability>();
            triggerTargets = new List<Target>();
            // Init runs only for Triggered abilities, so triggers on other ability types stay
            // inert.
            if (ability.AbilityType == AbilityType.Triggered) {
                Init();
            }
        }

        // Called once during start up ONLY when the ability type is triggered
        protected virtual void Init() {

        }

        // A nicer helper function to wrap what a trigger
        // should do when a trigger is called
        protected void OnTrigger(List<Target> _targets) {
            // The checks run in order and any failure silently drops the trigger.
            if (!ability.IsUsableWithTargets(_targets)) {
                return;
            }

            if (User.IsExiled) {
                return;
            }

            if(!TurnManager.Instance.IsValidTurn(ability.TriggerTurn)) {
                return;
            }

            // Only add the enemy visible condition if the restriction is on
            if(ability.Restrictions.HasFlag(Restrictions.EnemyNotInVision) && User.Vision != null && User.Vision.EnemiesInVision != null 
                && User.Vision.EnemiesInVision.Count > 0) {
                return;
            }

            // User is always valid for these triggers
            _targets.Add(new Target(User.gameObject, TargetType.User));
            // Activate it!
            ability.OnActivate(_targets);
        }


        // Useful when a subclass might want a trigger list of targets
        // to persist through multiple activiations, such as
        // a cancel trigger.  Triggered ability's might want to
        // re-trigger the same set of targets
        public virtual List<Target> TriggerTargets
        {
            get { return triggerTargets; }
            set { triggerTargets = value; }
        }

        public virtual string PlainEnglish { get { return string.Empty; } }

        public virtual TargetType[] ReturnedTargets { get { return null; } }

        public Entity User {
            get { return ability.User; }
        }

        // Helper checks that void functions can use in order to see if the
        // type of target given is a valid target
        public static bool IsValidTriggerTarget(TriggerTargetTypes _types, Entity _user, GameObject _testTarget) {
            // First do a base check (prevents a lot of repeated code)
            if (!IsValidEntityTarget(_user, _testTarget)) {
                return false;
            }
            
            // Then check if the type matches the specified trigger types
            return IsValidTriggerTargetType(_types, _user, _testTarget);
        }

        // Handles a simple base check, but trigger targets can use this (most of the boilerplate is here)        
        public static bool IsValidEntityTarget(Entity _user, GameObject _testTarget) {
            // An exiled entity or one without a unit is never a valid target.
            if (_user == null || _testTarget == null) {
                return false;
            }

            // Make sure it has an entity
            var ent = _testTarget.GetComponent<Entity>();
            if(ent == null) {
                return false;
            }

            if(ent.IsExiled) {
                return false;
            }

            // Make sure it is in a unit
            if (ent.Unit == null) {
                return false;
            }

            return true;
        }

        // Handles just checking if the target meets the types required
        public static bool IsValidTriggerTargetType(TriggerTargetTypes _types, Entity _user, GameObject _testTarget) {
            var entity = _testTarget.GetComponent<Entity>();
            if(entity == null) {
                return false;
            }
            // Check if we're looking for the user
            if (_types.HasFlag(TriggerTargetTypes.User) && _user == entity) {
                return true;
            }
            if (_types.HasFlag(TriggerTargetTypes.Ally) && _user.IsMyFriend(entity, true)) {
                return true;
            }
            if (_types.HasFlag(TriggerTargetTypes.Enemy) && _user.IsMyEnemy(entity, true)) {
                return true;
            }

            return false;
        }
        
        public Ability AbilityToTrigger { get { return ability; } }
    }
}
