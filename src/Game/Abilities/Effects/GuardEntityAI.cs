using Game.Abilities;
using Solnelix;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Game.Abilities.Effects
{
    /// <summary>
    /// Handles all of the AI operations for a guard entity
    /// </summary>
    [AddComponentMenu("Ability Effect/GuardAI Effect")]
    public class GuardEntityAI : EntityAI
    {
        #region Settings
        //the flashbang ability
        private string flashbangName = "abl_passive_strikerDeathExplosion";

        /// <summary>
        /// With cautious movement on, a chase is dropped only when the target tile is in current
        /// vision and no path reaches attack range with the remaining AP; tiles out of sight are
        /// still chased.
        /// </summary>
        [Tooltip("If \"Cautious Movement\" is enabled, the guard will not pursue a visible enemy unless it can get in attack range on this turn")]
        public bool cautiousMovement;
        #endregion

        #region HelperVariables
        //the game object target
        private GameObject targetGameObj;

        //the target
        private Tile targetTile;
        #endregion

        #region PublicVirtualFunctions
        //runs the inherited entity turn logic
        public override IEnumerator DoTurn(Entity _user)
        {
            yield return StartCoroutine(base.DoTurn(_user));
        }

        //the turn logic for when the guard is in Calm mode
        public override IEnumerator CalmTurn()
        {
            // With no AP left the turn ends here, so neither the patrol nor the base calm logic
            // runs.
            if (User.AP.Current.Value == 0 ) { yield break; }
            if (User.Unit.patrolRoute != null)                                                                                                              //if there is a target to loop to
            { yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.patrolAction)); }                                                   //moves to the (first) patrol point target to loop to
            yield return User.StartCoroutine(base.CalmTurn());
        }

        //the logic for a guard in Suspicious mode
        public override IEnumerator SuspiciousTurn()
        {
            // With no AP left the turn ends here, and the base suspicious logic is skipped as
            // well.
            if (User.AP.Current.Value == 0) { yield break; }
            //if it is supposed to investigate a tile
            if (User.Unit.showInvestigateTile)
            {
                if (User.Unit.TileToInvestigate != null)                                                //if it has a valid investigation tile
                { yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.move, User.Unit.TileToInvestigate.gameObject)); }          //moves to the tile it is investigating (last known alien tile is treated as investigation tile)
            }
            else                                                                                        //otherwise if it is not supposed to show the investigation tile
            { User.Unit.ClearAllInvestigations(); }                              //clear the investigate tile variable to nothing (should be nothing anyway)
            yield return User.StartCoroutine(base.SuspiciousTurn());
        }

        //the logic for a guard in Alert mode
        public override IEnumerator AlertTurn()
        {
            // FindTarget must finish first because it sets targetGameObj, which decides between
            // attacking and the chase or fallback branches.
            yield return StartCoroutine(FindTarget());

            if (targetGameObj != null)                                                                          //if there is a valid target to attack
            { yield return StartCoroutine(AttemptAttack()); }                                       //uses the calculated values to attempt to attack
            else                                                                                                //otherwise if there is no valid target to attack
            {
                Tile chaseTarget = null;
                // With no AP the chase target stays null, so the chase branch is skipped and the
                // flashbang or fallback branches decide.
                if(User.AP.Current.Value > 0)
                {
                    chaseTarget = CalculateBestChaseTarget();
                }

                //check if chase target is valid and is not in vision
                if(chaseTarget != null && User.Vision != null && User.Vision.LastVisionData != null && User.Vision.LastVisionData.allVisionTiles != null 
                    && !User.Vision.LastVisionData.allVisionTiles.Contains(chaseTarget))
                {
                    //NOTE: chaseTarget should not be null if User is using LastVisionData (VisionConfig MaintainVision Must be true for this to happen)
                    //but just in case something changes in the future the check is here
                    yield return User.Rotation.RotateToFace(EntityRotation.RotationMethod.Smart, chaseTarget.gameObject);
                }

                //is the lifeform in vision?
                bool isEnemyInVision = User.Vision != null && User.Vision.LastVisionData != null && User.Vision.EnemiesInVision.Count > 0;
                //is there a valid tile with an enemy entity in this turn's vision and not this tile Tile?
                bool shouldChase = chaseTarget != null && User.CurrentTile != chaseTarget && User.AttackActions.Current.Value > 0 && User.Unit.showLastEnemyTile;//is there a valid enemy entity AND is moving allowed
                // Cautious movement can only cancel a chase that was already allowed; it never
                // starts one.
                if(shouldChase && cautiousMovement)
                {
                    // The AP passed here is the AP left now, so the range check is against what
                    // the guard can spend this turn.
                    if (isEnemyInVision && User.Vision.LastVisionData.allVisionTiles.Contains(chaseTarget)
                        && !CanGetInAttackRange(User, chaseTarget, User.AP.Current.Value) ) //if AI can't get in attack range, don't chase
                    {
                        shouldChase = false;
                    }
                }
                //if the guard should chase an enemy entity
                if (shouldChase)
                {
                    // This AP check is a second guard; an earlier step in this turn may have spent
                    // AP after the chase target was picked.
                    if (User.AP.Current.Value == 0) { yield break; }
                    yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.move, chaseTarget.gameObject));                            //chase the enemy entity!!!!!!!!
                }
                else if (isEnemyInVision)
                {
                    // The flashbang is tried only when there is no attack target and no chase; a
                    // null tile makes AttemptFlashbang exit without acting.
                    Tile flashBangTile = GetFlashBangTile();
                    yield return StartCoroutine(AttemptFlashbang(flashBangTile));
                }
                else if (User.Unit.TileToInvestigate != null && User.CurrentTile != User.Unit.TileToInvestigate && User.Unit.showInvestigateTile) //if the alien has a valid tile that its investigating
                {
                    if (User.AP.Current.Value == 0) { yield break; }
                    yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.move, User.Unit.TileToInvestigate.gameObject));          //chase down the tile that it was investigating
                }
                else
                {
                    if (User.AP.Current.Value == 0) { yield break; }
                    // Marked tiles are cleared only when there is nothing to chase, flash or
                    // investigate, so the next alert turn starts without stale marks.
                    User.Unit.ClearAllMarkedTiles();

                    if (User.Unit.patrolRoute != null)                                                                          //if the alien can patrol back to a route
                    { yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.patrolAction)); }               //move back to pre-determined path
                }
            }
            // The base alert logic runs after every branch above, unless an AP check has already
            // ended the coroutine.
            yield return User.StartCoroutine(base.AlertTurn());
        }

        //finds the target for an attack and sets up variables to attack them if possible
        public void TargetAndAttack()
        {
            // This is fire-and-forget; callers cannot wait for the attack to finish.
            StartCoroutine(AttackCo());
        }

        IEnumerator AttackCo()
        {
            yield return StartCoroutine(FindTarget());

            if (targetGameObj != null)                                                                          //if there is a valid target
            { yield return StartCoroutine(AttemptAttack()); }                                       //if it can attack said target
        }

        //attempts an attack based on the variables passed into it
        private IEnumerator AttemptAttack()
        {
            // The attack count is stored before attacking, so a drop afterwards shows that the
            // attack actually used an action.
            float startingAttackValue = User.AttackActions.Current.Value;

            if (startingAttackValue > 0)                                                    //if it is able to (still) attack
            {
                //NOTE: This attack might be a problem if the guard is allowed to have 2+ attacks a turn
                yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.attack, targetGameObj));    //Attacks a target

                // attacked is set only when the action count really dropped, so an attack that was
                // refused does not count.
                if (startingAttackValue > User.AttackActions.Current.Value)
                { 
                    attacked = true; 
                }       //indicates that the enemy has attacked the player at least once
            }
        }

        /// <summary>
        /// If the defender config asks for it, the guard first turns toward a last-seen alien tile
        /// that is out of sight but within main attack range, and only then picks a target.
        /// </summary>
        private IEnumerator FindTarget()
        {
            //if defender and was shot by player
            AttackConfig atkConfig = User.GetComponent<AttackConfig>();
            if(atkConfig != null && atkConfig.rotateToFaceDefender )
            {
                //if last alien tile not in vision
                if (User.Unit.LastAlienTile != null && User.Vision != null && User.Vision.LastVisionData != null && User.Vision.EnemiesInVision != null
                    && User.Vision.EnemiesInVision.Count == 0  && User.Vision.LastVisionData.allVisionTiles != null
                    && !User.Vision.LastVisionData.allVisionTiles.Contains(User.Unit.LastAlienTile))
                {
                    float dis = Vector3.Distance(User.CurrentTile.transform.position, User.Unit.LastAlienTile.transform.position);
                    //if in range
                    if (dis < User.MainAttack.range)
                    {
                        //rotate to last alien pos
                        yield return User.Rotation.RotateToFace(EntityRotation.RotationMethod.Smart, User.Unit.LastAlienTile.gameObject);
                    }
                }
            }

            //finds an enemy to target
            Entity targetEnemy =  AimingSystem.Instance.ChooseBestTarget(User, true);                              //using an aiming system, decides who to target
            // targetGameObj is overwritten on every call, so a target left over from an earlier
            // turn never carries into this one.
            targetGameObj = targetEnemy != null ? targetEnemy.gameObject : null;                                       //gets the gameObject stored in the Actor
            yield return null;
        }

        private IEnumerator AttemptFlashbang(Tile _flashBangTile)
        {
            // First() gives null when GetAbility finds nothing, so the null check below covers a
            // missing ability.
            Ability flashbangAbil = User.Abilities.GetAbility(flashbangName).First();
            if (flashbangAbil == null) { yield break; }

            if (_flashBangTile == null) { yield break; }

            List<Target> finalTargets = new List<Target>();
            finalTargets.Add(new Target(User.gameObject, TargetType.User));
            finalTargets.Add(new Target(_flashBangTile.gameObject, TargetType.PickTarget));
            // The ability receives the user as the User target and the chosen tile as the
            // PickTarget.
            flashbangAbil.OnActivate(finalTargets);

            yield return null;
        }

        /// <summary>
        /// Returns null when the flashbang is missing or unusable, or when no visible living enemy
        /// stands on a tile inside its pick area.
        /// </summary>
        public Tile GetFlashBangTile()
        {
            Ability a = User.Abilities.GetAbility(flashbangName).First();
            if (a == null) { return null; }
            if (!a.IsUsable) { return null; }

            //get the targets in the AoE
            List<GameObject> targets = a.ActivatedConfig.PickConfig.Targets(User, User.transform);         //all tiles within the AoE assigned to the ability
            if (targets != null && targets.Count > 0)
            {
                List<Tile> tilesInRange = targets.ConvertAll(x => x.GetComponent<Tile>());

                //get the enemies in the AoE
                List<Entity> enemies = new List<Entity>();
                // Only living enemies that are in current vision count as reasons to throw at all.
                tilesInRange.ForEach(x => enemies.AddRange(x.gridObject.
                    GetRelativeGridObjectsWithComponentInParent<Entity>(IntVector2.zero, y => y.IsAlive && User.IsMyEnemy(y) && User.Vision.EnemiesInVision.Contains(y)))
                    );

                if (tilesInRange.Count > 0 && enemies.Count > 0)
                {
                    //Calculate the scores
                    Dictionary<Tile, float> tileScores = new Dictionary<Tile, float>();
                    foreach (Tile tile in tilesInRange)
                    {
                        float score = CalculateFlashbangScore(a, tile);
                        tileScores.Add(tile, score);
                    }

                    //pick the highest
                    float highScore = 0.0f;
                    List<Tile> highTiles = new List<Tile>();
                    foreach (Tile t in tileScores.Keys)
                    {
                        float s = tileScores[t];
                        if (s > highScore)
                        {
                            highScore = s;
                            highTiles.Clear();
                            highTiles.Add(t);
                        }
                        else if (s == highScore)
                        {
                            highTiles.Add(t);
                        }
                    }

                    if (highTiles.Count > 0)
                    {
                        // Ties are broken at random; the int overload of Random.Range excludes the
                        // maximum, so the index always stays in bounds.
                        int rand = UnityEngine.Random.Range(0, highTiles.Count);
                        return highTiles[rand];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Scores a tile from the added ability's area around it: +5 for each visible enemy hit,
        /// +0.5 for each enemy not in vision, +0.1 if an enemy is on the centre tile, plus distance
        /// and vision bonuses.
        /// </summary>
        private float CalculateFlashbangScore(Ability _flash, Tile _tile)
        {
            if(_flash == null || _tile == null) { return 0.0f; }

            float score = 0.0f;

            //get add abilities effect
            AddAbilitiesEffect eff = _flash.AbilityEffects.ToList().Find(x => x is AddAbilitiesEffect) as AddAbilitiesEffect;
            if (eff != null)
            {
                //get the targets in the added ability AoE
                List<GameObject> targets = eff.AoE.Targets(User, _tile.transform);
                foreach (GameObject target in targets)
                {
                    if (target != null)
                    {
                        //tile that added ability targets
                        Tile targetTile = Grid.Instance.GetGridObject<Tile>(target.transform.position);
                        if (targetTile != null)
                        {
                            //get the enemies in the AoE of the added ability
                            Entity enemy = targetTile.gridObject.GetRelativeGridObjectWithComponentInParent<Entity>(IntVector2.zero,
                                x => x.IsAlive && User.IsMyEnemy(x));
                            if (enemy != null)
                            {
                                if (User.Vision.EnemiesInVision.Contains(enemy))       //if the added ability targets an enemy in vision
                                {
                                    score += 5.0f;
                                }
                                else
                                {
                                    score += 0.5f;
                                }
                                if (targetTile == _tile)      //bonus for hitting the central target
                                { score += 0.1f; }
                            }
                            
                        }
                    }
                }

                //distance
                float dis = Vector3.Distance(User.CurrentTile.transform.position, _tile.transform.position) - 1.0f;
                // Mathf.Lerp clamps its t to 0..1: at distance 1 the bonus is 3.0, at distance 2.5
                // (t = 0.5) it is 1.75, and from distance 4 onward it is 0.5.
                float distanceMod = Mathf.Lerp(3.0f, 0.5f, dis / 3.0f);
                score += distanceMod;

                // Tiles the guard can currently see get a small extra 0.5.
                if (User.Vision.LastVisionData.allVisionTiles.Contains(_tile))
                {
                    score += 0.5f;
                }
            }
            
            return score;
        }

        /// <summary>
        /// Prefers the tile of the best target from the aiming system; otherwise falls back to the
        /// last known alien tile, which can be null.
        /// </summary>
        private Tile CalculateBestChaseTarget()
        {
            Entity targetEnemy = AimingSystem.Instance.ChooseBestTarget(User, false);
            if(targetEnemy != null) { return targetEnemy.CurrentTile; }
            return User.Unit.LastAlienTile;
        }

        private static bool CanGetInAttackRange(Entity _user, Tile _targetTile, int _usableAP )
        {
            //Make sure Entities/Units exist
            if (_user == null) { return false; }

            if (_user == null || _targetTile == null) { return false; }

            List<PathNode> attackingPath = _user.Movement.GetPathInToAttackRange(_targetTile, _user.MainAttack,
                null, _targetTile.transform.position, _usableAP);

            // Any path that is not null, including an empty one, counts as being able to reach
            // attack range.
            if (attackingPath != null) { return true; }
            return false;
        }
        #endregion
    }
}
