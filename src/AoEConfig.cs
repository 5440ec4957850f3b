/*
 * Turns a serializable area-of-effect setting into the grid tiles it covers, then into targets.
 * Targets calls AreaTiles, which first turns negative sentinels and user-derived sizes into the
 * working radius, angle and front-box depth. It then gathers candidate tiles from a square or
 * rectangle of grid cells and keeps those that pass the shape test for the chosen area and a wall
 * raycast. TargetConfig then narrows those tiles down to valid targets. AreaTiles overwrites
 * radius and angle while it runs and puts them back before every return. PlainEnglish and
 * AreaString build a text description from the stored settings.
 */
using System.Collections.Generic;
using System.Linq;
using Solnelix;
using UnityEngine;
using Grid = Solnelix.Grid;

[System.Serializable]
public class AoEConfig
{
    public enum AoEArea
    {
        Box,
        Circle,
        Cross,
        FrontBox,
        Cone,
        VisionCone,
        AttackCone,
        AttackPossibleTile
    }

    public enum FrontBoxMode
    {
        CustomDimensions,
        VisionRange,
        AttackRange
    }

    /// <summary>
    /// Slack used in every distance and offset comparison, so a tile centre that lands exactly on a
    /// boundary is kept despite floating point error.
    /// </summary>
    private const float tolerance = 0.02f;

    [GameSave, SerializeField] private TargetConfig targetConfig = new TargetConfig();

    [GameSave, SerializeField] private Game.Abilities.TargetType origin;

    [GameSave, SerializeField] private AoEArea area = AoEArea.Circle;

    /// <summary>
    /// Negative values are sentinels that HandleNegatives resolves on each call. Circle and Cone
    /// read this value, Box, Cross and FrontBox ignore it, and the vision and attack cones replace
    /// it.
    /// </summary>
    [GameSave, FloatRange(-3, float.MaxValue), SerializeField] private float radius;

    /// <summary>
    /// Width in x and depth in y for Box, Cross and FrontBox. FrontBox overwrites the depth from
    /// the user's range unless frontBoxMode is CustomDimensions.
    /// </summary>
    [GameSave, IV2Range(1, int.MaxValue, 1, int.MaxValue), SerializeField]
    private IntVector2 dimensions;

    [GameSave, SerializeField] private FrontBoxMode frontBoxMode;

    /// <summary>
    /// Full cone width in degrees; ConeAllow compares against half of it.
    /// </summary>
    [GameSave, FloatRange(-3, float.MaxValue), SerializeField]
    private float angle;

    /// <summary>
    /// When false, the "LowVision" layer blocks the area in AvoidsWall; the next flag does the same
    /// for the "Vision" layer.
    /// </summary>
    [GameSave, SerializeField] private bool allowThroughLowWalls;
    [GameSave, SerializeField] private bool allowThroughHighWalls;

    public AoEConfig()
    {
    }

    /// <summary>
    /// frontBoxMode is not set here and keeps its default, CustomDimensions; the TargetConfig is
    /// built fresh from the target types.
    /// </summary>
    public AoEConfig(Game.Abilities.TargetType _origin, TargetConfig.EffectTargetTypes _targetTypes, AoEArea _area,
        float _radius, IntVector2 _dimensions,
        float _angle, bool _allowThroughLowWalls, bool _allowThroughHighWalls)
    {
        origin = _origin;
        area = _area;
        radius = _radius;
        dimensions = _dimensions;
        angle = _angle;
        allowThroughLowWalls = _allowThroughLowWalls;
        allowThroughHighWalls = _allowThroughHighWalls;
        targetConfig = new TargetConfig(_targetTypes);
    }

    /// <summary>
    /// Area comes first, then target filtering: the covered tiles are passed with the user and
    /// origin to the TargetConfig, which decides which objects on them count.
    /// </summary>
    public List<GameObject> Targets(Entity _user, Transform _origin)
    {
        List<Tile> aoeTiles = AreaTiles(_user, _origin);
        return targetConfig.ValidTargets(_user, _origin, aoeTiles);
    }

