/*
 * Spawn points choose a free grid tile to place a unit on, and waves drive them one turn at a
 * time. A Wave holds ordered WaveTurns, and each turn holds SpawnPointConfigs. The list index of a
 * config selects the spawn point at the same index in the WaveSpawner, and each SpawnUnitConfig in
 * that config places one unit there. Begin moves a wave from WaitingForTrigger to InProgress. Each
 * Spawn call then plays the current turn and advances currentTurn. Once every turn is used the
 * wave becomes Finished, raising onWaveFinish and, when nothing it spawned is alive, onUnitsDead.
 */
using UnityEngine;
using System.Collections.Generic;
using Solnelix;

public class SpawnPoint : MonoBehaviour {

    /// <summary>
    /// Single uses the tile under the spawn point itself, Room uses every Tile found under the room
    /// object, and Area uses the offsets stored in areaSpawnPoints.
    /// </summary>
    public enum SpawnPointType {
        Single,
        Room,
        Area
    }

    [System.Serializable]
    public class PointConfig {
        /// <summary>
        /// Offset from the spawn point in its local frame: x steps along transform.right and y
        /// along transform.forward.
        /// </summary>
        public Solnelix.IntVector2 position;
    }

    [SerializeField]
    SpawnPointType type;
    [SerializeField]
    Room room;
    /// <summary>
    /// When set, GetSpawnPosition returns the free tile nearest to this transform instead of a
    /// random one.
    /// </summary>
    [SerializeField]
    Transform targetPosition;
    /// <summary>
    /// Read only by Area spawn points, as the rotation given to their units.
    /// </summary>
    [SerializeField]
    Transform spawnRotation;

    /// <summary>
    /// Hidden from the default inspector; its count is also the Area MaxCount.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    List<PointConfig> areaSpawnPoints = new List<PointConfig>();

    public string SpawnPointName {
        get {
            return name;
        }
    }

    public List<PointConfig> AreaSpawnPoints {
        get {
            return areaSpawnPoints;
        }
    }

    /// <summary>
    /// Finds a free tile to spawn on, closest to the target position if one is set
    /// </summary>
    public Transform GetSpawnPosition() {
        // Stays null for a Room spawn point with no room assigned, which makes the method return
        // null.
        List<Tile> tiles = null;

        switch (type) {
            case SpawnPointType.Single:
                tiles = new List<Tile>();
                tiles.Add(Solnelix.Grid.Instance.GetGridObject<Tile>(transform.position));
                break;

            case SpawnPointType.Room:
                if (room != null) {
                    tiles = new List<Tile>(room.GetComponentsInChildren<Tile>());
                }
                break;

            case SpawnPointType.Area:
                tiles = new List<Tile>();
                Vector3 origin = transform.position;
                Vector3 forward = transform.forward;
                Vector3 right = transform.right;
                for (int i = 0; i < areaSpawnPoints.Count; i++) {
                    // For offset (2,1) the lookup point is origin + 1*forward + 2*right; a spot
                    // with no tile adds null, which the filter below removes.
                    tiles.Add(Solnelix.Grid.Instance.GetGridObject<Tile>(origin + areaSpawnPoints[i].position.y * forward + areaSpawnPoints[i].position.x * right));
                }
                break;
        }

        if (tiles == null) {
            return null;
        }

        // Remove tiles that can't be spawned on
        tiles.RemoveAll(x => x == null || x.Node.IsObstructedByEntity(null, null) || x.Node.IsObstructedEnvironment() || x.Node.movementConnections.Count == 0);

        // Empty after filtering, for example a Single point whose one tile is blocked, so the
        // caller skips this unit.
        if (tiles.Count == 0) {
            return null;
        }

        // Pick the tile closest to the target
        if (targetPosition != null) {
            Vector3 pos = targetPosition.position;
            tiles.SortByOrder(x => Vector3.Distance(pos, x.transform.position));
            return tiles[0].transform;
        }

        // Integer Random.Range excludes the upper bound, so the index runs from 0 to Count-1.
        return tiles[UnityEngine.Random.Range(0, tiles.Count)].transform;
    }

    /// <summary>
    /// The position is only tested for null; the rotation comes from spawnRotation for Area points,
    /// otherwise from this spawn point's own rotation.
    /// </summary>
    public Quaternion GetSpawnRotation(Transform _position) {
        if (_position == null) {
            return Quaternion.identity;
        }

        if (type == SpawnPointType.Area && spawnRotation != null) {
            return spawnRotation.rotation;
        }

        return transform.rotation;
    }

