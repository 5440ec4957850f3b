using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities {
    /// <summary>
    /// One applied use of an effect on a target, tracked per effect and in the global manager, and
    /// saved with the game.
    /// </summary>
    public class EffectInstance {
        // Properties to share amongst effect instances        
        [GameSave]
        public int turnsRemaining;
        [GameSave]
        public int duration = -1;
        [GameSave]
        public Entity User;
        [GameSave]
        public AoEConfig AoE;

        [GameSave]
        protected GameObject targetGO;
        [GameSave]
        protected List<GameObject> cachedEffectTargetGOs = new List<GameObject>();
        [GameSave]
        protected TurnManager.TurnType tickTurn;
        [GameSave]
        protected Ability sourceAbility;
        [GameSave]
        protected string hash;

        // Checks if this effect instance is active or not
        // Effect instances will check this to see if they should be despawned
        public bool IsActive { get { return turnsRemaining > 0 || duration <= -1 ? true : false; } }
  
        public EffectInstance() {
            AoE = new AoEConfig();
        }

        public virtual void Init(AbilityEffect _effect, Target _target) {
            duration = _effect.Duration;
            turnsRemaining = _effect.Duration;
            User = _effect.User;
            AoE = _effect.AoE;
            targetGO = _target.targetGO;
            sourceAbility = _effect.Ability;
            // The hash prefix is "EIH_", and new GUIDs are retried while one already exists in the
            // manager list.
            hash = JGUIDs.GetNewGUID("EIH_", x => EffectInstanceManager.Instance != null 
                    && EffectInstanceManager.Instance.effectInstances.Exists(y => 
                           y != null && y.hash == x), 50);

            // Only two sides are distinguished here; any user turn other than Alien has Alien as
            // its opponent.
            var otherTurn = User.Turn == TurnManager.TurnType.Alien ? TurnManager.TurnType.Human : TurnManager.TurnType.Alien;
            tickTurn = _effect.TickTurn == AbilityEffect.TurnTick.User ? User.Turn : otherTurn;
         }

        public virtual void OnPostLoad() { }

        public virtual void ApplyEffect(GameObject _target) { }

        public virtual void RefreshActivation() {
            turnsRemaining = duration;
        }

        // Handle duration when _turn occurs
        public virtual void OnTurnStart(TurnManager.TurnType _turn) {
            // Permanent effects never count down or cancel themselves.
            if (duration <= -1) {
                return;
            }

            // If the turn managers turn is the turn that ticks for this effec
            if (_turn == tickTurn || tickTurn == TurnManager.TurnType.Any) {
                // Clamped at zero so repeated ticks never go negative.
                turnsRemaining = Mathf.Clamp(turnsRemaining - 1, 0, int.MaxValue);
                if (turnsRemaining <= 0) {
                    Cancel();
                }
            }
        }

        public virtual void Cancel() {
            // The super version must remove the effect instance
            // Can't call EffectInstanceManager which uses reference equals
            // Instead use string hash, which has been updated due to game loading
            EffectInstanceManager.Instance.effectInstances.RemoveAll(x => x != null && x.Hash == Hash);
            // Also remove the reference from the ability
            if(SourceAbility) {
                // Every effect on the source ability is scanned, not just the one that created
                // this instance.
                foreach(var ae in SourceAbility.AbilityEffects) {
                    ae.EffectInstances.RemoveAll(x => x != null && x.Hash == Hash);
                }                
            }
        }

        // Properties - Subclasses shouldn't how the Target info is stored,        
        // they can access it with a property
        public GameObject TargetGO { get { return targetGO; } }

        /// <summary>
        /// Throws if the target was never set or has been destroyed.
        /// </summary>
        public Transform OriginTrans { get { return targetGO.transform; } }

        // in 1.0.3, Loading the game can change gamobject locations, therfore
        // references to the game objects don't behave as expected, so we store a hash of the
        // ability and ability effect and use that to retrieve and save the game object references
        // ex. EffectInstance stores a Target
        public string Hash { get { return hash; } }
        public List<GameObject> CachedEffectTargetGOs { get { return cachedEffectTargetGOs; } }
        public TurnManager.TurnType TickTurn { get { return tickTurn; } }

        public Ability SourceAbility { get { return sourceAbility; } }
    }
}