    void HandleNegatives(Entity _user)
    {
        // Negative radius and angle are sentinels, read in bands of one: (-1,0) means zero,
        // [-2,-1) the user's vision range, [-3,-2) the user's main attack range, matching the -3
        // floor on both fields. This overwrites the stored fields; AreaTiles puts the originals
        // back before it returns.
        if (Radius < 0 && Radius >= -1)
            radius = 0;
        if (Radius < -1 && Radius >= -2)
            radius = _user.Vision.Range.Value;
        if (Radius < -2 && Radius >= -3)
            radius = _user.MainAttack.range;
        if (Angle < 0 && Angle >= -1)
            angle = 0;
        if (Angle < -1 && Angle >= -2)
            angle = _user.Vision.Angle.Value;
        if (Angle < -2 && Angle >= -3)
            angle = _user.Vision.Angle.Value;
    }

    /// <summary>
    /// The distance is trimmed by the tolerance, so a tile exactly radius away is kept; line of
    /// sight from the origin must also be clear.
    /// </summary>
    bool CircleAllow(PathNode _node2, Transform _origin, float _radius)
    {
        if (_origin.position.DistanceTo(_node2.transform.position, false, true, false) - tolerance >
            _radius)
            return false;
        if (!AvoidsWall(_origin.position, _node2.transform.position, allowThroughLowWalls, allowThroughHighWalls))
            return false;
        return true;
    }

    /// <summary>
    /// Keeps only box tiles that share the origin's x or z, forming a plus sign; e.g. dimensions
    /// (3,3) around (0,0) keep (1,0) and (0,-1) but drop the diagonal (1,1).
    /// </summary>
    private bool CrossAllow(PathNode _node2, Transform _origin)
    {
        if (!BoxAllow(_node2, _origin))
            return false;
        if (!Mathf.Approximately(_node2.transform.position.x, _origin.position.x) &&
            !Mathf.Approximately(_node2.transform.position.z, _origin.position.z))
            return false;
        return true;
    }

    /// <summary>
    /// Reads the live Angle, which AreaTiles has already resolved. One degree is taken off the
    /// measured angle as slack: with Angle 90, a tile 45.8 degrees off forward gives 44.8 and
    /// passes, while one at 46.5 gives 45.5 and fails.
    /// </summary>
    bool ConeAllow(PathNode _node2, Transform _origin, float _radius)
    {
        if (_origin.position.DistanceTo(_node2.transform.position, false, true, false) - tolerance >
            _radius)
            return false;
        Vector3 direction = _node2.transform.position - _origin.transform.position;
        float degreesApart = Vector3.Angle(direction, _origin.forward) - 1;
        if (degreesApart > Angle * 0.5f)
            return false;
        if (!AvoidsWall(_origin.position, _node2.transform.position, allowThroughLowWalls, allowThroughHighWalls))
            return false;
        return true;
    }

    /// <summary>
    /// Half-extents come from dimensions, so the box centres on the origin tile. With dimensions.x
    /// 3 the limit is 1.5, so an offset of 1 stays and 2 is dropped. With 2 the limit is 1, and an
    /// offset of 1 still passes because of the tolerance.
    /// </summary>
    bool BoxAllow(PathNode _node2, Transform _origin)
    {
        if (Mathf.Abs(_node2.transform.position.x - _origin.position.x) - tolerance > dimensions.x * 0.5f)
            return false;
        if (Mathf.Abs(_node2.transform.position.z - _origin.position.z) - tolerance > dimensions.y * 0.5f)
            return false;
        if (!AvoidsWall(_origin.position, _node2.transform.position, allowThroughLowWalls, allowThroughHighWalls))
            return false;
        return true;
    }

