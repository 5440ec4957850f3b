/*
 * Keeps saved lists of shrouded and purged tiles, reapplies their fog-of-war state after a load,
 * and counts alien entities by label through a static instance.
 */
using System.Collections.Generic;
using Solnelix.Saving;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Stores info for the current level's progress. Resets upon load.
/// </summary>
public class LevelDataManager : GameBehaviour {
    // Singleton
    private static LevelDataManager ldm;
    public static LevelDataManager Instance { get { return ldm; } }

    [GameSave]
    protected List<Tile> shroudedTiles = new List<Tile>();
    [GameSave]
    protected List<Tile> purgedTiles = new List<Tile>();

    private int currentLevel = 1; 
    
    /// <summary>
    /// A duplicate destroys its own game object without calling base.Awake, so only the first
    /// instance takes part in the load order.
    /// </summary>
    protected override void Awake()
    {
        // Creating Singleton
        if (!ldm)
        {
            base.Awake();  //need base awake to set load order
            ldm = this;
        }
        else
            Destroy(gameObject);
    }

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        // Purges are reapplied before shrouds, and missing or destroyed tile entries are skipped
        // in both loops.
        foreach(var purgedTile in purgedTiles)
        {
            if(purgedTile)
                purgedTile.TileFOW.PurgeTile();
        }

        for (int i=0; i<shroudedTiles.Count; ++i)
        {
            // Only tiles still in Blackout are shrouded again, so a tile visited since then stays
            // revealed.
            if (shroudedTiles[i] &&
                shroudedTiles[i].TileFOW.FOWState == TileVisibilityState.Blackout)
            {
                shroudedTiles[i].TileFOW.ShroudTile();
            }
        }
    }

    public List<Tile> ShroudedTiles { get { return shroudedTiles; } }
    public List<Tile> PurgedTiles { get { return purgedTiles; } }

    /// <summary>
    /// Each count scans every entity on each read and checks only labels, not whether the entity is
    /// alive, so two entities labelled Alien and Grunt give 2.
    /// </summary>
    public int GruntsBuilt { get { return LifeformManager.Instance.allEntities.FindAll(x => x.HasLabel("Alien") && x.HasLabel("Grunt")).Count;   } }
    public int StrikersBuilt { get { return LifeformManager.Instance.allEntities.FindAll(x => x.HasLabel("Alien") && x.HasLabel("Striker")).Count; } }
    public int TanksBuilt { get { return LifeformManager.Instance.allEntities.FindAll(x => x.HasLabel("Alien") && x.HasLabel("Tank")).Count;       } }
    public int ControllersBuilt { get { return LifeformManager.Instance.allEntities.FindAll(x => x.HasLabel("Alien") && x.HasLabel("Controller")).Count;    } }
}
