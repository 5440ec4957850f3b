using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Mirrors one tile's fog state onto its assigned renderers, particles, vision quads and darkness
/// object. Purge is terminal: Reveal, Shroud and Blackout all ignore a purged tile.
/// </summary>
public class TileFogOfWar : MonoBehaviour {

    [HideInInspector]
    public delegate void OnTileFOWUpdate();

    [System.Serializable]
    public class RendererFogSettings {
        public Renderer renderer;
        public Material[] visibleMats;
        public Material[] shroudedMats;
        public int originalLayer;
    }

    [SerializeField]
    MeshRenderer visionRendMesh;
    [SerializeField]
    MeshRenderer coneMesh;
    [SerializeField]
    MeshRenderer highVisionQuad;

    public List<RendererFogSettings> assigned = new List<RendererFogSettings>();
    public List<ParticleSystem> assignedParticles = new List<ParticleSystem>();

    TileVisibilityState fowState;

    bool isProbed = false;

    Tile tile;
    public GameObject darkness;

    [HideInInspector]
    public OnTileFOWUpdate onTileFOWUpdate;

    Solnelix.PathNode pathNode;

    static int defaultLayer;

    public TileVisibilityState cachedFOWState;

    RendererFogSettings r;


    /// <summary>
    /// Darkness starts active and the cone hidden, so a tile reads as unseen until OnFogOfWarInit
    /// or a state change runs UpdateDarkness.
    /// </summary>
    private void Awake()
    {
        // Add init to initialisation stack
        InitialisationManager.Instance.onTileInitialise += OnFogOfWarInit;

        // Get referenced components from this gameobject
        tile = GetComponent<Tile>();
        pathNode = GetComponent<Solnelix.PathNode>();

        // Deactivate vision mechanics
        coneMesh.enabled = false;

        darkness.SetActive(true);
    }


    /// <summary>
    /// Adds renderer to assigned list for state change mats
    /// </summary>
    /// <param name="_renderer"></param>
    public RendererFogSettings AddFOWRenderer(Renderer _renderer, RendererFogSettings _fogSettings = null) {
        // A caller-supplied settings object is added as is, so the same settings can be shared by
        // several tiles. Shroud materials are only built when none is given.
        var s = _fogSettings;
        if(s == null) {
            s = new RendererFogSettings();
            s.originalLayer = _renderer.gameObject.layer;

            s.renderer = _renderer;
            s.visibleMats = new Material[_renderer.sharedMaterials.Length];
            s.shroudedMats = new Material[_renderer.sharedMaterials.Length];

            // Shroud materials map one-to-one by slot with the shared materials. A null slot stays
            // null in both arrays so slot indices keep lining up.
            for (int i = 0; i < s.shroudedMats.Length; i++) {
                s.visibleMats[i] = _renderer.sharedMaterials[i];
                if (_renderer.sharedMaterials[i] != null) {
                    s.shroudedMats[i] = FogOfWarManager.Instance.GetShroudMaterial(s.visibleMats[i]);
                } else {
                    s.shroudedMats[i] = null;
                }
            }
        }

        assigned.Add(s);

        return s;
    }

    /// <summary>
    /// Removes renderer from assigned list
    /// </summary>
    /// <param name="_r"></param>
    public void RemoveFOWRenderer(Renderer _r)
    {
        // Only the first entry for the renderer is removed. If it was added twice, a second entry
        // remains.
        for (int i = 0; i < assigned.Count; i++)
        {
            if (assigned[i].renderer == _r)
            {
                assigned.RemoveAt(i);
                break;
            }
        }
    }


    /// <summary>
    /// On tile FOW init, add to game tile list if tiles assigned
    /// </summary>
    public void OnFogOfWarInit() {
        // Update renderers
        if (FogOfWarManager.Instance.enabled)
        {
            // Every tile starts in Blackout when fog is enabled, which is why RevealTile treats a
            // cached Blackout as a first sighting.
            BlackoutTile();
        }

        // If tile is in a room or has anything else to update, add to update
        if (AssignedTile.InRoom || assigned.Count > 0 || assignedParticles.Count > 0) {
            // Tiles outside rooms with nothing assigned are never registered with the manager, so
            // its tile list only holds tiles that have something to update.
            FogOfWarManager.Instance.gameTiles.Add(this);
        }

        // Update the darkness
        UpdateDarkness();
    }