    bool FrontBoxAllow(PathNode _node2, Transform _frontBoxOrigin, Transform _origin)
    {
        // Make it so that the nodes considered by the frontbox are *behind* (-<_origin.forward>) the nodes tested in the other Allow functions
        // This makes it so the frontbox is "Attached" to the user's current tile
        Vector3 targetPosInOriginDimensions = _origin.InverseTransformPoint(
            _node2.transform.position - _origin.forward *
            (_frontBoxOrigin.position.DistanceTo(_origin.position, false, true, false)));

        if (targetPosInOriginDimensions.z < -tolerance)
            return false; // if it's behind the Origin, it's outside the box
        // The width is centred on the user's facing line, using the same half-extent rule as
        // BoxAllow.
        if (Mathf.Abs(targetPosInOriginDimensions.x) - tolerance > dimensions.x * 0.5f)
            return false;
        // The depth limit is dimensions.y minus one because z starts at 0. With the front tile one
        // unit ahead and dimensions.y 3, tiles 1 to 3 ahead map to z 0 to 2 and pass; a tile 4
        // ahead maps to 3 and fails.
        if (targetPosInOriginDimensions.z - tolerance > dimensions.y - 1)
            return false;
        // The wall ray starts at the user's origin, not at the front tile.
        if (!AvoidsWall(_origin.position, _node2.transform.position, allowThroughLowWalls, allowThroughHighWalls))
            return false;
        return true;
    }

