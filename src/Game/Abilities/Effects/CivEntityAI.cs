/*
 * Runs a civilian's turn on top of the EntityAI loop. DoTurn caches the entity and its Unit in
 * civEntity and civUnit, which the handlers read, so they depend on DoTurn having set them first.
 * When calm, the civilian picks an interest point, either at random or the next available in list
 * order. It walks to that point's interaction tile and starts the maintenance action there, and
 * patrols when it has no interest points. Suspicious and alert turns first finish any ongoing
 * maintenance, then investigate or flee.
 */
using Game.Actions;
using Solnelix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/CivAI Effect")]
    public class CivEntityAI : EntityAI
    {
        Entity civEntity;
        Unit civUnit;

        /// <summary>
        /// Without a Unit component the base loop is skipped, so the handlers never run with a null
        /// civUnit.
        /// </summary>
        public override IEnumerator DoTurn(Entity _User)
        {
            if (_User != null)
            {
                civEntity = _User;
                civUnit = _User.GetComponent<Unit>();
                if (civUnit != null)
                {
                    yield return _User.StartCoroutine(base.DoTurn(_User));
                }
            }
        }
        //CalmTurn() Civ Entity
        public override IEnumerator CalmTurn()
        {
            if (User.AP.Current.Value == 0)
                yield break;
            // A new interest is assigned only when no interaction tile is held, so the civilian
            // keeps heading to the same tile across turns while it stays set.
            if (civUnit.pointsOfInterest.Count > 0)
            {
                if (civUnit.CivInteractTile == null)
                    AssignNewInterest(User);
                if (civUnit.CivInteractTile != null)
                {
                    if (civEntity.CurrentTile != civUnit.CivInteractTile)
                    {
                        yield return StartCoroutine(MoveToInterest());
                    }
                }
                // Runs even when the move above fell short; it only acts once the civilian stands
                // on the interaction tile.
                yield return StartCoroutine(AtInterestCheck());

            }
            else if (civUnit.patrolRoute != null)
            {
                yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.patrolAction));
            }
            yield return User.StartCoroutine(base.CalmTurn());
        }

        //SuspiciousTurn() Civ Entity
        public override IEnumerator SuspiciousTurn()
        {
            // Interactions are finished before the AP check, so a suspicious civilian leaves its
            // task even with no AP left.
            yield return StartCoroutine(StopInteractions());
            if (User.AP.Current.Value == 0)
                yield break;
            yield return StartCoroutine(InvestigateSuspicions());
            yield return User.StartCoroutine(base.SuspiciousTurn());

        }
        IEnumerator InvestigateSuspicions()
        {
            if (civUnit.TileToInvestigate != null)
            {
                yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.move, civUnit.TileToInvestigate.gameObject));
            }
        }
        //AlertTurn() Civ Entity
        public override IEnumerator AlertTurn()
        {
            yield return StartCoroutine(StopInteractions());
            // Marked tiles are cleared and any task finished before the AP check, so both happen
            // even when the civilian cannot flee.
            User.Unit.ClearAllMarkedTiles();
            if (User.AP.Current.Value == 0)
                yield break;
            yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.flee));
        }

        IEnumerator StopInteractions()
        {
            EntityMaintenanceAction EMA = User.GetComponentInChildren<EntityMaintenanceAction>();
            // Only an interaction with turns left to fix is finished.
            if (EMA != null && EMA.TurnsToFix > 0)
            {
                yield return StartCoroutine(EMA.FinishInteraction());
            }
        }

        void AssignNewInterest(Entity entity)
        {
            //Assigns a random additional chore for the Npc
            if (civUnit.pointsOfInterest != null && civUnit.pointsOfInterest.Count > 0)
            {
                if (civUnit.randomiseInterestNavigation)
                {
                    AssignInterestPoint(GetRandomInterest(entity));
                }
                else
                {
                    AssignInterestPoint(GetNextAvilableInterest());
                }
            }
        }
        /// <summary>
        /// The three interest fields are written together, and only when an interaction point with
        /// a tile was obtained; otherwise the unit's previous assignment stays.
        /// </summary>
        public void AssignInterestPoint(InterestPoint _Interest)
        {
            if (_Interest != null)
            {
                InterestPoint Interest = _Interest;
                if (Interest != null)
                {
                    InteractionPoint IP = Interest.AssignInteractionPoint();
                    if (IP != null)
                    {
                        Tile InteractTile = IP.InteractTile;
                        if (InteractTile != null)
                        {
                            civUnit.CivInterestPoint = Interest;
                            civUnit.CivInteractPoint = IP;
                            civUnit.CivInteractTile = InteractTile;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the list in order, taking the first available point after the current one and
        /// otherwise wrapping to the first available from the start. Example: in A, B, C with
        /// current B and C unavailable, nothing is found after index 1, so A is chosen if
        /// available. A single-entry list returns that entry without an availability check.
        /// </summary>
        InterestPoint GetNextAvilableInterest()
        {
            InterestPoint Interest = null;

            int currentIndex = 0;
            if (civUnit.CivInterestPoint != null)
            {
                currentIndex = civUnit.pointsOfInterest.IndexOf(civUnit.CivInterestPoint);
                if (civUnit.pointsOfInterest.Count > 1)
                    Interest = civUnit.pointsOfInterest.Find(x => x != null && x.HasAvailableInteracts() && civUnit.pointsOfInterest.IndexOf(x) > currentIndex);
                else
                    Interest = civUnit.pointsOfInterest.First();
            }
            if (Interest == null)
            {
                Interest = civUnit.pointsOfInterest.Find(x => x != null && x.HasAvailableInteracts());
            }
            if (Interest == null)
            {
                Debug.LogError("Next Interest in list could not be found");
            }
            return Interest;
        }
        /// <summary>
        /// The current point is removed and cleared, so a random pick never repeats it; when it was
        /// the only valid point the result is null and an error is logged.
        /// </summary>
        InterestPoint GetRandomInterest(Entity _entity)
        {
            List<InterestPoint> validInterests = ValidInterestPoints();
            InterestPoint randomInterest = null;

            if (civUnit.CivInterestPoint != null)
            {
                if (validInterests.Contains(civUnit.CivInterestPoint))
                {
                    validInterests.Remove(civUnit.CivInterestPoint);
                }
                civUnit.CivInterestPoint = null;
            }

            if (validInterests.Count > 0)
            {
                int randomInt = UnityEngine.Random.Range(0, validInterests.Count);
                randomInterest = validInterests[randomInt];
            }
            if (randomInterest == null)
            {
                Debug.LogError("Could not find a random civilian interest point");
            }
            return randomInterest;
        }

        /// <summary>
        /// Logs an error but still returns the empty list when no point has an available
        /// interaction.
        /// </summary>
        public List<InterestPoint> ValidInterestPoints()
        {
            List<InterestPoint> validInterests = new List<InterestPoint>();
            foreach (InterestPoint IP in civUnit.pointsOfInterest)
            {
                if (IP != null)
                {
                    if (IP.HasAvailableInteracts())
                    {
                        validInterests.Add(IP);
                    }
                }
            }
            if (validInterests.Count == 0)
            {
                Debug.LogError("No valid interests were found for civilian");
            }
            return validInterests;
        }

        IEnumerator MoveToInterest()
        {
            if (civUnit.CivInteractTile != null)
            {
                yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.move, civUnit.CivInteractTile.gameObject));
            }

        }
        IEnumerator AtInterestCheck()
        {
            if (civUnit.CivInterestPoint != null)
            {
                if (civUnit.CivInteractPoint != null)
                {
                    if (civUnit.CivInteractTile != null)
                    {
                        // The interaction point is marked occupied and no longer a target before
                        // maintenance starts on the interest's focus point.
                        if (civEntity.CurrentTile == civUnit.CivInteractTile)
                        {
                            civUnit.CivInteractPoint.IsTarget = false;
                            civUnit.CivInteractPoint.IsOccupied = true;
                            if (DefaultActions.Instance.maintenanceAction != null)
                            {
                                yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.maintenanceAction.gameObject, civUnit.CivInterestPoint.focusPoint.gameObject));
                                // The 1.5 second pause happens only while the civilian is on
                                // screen, so off-screen turns are not slowed.
                                if (civUnit.User.IsRendererVisible)
                                {
                                    yield return new WaitForSeconds(1.5f);
                                }
                            }
                        }
                    }
                }
            }
        }

    }
}