    public SpawnPointType Type {
        get {
            return type;
        }
    }

    /// <summary>
    /// Room gives int.MaxValue as no fixed cap; Area counts the offsets even if some of them
    /// resolve to blocked tiles.
    /// </summary>
    public int MaxCount {
        get {
            switch (type) {
                case SpawnPointType.Single:
                    return 1;
                case SpawnPointType.Room:
                    return int.MaxValue;
                case SpawnPointType.Area:
                    return areaSpawnPoints.Count;
            }
            // Reached only for a value outside the three declared types.
            return 0;
        }
    }
}

/// <summary>
/// One unit to place (a prefab or a scene instance), with the patrol route and alert state handed
/// to it at spawn.
/// </summary>
[System.Serializable]
public class SpawnUnitConfig {

    [SerializeField]
    Entity unit;
    [SerializeField]
    PatrolRoute patrolRoute;
    [SerializeField]
    Game.Unit.AlertState alertState = Game.Unit.AlertState.Calm;

    public Entity Unit {
        get {
            return unit;
        }

        set {
            unit = value;
        }
    }
    public PatrolRoute Route {
        get {
            return patrolRoute;
        }

        set {
            patrolRoute = value;
        }
    }
    public Game.Unit.AlertState AlertState {
        get {
            return alertState;
        }

        set {
            alertState = value;
        }
    }
}

/// <summary>
/// Its position in WaveTurn's list decides which of the spawner's spawn points it uses.
/// </summary>
[System.Serializable]
public class SpawnPointConfig {
    [SerializeField]
    List<SpawnUnitConfig> units = new List<SpawnUnitConfig>();

    public List<SpawnUnitConfig> SpawnUnitConfigs {
        get {
            return units;
        }
    }
}


/// <summary>
/// onTurnTrigger is invoked after this turn's units are placed, even if none could be.
/// </summary>
[System.Serializable]
public class WaveTurn {
    [SerializeField]
    UnityEngine.Events.UnityEvent onTurnTrigger; 

    [SerializeField]
    List<SpawnPointConfig> spawnPointConfig = new List<SpawnPointConfig>();

    public UnityEngine.Events.UnityEvent OnTurnTrigger {
        get {
            return onTurnTrigger;
        }
    }

    public List<SpawnPointConfig> SpawnPointsConfig {
        get {
            return spawnPointConfig;
        }
    }
}



[System.Serializable]
public class Wave {
    /// <summary>
    /// WaveSpawner starts GameStart waves on game start and GameTrigger waves from its Begin.
    /// ContinuePreviousWave starts on the previous wave's onWaveFinish, and PreviousWaveIsDead
    /// starts on its onUnitsDead.
    /// </summary>
    public enum WaveTrigger {
        GameStart,
        GameTrigger,
        ContinuePreviousWave,
        PreviousWaveIsDead
    }

    public enum WaveState {
        WaitingForTrigger,
        InProgress,
        Finished
    }


    /// <summary>
    /// When true, Begin spawns the first turn at once instead of waiting for the next matching turn
    /// start.
    /// </summary>
    [SerializeField]
    bool immediateMode = false; // Used for spawning straight away

    [SerializeField]
    WaveTrigger waveTrigger = WaveTrigger.ContinuePreviousWave;
    [SerializeField]
    List<WaveTurn> waveTurns = new List<WaveTurn>();

    [SerializeField]
    UnityEngine.Events.UnityEvent onWaveSpawn = new UnityEngine.Events.UnityEvent();

    public UnityEngine.Events.UnityEvent onWaveFinish = new UnityEngine.Events.UnityEvent();

    [HideInInspector]
    public UnityEngine.Events.UnityEvent onUnitsDead = new UnityEngine.Events.UnityEvent();

    /// <summary>
    /// Saved together with waveState and spawnedEnts so a loaded wave resumes from the same turn.
    /// </summary>
    [GameSave]
    public int currentTurn = 0;
    [GameSave]
    WaveState waveState = WaveState.WaitingForTrigger;
    [GameSave]
    List<Entity> spawnedEnts = new List<Entity>();

    public WaveTrigger Trigger {
        get {
            return waveTrigger;
        }

        set {
            waveTrigger = value;
        }
    }

    /// <summary>
    /// True while any entity this wave spawned is still alive.
    /// </summary>
    public bool SpawnedEntsAlive {
        get {
            return spawnedEnts.Exists(x => x.IsAlive);
        }
    }

