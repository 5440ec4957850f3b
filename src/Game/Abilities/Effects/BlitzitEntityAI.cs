/*
 * Drives an AI-controlled entity by overriding the calm, suspicious and alert handlers that
 * EntityAI's DoTurn loop calls on every pass. Calm and suspicious turns patrol or walk to the
 * unit's investigate tile. An alert turn first faces the last known enemy tile and attacks the
 * best target. Failing that it chases, throws the ability named by flashbangName at a scored tile,
 * or, with no enemy visible, investigates or patrols. FindTarget stores its pick in targetGameObj
 * and AttemptAttack reads it, so they must run in that order.
 */
using Game.Abilities;
using Game.Actions;
using Solnelix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/BlitzitAI Effect")]
    public class BlitzitEntityAI : EntityAI
    {
        string flashbangName = "abl_passive_strikerDeathExplosion";
        [Tooltip("If \"Cautious Movement\" is enabled, the guard will not pursue a visible enemy unless it can " +
            "get in attack range on this turn")]
        public bool cautiousMovement;

        /// <summary>
        /// Set by FindTarget to the chosen enemy's GameObject, or null when there is none;
        /// AlertTurn branches on whether it is null, and AttemptAttack uses it as the attack
        /// target.
        /// </summary>
        GameObject targetGameObj;
        Tile targetTile;


        public override IEnumerator DoTurn(Entity _user)
        {
            yield return StartCoroutine(base.DoTurn(_user));
        }

        public override IEnumerator CalmTurn()
        {
            if (User.AP.Current.Value == 0)
                yield break;
            if (User.Unit.patrolRoute != null)
            {
                yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.patrolAction));
            }
            yield return User.StartCoroutine(base.CalmTurn());
        }

        public override IEnumerator SuspiciousTurn()
        {
            if (User.AP.Current.Value == 0)
                yield break;
            if (User.Unit.TileToInvestigate != null)
            {
                yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.move, User.Unit.TileToInvestigate.gameObject));
            }
            // The base call runs after the move and drops the unit back to calm when it has no
            // tile to investigate and is not alert.
            yield return User.StartCoroutine(base.SuspiciousTurn());
        }


        public override IEnumerator AlertTurn()
        {
            yield return base.StartCoroutine(FindTarget());
            if (targetGameObj != null)
            {
                yield return StartCoroutine(AttemptAttack());
            }
            else
            {
                Tile chaseTarget = CalculateBestChaseTarget();
                Tile flashBangTile = GetFlashBangTile();
                bool enemiesInVision = User.Vision != null && User.Vision.LastVisionData != null && User.Vision.EnemiesInVision.Count > 0;
                // Chasing needs a tile other than the current one and at least one attack action
                // left; with zero attack actions the unit never chases and falls through to the
                // flashbang or patrol branches.
                bool shouldChase = chaseTarget != null && User.CurrentTile != chaseTarget && User.AttackActions.Current.Value > 0;
                // Cautious mode only vetoes a chase toward a tile the unit can currently see, and
                // then only when no path into main-attack range fits in the remaining AP; a chase
                // toward an unseen last known tile is never vetoed.
                if (shouldChase && cautiousMovement && User.Vision != null && User.Vision.LastVisionData != null && User.Vision.LastVisionData.allVisionTiles.Contains(chaseTarget) &&
                    !CanGetInAttackRange(User, chaseTarget, User.AP.Current.Value))
                {
                    Debug.Log(User.name + " wanted to chase " + chaseTarget.name + ", but was cautious.  AP: " + User.AP.Current.Value);
                    shouldChase = false;
                }
                //Chase if possible
                if (shouldChase)
                {
                    Debug.Log(User.Name + ": Chasing " + chaseTarget.name, chaseTarget);
                    yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.move, chaseTarget.gameObject));
                }
                //Nothing to chase, spot to throw a flashbang at
                else if (flashBangTile != null)
                {
                    Debug.Log(User.Name + ": Throwing Flashbang", flashBangTile);
                    yield return StartCoroutine(AttemptFlashbang(flashBangTile));
                }
                //Nothing in vision, no spot to attack, moving programmed place of interest
                else if (!enemiesInVision)
                {
                    if (User.Unit.TileToInvestigate != null && User.CurrentTile != User.Unit.TileToInvestigate)
                    {
                        Debug.Log(User.Name + ": Investigating " + User.Unit.TileToInvestigate.name, User.Unit.TileToInvestigate);
                        yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.move, User.Unit.TileToInvestigate.gameObject));
                    }
                    else
                    {
                        Debug.Log(User.Name + ": Patrolling");
                        yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.patrolAction));
                    }
                }
            }
            // The base handler runs after every branch, including when enemies are visible but
            // nothing could be chased or thrown at, so no move was made.
            yield return User.StartCoroutine(base.AlertTurn());


        }
        //Attack start
        IEnumerator AttemptAttack()
        {
            // Attack charges are compared before and after the action; only a drop sets the
            // inherited attacked flag, which keeps the base loop from counting the pass as idle.
            float startingAttackValue = User.AttackActions.Current.Value;
            if (startingAttackValue > 0)
            {
                yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.attack, targetGameObj));
                //check if attack actually happened
                if (startingAttackValue > User.AttackActions.Current.Value)
                {
                    attacked = true;
                }
            }
        }

        IEnumerator FindTarget()
        {
            if (User.Unit.LastAlienTile != null)
            {
                Vector3 dir = User.Unit.LastAlienTile.transform.position - User.CurrentTile.transform.position;
                yield return StartCoroutine(User.Rotation.RotateToFace(EntityRotation.RotationMethod.Smart, dir));
            }
            Entity targetEnemy = AimingSystem.Instance.ChooseBestTarget(User, true);
            targetGameObj = (targetEnemy != null ? targetEnemy.gameObject : null);
        }

        /// <summary>
        /// Runs the same find-and-attack sequence as an alert turn, started on this component so
        /// callers outside the turn loop need not yield on it.
        /// </summary>
        public void TargetAndAttack()
        {
            StartCoroutine(AttackCo());
        }
        IEnumerator AttackCo()
        {
            yield return StartCoroutine(FindTarget());
            if (targetGameObj != null)
            {
                yield return StartCoroutine(AttemptAttack());
            }
        }
        //Attack end


        //Flashbang start
        IEnumerator AttemptFlashbang(Tile _flashBangTile)
        {
            Ability flashbangAbil = User.Abilities.GetAbility(flashbangName).First();

            if (flashbangAbil == null)
                yield break;

            if (_flashBangTile == null)
                yield break;
            else
            {
                // The ability gets the user as its User target and the chosen tile as its
                // PickTarget; OnActivate is not awaited beyond the single yielded frame.
                List<Target> finalTargets = new List<Target>();
                finalTargets.Add(new Target(User.gameObject, TargetType.User));
                finalTargets.Add(new Target(_flashBangTile.gameObject, TargetType.PickTarget));
                flashbangAbil.OnActivate(finalTargets);
                yield return null;
            }
        }

        /// <summary>
        /// Returns a tile only when the ability is usable and some pickable tile holds a living,
        /// visible enemy; the pickable tiles are then scored by CalculateFlashbangScore, and one of
        /// the top scorers is returned.
        /// </summary>
        public Tile GetFlashBangTile()
        {
            Ability flash = User.Abilities.GetAbility(flashbangName).First();
            if (flash == null)
                return null;
            if (!flash.IsUsable)
                return null;
            List<GameObject> targets = flash.ActivatedConfig.PickConfig.Targets(User, User.transform);
            if (targets is null)
                return null;
            if (targets.Count == 0)
                return null;
            List<Tile> flashTiles = targets.ConvertAll(x => x.GetComponent<Tile>());
            List<Entity> enemies = new List<Entity>();
            // Enemies are gathered only from the pickable tiles themselves (offset zero) and serve
            // just as a gate: no throw is chosen unless one of those tiles holds a living enemy
            // the user can see.
            flashTiles.ForEach(x => enemies.AddRange(x.gridObject.GetRelativeGridObjectsWithComponentInParent<Entity>(IntVector2.zero, y => y.IsAlive &&
                User.IsMyEnemy(y) && User.Vision.EnemiesInVision.Contains(y))));
            if (flashTiles.Count == 0 || enemies.Count == 0)
                return null;
            Dictionary<Tile, float> bestTiles = new Dictionary<Tile, float>();
            foreach (Tile t in flashTiles)
            {
                float newScore = CalculateFlashbangScore(flash, t);
                bestTiles.Add(t, newScore);
            }
            // Starting at 0 lets zero-score tiles be collected when nothing scores higher.
            // Example: scores A 2, B 3.5, C 3.5 leave highestTiles as {B, C}, and one is returned
            // at random.
            float bestScore = 0;
            List<Tile> highestTiles = new List<Tile>();
            foreach (Tile t in bestTiles.Keys)
            {
                float tileScore = bestTiles[t];
                if (tileScore > bestScore)
                {
                    bestScore = tileScore;
                    highestTiles.Clear();
                    highestTiles.Add(t);
                }
                else if (tileScore == bestScore)
                {
                    highestTiles.Add(t);
                }
            }
            if (highestTiles.Count > 0)
            {
                int randomFlash = UnityEngine.Random.Range(0, highestTiles.Count);
                return highestTiles[randomFlash];
            }
            return null;
        }
        //Flashbang end


        //Chase/move start
        Tile CalculateBestChaseTarget()
        {
            // Prefers the best current target's tile and falls back to the last known enemy tile,
            // which may be null, leaving nothing to chase.
            Entity enemy = AimingSystem.Instance.ChooseBestTarget(User, false);
            if (enemy != null)
                return enemy.CurrentTile;
            return User.Unit.LastAlienTile;
        }
        //Chase/move end


        // Flashbang score start
        float CalculateFlashbangScore(Ability _flash, Tile _tile)
        {
            if (_flash == null || _tile == null)
                return 0;
            float batterScore = 0;
            // Only the first AddAbilitiesEffect is used; without one every tile scores 0.
            AddAbilitiesEffect addAbil = _flash.AbilityEffects.ToList().Find(x => x is AddAbilitiesEffect) as AddAbilitiesEffect;
            if (addAbil != null)
            {
                List<GameObject> TargetList = addAbil.AoE.Targets(User, _tile.transform);
                // Score is the number of objects the effect's area returns when centred on the
                // tile, plus 0.5 if the tile itself holds a living visible enemy. Example: 3
                // objects with an enemy at the centre gives 3.5, which beats a plain 3 but never
                // 4.
                batterScore = TargetList.Count;
                if (_tile.gridObject.GetRelativeGridObjectWithComponentInParent<Entity>(IntVector2.zero,
                    x => x.IsAlive && User.IsMyEnemy(x) && User.Vision.EnemiesInVision.Contains(x)))
                {
                    batterScore += .5f;
                }
            }
            return batterScore;
        }
        //Flashbang score end


        //Can get range start
        static bool CanGetInAttackRange(Entity _user, Tile _targetTile, int _usableAP)
        {
            if (_user == null)
                return false;
            if (_user == null || _targetTile == null)
                return false;
            return _user.Movement.GetPathInToAttackRange(_targetTile, _user.MainAttack, null, _targetTile.transform.position, _usableAP) != null;
        }
        //Can get range end


    }
}
