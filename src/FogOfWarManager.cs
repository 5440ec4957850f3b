/*
 * Tracks whether each grid tile is visible, shrouded, blacked out or purged, and drives each
 * tile's change of look. At fog initialisation it maps renderers and particle systems under
 * "Fog"-tagged objects onto the tiles they cover. It records renderers that span several tiles,
 * shares those tile lists with renderers tied to them through LargeRenderer, and then blacks out
 * every tile. Each recalculation demotes tiles to Shroud, lets entity vision, vents and active
 * FogRevealArea instances raise tiles back to Visible, and then calls a tile's transition only
 * where its state changed. GetShroudMaterial supplies cached, darkened materials for out-of-sight
 * rendering.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using System.Linq;
using Solnelix;

public class FogOfWarManager : MonoBehaviour
{

	#region Variables

	[SerializeField]
    private Shader                                  shroudShader;              // Shader to use when rendering things when not in LOS
    /// <summary>
    /// Cache from each source material to its shroud material, so repeated requests for the same
    /// source return one shared object.
    /// </summary>
    private Dictionary<Material, Material>          fogasaurusRex = new Dictionary<Material, Material>();
    private List<Material>                          shroudMats = new List<Material>();
    public string                                   foggedLayerName = "Fogged";// Name of the layer for fogged objects
    [HideInInspector]
    public int                                      foggedLayer;
    /// <summary>
    /// Multiplier for shroud colours: with 0.5, an RGB of (1, 0.8, 0.6) becomes (0.5, 0.4, 0.3),
    /// and alpha is restored separately.
    /// </summary>
    public float                                    darkenedAmount = 0.5f;     // Amount to darken renderer when not in LOS
    [HideInInspector]
    public List<TileFogOfWar>                       gameTiles;                 // List of all FOW Tiles
    [HideInInspector]
    public List<LargeRenderer>                      largeRenderers = new List<LargeRenderer>();
    /// <summary>
    /// Set by DelayedRecalculate and cleared at the start of any Recalculate, so several requests
    /// in one frame cause a single pass.
    /// </summary>
    private bool                                    recalculateFlag;

    private Grid                                    grid;

    /// <summary>
    /// Maps a renderer's object to the tiles it overlaps, only for renderers covering more than one
    /// tile; associated renderers of a LargeRenderer point at the same list instance.
    /// </summary>
    private Dictionary<GameObject, List<Tile>>      largeRendererTiles;

    #endregion

    #region Properties

    private static FogOfWarManager                  pvm;
    /// <summary>
    /// Assigned in Awake, so it is null before any manager wakes and refers to the most recently
    /// awakened one afterwards.
    /// </summary>
    public static FogOfWarManager                   Instance
    {
        get
        {
            return pvm;
        }
    }

    public Dictionary<GameObject, List<Tile>> LargeRenderers
    {
        get
        {
            return largeRendererTiles;
        }
    }

    #endregion

    #region Monobehaviour functions

	/// <summary>
	/// Runs after the frame's Update calls, so moves made this frame are in place before a deferred
	/// recalculation reads entity vision.
	/// </summary>
	private void LateUpdate() {
        if (recalculateFlag) {
            Recalculate();
        }
    }

    #endregion

    #region Initialisation

    void Awake()
    {

        pvm = this;
        foggedLayer = LayerMask.NameToLayer(foggedLayerName);
        largeRendererTiles = new Dictionary<GameObject, List<Tile>>();
        // OnManagerInitialise must run before OnFOWInit, because OnFOWInit ends by walking
        // gameTiles and Recalculate reads it too.
        InitialisationManager.Instance.onManagerInitialise += OnManagerInitialise;
        InitialisationManager.Instance.onFOWinit += OnFOWInit;
        // The Entity/Tile/Tile overload ignores its arguments and runs a full recalculation at
        // once, not deferred.
        GlobalEventsManager.Instance.onEntityReachedTile += Recalculate;
    }

    public void OnManagerInitialise() {
        gameTiles = new List<TileFogOfWar>();
    }

    public void OnFOWInit() {
        grid 			= Grid.Instance;

        if 	(grid 		!= null ) {

            List<Room> rooms = new List<Room>();
            List<Renderer> allRenderers = new List<Renderer>();
            List<ParticleSystem> particleSystems	= new List<ParticleSystem>();
            grid.GetComponentsInChildren	(rooms);

            List<Transform> fogObjs            = grid.gameObject.GetComponentsInChildrenWithTag<Transform>("Fog", true);
            for (int i = 0; i < fogObjs.Count; i++)
            {
                // The true argument includes inactive children, so systems and renderers disabled
                // at setup still get mapped.
                particleSystems.AddRange(fogObjs[i].GetComponentsInChildren<ParticleSystem>(true));
                allRenderers.AddRange(fogObjs[i].GetComponentsInChildren<Renderer>(true));
            }
            float range             = 100.0f;
            // Box for one tile's footprint, grid.scale wide in x and z and 100 units tall so
            // height rarely blocks an overlap; it is recentred on each candidate tile.
            Bounds padBounds        = new Bounds(Vector3.zero, new Vector3(grid.scale.x, range, grid.scale.y));
            IntVector2 range_min    = IntVector2.zero;
            IntVector2 range_max    = IntVector2.zero;

            int defaultLayer        = LayerMask.NameToLayer("Default");
            int greyboxLayer        = LayerMask.NameToLayer("Greybox");

            for (int j = 0; j < allRenderers.Count; j++)
            {
                Renderer r = allRenderers[j];
                FOWRendererDebug f = null;
                // Particle renderers are skipped here; their systems are placed on tiles by
                // position further down.
                if (r is ParticleSystemRenderer) {
                    continue;
                }
                // Only Default and Greybox layer renderers are mapped; renderers on other layers
                // get no tile.
                if (r.gameObject.layer == defaultLayer || r.gameObject.layer == greyboxLayer)  {


                    Bounds bounds       = r.bounds;
                    Bounds testBounds   = bounds;
                    // Shrinking to 95% about the centre drops tiles that only touch the edge,
                    // since Bounds.Intersects counts touching: a renderer ending at x=2 and a pad
                    // starting at x=2 would otherwise match.
                    testBounds.size     *= 0.95f;
                    // Candidate range is widened to whole units: bounds x 1.3..3.6 gives x 1..4,
                    // both ends inclusive, and the Intersects test below decides which tiles
                    // really overlap.
                    range_min.x         = Mathf.FloorToInt(bounds.min.x);
                    range_min.y         = Mathf.FloorToInt(bounds.min.z);
                    range_max.x         = Mathf.CeilToInt(bounds.max.x);
                    range_max.y         = Mathf.CeilToInt(bounds.max.z);
                    // Starts null for each renderer; the settings returned by one tile's
                    // AddFOWRenderer are passed to the next tile's call for the same renderer.
                    TileFogOfWar.RendererFogSettings settings =  null;
                    List<Tile> tiles = new List<Tile>();


                    for (int x = range_min.x; x <= range_max.x; x++)
                    {
                        for (int y = range_min.y; y <= range_max.y; y++)
                        {
                            Tile tile = grid.GetGridObjectWithComponent<Tile>(new IntVector2(x, y));
                            if (tile != null)
                            {
                                padBounds.center = tile.transform.position;
                                if (testBounds.Intersects(padBounds))
                                {
                                    tiles.Add(tile);
                                    settings            = tile.TileFOW.AddFOWRenderer(r, settings);
                                    if (f != null) {
                                        f.tiles.Add(tile);
                                    }
                                }
                            }
                        }
                    }
                    // A renderer overlapping one tile is not recorded; if several renderers share
                    // a GameObject, only the first multi-tile one is kept.
                    if (tiles.Count > 1) {
                        if (!largeRendererTiles.ContainsKey(r.gameObject)) {
                            largeRendererTiles.Add(r.gameObject, tiles);
                        } 
                    }
                }
            }

            // Listeners registered by LargeRenderer.Awake add those components to largeRenderers
            // here, so the list is filled just before the loop below reads it.
            GlobalEventsManager.Instance.onPreLargeRenderers.Invoke();

            // Each associated renderer replaces any list of its own with the large renderer's tile
            // list and is added to every one of those tiles.
            foreach (LargeRenderer lr in largeRenderers) {
                if (largeRendererTiles.ContainsKey(lr.gameObject)) {
                    foreach (Renderer r in lr.associatedRends) {
                        if (largeRendererTiles.ContainsKey(r.gameObject)) {
                            largeRendererTiles[r.gameObject] = largeRendererTiles[lr.gameObject];
                        } else {
                            largeRendererTiles.Add(r.gameObject, largeRendererTiles[lr.gameObject]);
                        }
                        foreach (Tile s in largeRendererTiles[lr.gameObject]) {
                            // Uses the single-argument overload, so no settings object is threaded
                            // between these tiles.
                            s.TileFOW.AddFOWRenderer(r);
                        }
                    }
                }
            }

            for (int i = 0; i < particleSystems.Count; i++) {
                Vector3 pos = particleSystems[i].transform.position;
                // A particle system goes to the first tile at its rounded position and is skipped
                // if no tile is there.
                Tile tile = grid.GetGridObjectsWithComponent<Tile>(new IntVector2(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.z))).First();
                if (tile != null) {
                    tile.TileFOW.assignedParticles.Add(particleSystems[i]);
                }
            }
            // Every tile then in gameTiles starts blacked out until a recalculation reveals or
            // shrouds it.
            BlackoutTiles();
        } else {
            // Without a grid, nothing is mapped and no tile is blacked out; a message is logged
            // and nothing else happens.
            Debug.Log("Morgan, please can you pass Game->Level in to \"grid\" above please?");
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Event-shaped overload for onEntityReachedTile that performs a normal, non-reveal-all pass.
    /// </summary>
    public void Recalculate(Entity _entity, Tile _from, Tile _to) {
        Recalculate(false);
    }

    /// <summary>
    /// Returns null for null input; otherwise creates the shroud counterpart on first request,
    /// caches it together with the source, and returns the cached one on every later call.
    /// </summary>
    public Material GetShroudMaterial(Material _material) {
        if (_material == null) {
            return null;
        }
        if (!fogasaurusRex.ContainsKey(_material)) {
            Material shroudMat = null;

            // A source with _NOSHROUD is its own shroud material and is left untouched, skipping
            // the darkening below.
            if (_material.IsKeywordEnabled("_NOSHROUD")) {
                shroudMat = _material;
            } else {
                // With a shroud shader, a fresh material keeps the source texture and darkens the
                // shader's default colour: white with 0.5 becomes mid grey with alpha unchanged.
                if (shroudShader != null) {
                    shroudMat               = new Material(shroudShader);
                    shroudMat.shader        = shroudShader;
                    shroudMat.mainTexture   = _material.mainTexture;

                    Color tempColor         = shroudMat.color;
                    tempColor               *= darkenedAmount;
                    tempColor.a             = shroudMat.color.a;
                    shroudMat.color         = tempColor;
                } else {
                    // Without a shroud shader, a copy of the source is altered so that emission
                    // carries the look.
                    shroudMat = new Material(_material);
                    if (shroudMat.HasProperty("_MainTex") && shroudMat.HasProperty("_EmissionMap")) {
                        // The main texture becomes the emission map only when none is set; a copy
                        // that already has an emission map keeps its own and only gets the black
                        // base below.
                        if (shroudMat.GetTexture("_EmissionMap") == null) {
                            shroudMat.SetTexture("_EmissionMap", shroudMat.mainTexture);
                            if (shroudMat.HasProperty("_EmissionColor") && shroudMat.HasProperty("_Color")) {
                                shroudMat.SetColor("_EmissionColor", shroudMat.color);
                            }
                            if (shroudMat.HasProperty("_GlossMapScale")) {
                                shroudMat.SetFloat("_GlossMapScale", 1.0f);
                            }
                            if (shroudMat.HasProperty("_Metallic")) {
                                shroudMat.SetFloat("_Metallic", 0f);
                            }
                            shroudMat.DisableKeyword("_NORMALMAP");
                            shroudMat.DisableKeyword("_ALPHATEST_ON");
                            shroudMat.DisableKeyword("_ALPHABLEND_ON");
                            shroudMat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                            shroudMat.DisableKeyword("_PARALLAXMAP");
                            shroudMat.DisableKeyword("_DETAIL_MULX2");
                            shroudMat.DisableKeyword("_METALLICGLOSSMAP");
                            shroudMat.DisableKeyword("_SPECGLOSSMAP");
                            shroudMat.EnableKeyword("_EMISSION");
                        }
                        // A black base with alpha 0 and no main texture removes the base layer's
                        // contribution, leaving the emission path to show the surface.
                        Color tempColor         = Color.black;
                        tempColor.a             = 0f;
                        shroudMat.color         = tempColor;
                        shroudMat.mainTexture   = null;
                    }
                }

                // Emission is darkened the same way; its alpha comes from the material colour,
                // which is 0 in the copy path.
                if (shroudMat.HasProperty("_EmissionColor")) {
                    Color col               = shroudMat.GetColor("_EmissionColor");
                    col                     *= darkenedAmount;
                    col.a                   = shroudMat.color.a;
                    shroudMat.SetColor("_EmissionColor", col);
                }
                shroudMat.name = _material.name + "(Shroud)";
                if (shroudMat.HasProperty("_Glossiness")) {
                    shroudMat.SetFloat("_Glossiness", 0f);
                }
            }
            
            fogasaurusRex.Add(_material, shroudMat);
            shroudMats.Add(shroudMat);
        }
        return fogasaurusRex[_material];
    }


    /// <summary>
    /// Snapshots each tile's state, demotes it to Shroud, lets reveal sources raise it again, and
    /// compares at the end. A tile seen last pass and seen again goes Visible, then Shroud, then
    /// Visible, so no transition call is made.
    /// </summary>
    public void Recalculate(bool _revealAll = false) {
        // Cleared before the enabled check, so even a disabled manager drops a pending deferred
        // request.
        recalculateFlag             = false;
        if (enabled) {
            for (int i = 0; i < gameTiles.Count; i++) {
                if (gameTiles[i] != null) {
                    gameTiles[i].cachedFOWState             = gameTiles[i].FOWState;
                    // Blackout and Purge tiles keep their state here; only sources below can
                    // change them.
                    if (gameTiles[i].FOWState != TileVisibilityState.Blackout && gameTiles[i].FOWState != TileVisibilityState.Purge) {
                        gameTiles[i].FOWState               = TileVisibilityState.Shroud;
                    }
                }
            }

            // Reveal-all sets every tile Visible, including Blackout and Purge tiles, and skips
            // entities, vents and reveal areas.
            if (_revealAll == true) { 
                for (int i = 0; i < gameTiles.Count; i++) {
                    if (gameTiles[i] != null) {
                        gameTiles[i].FOWState               = TileVisibilityState.Visible;
                    }
                }
            } else {
                for (int j = 0; j < LifeformManager.Instance.allEntities.Count; j++)  {
                    Entity ent                = LifeformManager.Instance.allEntities[j];
                    if (ent != null && ent.Vision != null && ent.Vision.LastVisionData != null && ent.IsAlive && ent.Vision.RevealFog) {
                        ent.Vision.LastVisionData.allVisionTiles.ForEach(delegate(Tile x) {
                            // Purge tiles are never revealed by vision, but Blackout tiles are, so
                            // sight lifts a blackout.
                            if(x.TileFOW.FOWState != TileVisibilityState.Purge) {
                                x.TileFOW.FOWState   = TileVisibilityState.Visible;
                            }
                        }); 
                    }
                }

                // Runs after entity vision, so an internal hiding-spot tile copies its external
                // tile's vision result, though not reveals from the areas processed after this
                // loop.
                foreach (Game.Vent vent in Game.Vent.AllVents) {
                    if (vent == null || vent.HidingSpot == null) {
                        continue;
                    }
                    if (vent.HidingSpot.Occupier != null) {
                        vent.VentUI.RevealConnections();
                    }
                    if (vent.HidingSpot.InternalTile != null && vent.HidingSpot.ExternalTile != null) {
                        vent.HidingSpot.InternalTile.TileFOW.FOWState = vent.HidingSpot.ExternalTile.TileFOW.FOWState;
                    }
                }

                // Only areas whose own GameObject is active are asked to reveal.
                for (int i = 0; i < FogRevealArea.Areas.Count; i++) {
                    if (FogRevealArea.Areas[i].gameObject.activeSelf) {
                        FogRevealArea.Areas[i].Reveal();
                    }
                }
            }

            // Tiles are reordered by descending integer value of their state, so transitions of
            // higher-valued states run first; gameTiles is replaced by the sorted copy.
            gameTiles                       = gameTiles.OrderByDescending(x => (int)x.FOWState).ToList();

            for (int i = 0; i < gameTiles.Count; i++) {
                if (gameTiles[i] != null) {
                    // Tiles whose state matches the snapshot get no call, which avoids reapplying
                    // the same look each pass.
                    if (gameTiles[i].cachedFOWState != gameTiles[i].FOWState) {
                        switch (gameTiles[i].FOWState) {
                            case TileVisibilityState.Visible:
                                gameTiles[i].RevealTile();
                                break;

                            case TileVisibilityState.Shroud:
                                gameTiles[i].ShroudTile(false);
                                break;

                            case TileVisibilityState.Blackout:
                                gameTiles[i].BlackoutTile();
                                break;

                            case TileVisibilityState.Purge:
                                gameTiles[i].PurgeTile();
                                break;
                        }
                    }
                }
            }

            // Raised after all transitions, and only when the manager is enabled.
            if (GlobalEventsManager.Instance.onTileVisibilityChange != null) {
                GlobalEventsManager.Instance.onTileVisibilityChange();
            }
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Applies blackout to every registered tile regardless of its current state.
    /// </summary>
    private void BlackoutTiles() {
        for (int i = 0; i < gameTiles.Count; i++) {
            gameTiles[i].BlackoutTile();
        }
    }

    private void ShroudTiles() {
        for (int i = 0; i < gameTiles.Count; i++) {
            gameTiles[i].ShroudTile(false);
        }
    }

    /// <summary>
    /// Only Visible counts as seen; Shroud, Blackout and Purge tiles all return false, as does a
    /// null tile.
    /// </summary>
    public bool SwarmerSeeTile(Tile _tile) {
        return (_tile != null && _tile.TileFOW.FOWState == TileVisibilityState.Visible);
    }

    /// <summary>
    /// True as soon as any tile occupied by the entity's grid objects is visible.
    /// </summary>
    public bool SwarmerSeeEntity(Entity _ent)  {
        if (!_ent) {
            return false;
        }
        foreach(GridObject gridObj in _ent.GridObjects) {
            if (SwarmerSeeTile(gridObj.tile)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A door counts as visible if any grid object on either side stands on a visible tile.
    /// </summary>
    public bool IsDoorVisible(Door _door)  {
        foreach (GridObject gridObj in _door.sideA) {
            if (SwarmerSeeTile(gridObj.tile)) {
                return true;
            }
        }
        foreach (GridObject gridObj in _door.sideB) {
            if (SwarmerSeeTile(gridObj.tile)) {
                return true;
            }
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Defers the pass to this object's next LateUpdate, where a single Recalculate handles all
    /// requests made meanwhile.
    /// </summary>
    public void DelayedRecalculate() {
        recalculateFlag = true;
    }

}
