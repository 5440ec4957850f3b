/*
 * Runs an entity's AI turn as a loop. Each pass calls CalmTurn, SuspiciousTurn or AlertTurn by the
 * unit's current alert state, then drains pending reactions. Passes that change nothing are
 * counted. The loop ends once the turn is marked completed, the entity dies or is exiled, the game
 * leaves its in-progress state, or too many idle passes occur in a row. Subclasses override the
 * three handlers and set attacked when an attack lands.
 */
using System.Collections;
using UnityEngine;
namespace Game.Abilities
{
    public class EntityAI : AbilityEffect
    {
        /// <summary>
        /// Consecutive idle passes (no AP change, no alert change, no attack); any pass that does
        /// something resets it to 0.
        /// </summary>
        private int passesMade = 0;
        private int extraLoopPasses = 2;
        private bool outOfMovement = false;
        protected bool attacked = false;

        [GameSave]
        private bool turnAllowed = false;

        public virtual IEnumerator DoTurn(Entity entity)
        {
            if (ShouldDoTurn())
            {
                entity.EntityCompletedTurn = false;
                if (entity.Unit != null)
                {
                    entity.Unit.AllowPatrol = true;
                }
                entity.Events.onAIStart.Invoke();
                // Waits for any running ability and pending reactions before the first pass.
                yield return HandleAbilities(entity);
                if (User != null)
                {
                    Unit.AlertState alert;
                    int oldAP = User.AP.Current.Value;
                    passesMade = 0;
                    do
                    {
                        attacked = false;
                        alert = User.Unit.alertState;
                        oldAP = User.AP.Current.Value;
                        switch (alert)
                        {
                            case Unit.AlertState.Calm:
                                yield return User.StartCoroutine(CalmTurn());
                                break;
                            case Unit.AlertState.Suspicious:
                                yield return User.StartCoroutine(SuspiciousTurn());
                                break;
                            case Unit.AlertState.Alert:
                                yield return User.StartCoroutine(AlertTurn());
                                break;
                        }

                        // Example: three passes in a row with the same AP, same alert state and no
                        // attack give passesMade 1, 2, then 3, and ShouldLoopTurn's check 3 > 2
                        // ends the turn.
                        if (oldAP == User.AP.Current.Value && alert == User.Unit.alertState && !attacked)
                        {
                            passesMade++;
                        }
                        else
                        {
                            passesMade = 0;
                        }

                        while (Reactions.Instance.ShouldHandleReactions)
                        {
                            yield return StartCoroutine(Reactions.Instance.HandleReactions());
                        }

                        // An alert change, or attackable enemies in vision with attacks left,
                        // forces another pass by clearing the completed flag, but only while
                        // passesMade is below 2, so this cannot extend the loop forever.
                        if (alert != User.Unit.alertState || (User.Unit.AttackableEnemiesInVision.Count > 0 && User.AttackActions.Current.Value > 0))
                        {
                            if (passesMade < extraLoopPasses)
                            {
                                entity.EntityCompletedTurn = false;
                            }
                        }
                    } while (ShouldLoopTurn(entity));
                }
                entity.Events.onAIEnd.Invoke();
                // Waits again for running abilities and reactions, so the turn ends with nothing
                // pending.
                yield return HandleAbilities(entity);
            }
            else
            {
                entity.EntityCompletedTurn = true;
            }
        }

        IEnumerator HandleAbilities(Entity entity)
        {
            while (entity.Abilities.AbilityInUse != null)
            {
                yield return null;
            }
            while (Reactions.Instance.ShouldHandleReactions)
            {
                yield return StartCoroutine(Reactions.Instance.HandleReactions());
            }
        }

        public virtual IEnumerator CalmTurn()
        {
            yield break;
        }
        public virtual IEnumerator SuspiciousTurn()
        {
            // if the entity doesn't have a tile to investigate and isn't alert then regress to being calm
            if (User.Unit != null && User.Unit.TileToInvestigate == null && User.Unit.alertState != Unit.AlertState.Alert)
            {
                User.Unit.SetAlertState(Unit.AlertState.Calm);
            }
            yield break;
        }
        public virtual IEnumerator AlertTurn()
        {
            yield break;
        }

        private bool ShouldLoopTurn(Entity _ent)
        {
            if (GameStateManager.Instance.CurrentGameState != GameState.InProgress)
                return false;
            if (!_ent.IsAlive)
                return false;
            if (_ent.IsExiled)
                return false;
            if (_ent.EntityCompletedTurn)
                return false;
            if(passesMade > extraLoopPasses)
                return false;
            return true;
        }

        public bool ShouldDoTurn()
        {
            // turnAllowed is reset on every call and set only for a living, non-exiled unit that
            // is not an actor and has AI enabled; the game must also be in progress.
            turnAllowed = false;
            if (!User.IsAlive || User.IsExiled)
                return false;
            if(User.Unit != null)
            {
                if(User.Unit.IsAnActor == false && User.Unit.IsAIEnabled == true)
                {
                    turnAllowed = true;
                }
            }
            return (turnAllowed && GameStateManager.Instance.CurrentGameState == GameState.InProgress);
        }

        public bool OutOfMovement
        {
            get { return outOfMovement; }
            set { outOfMovement = value; }
        }
    }
}