    /// <summary>
    /// Reveals tile and all assigned renderers
    /// </summary>
    public void RevealTile()
    {
        // Fog of war is active AND not purged, reveal
        if (FogOfWarManager.Instance.enabled && fowState != TileVisibilityState.Purge)
        {
            // A tile in a room that was blacked out is recorded once in ShroudedTiles when first
            // revealed. The Contains check keeps the list free of duplicates.
            if (cachedFOWState == TileVisibilityState.Blackout) {
                if (tile.InRoom && !LevelDataManager.Instance.ShroudedTiles.Contains(tile)) {
                    LevelDataManager.Instance.ShroudedTiles.Add(tile);
                }
            }

            fowState = TileVisibilityState.Visible;
            UpdateRenderers();     
        }
    }

    /// <summary>
    /// Darkens tile and related rooms (make them black)
    /// </summary>
    /// <param name="_removeBlackout"></param>
    public void ShroudTile(bool _removeBlackout = false)
    {
        // Fog of war active AND not purged
        if (FogOfWarManager.Instance.enabled && fowState != TileVisibilityState.Purge ) {
            // Blackout is sticky against shrouding unless _removeBlackout is passed, so shroud
            // passes cannot lift unexplored tiles out of blackout.
            if (fowState != TileVisibilityState.Blackout || _removeBlackout) {
                fowState = TileVisibilityState.Shroud;
                UpdateRenderers();               
            }
        }
    }

    /// <summary>
    /// Blacks out tile and related rooms (make them darker)
    /// </summary>
    public void BlackoutTile()
    {
        // Fog of war active AND not purged, perform blackout
        if (FogOfWarManager.Instance.enabled && fowState != TileVisibilityState.Purge)
        {
            fowState = TileVisibilityState.Blackout;
            UpdateRenderers();               
        }
    }

    /// <summary>
    /// Hides vision of the tile
    /// </summary>
    public void PurgeTile()
    {
        // Fog of war active, purge tile
        if (FogOfWarManager.Instance.enabled)
        {
            fowState = TileVisibilityState.Purge;

            // Purged room tiles are recorded once in PurgedTiles, guarded against duplicates like
            // ShroudedTiles.
            if (tile.InRoom && !LevelDataManager.Instance.PurgedTiles.Contains(tile))
            {
                LevelDataManager.Instance.PurgedTiles.Add(tile);
            }

            UpdateRenderers();
        }
    }