    /// <summary>
    /// Returns true when nothing on the blocking layers lies between the points. With both flags
    /// true the mask is empty, so the raycast hits nothing and the result is true. Both ends are
    /// raised 0.3 units, and the ray is capped at their separation, so geometry behind the target
    /// does not count.
    /// </summary>
    public static bool AvoidsWall(Vector3 _origin, Vector3 _target, bool _allowThroughLowWalls,
        bool _allowThroughHighWalls, float _maxRaycastDistance = float.MaxValue)
    {
        RaycastHit hitinfo;
        List<string> blockingLayers = new List<string>();
        if (!_allowThroughLowWalls)
            blockingLayers.Add("LowVision");
        if (!_allowThroughHighWalls)
            blockingLayers.Add("Vision");
        LayerMask blockingMask = LayerMask.GetMask(blockingLayers.ToArray());

        Vector3 adjustmentToAvoidObstacle = 0.3f * Vector3.up;
        Vector3 _originAtLegHeight = _origin + adjustmentToAvoidObstacle;
        Vector3 _targetAtLegHeight = _target + adjustmentToAvoidObstacle;

        _maxRaycastDistance =
            Mathf.Clamp(_maxRaycastDistance, 0, (_targetAtLegHeight - _originAtLegHeight).magnitude);
        if (RayLineCast(_originAtLegHeight, _targetAtLegHeight, out hitinfo, blockingMask,
            _maxRaycastDistance)) //Return false if a wall is blocking our shot
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only the direction comes from the second point; the length argument alone limits how far the
    /// ray reaches.
    /// </summary>
    private static bool RayLineCast(Vector3 _point1, Vector3 _point2, out RaycastHit _hit, LayerMask _mask,
        float _maxRaycastLength)
    {
        Vector3 directionTowardsTarget = (_point2 - _point1);
        return Physics.Raycast(_point1, directionTowardsTarget.normalized, out _hit, _maxRaycastLength,
            _mask);
    }

    /// <summary>
    /// Every return path restores radius and angle after HandleNegatives and the area cases
    /// overwrite them.
    /// </summary>
    public List<Tile> AreaTiles(Entity _user, Transform _origin)
    {
        float storedRadius = radius;
        float storedAngle = angle;
        HandleNegatives(_user);
        switch (Area)
        {
            case AoEArea.VisionCone:
                radius = _user.Vision.Range.Value;
                angle = _user.Vision.Angle.Value;
                break;
            case AoEArea.AttackCone:
                // The attack cone is longer than the range by 0.51; e.g. a range of 2 gives a
                // radius of 2.51, which also sizes the candidate square.
                radius = _user.MainAttack.range + 0.51f;
                angle = _user.Vision.Angle.Value;
                break;
            case AoEArea.FrontBox:
                switch (frontBoxMode)
                {
                    case FrontBoxMode.AttackRange:
                        // The depth is floored, so a vision range of 4.7 gives a box 4 tiles deep.
                        dimensions.y = Mathf.FloorToInt(_user.MainAttack.range);
                        break;
                    case FrontBoxMode.VisionRange:
                        dimensions.y = Mathf.FloorToInt(_user.Vision.Range.Value);
                        break;
                }

                break;
            case AoEArea.AttackPossibleTile:

                // The shape tests are skipped here: every node the user could move to under
                // AllowMove is treated as an attack position, and the attack areas from all of
                // them are merged.
                List<PathNode> moveTiles = _user.Movement.GetMoveAreaNodes(_user.MovementTile.Node,
                    (x, y) => (EntityMovement.AllowMove(x, y, _user, true, false, false, false, true, true, true)));
                // create HashSet of unique nodes in the combined move options
                HashSet<PathNode> allIndividualAttackTiles = new HashSet<PathNode>();
                // The HashSet drops tiles repeated where neighbouring attack areas overlap; its
                // enumeration order carries no meaning.
                foreach (PathNode n in moveTiles)
                {
                    List<PathNode> attackTiles = _user.MainAttack.GetAttackArea(_user, n);
                    foreach (PathNode pn in attackTiles)
                        if (!allIndividualAttackTiles.Contains(pn))
                            allIndividualAttackTiles.Add(pn);
                }

                radius = storedRadius;
                angle = storedAngle;
                return new List<PathNode>(allIndividualAttackTiles)
                    .ConvertAll(x => x.Tile); // return list of unique tiles
        }

        Transform originalOrigin = _origin;
        System.Predicate<Tile> inRange = null;
        List<Tile> boxList = null;
        IntVector2 origin = Grid.Instance.WorldToGridSpace(_origin.position);
        // Pads one cell beyond the shape. For dimensions (3,3) the scan runs from origin minus 4
        // to origin plus 3, because the upper corner is excluded, and BoxAllow trims this to 3 by
        // 3.
        IntVector2 boxSize = dimensions + new IntVector2(1, 1);

        float tolerantRadius = radius; // To prevent floating point errors
        // Radii near zero are raised to 0.8; with the tolerance a neighbour at distance 1 still
        // stays out, so a radius of 0 keeps the origin tile alone. A resolved radius of -0.5 or
        // below skips this.
        if (radius > -0.5)
            tolerantRadius = Mathf.Max(tolerantRadius, 0.8f); // (forces at least one orthogonal, even on 0.6+)

        switch (Area)
        {
            // Circle and all three cones leave boxList null and fall back to the GetTilesInCircle
            // square below.
            case AoEArea.Circle:
                inRange = x => { return CircleAllow(x.Node, _origin, tolerantRadius); };
                break;
            case AoEArea.Cone:
                inRange = x => { return ConeAllow(x.Node, _origin, tolerantRadius); };
                break;
            case AoEArea.VisionCone:
                inRange = x => { return ConeAllow(x.Node, _origin, tolerantRadius); };
                break;
            case AoEArea.AttackCone:
                inRange = x => { return ConeAllow(x.Node, _origin, tolerantRadius); };
                break;
            case AoEArea.Box:
                inRange = x => { return BoxAllow(x.Node, _origin); };
                boxList = GetTilesInRect(origin - boxSize, origin + boxSize);
                break;
            case AoEArea.Cross:
                inRange = x => { return CrossAllow(x.Node, _origin); };
                boxList = GetTilesInRect(origin - boxSize,
                    origin + boxSize);
                break;
            case AoEArea.FrontBox:
                // Looks up the tile one world unit ahead of the origin; the first one found
                // anchors the box.
                List<Tile> tiles = Grid.Instance.GetGridObjectsWithComponent<Tile>(
                    Grid.Instance.WorldToGridSpace(_origin.position + _origin.forward));
                if (tiles.Count == 0)
                {
                    radius = storedRadius;
                    angle = storedAngle;
                    return tiles; // The front box will be off the edge of the screen, return early
                }

                Transform frontBoxOrigin = tiles.First().transform;
                origin = Grid.Instance.WorldToGridSpace(frontBoxOrigin.position);
                inRange = x => { return FrontBoxAllow(x.Node, frontBoxOrigin, originalOrigin); };

                float horizontalExtension = (dimensions.x - 1f) *
                                            0.5f; // -1 to cancel out origin tile. Since the box originates at the enemy's tile, we only extend the box the the left and right

                // Right and forward are rounded to whole cells, so facing +z with dimensions (3,2)
                // gives a sideways step of (1,0) and a forward step of (0,2).
                IntVector2 extendedHorizontal = new IntVector2(
                    Mathf.RoundToInt(_origin.right.x * horizontalExtension),
                    Mathf.RoundToInt(_origin.right.z * horizontalExtension)
                );
                IntVector2 extendedForward = new IntVector2(
                    Mathf.RoundToInt(_origin.forward.x * dimensions.y),
                    Mathf.RoundToInt(_origin.forward.z * dimensions.y)
                );
                // With the front tile at (5,6) that example spans (4,6) to (6,8); the padding
                // below widens it to (3,5) through (7,9), and FrontBoxAllow trims the extra cells.
                IntVector2 extendedLeft = origin - extendedHorizontal;
                IntVector2 extendedRight = origin + extendedHorizontal + extendedForward;


                // Draws temporary blue markers at the two corners, treating grid coordinates as
                // world x and z, for five seconds.
                Debug.DrawRay(new Vector3(extendedLeft.x, 1, extendedLeft.y), Vector3.up, color: Color.blue,
                    duration: 5);
                Debug.DrawRay(new Vector3(extendedRight.x, 1, extendedRight.y), Vector3.up, color: Color.blue,
                    duration: 5);

                IntVector2 bottomLeft = GetLowest(extendedLeft, extendedRight) - new IntVector2(1, 1);
                IntVector2 bottomRight = GetHighest(extendedLeft, extendedRight) + new IntVector2(1, 1);

                boxList = GetTilesInRect(
                    bottomLeft, bottomRight);
                break;
        }


        // Every area that reaches this point has set inRange, so FindAll always has a predicate.
        if (boxList == null)
        {
            boxList = GetTilesInCircle(origin, tolerantRadius);
        }

        boxList = boxList.FindAll(inRange);
        radius = storedRadius;
        angle = storedAngle;

        return boxList;
    }

    /// <summary>
    /// Returns a full square of existing tiles and leaves the round cut to the caller's predicate.
    /// The half-tile padding widens the bounds: 0.8 becomes 1.3, which gives offsets -1 to 2 on
    /// each axis.
    /// </summary>
    private List<Tile> GetTilesInCircle(IntVector2 _origin, float _radius)
    {
        _radius += 0.5f; // Make sure we get *all* nodes involved

        List<Tile> circleList = new List<Tile>();
        for (int x = -Mathf.FloorToInt(_radius); x <= Mathf.CeilToInt(_radius); x++)
        {
            for (int y = -Mathf.FloorToInt(_radius); y <= Mathf.CeilToInt(_radius); y++)
            {
                IntVector2 _nodeTry = _origin + new IntVector2(x, y);
                Tile tryTile = Grid.Instance.GetGridObjectWithComponent<Tile>(_nodeTry);
                if (tryTile != null)
                    circleList.Add(tryTile);
            }
        }

        return circleList;
    }

    private IntVector2 GetLowest(IntVector2 _one, IntVector2 _two)
    {
        return new IntVector2(Mathf.Min(_one.x, _two.x), Mathf.Min(_one.y, _two.y));
    }

    private IntVector2 GetHighest(IntVector2 _one, IntVector2 _two)
    {
        return new IntVector2(Mathf.Max(_one.x, _two.x), Mathf.Max(_one.y, _two.y));
    }

    /// <summary>
    /// Corners may arrive in any order and are swapped per axis. The lower corner is included and
    /// the upper one excluded, so (0,0) to (2,2) covers four cells; cells with no tile are skipped.
    /// </summary>
    private List<Tile> GetTilesInRect(IntVector2 _bl, IntVector2 _tr)
    {
        if (_tr.x < _bl.x) // Make sure _tr is aboe and to the right
        {
            int temp = _tr.x;
            _tr.x = _bl.x;
            _bl.x = temp;
        }

        if (_tr.y < _bl.y)
        {
            int temp = _tr.y;
            _tr.y = _bl.y;
            _bl.y = temp;
        }

        List<Tile> boxList = new List<Tile>();
        IntVector2 _nodeTry = IntVector2.zero;
        for (_nodeTry.x = _bl.x; _nodeTry.x < _tr.x; _nodeTry.x++)
        {
            for (_nodeTry.y = _bl.y; _nodeTry.y < _tr.y; _nodeTry.y++)
            {
                Tile tryTile = Grid.Instance.GetGridObjectWithComponent<Tile>(_nodeTry);
                if (tryTile != null)
                    boxList.Add(tryTile);
            }
        }

        return boxList;
    }

    public Game.Abilities.TargetType AoEOrigin
    {
        get { return origin; }
    }

    /// <summary>
    /// While AreaTiles runs, this and Angle report the resolved values; at other times they report
    /// the stored ones.
    /// </summary>
    public float Radius
    {
        get { return radius; }
    }

    public IntVector2 Dimensions
    {
        get { return dimensions; }
    }

    public float Angle
    {
        get { return angle; }
    }

    public TargetConfig TargetConfig
    {
        get { return targetConfig; }
    }

    public AoEArea Area
    {
        get { return area; }
    }

    public bool AllowThroughLowWalls
    {
        get { return allowThroughLowWalls; }
        set { allowThroughLowWalls = value; }
    }

    public bool AllowThroughHighWalls
    {
        get { return allowThroughHighWalls; }
        set { allowThroughHighWalls = value; }
    }

    /// <summary>
    /// When only the user is targeted around the user, this returns just the target phrase without
    /// its trailing space. Otherwise it appends "within" and AreaString. The result is lowercased
    /// either way.
    /// </summary>
    public string PlainEnglish(string _conjunction = "or", bool _usesPlural = false)
    {
        string format = TargetConfig.FormatTargetTypes(targetConfig.targettypes, _conjunction, _usesPlural) + " ";
        if (targetConfig.targettypes == TargetConfig.EffectTargetTypes.User &&
            AoEOrigin == Game.Abilities.TargetType.User)
            return format.Substring(0, format.Length - 1).ToLower();
        format += "within " + AreaString;
        return format.ToLower();
    }

    public string AreaString
    {
        get
        {
            string plainEnglish = string.Empty;
            string tilePlural = "tile";
            // Plural is decided from the stored radius for every shape, so "tile" stays singular
            // only when it is about 1.
            if (!Mathf.Approximately(radius, 1))
                tilePlural += "s";
            switch (Area)
            {
                case AoEArea.Circle:
                    plainEnglish += Radius + " " + tilePlural;
                    break;
                case AoEArea.Cross:
                    plainEnglish += Dimensions.x + " x " + Dimensions.y + " " + tilePlural + " (cross shape)";
                    break;
                case AoEArea.Box:
                    plainEnglish += "a " + Dimensions.x + " x " + Dimensions.y + " box";
                    break;
                case AoEArea.FrontBox:
                    plainEnglish += "a " + Dimensions.x + " x " + Dimensions.y + " box immediately in front";
                    break;
                case AoEArea.Cone:
                    plainEnglish += "a cone " + Radius + " tiles long and " + Angle + " degrees wide";
                    break;
                case AoEArea.VisionCone:
                    plainEnglish += "the vision cone";
                    break;
                case AoEArea.AttackCone:
                    plainEnglish += "the attack cone";
                    break;
            }

            plainEnglish += " of the " + AoEOrigin;

            // No wall flags gives ", but not through walls"; both give ", even through low and
            // high walls"; a single flag names just that wall type.
            plainEnglish += (!allowThroughLowWalls && !allowThroughHighWalls)
                ? ", but not through walls"
                : ", even through ";
            if (allowThroughLowWalls && allowThroughHighWalls)
                plainEnglish += allowThroughLowWalls && allowThroughHighWalls ? "low and high walls" : string.Empty;
            else
            {
                plainEnglish += (!allowThroughLowWalls) ? string.Empty : "low walls";
                plainEnglish += (!allowThroughHighWalls) ? string.Empty : "high walls";
            }

            return plainEnglish;
        }
    }
}
