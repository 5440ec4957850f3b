/*
 * Polls the game's senses once per frame and prints only what changed since the last call: each
 * check compares the current value with one kept in a static cache, prints when they differ (or,
 * for some checks, when there is no entry yet) and stores the new value. Frame drives everything
 * in a fixed order: fog tiles, then per entity its visibility, hearing and alert listeners, vision
 * cones and investigate list, then sounds, investigate markers, door locks and EnemyScene.Report.
 * Sound hearings arrive through listeners between calls and are buffered in a shared list until
 * Sounds pairs them with the effect objects it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Prints what the player's side senses change: the tiles whose fog state changes (Visible,
    /// Shroud, Blackout), whether each unit can be seen, each sound (its tile, its range kind and
    /// radius, who heard it), and the tiles the AI marks to investigate.
    /// </summary>
    public static class SenseReport
    {
        static readonly Dictionary<TileFogOfWar, TileVisibilityState> lastFog = new Dictionary<TileFogOfWar, TileVisibilityState>();
        static readonly Dictionary<Entity, bool> lastSeen = new Dictionary<Entity, bool>();
        static readonly Dictionary<Entity, string> lastInvestigate = new Dictionary<Entity, string>();
        static readonly Dictionary<InvestigateTile, string> lastMarker = new Dictionary<InvestigateTile, string>();
        static readonly Dictionary<Door, string> lastLock = new Dictionary<Door, string>();
        static readonly Dictionary<Entity, string> lastCone = new Dictionary<Entity, string>();
        /// <summary>
        /// Entities that already have their listeners attached, so each gets them once per manager.
        /// </summary>
        static readonly HashSet<Entity> listening = new HashSet<Entity>();
        /// <summary>
        /// How many frames each sound preview object has been seen, used to delay its report.
        /// </summary>
        static readonly Dictionary<GameObject, int> previews = new Dictionary<GameObject, int>();
        static readonly HashSet<GameObject> soundsShown = new HashSet<GameObject>();
        /// <summary>
        /// Pending hearings as (tile heard from, hearer name), filled by the onSoundHeard listeners
        /// and emptied by Sounds each frame.
        /// </summary>
        static readonly List<KeyValuePair<Tile, string>> heard = new List<KeyValuePair<Tile, string>>();
        /// <summary>
        /// The manager the caches belong to; a different instance means every cache is stale.
        /// </summary>
        static FogOfWarManager lastManager;

        public static void Frame()
        {
            FogOfWarManager fog = FogOfWarManager.Instance;
            if (fog == null || fog.gameTiles == null) return;
            // On a new manager all caches are cleared, so the next pass reports the whole state
            // again and drops keys from the old one.
            if (fog != lastManager)
            {
                lastManager = fog;
                lastFog.Clear(); lastSeen.Clear(); lastCone.Clear(); lastLock.Clear(); lastMarker.Clear(); lastInvestigate.Clear(); listening.Clear(); soundsShown.Clear(); previews.Clear(); heard.Clear();
            }
            Fog(fog);
            LifeformManager lifeforms = UnityEngine.Object.FindObjectOfType<LifeformManager>();
            if (lifeforms == null) return;
            foreach (Entity entity in lifeforms.allEntities)
            {
                if (entity == null || entity.AniConfig == null) continue;
                // HashSet.Add is false for an entity already hooked, which keeps listeners from
                // stacking up frame after frame.
                if (listening.Add(entity))
                {
                    Entity hearer = entity;
                    // The listener only records the hearing; it is printed later in this frame by
                    // Sounds.
                    hearer.Events.onSoundHeard.AddListener((producer, tile, type) => heard.Add(new KeyValuePair<Tile, string>(tile, hearer.name)));
                    if (hearer.Faction != Faction.Alien) hearer.Events.onAlertStateChange.AddListener((from, to) => Console.WriteLine("[alert] " + hearer.name + " " + from + " -> " + to));
                }
                bool seen = entity.AniConfig.IsVisible;
                // An entity with no entry counts as changed, so each non-alien one is printed the
                // first time it is found.
                if (!lastSeen.TryGetValue(entity, out bool was) || was != seen)
                {
                    lastSeen[entity] = seen;
                    if (entity.Faction != Faction.Alien) Console.WriteLine("[fog] " + entity.name + (seen ? " can be seen" : " is hidden by the fog"));
                }
                // Entities without a Unit, and aliens, get no cone or investigate report.
                if (entity.Unit == null || entity.Faction == Faction.Alien) continue;
                Cone(entity);
                // Tiles as space-separated "x,z" names, e.g. "2,3 4,1"; null entries are skipped.
                string marks = string.Join(" ", entity.Unit.investigateTileList.Where(t => t != null).Select(Name));
                // A missing entry counts as "", so a unit with nothing to investigate prints
                // nothing on its first pass.
                if ((lastInvestigate.TryGetValue(entity, out string lastMarks) ? lastMarks : "") != marks)
                    Console.WriteLine("[investigate] " + entity.name + (marks.Length > 0 ? " goes to investigate tile " + marks : " has nothing left to investigate"));
                lastInvestigate[entity] = marks;
            }
            Sounds();
            Markers();
            Locks();
            EnemyScene.Report();
        }

        /// <summary>The unit's vision cones as drawn: how many are shown and in which colour (its alert state's, from VisionConeRendering).</summary>
        static void Cone(Entity _entity)
        {
            var shown = new List<string>();
            Transform cones = _entity.transform.Find("VisionCones");
            if (cones != null)
                foreach (LOS.LOSSource source in cones.GetComponentsInChildren<LOS.LOSSource>())
                    shown.Add(source.name + " " + ColourName(source.MaskColor));
            string text = shown.Count > 0 ? string.Join(", ", shown) : "none";
            // A missing entry counts as "none", so a unit without cones is silent until cones
            // appear.
            if ((lastCone.TryGetValue(_entity, out string last) ? last : "none") != text)
                Console.WriteLine("[cone] " + _entity.name + "'s vision cone: " + text);
            lastCone[_entity] = text;
        }

        static string ColourName(Color _colour)
        {
            // A colour that equals none of these four falls back to Color's own text form.
            foreach (var named in new[] { ("green", Color.green), ("yellow", Color.yellow), ("red", Color.red), ("magenta", Color.magenta) })
                if (named.Item2 == _colour) return named.Item1;
            return _colour.ToString();
        }

        /// <summary>The investigate markers (InvestigateTileController's, on InvestigateTile objects): where each shows, and its colour.</summary>
        static void Markers()
        {
            GameObject folder = GameObject.Find("InvestigateTileControllers");
            if (folder == null) return;
            // Inactive markers are included, so one that is switched off reports "is hidden".
            foreach (InvestigateTile marker in folder.GetComponentsInChildren<InvestigateTile>(true))
            {
                // The tile under the marker, looked up by world position; null when there is no
                // Grid.
                Tile tile = Grid.Instance != null ? Grid.Instance.GetGridObject<Tile>(marker.transform.position) : null;
                SpriteRenderer sprite = marker.GetComponentInChildren<SpriteRenderer>(true);
                string text = marker.gameObject.activeInHierarchy && tile != null ? "shows on tile " + Name(tile) + (sprite != null ? " (" + ColourName(sprite.color) + ")" : "") : "is hidden";
                // The default "is hidden" keeps markers that have never shown from printing.
                if ((lastMarker.TryGetValue(marker, out string last) ? last : "is hidden") != text) Console.WriteLine("[investigate] a marker " + text);
                lastMarker[marker] = text;
            }
        }

        /// <summary>Each door's lock, as it changes, and which of its lights (the Locked or Unlocked child) shows.</summary>
        static void Locks()
        {
            foreach (Door door in UnityEngine.Object.FindObjectsOfType<Door>())
            {
                Transform light = door.transform.Find("Locked");
                // Only the Locked child's activeSelf is read; if it is off, the Unlocked light is
                // named.
                string text = door.name + (door.IsLocked ? " is locked" : " is unlocked") + (light != null ? " (its " + (light.gameObject.activeSelf ? "Locked" : "Unlocked") + " light shows)" : "");
                // A door's first sighting is only stored, so starting lock states stay silent and
                // only later changes print.
                if (lastLock.TryGetValue(door, out string last) && last != text) Console.WriteLine("[door] " + text);
                lastLock[door] = text;
            }
        }

        static void Fog(FogOfWarManager _fog)
        {
            // Keyed by the state enum, so groups print in enum order.
            var changed = new SortedDictionary<TileVisibilityState, List<string>>();
            foreach (TileFogOfWar tile in _fog.gameTiles)
            {
                if (tile == null || tile.AssignedTile == null) continue;
                // A tile with no entry passes, so on the first frame every tile is printed under
                // its state.
                if (lastFog.TryGetValue(tile, out TileVisibilityState last) && last == tile.FOWState) continue;
                lastFog[tile] = tile.FOWState;
                if (!changed.ContainsKey(tile.FOWState)) changed[tile.FOWState] = new List<string>();
                changed[tile.FOWState].Add(Name(tile.AssignedTile));
            }
            foreach (var state in changed)
            {
                // Ordinal sort, so e.g. "1,10" comes before "1,2".
                state.Value.Sort(string.CompareOrdinal);
                Console.WriteLine("[fog] " + state.Key + ": " + string.Join(" ", state.Value));
            }
        }

        /// <summary>Each new sound effect the hearing system shows (not a preview), with who heard it this frame.</summary>
        static void Sounds()
        {
            // Destroyed effects compare equal to null, so they are dropped from both caches.
            soundsShown.RemoveWhere(x => x == null);
            foreach (GameObject gone in previews.Keys.Where(x => x == null).ToList()) previews.Remove(gone);
            foreach (Renderer effect in UnityEngine.Object.FindObjectsOfType<Renderer>())
            {
                GameObject go = effect.gameObject;
                // Sound effects are recognised only by their name prefix.
                if (!go.name.StartsWith(SenseScene.SoundPrefix)) continue;
                HighlightUnitsPreview preview = go.GetComponent<HighlightUnitsPreview>();
                if (preview != null)
                {
                    // A preview (a door hovered) finds the units it would reach a moment after it shows.
                    previews[go] = previews.TryGetValue(go, out int frames) ? frames + 1 : 1;
                    // Printed once, on the sixth frame the preview exists; the count keeps rising
                    // after that, so it never repeats.
                    if (previews[go] == 6)
                        Console.WriteLine("[sound] preview of " + go.name.Substring(SenseScene.SoundPrefix.Length).Replace("(Clone)", "") + ": would be heard by "
                            + (preview.affectedHumans.Count > 0 ? string.Join(", ", preview.affectedHumans.Where(x => x != null).Select(x => x.name)) : "nobody"));
                    continue;
                }
                // Each effect object is reported once, on the first frame it is found.
                if (!soundsShown.Add(go)) continue;
                Tile tile = Grid.Instance != null ? Grid.Instance.GetGridObject<Tile>(go.transform.position) : null;
                // A door's sound shows at the door's middle, and is heard from the opener's tile.
                var mine = heard.FindAll(x => x.Key == tile || x.Key == null || Vector3.Distance(x.Key.transform.position, go.transform.position) < 1f);
                // A hearing belongs to this effect if it came from the same tile, has no tile, or
                // lies within one world unit; duplicate hearer names are merged.
                var by = mine.Select(x => x.Value).Distinct().ToList();
                // Matched hearings are taken out so they are not printed again below.
                heard.RemoveAll(mine.Contains);
                Console.WriteLine("[sound] " + go.name.Substring(SenseScene.SoundPrefix.Length).Replace("(Clone)", "") + " at tile " + (tile != null ? Name(tile) : "?")
                    + ", heard by " + (by.Count > 0 ? string.Join(", ", by) : "nobody"));
            }
            // Hearings that matched no new effect this frame are printed one by one.
            foreach (var hearer in heard) Console.WriteLine("[sound] from tile " + Name(hearer.Key) + " heard by " + hearer.Value);
            // Emptied every frame, so a hearing is never paired with a later effect.
            heard.Clear();
        }

        static string Name(Tile _tile)
        {
            // A tile's name is its grid object's x and z, e.g. "3,1".
            return _tile.gridObject.x + "," + _tile.gridObject.z;
        }
    }
}