    /// <summary>
    /// Update each renderer belonging to this tile with the correct materials
    /// </summary>
    public void UpdateRenderers()
    {
        for (int i = 0; i < assigned.Count; i++)
        {
            // The field r is reused across iterations and calls instead of a local variable, so it
            // holds the last entry processed after this method returns.
            r = assigned[i];

            // If reference is lost or renderer is null, continue
            if (r == null || r.renderer == null)
            {
                continue;
            }

            // Not visible? Check the other tiles sharing this renderer
            var state = fowState;
            // A renderer registered in LargeRenderers spans several tiles. It shows the best state
            // among them: any Visible tile wins outright, otherwise any Shroud tile beats Blackout
            // or Purge. For example, states Blackout, Shroud and Blackout resolve to Shroud.
            if (state != TileVisibilityState.Visible) {
                List<Tile> l = null;
                FogOfWarManager.Instance.LargeRenderers.TryGetValue(r.renderer.gameObject, out l);

                if (l != null && l.Count > 1) {
                    foreach (var otherTile in l) {
                        if (otherTile.TileFOW.fowState == TileVisibilityState.Visible) {
                            state = TileVisibilityState.Visible;
                            break;
                        }
                        if (otherTile.TileFOW.fowState == TileVisibilityState.Shroud) {
                            state = TileVisibilityState.Shroud;
                        }
                    }
                }
            }
            

            switch (state)
            {
                // Show renderer
                case TileVisibilityState.Visible:
                    UpdateRenderer(r.renderer, r.originalLayer, true, r.visibleMats);
                    break;

                // Darken mats = shroud directional light on mats
                case TileVisibilityState.Shroud:
                    UpdateRenderer(r.renderer, r.originalLayer, true, r.shroudedMats);
                    break;

                // Show, but convert to a fog layer
                case TileVisibilityState.Blackout:
                    // Blackout and Purge both disable the renderer. UpdateRenderer only changes
                    // the layer when it enables the renderer, so foggedLayer is passed here but
                    // never applied.
                    UpdateRenderer(r.renderer, FogOfWarManager.Instance.foggedLayer, false, r.visibleMats);
                    break;

                // Purge, but convert to a fog layer
                case TileVisibilityState.Purge:
                    UpdateRenderer(r.renderer, FogOfWarManager.Instance.foggedLayer, false, r.visibleMats);
                    break;
            }

            // Skinned meshes that end up shrouded are applied a second time with the renderer
            // disabled, so they stay hidden. Only the materials change, and the layer set just
            // before is kept.
            if (r.renderer is SkinnedMeshRenderer) {
                if (state == TileVisibilityState.Shroud)
                    UpdateRenderer(r.renderer, r.originalLayer, false, r.shroudedMats);
            }
        }

        if (tile.CurrentRoom != null)
        {
            // The vision quads follow this tile's own state, not the shared renderer state worked
            // out above.
            switch (fowState)
            {
                case TileVisibilityState.Visible:
                    UpdateVisionTiles(true);
                    break;

                case TileVisibilityState.Shroud:
                    UpdateVisionTiles(false);
                    break;

                case TileVisibilityState.Blackout:
                    UpdateVisionTiles(false);
                    break;

                case TileVisibilityState.Purge:
                    UpdateVisionTiles(false);
                    break;
            }
        }



        // Update particles
        ParticleSystem.EmissionModule emm;
        ParticleSystemRenderer psr;
        for (int i = 0; i < assignedParticles.Count; i++)
        {
            emm = assignedParticles[i].emission;
            psr = assignedParticles[i].GetComponent<ParticleSystemRenderer>();
            switch (fowState)
            {
                case TileVisibilityState.Visible:
                    emm.enabled = true;
                    psr.enabled = true;
                    break;

                // In Shroud, emission stops but particles already alive stay visible. Only
                // mesh-mode particle renderers are hidden outright.
                case TileVisibilityState.Shroud:
                    emm.enabled = false;

                    if (psr.renderMode == ParticleSystemRenderMode.Mesh)
                    {
                        psr.enabled = false;
                    }
                    break;

                case TileVisibilityState.Blackout:
                    emm.enabled = false;
                    psr.enabled = false;
                    break;

                case TileVisibilityState.Purge:
                    emm.enabled = false;
                    psr.enabled = false;
                    break;
            }
        }

        // Refresh unit particles
        Entity e = tile.gridObject.GetRelativeGridObjectWithComponent<Entity>(Solnelix.IntVector2.zero);
        if (e != null && e.Unit != null)
            e.Unit.RefreshParticles();

        // Update the darkness
        UpdateDarkness();

        // Invoke entity event
        if (onTileFOWUpdate != null)
        {
            onTileFOWUpdate();
        }
    }

    /// <summary>
    /// Update renderer of choice
    /// </summary>
    /// <param name="_r"></param>
    /// <param name="_layer"></param>
    /// <param name="_state"></param>
    /// <param name="_mats"></param>
    private void UpdateRenderer(Renderer _r, int _layer, bool _state, Material[] _mats)
    {
        // If renderer is null, don't even try
        if (_r == null)
        {
            return;
        }

        // Materials are assigned on every call, whether or not they have changed.
        _r.sharedMaterials = _mats;

        // The enabled flag is only written when it differs from the current value.
        if (_state != _r.enabled)
        {
            _r.enabled = _state;
        }

        if (_state == true)
        {
            _r.gameObject.layer = _layer;
        }
    }


    /// <summary>
    /// Activate vision!
    /// </summary>
    /// <param name="_state"></param>
    private void UpdateVisionTiles(bool _state)
    {
        // The vision quads only turn on for a tile that has a path node in a room, whatever state
        // is passed in.
        _state = _state && pathNode != null && pathNode.Tile.CurrentRoom != null;

        coneMesh.enabled = _state;
        visionRendMesh.enabled = _state;
    }


    public TileVisibilityState FOWState {
        get {
            return fowState;
        }

        set {
            fowState = value;
        }
    }

    public void SetDarkness(bool _active) {
        darkness.SetActive(_active);
    }

    public bool IsProbed {
        get {
            return isProbed;
        }

        set {
            isProbed = value;
        }
    }

    /// <summary>
    /// Updates the darkness
    /// </summary>
    private void UpdateDarkness() {
        // Outside rooms, darkness is always on. Inside a room, it shows only for Blackout and
        // Purge.
        if (tile.InRoom) {
            SetDarkness(fowState == TileVisibilityState.Blackout || fowState == TileVisibilityState.Purge);
        } else {
            SetDarkness(true);
        }
    }

    public Tile AssignedTile {
        get {
            return tile;
        }
    }

    public MeshRenderer ConeMeshQuad {
        get {
            return coneMesh;
        }
    }

    public MeshRenderer HighVisionQuad
    {
        get
        {
            return highVisionQuad;
        }
    }
}
