using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Solnelix;


namespace Game.Actions
{
    //Move to a tile
    public class MoveAction : BasicAction
    {
        public EntityRotation.RotationMethod startRotateMethod = EntityRotation.RotationMethod.Snap;
        public bool rotateBeforeStarting = false;

        private Unit unit;
        private List<PathNode> path = new List<PathNode>();

        private Tile startTile;
        private Tile endTile;
        private PathNode prevNode;
        private PathNode nextNode;
        private List<int> costList = new List<int>();
        private bool endAction;
        private float normalizedSpeed = 0f;
        private string moveSpeedParam = "MoveSpeed";
        private float maxStuckTime = 3f;

        private Mirage mirage;
        private AnimatorController mirageController;
        

        #region Methods
        //For common functions so they don't have to be included in each sub class
        private Tile currentTile
        {
            get { return User.CurrentTile; }
        }

        //master init (required by all actions)
        public override void Init(Entity _entity)
        {
            base.Init(_entity);

            unit = _entity.GetComponent<Unit>();
        }

        public override void RemoveAction()
        {
            // Clears the move speed parameter so a removed action does not leave the animator
            // running.
            SetSpeed(0);
            base.RemoveAction();
        }

        public override IEnumerator DoAction(System.Object _targetObj = null)
        {
            if (_targetObj == null)
            {
                yield break;
            }

            if (!IsValidMoveParams)
            {
                yield break;
            }

            if (mirage == null || mirageController == null)
            {
                mirage = User.GetComponentInChildren<Mirage>();
                if (mirage != null)
                {
                    mirageController = mirage.GetComponentInChildren<AnimatorController>();

                    if (mirageController != null)
                    {
                        mirageController.SetParams();
                    }
                }
            }

            startTile = User.CurrentTile;
            endTile = CalculateEndTile(_targetObj);

            List<PathNode> targetPath = _targetObj as List<PathNode>;

            User.UpdateGridObjects();

            path = null;

            if (startTile != null)
            {
                //if the path was bulit on a different turn than this one, it may be different. Force a new path
                if (targetPath != null && targetPath.Count > 0 && targetPath.First() == startTile.Node)
                {
                    path = targetPath;
                }//build a new path
                else if (endTile != null)
                {
                    // With attack actions left, a different set of movement flags is passed to the
                    // pathfinder than for a plain move.
                    if (User.AttackActions.Current.Value > 0) 
                    {
                        //attack run move. Use maximum speed
                        path = User.Movement.GetPath(User.CurrentTile.Node, endTile.Node, (x, y) => EntityMovement.AllowMove(x, y, User, false, false, true, true, true, false, false));
                    }//workaround for movement into stairs. The grid flag method won't work since we're trying to move INTO stair tiles.
                    else
                    {
                        path = User.Movement.GetPath(User.CurrentTile.Node, endTile.Node, (x, y) => EntityMovement.AllowMove(x, y, User, false, false, false, true, true, false, false));
                    }
                }

                if (path != null && path.Count > 0)
                {

                    User.Events.onStartMove?.Invoke();

                    costList = new List<int>();
                    //calculate cost list while we move
                    for (int i = 0; i < path.Count; i++)
                    {
                        if (i == 0)
                        {
                            //make current node result in the same number of diagonals as before
                            path[i].diagonals = User.Movement.Diagonals;
                            costList.Add(0);
                        }
                        else
                        {
                            path[i].diagonals = path[i - 1].diagonals;
                            if(Pathfinding.IsDiagonal(path[i],path[i-1]))
                            {
                                path[i].diagonals++;
                            }

                            // costList[i] holds the cost of entering path[i]; index 0 is the tile
                            // already occupied and costs nothing.
                            costList.Add(User.Movement.Cost(path[i-1],path[i]));
                        }
                    }

                    if(user.EnableProfiling)
                        Debug.Log("Frame: " + Time.frameCount);

                    yield return StartCoroutine(Move());

                    if (user.EnableProfiling)
                        Debug.Log("Frame: " + Time.frameCount);
                }
                else
                {
                    Finish(ActionResultStatus.Fail);
                }
            }
            else
            {
                Finish(ActionResultStatus.Fail);
            }

        }

        //What's our destination in our grid?
        private Tile CalculateEndTile(System.Object _targetObj)
        {
            //_targetObj is a gameobject
            GameObject targetGO = _targetObj as GameObject;
            if (targetGO != null)
            {
                //which has a tile component on it
                Tile tile = targetGO.GetComponent<Tile>();
                if (tile != null)
                {
                    return tile;
                }
                else
                {
                    //or has a grid object on it
                    GridObject go = targetGO.GetComponent<GridObject>();
                    if (go != null)
                    {
                        //and that grid object is on a tile
                        tile = go.tile;
                        if (tile != null)
                        {
                            return tile;
                        }
                    }
                }
            }

            return null;

        }

