/*
 * Previews the selected entity's route to a target node. The route comes from the entity's
 * movement pathfinding with EntityMovement.AllowMove. Each tile on the route gets a prediction
 * marker pointing at the next tile, with none after the last one. A sound preview is spawned at
 * each open, unlocked door the route passes through. CacheEntity follows selection events to track
 * the selected entity, and AllowPathUpdate decides whether anything is drawn. Every redraw starts
 * by clearing the previous markers and sound previews.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Solnelix;

public class PathPrediction : MonoBehaviour
{
    private static PathPrediction instance;

    Entity selected = null;
    List<PathNode> predictionPath = new List<PathNode>();

    List<Tile> predictionPathTiles = new List<Tile>();

    List<GameObject> previewSounds = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GlobalEventsManager.Instance.onSelect += CacheEntity;
    }

    public static PathPrediction Instance
    {
        get
        {
            return instance;
        }
    }

    public void PredictPath(Entity _entity, PathNode _endNode)
    {
        // Clears the old preview first, so a call made while the pause menu is open still removes
        // it.
        HidePath();

        if (PauseMenu.Instance == null || !PauseMenu.Instance.IsPauseMenuActive){
            // The entity passed in replaces the one cached from selection events.
            this.selected = _entity;
            this.predictionPath = new List<PathNode>();
            this.predictionPathTiles = new List<Tile>();

            if (selected != null && _entity != null && _endNode != null)
            {
                List<PathNode> path = selected.Movement.GetPath(selected.Movement.CurrentMoveTile.Node, _endNode, (x, y) => EntityMovement.AllowMove(x,y,selected,true));

                // When no path is found the lists stay empty, and ShowPath only clears effects.
                if (path != null && path.Count > 0)
                {
                    predictionPath = path;
                    predictionPathTiles = path.ConvertAll(x => x.Tile);
                }
            }

            ShowPath();
        }
    }

    public static void ShowPath() {
        Instance.ShowPathInstance();
    }

    public void ShowPathInstance()
    {
        ClearAllEffects();
        if (predictionPath != null && AllowPathUpdate)
        {
            // Each tile points at the one after it: for tiles A, B and C, A is enabled towards B,
            // B towards C, and C with null as the end.
            for(int i = 0; i < predictionPathTiles.Count - 1; i++)
            {
                predictionPathTiles[i].PathPrediction.Enable(selected, predictionPath[i+1].Tile);
            }
            if(predictionPath.Count >= 1)
            {
                predictionPathTiles[predictionPath.Count - 1].PathPrediction.Enable(selected, null);
            }

            previewSounds = FindDoorsOnPath(predictionPathTiles);
        }
    }

    public static void HidePath()
    {
        if(Instance != null)
            Instance.ClearAllEffects();
    }

    public List<PathNode> PredictionPath
    {
        get
        {
            return predictionPath;
        }
        set
        {
            this.predictionPath = value;
        }
    }

    public Tile EndTile
    {
        get
        {
            // Last() gives null on an empty list, which happens when no path was found.
            if (predictionPathTiles != null)
                return predictionPathTiles.Last();

            return null;
        }
    }

    public List<Tile> PredictionPathTiles
    {
        get
        {
            return predictionPathTiles;
        }
    }

    private bool AllowPathUpdate
    {
        get
        {
            // Draws only for a selected entity that has commands and is either showing its move
            // area or using an ability with a path-prediction effect. The selected interactable
            // must also be that entity or the hiding spot it occupies.
            return selected != null && selected.Commands != null && (
                (selected.Commands.DisplayMoveArea || (selected.Abilities.HasAbilityInUse && selected.Abilities.AbilityInUse.AbilityEffects.Any(x => x is Game.Abilities.Effects.PathPredictionAbilityEffect)))
                 && (FindInteractableObjects.Instance.Selectable == selected.gameObject || (selected.HidingSpot != null && FindInteractableObjects.Instance.Selectable == selected.HidingSpot.gameObject)));
        }
    }

    /// <summary>
    /// Spawns a sound preview for each open, unlocked door whose sides both have a tile on the
    /// path, meaning the path crosses the door. A preview within 0.5 units of an existing entry in
    /// previewSounds is not spawned again.
    /// </summary>
    private List<GameObject> FindDoorsOnPath(List<Tile> _path)
    {
        List<GameObject> generatedSound = new List<GameObject>();
        for(int i = 0; i < predictionPath.Count; i++)
        {
            Door door = _path[i].gridObject.GetRelativeGridObjectWithComponentInParent<Door>(IntVector2.zero);
            if (door != null && !door.IsLocked && door.CurrentState == Door.DoorState.Open)
            {
                foreach (var sideObjectA in door.sideA)
                {
                    if(_path.Exists(x => x == sideObjectA.tile))
                    {
                        foreach (var sideObjectB in door.sideB)
                        {
                            if (_path.Exists(x => x == sideObjectB.tile))
                            {
                                Vector3 position = door.DoorMiddle;
                                GameObject existing = previewSounds.Find(x => Vector3.Distance(x.transform.position, position) <= 0.5f);
                                if(existing == null)
                                {
                                    existing = HearingSystem.Instance.GenerateSoundPreview(door.gameObject, position, door.audioRange, HearingSystem.SoundType.Standard, door.soundRangeEnum);
                                    generatedSound.Add(existing);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        return generatedSound;
    }

    /// <summary>
    /// Turns off every tile marker and destroys the spawned sound preview objects.
    /// </summary>
    public void ClearAllEffects()
    {
        if (predictionPath != null)
        {
            for (int i = 0; i < predictionPathTiles.Count; i++)
            {
                predictionPathTiles[i].PathPrediction.Disable();
            }
        }

        for(int i = 0; i < previewSounds.Count; i++)
        {
            Destroy(previewSounds[i]);
        }
        previewSounds.Clear();
    }

    /// <summary>
    /// Runs on each selection event. A null object clears the selection, and a hiding spot selects
    /// its occupier in place of itself.
    /// </summary>
    private void CacheEntity(GameObject _go)
    {
        selected = null;
        if (_go == null)
            return;

        selected = _go.GetComponent<Entity>();

        var hiding = _go.GetComponent<Game.HidingSpot>();
        if(hiding != null)
        {
            selected = hiding.Occupier;
        }
    }

    public Entity Selected
    {
        get
        {
            return selected;
        }
    }
}
