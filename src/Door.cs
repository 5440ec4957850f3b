/*
 * Sliding door on the tile grid that links pathfinding nodes across its two sides, opens when an
 * entity moves across it, and closes when a move leaves its tiles or a turn ends. OnDoorInit must
 * run first: it subscribes to the global move and end-turn events, records the closed and open
 * positions, and adds DoorLockEffects, which OnPostLoad relies on. Opening and closing go through
 * SlideDoor, a coroutine that waits on DoorAnimation and uses currentMovementIndex so that only
 * the newest slide commits a final state and raises events. Lock state, allowed factions and the
 * side lists drive passability, tooltips and the hover cursor.
 */
using Solnelix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Door : GameBehaviour, Solnelix.IPreview, IInteractable
{
    public GameObject doorObject;
    /// <summary>
    /// Invoked from OnEntityBeginMoveTile when a move crosses a door that is not Open; OnDoorInit
    /// adds Open to it.
    /// </summary>
    public OnDoorApproach onDoorApproach;
    public GameObject centre;

    public enum DoorState
    {
        Closed, Opening, Open, Closing
    }

    public delegate void OnDoorApproach(Entity _lifeform);

    /// <summary>
    /// Only gates the sphere gizmos drawn by OnPreview.
    /// </summary>
    public bool previewNodes = true;

    /// <summary>
    /// openingSpeed and closingSpeed are passed to DoorAnimation as progress per second, so 1 gives
    /// a slide of about one second and 2 about half a second.
    /// </summary>
    public float openingSpeed = 1.0f;
    public float closingSpeed = 1.0f;

    [SerializeField]
    private float doorHeight = 1.5f;
    /// <summary>
    /// Range passed to HearingSystem.MakeSound when a door opens on the alien turn.
    /// </summary>
    public float audioRange = 2f;

    [SerializeField]
    private Tooltip lockedTooltip;
    [SerializeField]
    private Tooltip unlockedTooltip;

    [GameSave]
    [SerializeField]
    private DoorState state;

    [GameSave]
    [SerializeField]
    protected bool isLocked = false;

    [SerializeField]
    [EnumFlags]
    private Faction allowedFactions = Faction.Human | Faction.Alien;

    private static List<Door> doors = new List<Door>();
    public HearingSystem.SoundRangeEnum soundRangeEnum;
    [ContextMenuItem("Generate Sides", "GenerateSides")]
    public int doorWidth = 1;

    [SerializeField]
    public List<GridObject> sideA;

    [SerializeField]
    public List<GridObject> sideB;

    [SerializeField]
    private Texture2D openDoorCursor;

    [SerializeField]
    private Texture2D lockedDoorCursor;

    [GameSave]
    private Entity entityAtDoor;

    private Tile LFInitialTile;
    private Tile LFTargetTile;

    private Room attachedRoomA;
    private Room attachedRoomB;

    /// <summary>
    /// Positions of the door object. Open / closed
    /// </summary>
    private Vector3 closedPosition;
    private Vector3 openPosition;

    private DoorAudio doorAudio;
    private DoorAnimation doorAnim;


    /// <summary>
    /// Bumped by each SlideDoor start and by CancelMovement; a running slide compares its own copy
    /// against it and quits once they differ.
    /// </summary>
    private int currentMovementIndex;

    private DoorLockEffects dle;

    //Events / Callbacks-------------------------------------//

    public UnityEvent onLocked = new UnityEvent();
    public UnityEvent onUnlocked = new UnityEvent();

    public UnityEvent onOpened = new UnityEvent();
    public UnityEvent onClosed = new UnityEvent();
    //Events / Callbacks-------------------------------------//

    /// <summary>
    /// Initialize the door, hook up events, find attached rooms, refresh the door state.
    /// </summary>
    public void OnDoorInit()
    {
		// Drops destroyed doors from the shared static list before adding this one.
		doors.RemoveAll((x) => x == null);
		doors.Add(this);

		doorAudio = GetComponent<DoorAudio>();
        doorAnim = GetComponentInChildren<DoorAnimation>();

        GlobalEventsManager.Instance.onEntityBeginMoveTile += OnEntityBeginMoveTile;
        GlobalEventsManager.Instance.onEndTurn += OnTurnEnd;

        // Makes an approaching entity open the door through Open.
        onDoorApproach += Open;

        if (doorObject != null)
        {
            closedPosition = doorObject.transform.localPosition;
            // The open position is derived from the local position at init, so the door object
            // must be in its closed position here; with doorHeight 1.5 and a closed local y of 0,
            // the open y is -1.5.
            openPosition = doorObject.transform.localPosition + (Vector3.down * doorHeight);
        }
        
        var grid = GetComponentInParent<Grid>();
        if(grid != null)
        {
            // Move connections are set up only when the door sits under a Grid.
            SetUpMoveConnections();
        }
        
        //Update grid key.
        GetComponent<GridObject>().UpdateGridKey();
        FindAttachedRooms();

        gameObject.AddComponent<DoorSoundPreview>();
        // Assigning the current state runs the setter, which snaps the door object to the open or
        // closed position now that both are known.
        CurrentState = CurrentState;

        // Added after the state refresh; OnPostLoad calls into it, so OnDoorInit must run before
        // OnPostLoad.
        dle = gameObject.AddComponent<DoorLockEffects>();
        onLocked.AddListener(UpdateTooltip);
        onUnlocked.AddListener(UpdateTooltip);
    }

    /// <summary>
    /// Update the door during load time, update visuals
    /// </summary>
    public override void OnPostLoad()
    {
        // Refreshes the locked and unlocked child objects from the loaded lock flag.
        dle.LockTest(!IsLocked);

        if (state == DoorState.Open)
        {
            // With the state already Open, the slide targets openPosition, and DoorAnimation snaps
            // straight to it because the state is not transitioning. No open sound plays, but the
            // state-changed and opened global events still fire.
            StartCoroutine(SlideDoor());
        }
        
        if(!allowedFactions.HasFlag(Faction.Alien))
        {
            // A door closed to aliens is presented as locked whatever isLocked holds; this also
            // makes DoorLockEffects show its locked objects.
            onLocked.Invoke();
        }
        UpdateTooltip();
    }

    /// <summary>
    /// Setup move connections between door side A and B
    /// </summary>
    private void SetUpMoveConnections()
    {
        // Nothing is connected unless both sides have entries.
        if (sideA != null && sideB != null && sideA.Count > 0 && sideB.Count > 0)
        {
            for (int i = 0; i < sideA.Count; i++)
            {
                Tile tileA = sideA[i].tile;
                for (int j = 0; j < sideB.Count; j++)
                {
                    Tile tileB = sideB[j].tile;
                    if(tileA != null && tileB != null)
                    {
                        // Links each straight-across pair (same index) and any pair whose nodes
                        // Pathfinding reports as diagonal. For a width of 2 that is A0-B0 and
                        // A1-B1, plus A0-B1 and A1-B0 when those are diagonal; each link is added
                        // in both directions.
                        if (i == j || Pathfinding.IsDiagonal(tileA.Node, tileB.Node))
                        {
                            tileA.Node.AddMoveConnection(tileB.Node);
                            tileB.Node.AddMoveConnection(tileA.Node);
                            Debug.DrawLine(tileA.transform.position + Vector3.up, tileB.transform.position + Vector3.up, Color.red, 3);
                        }
                    }
                }
            }
        }
    }

    public void OnHoverEnter()
    {
        // Tooltip visibility is refreshed first, so only the tooltip matching the current lock
        // state receives the hover.
        UpdateTooltip();

        if (unlockedTooltip && unlockedTooltip.gameObject.activeInHierarchy)
            unlockedTooltip.OnHoverEnter();

        if (lockedTooltip && lockedTooltip.gameObject.activeInHierarchy)
            lockedTooltip.OnHoverEnter();

        SetDoorCursor();
    }
    
    public void OnHoverExit()
    {
        if (unlockedTooltip && unlockedTooltip.gameObject.activeInHierarchy)
            unlockedTooltip.OnHoverExit();

        if (lockedTooltip && lockedTooltip.gameObject.activeInHierarchy)
            lockedTooltip.OnHoverExit();

        CursorManager.Instance.SetBackToDefaultCursor();
    }

    public void OnClick()
    {
    
    }

    /// <summary>
    /// Set the door cursor on mouse hover.
    /// </summary>
    private void SetDoorCursor()
    {
        var cursorTexture = CursorManager.Instance.defaultCursorTexture;
        var selectedObject = FindInteractableObjects.Instance.Selectable;

        // The cursor stays default unless the selection is another object carrying an alien Entity
        // that stands on one of the door's tiles.
        if (selectedObject != null && selectedObject != gameObject)
        {
            var selectedEntity = selectedObject.GetComponent<Entity>();
            if(selectedEntity != null && selectedEntity.Faction == Faction.Alien)
            {
                List<Entity> entities = GetUnitsAtDoor();
                if (entities != null && entities.Count > 0 && entities.Contains(selectedEntity))
                {
                    // Hiding is offered only when aliens are allowed and the door is unlocked;
                    // every other case shows the cannot-hide cursor.
                    if (allowedFactions.HasFlag(Faction.Alien))
                    {
                        if (IsLocked == false)
                        {
                            cursorTexture = CursorManager.Instance.enterHidingCursorTexture;
                        }
                        else if (IsLocked == true)
                        {
                            cursorTexture = CursorManager.Instance.cantHideCursor;
                        }
                    }
                    else
                    {
                        cursorTexture = CursorManager.Instance.cantHideCursor;
                    }
                }
            }
        }
      
        CursorManager.Instance.SetCursor(cursorTexture);
    }

    /// <summary>
    /// Callback for the aliens move attempting to move tiles.
    /// open / close door.
    /// </summary>
    /// <param name="_entity">Entity.</param>
    /// <param name="_startTile">Start tile.</param>
    /// <param name="_endTile">End tile.</param>
    private void OnEntityBeginMoveTile(Entity _entity, Tile _startTile, Tile _endTile)
    {
        bool shouldClose = true;

        // For an open door, a move that stays on one side or crosses the door keeps it open. Any
        // other move closes it, unless another living entity without the Remains label still
        // stands on the door tiles.
        if (state == DoorState.Open)
        {
            LFInitialTile = _startTile;
            LFTargetTile = _endTile;

            //If the tiles are the same side don't close (alien is still in hiding collider)
            if(AreGridObjectsSameSide(_startTile.gridObject, _endTile.gridObject) || AreGridObjectsEachSide(_startTile.gridObject, _endTile.gridObject))
            {
                shouldClose = false;
            }
            else
            {
                //*Look for units between doors when closing them

                List<Entity> entities = GetUnitsAtDoor();
                // The moving entity itself is excluded, so it does not hold the door open behind
                // itself.
                if (entities.Exists((x) => x != _entity && x.IsAlive && !x.HasLabel("Remains")))
                {
                    shouldClose = false;
                }
            }

            //Door should only close when alien is outside hiding collider.
            if(shouldClose)
            {
                Close();
            }
        }
        else if(AreGridObjectsEachSide(_startTile.gridObject, _endTile.gridObject))
        {
            if (onDoorApproach != null)
            {
                onDoorApproach(_entity);
            }

            if(GlobalEventsManager.Instance.onDoorApproach != null)
            {
                GlobalEventsManager.Instance.onDoorApproach(_entity, this);
            }
        }
    }

    /// <summary>
    /// Renders the A and B side indicators for the door.
    /// </summary>
    /// <param name="_transform">Transform.</param>
    public void OnPreview(Transform _transform)
    {
        if (previewNodes)
        {
            var grid = _transform.GetComponentInParent<Grid>();

            if (grid != null)
            {
                // The yellow sphere marks the point one step behind the door and the green one the
                // door origin, both scaled by the grid scale.
                Vector3 pointFrom = GetTileRelativeWorld(_transform, grid.scale, -transform.forward);
                Vector3 pointTo = GetTileRelativeWorld(_transform, grid.scale, Vector3.zero);

                Gizmos.color = Color.white;
                Gizmos.matrix = Matrix4x4.identity;

                Color colFrom = Color.yellow; colFrom.a = 0.7f; ;
                Gizmos.color = colFrom;
                Gizmos.DrawSphere(pointFrom, 0.2f);

                Color colTo = Color.green; colTo.a = 0.7f;;
                Gizmos.color = colTo;
                Gizmos.DrawSphere(pointTo, 0.2f);
            }
        }
    }

    /// <summary>
    /// On end turn we close the doors
    /// </summary>
    /// <param name="_turn">Turn.</param>
    private void OnTurnEnd(TurnManager.TurnType _turn)
    {
        // Every turn end, of any turn type, tries to close the door; Close ignores doors that are
        // closed, closing or locked.
        Close();
    }

    #region Query Methods

    //True if the gridObject1 and gridObject2 pair cross the door.
    public bool AreGridObjectsEachSide(GridObject _a, GridObject _b)
    {
        // Tiles are matched by grid position, not by reference, and either order of the two tiles
        // counts as crossing.
        if (sideA.Exists((x) => x.position == _a.position) 
    && sideB.Exists((x) => x.position == _b.position))
        {
            return true;
        }

        if (sideB.Exists((x) => x.position == _a.position)
        && sideA.Exists((x) => x.position == _b.position))
        {
            return true;
        }
        return false;
    }

    //True if gridObject1 and gridObject2 pair are on the same side of the door.
    public bool AreGridObjectsSameSide(GridObject _a, GridObject _b)
    {
        // Both tiles must be in the same side list; a tile in neither list makes both checks fail.
        if (sideA.Exists((x) => x.position == _a.position)
        && sideA.Exists((x) => x.position == _b.position))
        {
            return true;
        }

        if (sideB.Exists((x) => x.position == _a.position)
        && sideB.Exists((x) => x.position == _b.position))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gets the units at the door (using the side A, side B variables <see cref="Door"/>)
    /// </summary>
    /// <returns>The units.</returns>
    private List<Entity> GetUnitsAtDoor()
    {
        List<Entity> unitsAtDoor = new List<Entity>();
        unitsAtDoor.Clear();

        //Grab all the entities at the door.
        sideA.ForEach((x) => unitsAtDoor.AddRange(x.GetRelativeGridObjectsWithComponentInParent<Entity>(IntVector2.zero, (y) => y != null && y.IsAlive)));
        sideB.ForEach((x) => unitsAtDoor.AddRange(x.GetRelativeGridObjectsWithComponentInParent<Entity>(IntVector2.zero, (y) => y != null && y.IsAlive)));
        return unitsAtDoor;
    }

    /// <summary>
    /// Gets the matching tile on the other side of the door.
    /// </summary>
    /// <returns>The other tile.</returns>
    /// <param name="_tile">Tile</param>
    public Tile GetOtherTile(Tile _tile)
    {
        // An index in one side maps to the same index on the other; a tile in neither list, or an
        // index with no entry on the other side, returns null.
        int index = sideA.IndexOf((x) => x.tile == _tile);
        if(index != -1)
        {
            GridObject go = sideB.GetSafe(index);
            if(go != null)
            {
                return go.tile;
            }
        }

        index = sideB.IndexOf((x) => x.tile == _tile);
        if (index != -1)
        {
            GridObject go = sideA.GetSafe(index);
            if (go != null)
            {
                return go.tile;
            }
        }

        return null;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Slides open the door.
    /// </summary>
    public void OpenCinematic()
    {
        // Unlocks and slides straight away, bypassing the reaction queue and lock check that Open
        // goes through.
        Unlock();
        state = DoorState.Opening;
        StartCoroutine(SlideDoor());
    }

    /// <summary>
    /// Slides open the door.
    /// </summary>
    public void Open(Entity _life = null)
    {
        // onOpened fires on every call, before the state and lock checks.
        onOpened.Invoke();

        if (_life != null)
        {
            entityAtDoor = _life;
        }

        // Only a closed or closing, unlocked door starts opening; calls on an opening or open door
        // just record the entity.
        if (state == DoorState.Closed || state == DoorState.Closing)
        {
            if (!IsLocked)
            {
                //*Make sure the movement indexes do not overlap.
                CancelMovement();

                state = DoorState.Opening;

                // The slide is queued on Reactions with both priorities at -500 rather than
                // started here, so the state already reads Opening before the coroutine runs.
                var reaction = new Reaction();
                reaction.owner = this;
                reaction.primaryPriority = -500;
                reaction.secondaryPriority = -500;
                reaction.reactionType = "Open Door";
                reaction.reaction = SlideDoor;
                Reactions.Instance.AddReaction(reaction);
            }
        }
    }

    /// <summary>
    /// Slides closed the door.
    /// </summary>
    public void Close()
    {
        // A locked door stays as it is, and closed or closing doors are ignored.
        if (state == DoorState.Open || state == DoorState.Opening)
        {
            if (!IsLocked)
            {
                CancelMovement();
                
                state = DoorState.Closing;
                StartCoroutine(SlideDoor());

				// The close sound plays only when fog of war reports the door as visible; the open
				// sound is handled inside SlideDoor.
				if (doorAudio != null && FogOfWarManager.Instance.IsDoorVisible(this))
				{
					doorAudio.Close();
				}
            }
        }
    }

    private IEnumerator SlideDoor(Reaction _reaction = null)
    {
        // Worked example: with the index at 3, Close bumps it to 4 through CancelMovement and this
        // increment makes it 5. Any slide holding 3 or 4 leaves its wait loop and returns without
        // touching the state or events.
        currentMovementIndex++;
        int movementIndex = currentMovementIndex;

        // Direction comes from the state at start: Closing slides to closedPosition, and any other
        // state to openPosition.
        Vector3 target = state == DoorState.Closing ? closedPosition : openPosition;
        float speed = state == DoorState.Closing ? closingSpeed : openingSpeed;

        if (doorAnim)
        {
            doorAnim.StartDoorAnimation(speed, target);
        }

        //*Play door sound on start.
        if (state == DoorState.Opening)
        {
            if (doorAudio != null)
            {
                if (FogOfWarManager.Instance.IsDoorVisible(this))
                {
                    doorAudio.Open();
                }
            }
        }

        // Without a DoorAnimation the loop is skipped and the state is settled at once.
        while (doorAnim && doorAnim.FinishedMoving == false && movementIndex == currentMovementIndex)
        {
            yield return null;
        }

        if (movementIndex != currentMovementIndex)
            yield break;

        //Set to door state to opened or closed
        if (doorObject != null)
        {
            // The state becomes Open or Closed only when the door object sits exactly on one of
            // the stored positions; otherwise it keeps its Opening or Closing value.
            if(doorObject.transform.localPosition == openPosition)
            {
                state = DoorState.Open;
            }

            if (doorObject.transform.localPosition == closedPosition)
            {
                state = DoorState.Closed;
            }
        }

        //Raise the door state changed callback.
        GlobalEventsManager.Instance.onDoorStateChanged.Invoke(this);

        switch (state)
        {
            case DoorState.Open:
                GlobalEventsManager.Instance.onDoorOpened.Invoke(this, entityAtDoor);

                if(entityAtDoor != null)
                {
                    // The opening is heard only on the alien turn and only for an unlocked door,
                    // centred on DoorMiddle with the entity's current tile.
                    if(TurnManager.Instance.CurrentTurn == TurnManager.TurnType.Alien && !IsLocked)
                    {
                        Vector3 worldMiddle = DoorMiddle;

                        Entity life = entityAtDoor.GetComponent<Entity>();

                        HearingSystem.Instance.MakeSound(gameObject, worldMiddle, audioRange, life, HearingSystem.SoundType.Standard, soundRangeEnum, entityAtDoor.CurrentTile);

                        // If another slide started during MakeSound, this one stops here and
                        // leaves entityAtDoor set.
                        if (movementIndex != currentMovementIndex)
                            yield break;
                    }
                }
                break;
            case DoorState.Closed:
                onClosed.Invoke();
                break;
        }

        //Reset door life at door
        entityAtDoor = null;
    }

    /// <summary>
    /// Uses only the first entry of each side to find a room, and registers the door with each room
    /// found.
    /// </summary>
    private void FindAttachedRooms()
    {
        //Assumes that all first tiles of the door are in that room.
        Tile sideATile = sideA.First().tile;
        Tile sideBTile = sideB.First().tile;

        if (sideATile != null && sideATile.CurrentRoom != null)
        {
            attachedRoomA = sideATile.CurrentRoom;
            attachedRoomA.AddDoorToRoom(this);
        }

        if (sideBTile != null && sideBTile.CurrentRoom != null)
        {
            attachedRoomB = sideBTile.CurrentRoom;
            attachedRoomB.AddDoorToRoom(this);
        }
    }
    #endregion

    #region Public Getters
    public Room AttachedRoomA
    {
        get { return attachedRoomA; }
    }

    public Room AttachedRoomB
    {
        get { return attachedRoomB; }
    }

    /// <summary>
    /// Is the door locked?
    /// </summary>
    /// <value><c>true</c> if is locked; otherwise, <c>false</c>.</value>
    public bool IsLocked
    {
        get { return isLocked; }
    }

    /// <summary>
    /// Which factions are allowed to open the doors
    /// </summary>
    /// <value>The allowed factions.</value>
    public Faction AllowedFactions
    {
        get { return allowedFactions; }
    }

    /// <summary>
    /// Converts the relative world position to a IntVector2 grid position.
    /// </summary>
    /// <returns>The tile relative world.</returns>
    public IntVector2 GetTileRelativeWorld(Vector3 _localOffset)
    {
        var grid = GetComponentInParent<Grid>();
        if(grid != null)
        {
            var world = GetTileRelativeWorld(transform, grid.scale, _localOffset);
            // Returns the default IntVector2 when there is no parent Grid.
            return grid.WorldToGridSpace(world);
        }
        return default(IntVector2);
    }

    public Vector3 GetTileRelativeWorld(Transform _transform, Vector2 _scale, Vector3 _localOffset)
    {
        // Both the x and z offsets are scaled by the grid scale's y and the height is dropped,
        // then the point is taken into world space through the transform.
        Vector3 world = _transform.localToWorldMatrix.MultiplyPoint(new Vector3(_localOffset.x * _scale.y, 0, _localOffset.z * _scale.y));
        return world;
    }

    public Vector3 DoorMiddle
    {
        get
        {
            if(centre != null)
            {
                Vector3 world = centre.transform.position;
                // Uses the centre object's x and z with the door's own height, and falls back to
                // the door position when there is no centre.
                return new Vector3(world.x, transform.position.y, centre.transform.position.z);
            }
            return transform.position;     
        }
    }

    [GameSave]
    public DoorState CurrentState
    {
        get { return state;  }
        set
        {
            // The setter moves the door object immediately, with Closing using the closed position
            // and Opening the open one; there is no animation and no event.
            state = value;

            //Update door visuals
            if (doorObject != null)
            {
                switch (state)
                {
                    case DoorState.Closed:
                        doorObject.transform.localPosition = closedPosition;
                        break;
                    case DoorState.Closing:
                        doorObject.transform.localPosition = closedPosition;
                        break;
                    case DoorState.Open:
                        doorObject.transform.localPosition = openPosition;
                        break;
                    case DoorState.Opening:
                        doorObject.transform.localPosition = openPosition;
                        break;
                }
            }
        }
    }
    #endregion

    #region Side Generation

    private void GenerateSides()
    {
        // Existing side children are destroyed and both lists are rebuilt from scratch.
        Transform sideAParent = transform.FindChildOrCreate("SideA");
        DestroyAllSide(sideAParent);
        Transform sideBParent = transform.FindChildOrCreate("SideB");
        DestroyAllSide(sideBParent);
        sideA.Clear();
        sideB.Clear();

        for(int i = 0; i < 2; i++)
        {
            for(int j = 0; j < doorWidth; j++)
            {
                Transform sideParent = i == 0 ? sideAParent : sideBParent;
                List<GridObject> side = i == 0 ? sideA : sideB;

                // Side A (i = 0) sits at local z -1 and side B at z 0, with x stepping across the
                // width; width 2 gives A at (0,0,-1) and (1,0,-1), and B at (0,0,0) and (1,0,0).
                Vector3 pos = (Vector3.right * j) + (Vector3.forward * (i - 1));

                GridObject go = GenerateSideObject(pos, j.ToString(), sideParent);

                side.Add(go);
            }
        }
    }
    #endregion

    #region Static Methods
    public bool IsBetweenTiles(GridObject _tile1, GridObject _tile2)
    {
        // Same crossing test as AreGridObjectsEachSide, written as one condition.
        if(sideA.Exists((x) => x.position == _tile1.position)
        && sideB.Exists((x) => x.position == _tile2.position)
        ||
        sideB.Exists((x) => x.position == _tile1.position)
        && sideA.Exists((x) => x.position == _tile2.position))
        {
            return true;
        }
        return false;
    }

    public static Door GetDoorBetweenTiles(GridObject _tile1, GridObject _tile2)
    {
        // Gathers the grid objects at the first tile's position that sit under a Door, then
        // returns the first door whose sides separate the two tiles, or null.
        var doors = Grid.Instance.GetGridObjects<GridObject>(_tile1.position, (x) => x.GetComponentInParent<Door>()).ConvertAll((x) => x.GetComponentInParent<Door>());
        foreach(var door in doors)
        {
            if(door != null)
            {
                if(door.IsBetweenTiles(_tile1, _tile2))
                {
                    return door;
                }
            }
        }
        return null;
    }

    public static bool IsDoorBlocking(GridObject _tile1, GridObject _tile2, Entity _user = null)
    {
        Door door = GetDoorBetweenTiles(_tile1, _tile2);

        if (door != null)
        {
            if (!door.IsPassable)
                return true;

            // A passable door still blocks a user whose faction is not in allowedFactions; with
            // allowedFactions set to Human only, an alien is blocked even while the door is open.
            if (_user != null && !door.allowedFactions.HasFlag(_user.Faction))
                return true;
        }
        return false;
    }

    public bool IsPassable
    {
        get
        {
            // A locked door still counts as passable while it is open or opening.
            return !IsLocked || state == DoorState.Open || state == DoorState.Opening;
        }
    }
    #endregion

    #region Unlocking / Locking

    public void Lock()
    {
        // Lock and Unlock act only on a real change, so the audio and events do not repeat.
        if(isLocked == false)
        {
            isLocked = true;

            if(doorAudio)
                doorAudio.Lock();

            onLocked.Invoke();
        }
    }

    public void Unlock()
    {
        if (isLocked == true)
        {
            isLocked = false;

            if (doorAudio)
                doorAudio.Unlock();

            onUnlocked.Invoke();
        }
    }
    #endregion

    #region Helper Methods

    private void CancelMovement()
    {
        currentMovementIndex++;
    }

    /// <summary>
    /// Destroys all side objects
    /// </summary>
    /// <param name="_sideParent">Side parent.</param>
    private void DestroyAllSide(Transform _sideParent)
    {
        for (int i = 0; i < _sideParent.childCount; i++)
        {
            Transform child = _sideParent.GetChild(i);

            if (child != _sideParent)
            {
                DestroyImmediate(child.gameObject);
                // Step back after each removal, because the remaining children shift down one
                // index.
                i--;
            }
        }
    }

    /// <summary>
    /// Generates a side game object with a grid object component.
    /// </summary>
    /// <returns>The side object.</returns>
    /// <param name="_position">Position.</param>
    /// <param name="_name">Name.</param>
    /// <param name="_parent">Parent.</param>
    private GridObject GenerateSideObject(Vector3 _position, string _name, Transform _parent)
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent);
        go.transform.localPosition = _position;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        GridObject gridObject = go.AddComponent<GridObject>();
        return gridObject;
    }

    private void UpdateTooltip()
    {
        // When aliens are not allowed, the locked tooltip shows regardless of isLocked.
        if (allowedFactions.HasFlag(Faction.Alien))
        {
            if (unlockedTooltip)
                unlockedTooltip.gameObject.SetActive(!IsLocked);

            if (lockedTooltip)
                lockedTooltip.gameObject.SetActive(IsLocked);
        }
        else
        {
            if (unlockedTooltip)
                unlockedTooltip.gameObject.SetActive(false);

            if (lockedTooltip)
                lockedTooltip.gameObject.SetActive(true);
        }
    }
    #endregion
}