        private IEnumerator Move()
        {
            //prepath using existing method
            if (path != null && path.Count > 0)
            {
                //invoke pre-move
                User.Events.onPreMove?.Invoke();

                if (Reactions.Instance.ShouldHandleReactions)
                {
                    yield return StartCoroutine(Reactions.Instance.HandleReactions());
                }

                //move through our path
                yield return StartCoroutine(LerpThroughTiles());

                //Invoke End of move
                User.Events.onMoveEnd?.Invoke();

                if (Reactions.Instance.ShouldHandleReactions)
                {
                    yield return StartCoroutine(Reactions.Instance.HandleReactions());
                }
                

                Finish(ActionResultStatus.Success);

            }
            else
            {
                Finish(ActionResultStatus.Fail);

            }

            // Reactions are checked once more after Finish, on both success and failure.
            if (Reactions.Instance.ShouldHandleReactions)
            {
                yield return StartCoroutine(Reactions.Instance.HandleReactions());
            }
        }

        private void Finish(ActionResultStatus _status)
        {
            ActionResult result = new ActionResult();
            result.actionResultStatus = _status;
            OnActionFinish(result);
        }

        private IEnumerator LerpThroughTiles()
        {
            prevNode = startTile.Node;
            nextNode = null;
            TrackTarget track = null; //tracking target

            if (path.Count > 1)
            {
                nextNode = path[1];
            }

            bool ignoreFrame = false;

            //for tracking when we skip frames to not create multiple simultaneous pans
            int frameLastEndedTracking = -1;

            endAction = false;
            User.Movement.cancelMovement += OnCancel;

            //face your destination before starting to move
            if (rotateBeforeStarting && path != null && path.Count >= 2)
            {
                float stuckRotating = 0;
                // Only aliens wait here for the animator to allow movement; if it never does
                // within maxStuckTime seconds the move is cancelled.
                while (!CanMove && unit.User.Faction == Faction.Alien && stuckRotating <= maxStuckTime)
                {
                    stuckRotating += Time.deltaTime;
                    yield return null;
                }

                if(stuckRotating > maxStuckTime)
                {
                    user.Movement.CancelMovement();
                   
                }

                if (user.transform.forward != path[1].transform.position - UserPosition)
                {
                    yield return StartCoroutine(RotateToFace(startRotateMethod, path[1].transform.position - UserPosition));
                }
            }

            float t = 0.0f;

            


            //0 to 1 lerp from a to b
            for (int i = 0; i < path.Count - 1; i++)
            {
                prevNode = path[i];
                nextNode = path[i + 1];

                //only calculate corner angle if it's required (not the first or last tile.)
                float cornerAngle = 0;
                // i starts at 0 and stays below Count - 1, so this skips only the first tile; the
                // last node is never a loop index.
                if(i > 0 && i < path.Count - 1)
                {
                    Vector3 destDir = path[i + 1].transform.position - path[i].transform.position;
                    cornerAngle = Vector3.Angle(destDir.normalized, (path[i].transform.position - path[i - 1].transform.position).normalized);
                }
               

                //let the entity keep track of where they're somewhere
                User.Movement.NextNode = nextNode;

                Vector3 startLerp = UserPosition;
                Vector3 endLerp = nextNode.transform.position;

                Vector3 middleLerp = (endLerp + startLerp) / 2;

                // The counter is carried over from the previous tile rather than reset, so any
                // overshoot past 1 starts the next tile part-way in; this loop keeps only the
                // fractional part, e.g. 1.3 becomes 0.3.
                while (t > 1.0f)
                {
                    t--;
                }

                int cost = 0;

                // Guards against a cost list shorter than the path, in which case the step is
                // skipped without moving.
                if (i < path.Count - 1 && i + 1 < costList.Count)
                {
                    cost = costList[i + 1];

                    GlobalEventsManager.Instance.onEntityBeginMoveTile?.Invoke(User,prevNode.Tile,nextNode.Tile);

                    //reset speed when tile transitions for reactions
                    if (Reactions.Instance.ShouldHandleReactions)
                    {
                        normalizedSpeed = 0;
                        SetSpeedDamped(0, User.AniConfig.Deceleration);
                        yield return StartCoroutine(Reactions.Instance.HandleReactions());
                    }

                    //check to see if we can continue
                    if (AllowNextNode(cost))
                    {
                        // Read before moving so a step that starts free is not charged even if
                        // free movement ends during it.
                        bool freeAtStartOfMove = User.Movement.IsFreeMovement;

                        if (user.EnableProfiling)
                        {
                            //for logging
                            Debug.Log("Let's go to " + nextNode.name + " (frame:" + Time.frameCount + ")");
                        }

                        bool slowCorner = false;
                        // Moderate turns of 20 to 50 degrees rotate at half speed; larger ones for
                        // human units instead stop and snap in place below.
                        if(cornerAngle > 20 && cornerAngle < 50)
                        {
                            slowCorner = true;
                        }

                        //only rotate and track objects if not moving super fast.
                        if (Mathf.Approximately(SpeedMultiplier, 1))
                        {
                            track = BeginTracking(User.transform);

                            //swarmer super camera override
                            if (User.Turn == TurnManager.TurnType.Human && !FogOfWarManager.Instance.SwarmerSeeTile(prevNode.Tile) && FogOfWarManager.Instance.SwarmerSeeTile(nextNode.Tile))
                            {
                                track.forceTracking = true;
                            }

                            // Skips waiting for a camera pan that was only just ended this frame,
                            // so the camera moves together with the next tile.
                            if (frameLastEndedTracking < Time.frameCount)
                            {
                                //wait while the camera is panning
                                while (IsPanning(track))
                                {
                                    yield return null;
                                }
                            }

                            //timeout
                            float stuckWhileMoving = 0;

                            //lerp between our positions
                            while (t < 1)
                            {
                                //calculate direction to destination
                                Vector3 dir = (nextNode.transform.position - UserPosition);
                                dir.y = 0;
                                dir.Normalize();

                                //cut off rotation and restart turning animation if the angle between forward and the destination is really big
                                if (Mathf.Abs(EntityRotation.GetAngle(UserForward,dir)) >= 50f && User.Faction == Faction.Human)
                                {
                                    //stop tracking to allow rotation to start
                                    EndTracking(track);
                                    frameLastEndedTracking = Time.frameCount;

                                    normalizedSpeed = 0;
                                    SetSpeedDamped(0, User.AniConfig.Deceleration);


                                    //turn towards the next tile
                                    if (user.transform.forward != dir)
                                        yield return RotateToFace(EntityRotation.RotationMethod.Snap, dir);

                                    //start tracking and wait for pan
                                    track = BeginTracking(User.transform);
                                    while (IsPanning(track))
                                    {
                                        yield return null;
                                    }
                                }
                                else if (CanMove)
                                {
                                    //rotate towards the next tile when not
                                    UserRotation = Quaternion.RotateTowards(UserRotation, Quaternion.LookRotation(dir, Vector3.up), Time.deltaTime * User.Rotation.RotateSpeed * SpeedMultiplier * (slowCorner ? 0.5f :  1));
                                }

                                User.Events.checkNextTile?.Invoke(currentTile, nextNode.Tile);

                                //if we're not forcibly ending the action early
                                if (!endAction)
                                {
                                    CalculateMovementSpeed(startLerp, endLerp, t);

                                    //otherwise increment by speed
                                    if (!ignoreFrame)
                                    {
                                        if (CanMove)
                                        {
                                            t += Time.deltaTime * normalizedSpeed;
                                        }
                                        else
                                        {
                                            //spinning in place means we're stuck somehow. Give up.
                                            stuckWhileMoving += Time.unscaledDeltaTime;
                                            // Real time is used so a paused or scaled game clock
                                            // does not hide a stuck unit.
                                            if (stuckWhileMoving > maxStuckTime)
                                            {
                                                user.Movement.CancelMovement();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //skip first frame after transitions to avoid lerp skipping the end when moving fast
                                        ignoreFrame = false;
                                    }
                                    
                                    // Quadratic Bezier through the segment midpoint, so the
                                    // control point lies on the straight line and the path is
                                    // straight; t outside 0..1 would overshoot the tile.
                                    UserPosition = MathUtil.Bez2(startLerp, middleLerp, endLerp, t);

                                    //not crossed threshold - continue
                                    if (t < 1)
                                    {
                                        yield return null;
                                    }
                                    else
                                    {
                                        //next frame ignore the end condition
                                        ignoreFrame = true;
                                    }
                                }
                                else
                                {
                                    //if we canceled when we're halfway or more through a tile, end in the next tile
                                    if (t > 0.1f)
                                    {
                                        Vector3 startPos = User.transform.position;

                                        //recalculate speed next frame
                                        Vector3 repositionTarget = endLerp;

                                        while (t < 1)
                                        {
                                            CalculateMovementSpeed(startLerp, repositionTarget, t);

                                            t += Time.deltaTime * normalizedSpeed;
                                            UserPosition = Vector3.Lerp(startPos, repositionTarget, t);
                                            yield return null;
                                        }
                                    }

                                    //finally, stop
                                    t = 1;
                                    SetSpeed(0);
                                }
                            }

                            EndTracking(track);

                            //when not rotating - don't wait a frame when moving to a new tile move the camera as the same time as the tile move. this avoids a stutter.
                            frameLastEndedTracking = Time.frameCount;
                        }
                        else
                        {
                            //snap in the right direction
                            if (user.transform.forward != nextNode.transform.position - UserPosition)
                            {
                                yield return RotateToFace(EntityRotation.RotationMethod.Snap, nextNode.transform.position - UserPosition);
                            }

                            //no movement interpolation
                            UserPosition = endLerp;
                        }

                        // At raised time scale or speed the Bezier step may stop short, so the
                        // position is snapped to the tile centre.
                        if(Time.timeScale > 1 || SpeedMultiplier > 1)
                        {
                            //if moving at a custom 
                            UserPosition = endLerp;
                        }

                        User.UpdateGridObjects();

                        // Costs, diagonals, vision and events apply only if the grid confirms the
                        // unit actually entered the next node.
                        if (User.CurrentTile.Node == nextNode)
                        {
                            //increment diagonal count if we moved diagonally

                            User.Movement.Diagonals += Pathfinding.IsDiagonal(path[i + 1],path[i]) == false ? 0 : 1;

                            //decrement AP
                            if (!freeAtStartOfMove)
                            {
                                User.AP.Current.Subtract(cost);
                            }

                            User.UpdateGridObjects();

                            //update this entity's vision
                            User.Vision.ForceUpdateVision();

                            //update other entities' vision
                            EntityVision.UpdateAllVision(x => (x.Vision.LastVisionData.allVisionTiles.Contains(prevNode.Tile) || x.Vision.LastVisionData.allVisionTiles.Contains(nextNode.Tile)) && x != User );

                            user.Movement.TilesMovedThisTurn.Value++;

                            GlobalEventsManager.Instance.onEntityReachedTile?.Invoke(User, prevNode.Tile, nextNode.Tile);

                            User.Events.onReachTile.Invoke(prevNode.Tile,nextNode.Tile);


                        }

                        if (Reactions.Instance.ShouldHandleReactions)
                        {
                            SetSpeed(0);
                            yield return StartCoroutine(Reactions.Instance.HandleReactions());
                        }

                    }
                    else
                    {
                        //snap in the right direction
                        if (user.transform.forward != nextNode.transform.position - UserPosition)
                        {
                            yield return RotateToFace(EntityRotation.RotationMethod.Snap, nextNode.transform.position - UserPosition);
                        }

                        User.Events.checkNextTile?.Invoke(currentTile, nextNode.Tile);

                        // A refused step ends the whole move; the unit has already turned to face
                        // the blocked tile.
                        endAction = true;
                    }

                    //break out of for loop
                    if (endAction)
                    {
                        break;
                    }
                }
            }

            // Unsubscribed here so a later cancel does not flag this finished action.
            User.Movement.cancelMovement -= OnCancel;
            SetSpeedDamped(0, User.AniConfig.Deceleration);

            // Stopped short of the next node after running, so the unit faces the direction of
            // travel.
            if (nextNode != null && User.CurrentTile.Node != nextNode)
            {
                //stopped before the finish line - turn towards the direction you were running
                if (!endAction && user.transform.forward != nextNode.transform.position - UserPosition)
                {
                    yield return StartCoroutine(RotateToFace(EntityRotation.RotationMethod.Smart, CalcDirection()));
                }
            }

            if (Reactions.Instance.ShouldHandleReactions)
            {
                yield return StartCoroutine(Reactions.Instance.HandleReactions());
            }

            if (track != null)
                EndTracking(track);
        }

        private void SetSpeed(float _speedToSet)
        {
            if (User.AniController != null)
            {
                User.AniController.SetFloat(moveSpeedParam, _speedToSet);
            }

            if(mirageController != null)
            {
                mirageController.SetFloat(moveSpeedParam, _speedToSet);
            }
        }

        private void SetSpeedDamped(float _speedToSet, float _dampSpeed)
        {
            if(User.AniController != null)
            {
                User.AniController.SetDampedFloat(moveSpeedParam, _speedToSet, _dampSpeed);
            }

            if (mirageController != null)
            {
                mirageController.SetDampedFloat(moveSpeedParam, _speedToSet, _dampSpeed);
            }
        }

        #region Movement Calculations

        //calculate how fast we should be going in the next frame based on certain factors
        private void CalculateMovementSpeed(Vector3 _startLerp, Vector3 _endLerp, float _lerpT)
        {
            //check how far we need to travel based on the lerp "t" value
            float distanceBetweenPoints = Vector3.Distance(_startLerp, _endLerp);

            //calculate how long it SHOULD take
            float maxTime = distanceBetweenPoints / MaximumSpeed;

            //convert that to an animator multiplier
            float aniMultiplier = (SpeedMultiplier) / maxTime;

            //use that multipier to calculate normalized speed value
            SetSpeedDamped(AnimationSpeed, User.AniConfig.Acceleration);

            // Eases toward the target rate instead of jumping, at 4 per second while walking and 8
            // while running, so each tile starts slowly after t carries over.
            normalizedSpeed = Mathf.MoveTowards(normalizedSpeed, aniMultiplier, 4 * Time.deltaTime * AnimationSpeed);
        }

        //check whether we're allowed to move or not
        private bool AllowNextNode(int _travelCost)
        {
            //out of movement
            if (User.AP.Current.Value < _travelCost && !User.Movement.IsFreeMovement)
            {
                return false;
            }

            //not alive
            if (!User.IsAlive)
            {
                return false;
            }

            if (!IsValidMoveParams)
            {
                return false;
            }

            //no targets
            if (nextNode == null)
            {
                return false;
            }

            //no loitering allowed
            if (nextNode == prevNode)
            {
                return false;
            }

            if(nextNode.IsObstructedByEntity(User,User.CurrentTile.Node))
            {
                return false;
            }

            if (nextNode.IsObstructedEnvironment())
            {
                return false;
            }

            //no landing on entities that are also moving and reach your target at the same time
            if (LifeformManager.Instance.MovingEntities.Exists(x => x != null && x != User && x.Movement.NextNode == nextNode))
            {
                return false;
            }
            
            return true;
        }

        #endregion

        #region For movement calculations

        public Vector3 UserPosition
        {
            get { return User.transform.position; }
            set { User.transform.position = value; }
        }

        public Quaternion UserRotation
        {
            get { return User.transform.rotation; }
            set { User.transform.rotation = value; }
        }

        public Vector3 UserForward
        {
            get { return User.transform.forward; }
        }

        public float MaximumSpeed
        {
            // Lerps walk to run speed using AnimationSpeed - 1, so walking (1) gives WalkSpeed and
            // running (2) gives RunSpeed; the clamp keeps a negative configured speed at zero,
            // which IsValidMoveParams then rejects.
            get { return Mathf.Clamp(Mathf.Lerp(User.Movement.WalkSpeed, User.Movement.RunSpeed, AnimationSpeed - 1), 0,float.MaxValue); }
        }

        public bool IsValidMoveParams
        {
            // A zero maximum speed would make CalculateMovementSpeed divide by zero when working
            // out how long a tile should take.
            get { return Mathf.Approximately(MaximumSpeed,0) == false && User.Movement.Acceleration > 0; }
        }

        private Vector3 CalcDirection()
        {
            if (nextNode != null && prevNode != null)
            {
                return nextNode.transform.position - prevNode.transform.position;
            }
            else
            {
                return User.transform.forward;
            }
        }

        //Special property to check if we should speed up movements
        public float SpeedMultiplier
        {
            get
            {

                if (SROptions.Current.FastAITurns && User.Turn == TurnManager.TurnType.Human && !FogOfWarManager.Instance.SwarmerSeeEntity(User) && !FogOfWarManager.Instance.SwarmerSeeTile(nextNode.Tile))
                {
                    // A huge multiplier makes a tile finish in a single frame; callers test for
                    // exactly 1 to decide between animated and instant movement. This dereferences
                    // nextNode, so it is only valid once a next node is set.
                    return 10000f;
                }

                return 1;
            }
        }

        #endregion

        public void OnCancel()
        {
            endAction = true;
        }

        private IEnumerator RotateToFace(EntityRotation.RotationMethod _rotateMethod, Vector3 _dir)
        {
           yield return StartCoroutine(User.Rotation.RotateToFace(_rotateMethod, _dir, User.Rotation.RotateSpeed));
            
        }

        //standing or moving based on speed variable chnaged by alien running
        public float AnimationSpeed
        {
            get { return User.Movement.IsRunning ? 2: 1; }
        }

        public bool CanMove
        {
            get
            {
                // An animator without a CanMove parameter never blocks movement.
                if(User.AniController != null && User.AniController.HasBool("CanMove"))
                {
                    if (User.AniController != null && User.AniController.GetBool("CanMove") == true)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
        }
        #endregion
    }
}