    public bool WaveTurnsExpired {
        get {
            return currentTurn >= waveTurns.Count;
        }
    }

    public WaveState State {
        get {
            return waveState;
        }
    }

    /// <summary>
    /// Begin waiting for a wave trigger
    /// </summary>
    public void Begin(WaveSpawner _waveSpawner) {
        // Only a waiting wave can begin, so a repeated trigger or a finished wave is ignored.
        if (waveState == WaveState.WaitingForTrigger) {
            waveState = WaveState.InProgress;

            // We don't need to wait for turns, just spawn!
            if (immediateMode) {
                Spawn(_waveSpawner);
            }
        }
    }


    public int WaveTurn {
        get {
            return currentTurn;
        }
    }

    /// <summary>
    /// Spawn the wave according to current turn
    /// </summary>
    public void Spawn(WaveSpawner _waveSpawner) {
        // Cannot spawn anymore
        if (currentTurn >= waveTurns.Count || currentTurn < 0) {
            return;
        }

        // Wave and turn numbers are logged 1-based.
        Debug.Log("Wave: " + (_waveSpawner.Waves.IndexOf(this) + 1) + " has spawned turn " + (currentTurn + 1));


        // Invoke
        onWaveSpawn.Invoke();


        // Performe spawn for turn
        var waveTurn = waveTurns[currentTurn];
        // Config i uses spawn point i; a config with no spawn point at that index is skipped when
        // the lookup yields null.
        for (int i = 0; i < waveTurn.SpawnPointsConfig.Count; i++) {
            var c = waveTurn.SpawnPointsConfig[i];
            if (c == null) {
                continue;
            }

            // Begin spawn
            var sp = _waveSpawner.SpawnPoints.GetSafe(i);
            if (sp == null) {
                continue;
            }
            if (_waveSpawner.SpawnPoints.Contains(sp) == false) {
                return;
            }

            if (c == null) {
                continue;
            }

            foreach (SpawnUnitConfig unitConfig in c.SpawnUnitConfigs) {
                if (unitConfig == null) {
                    continue;
                }

                // If unit prefab is null, continue
                if (unitConfig.Unit == null) {
                    continue;
                }

                // A position is chosen for each unit; when none is free, only that unit is skipped
                // and the rest of the turn continues.
                var pos = sp.GetSpawnPosition();
                // If position not found, continue
                if (pos == null) {
                    continue;
                }


                var rot = sp.GetSpawnRotation(pos);

                GameObject g = null;

                // If the unit is a prefab, spawn an instance
                if (unitConfig.Unit.gameObject.IsPrefab()) {
                    g = Solnelix.InstantiateWrapper.Instantiate(unitConfig.Unit.gameObject, pos.position, rot);
                    g.transform.SetParent(_waveSpawner.transform);

                    // Otherwise, we've used an actual instance (this shouldn't really be allowed...)
                } else {
                    g = unitConfig.Unit.gameObject;
                }


                if (g != null) {
                    g.SetActive(true);

                    Entity e = g.GetComponent<Entity>();
                    if (e) {
                        e.OnSpawn();

                        if (e.Unit) {
                            // Set patrol route (if available or specified)
                            e.Unit.patrolRoute = unitConfig.Route;

                            // Set alert state (if specified)
                            if (unitConfig.AlertState != default(Game.Unit.AlertState)) {
                                e.Unit.alertState = unitConfig.AlertState;
                            }
                        }
                    }

                    // Force the node update
                    e.UpdateGridObjects();

                    // Add a listener for if the unit dies
                    e.Events.onDeath.AddListener(() => {
                        if (WaveTurnsExpired && SpawnedEntsAlive == false) {
                            onUnitsDead.Invoke();
                        }
                    });

                    spawnedEnts.Add(e);
                }
            }
        }

        waveTurn.OnTurnTrigger.Invoke();

        // Advanced after spawning so the log and the turn lookup above use the turn just played.
        currentTurn++;

        // Check if this wave has finished
        if (WaveTurnsExpired) {
            Debug.Log("Wave: " + (_waveSpawner.Waves.IndexOf(this) + 1) + " has finished");
            waveState = WaveState.Finished;



            // There are no alive units, invoke the unit dead event
            if (SpawnedEntsAlive == false) {
                onUnitsDead.Invoke();
            }

            // In WaveSpawner this starts the next wave when it is set to ContinuePreviousWave.
            onWaveFinish.Invoke();
        }
    }
}
