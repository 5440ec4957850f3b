using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Game;
using Solnelix;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The unit and tile visuals, as the prefabs and the level designer place them. In "Master":
    /// the rig's main camera is the transform every unit canvas faces (BillBoardTransform; each
    /// unit canvas turns with it, Billboard), a faction icon (SwapSpritesBasedOnEntityFaction)
    /// and the attack underline (DisplayAttackUnderline) on the unit canvas, the line-of-sight
    /// camera copying the main camera's pose (CopyTransform), the end-turn button that a click
    /// leaves unselected (Unselectable), and Shift showing every
    /// interactable's glow (HighlightInteractables). On the tile prefab: the tile's marker sprite
    /// (TileMarking). In the test level: glass floor on tile 2,1 (ChangeTileMaterial), the
    /// placeholder mesh of tile 3,0 hidden at game start (DisableTileRenderers), the blackout
    /// quads round the grid (BlackoutQuadSpawner), the south wall with its screen (LargeRenderer)
    /// whose material turns to the alarm at the checkpoint (MaterialSwapper), a wall terminal a
    /// click reaches (Interactable) whose collider is off while its tile is in Blackout
    /// (DisableHiddenCollider), the guard's rifle (Weapon: its impact sounds on a hit) and the
    /// points an attack aims at on it (AttackTargetTransforms), its body falling over at its
    /// death (FallOver), the lifeform's head that its spit leaves from (AttachPoint), a drip of
    /// acid that follows Lifeform2 (FollowTargetCustom), and the glob's trail that outlives the
    /// glob (OnParentDestroy), the acid burst where the spit lands (DebuffOnEnemyFromCollision),
    /// and a canister a click pushes (OnMouseDownScript).
    /// </summary>
    public static class VisualsScene
    {
        #region Master
        public static void Master(Transform _managers)
        {
            Camera main = GameObject.Find("CameraRig").GetComponent<CameraManager>().mainPosition.GetComponent<Camera>();
            main.gameObject.AddComponent<BillBoardTransform>();
            GameObject los = main.transform.parent.Find("LOSCam").gameObject;
            los.AddComponent<CopyTransform>().transformToCopy = main.transform;
            Scenes.Make("HighlightInteractables", _managers, typeof(HighlightInteractables));
            GameObject endTurn = GameObject.Find("EndTurn");
            endTurn.AddComponent<SRF.UI.Unselectable>(); // a click does not leave it selected (for Submit to press again)
            endTurn.GetComponent<Button>().onClick.AddListener(() => pressed = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);

            GameObject canvas = _managers.GetComponentInChildren<DefaultPrefabs>().unitWorldspaceCanvas;
            canvas.AddComponent<Billboard>();
            Transform ui = canvas.GetComponentInChildren<LifeformUIParentWorldCanvas>(true).transform;
            var icon = Wire.Add<Image>("FactionIcon", ui).gameObject.AddComponent<SwapSpritesBasedOnEntityFaction>();
            icon.image = icon.GetComponent<Image>();
            icon.humanSprite = Blank("HumanIcon");
            icon.swarmerSprite = Blank("SwarmerIcon");
            var underline = Wire.Add<DisplayAttackUnderline>("AttackUnderline", ui);
            underline.Set("swordIcon", Scenes.Make("Sword", underline.transform));
            underline.attackUnderlineImage = Wire.Add<Image>("Underline", underline.transform);
            underline.noAttackUnderlineImage = Wire.Add<Image>("NoAttackUnderline", underline.transform);
            underline.attackActionsUnderlineAlien = Blank("AlienUnderline");
            underline.noAttackActionsUnderlineAlien = Blank("AlienNoAttackUnderline");
            underline.attackActionsUnderlineHuman = Blank("HumanUnderline");
            underline.noAttackActionsUnderlineHuman = Blank("HumanNoAttackUnderline");
        }

        static Sprite Blank(string _name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            sprite.name = _name;
            return sprite;
        }
        #endregion

        #region Level
        /// <summary>The tile prefab's marker sprite, which Tile.MarkTile sets.</summary>
        public static void Tile(GameObject _prefab)
        {
            Wire.Add<SpriteRenderer>("Marking", _prefab.transform).gameObject.AddComponent<TileMarking>();
        }

        public static void Level(Transform _grid)
        {
            Transform room = _grid.GetComponentInChildren<Room>().transform;
            Scenes.Make("GlassFloor", room.Find("Tile 2,1")).AddComponent<ChangeTileMaterial>().material = TileMaterials.Materials.Glass;
            Transform corner = room.Find("Tile 3,0");
            Wire.Add<MeshRenderer>("TEMP_Placeholder", corner);
            corner.gameObject.AddComponent<DisableTileRenderers>();

            GameObject quad = EngineLoop.NewPrefab("BlackoutQuad");
            quad.AddComponent<MeshRenderer>();
            Scenes.Make("BlackoutQuadSpawner", _grid).AddComponent<BlackoutQuadSpawner>().Set("blackoutQuadPrefab", quad);

            // The south wall runs along the room's four tiles; its screen shares the wall's tiles in the fog.
            GameObject wall = Block("SouthWall", _grid, new Vector3(1.5f, 1f, -0.5f), new Vector3(4f, 2f, 0.1f));
            wall.tag = "Fog"; // its renderers take part in the fog
            GameObject screen = Block("WallScreen", wall.transform, new Vector3(1.5f, 1f, -0.45f), new Vector3(0.2f, 0.2f, 0.01f));
            screen.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { name = "ScreenIdle" };
            wall.AddComponent<LargeRenderer>().associatedRends = new List<Renderer> { screen.GetComponent<MeshRenderer>() };
            var swapper = screen.AddComponent<MaterialSwapper>();
            swapper.texturesToSwap.Add(new TextureSwapParams { elementToAlter = 0, newTexture = new Material(Shader.Find("Standard")) { name = "ScreenAlarm" } });
            _grid.Find("CheckpointTrigger").GetComponent<TileReachedTrigger>().onTriggered.AddListener(swapper.SwapMaterials);

            // A terminal on the west wall by tile 0,2: a click on it is the level's to answer.
            GameObject terminal = Scenes.Make("Terminal", _grid);
            terminal.transform.position = new Vector3(-0.4f, 0.5f, 2f);
            terminal.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.6f, 0.6f);
            var interactable = terminal.AddComponent<Interactable>();
            interactable.onClick = new UnityEngine.Events.UnityEvent();
            interactable.onHoverEnter = new UnityEngine.Events.UnityEvent();
            interactable.onHoverExit = new UnityEngine.Events.UnityEvent();
            interactable.onClick.AddListener(() => Console.WriteLine("[interact] Terminal clicked"));
            interactable.onHoverEnter.AddListener(() => Console.WriteLine("[interact] pointing at the Terminal"));
            // Its collider follows its tile's fog, from when the tiles are there (a scene's tiles are baked in; the example's spawn as it starts).
            InitialisationManager.Instance.onEnviroInitialise += () => { if (terminal != null && terminal.GetComponent<DisableHiddenCollider>() == null) terminal.AddComponent<DisableHiddenCollider>(); };

            // A canister by the east wall (beside tile 3,0) that a click pushes.
            GameObject canister = Scenes.Make("Canister", _grid);
            canister.transform.position = new Vector3(TestLevelScene.Width, 0f, 0.5f);
            var pickBox = canister.AddComponent<BoxCollider>();
            pickBox.center = new Vector3(0f, 0.5f, 0f);
            pickBox.size = new Vector3(0.3f, 1f, 0.3f);
            canister.AddComponent<Rigidbody>().isKinematic = false;
            canister.AddComponent<OnMouseDownScript>();

            Entity guard = _grid.Find("Guard").GetComponent<Entity>();
            var rifle = Scenes.Make("Rifle", guard.transform).AddComponent<Weapon>();
            Scenes.Make("RifleModel", rifle.transform).SetActive(false); // shown when equipped
            rifle.Set("weaponName", "Rifle").Set("fleshImpact", SoundScene.Library("rifle_flesh_impact", 0.5f)).Set("armourImpact", SoundScene.Library("rifle_armour_impact", 0.5f));
            var targets = guard.gameObject.AddComponent<AttackTargetTransforms>();
            foreach (float z in new[] { 0.3f, -0.3f })
            {
                GameObject point = Scenes.Make(z > 0f ? "Front" : "Back", guard.transform);
                point.transform.localPosition = new Vector3(0f, 0f, z);
                targets.TargetTransforms.Add(point.transform);
            }
            Transform body = guard.transform.Find("Body");
            if (body != null) guard.Events.onDeath.AddListener(body.gameObject.AddComponent<FallOver>().DoFall);

            Entity lifeform = _grid.Find("Lifeform").GetComponent<Entity>();
            GameObject model = lifeform.GetComponent<EntityAnimationConfig>().ModelPrefab;
            GameObject head = Scenes.Make("Head", model.transform);
            head.transform.localPosition = new Vector3(0f, 1f, 0.2f);
            head.AddComponent<AttachPoint>().Set("pointPosition", AttachPointPosition.Head);
            var drip = Scenes.Make("AcidDrip", _grid);
            drip.AddComponent<ParticleSystem>();
            drip.AddComponent<FollowTargetCustom>().target = _grid.Find("Lifeform2");
            foreach (Game.Abilities.Ability ability in lifeform.GetComponent<EntityAbilities>().StartingAbilities)
            {
                if (ability.DisplayName == "Spit" && ability.GetComponentsInChildren<Game.Abilities.Effects.SpawnEffect>().All(e => e.GetType() != typeof(Game.Abilities.Effects.SpawnEffect) || !((GameObject)e.GetType().GetField("prefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(e)).name.StartsWith("AcidBurst")))
                    AcidBurst(ability);
                foreach (Game.Abilities.Effects.SpawnEffect spawn in ability.GetComponents<Game.Abilities.Effects.SpawnEffect>())
                {
                    GameObject prefab = (GameObject)typeof(Game.Abilities.Effects.SpawnEffect).GetField("prefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(spawn);
                    ThrowGrenade thrower = prefab != null ? prefab.GetComponent<ThrowGrenade>() : null;
                    if (thrower == null) continue;
                    spawn.Set("userAttach", AttachPointPosition.Head); // the glob leaves from the head
                    if (thrower.grenadeObject.GetComponentInChildren<OnParentDestroy>() != null) continue;
                    var trail = Scenes.Make("GlobTrail", thrower.grenadeObject.transform).AddComponent<OnParentDestroy>();
                    trail.parent = thrower.grenadeObject.transform;
                    trail.deParentAtStart = true;
                    trail.destroyAfter = 1f;
                    trail.onParentDestroyed = new UnityEngine.Events.UnityEvent(); // the editor's (persistent) calls; none here
                }
            }
        }

        /// <summary>
        /// The spit's acid burst where it lands: an effect spawned on the picked target whose hit
        /// (EffectSettings, aimed at the spot it is spawned on) coats what stands there with acid
        /// for two seconds (DebuffOnEnemyFromCollision, an AddMaterialOnHit effect).
        /// </summary>
        static void AcidBurst(Game.Abilities.Ability _spit)
        {
            GameObject coat = EngineLoop.NewPrefab("AcidCoat");
            coat.AddComponent<AddMaterialOnHit>().Material = new Material(Shader.Find("Standard")) { name = "Acid" };
            coat.AddComponent<DestroyEffectAfterTime>().timer = 2f;
            GameObject burst = EngineLoop.NewPrefab("AcidBurst");
            var settings = burst.AddComponent<EffectSettings>();
            settings.Target = Scenes.Make("Spot", burst.transform);
            settings.EffectRadius = 0.4f;
            settings.LayerMask = 1 << LayerMask.NameToLayer("Default"); // the units' bodies (and the floor), not their pick boxes
            var debuff = burst.AddComponent<DebuffOnEnemyFromCollision>();
            debuff.EffectSettings = settings;
            debuff.Effect = coat;
            burst.AddComponent<DestroyEffectAfterTime>().timer = 3f;
            _spit.gameObject.AddComponent<Game.Abilities.Effects.SpawnEffect>().Set("prefab", burst)
                .Set("aoeConfig", new AoEConfig(Game.Abilities.TargetType.PickTarget, TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive | TargetConfig.EffectTargetTypes.IsDead, AoEConfig.AoEArea.Circle, 0f, new IntVector2(1, 1), 0f, false, false));
        }

        /// <summary>A blank box: a mesh renderer over a unit cube mesh, at _position with _size.</summary>
        static GameObject Block(string _name, Transform _parent, Vector3 _position, Vector3 _size)
        {
            GameObject go = Scenes.Make(_name, _parent);
            go.transform.position = _position;
            go.transform.localScale = _size;
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
            go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            return go;
        }
        #endregion

        #region Report
        static readonly Dictionary<object, string> last = new Dictionary<object, string>();
        static GameObject pressed; // an unselectable button a click has selected
        static readonly System.Reflection.FieldInfo previewed = typeof(HighlighterController).GetField("isPreviewed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        static readonly Dictionary<object, string> settling = new Dictionary<object, string>();

        static int Deg(float _angle) { return ((int)Mathf.Round(_angle) % 360 + 360) % 360; }

        static string F(float _value) { return _value.ToString("0.0", CultureInfo.InvariantCulture); }

        /// <summary>Prints what the visuals change, as it changes.</summary>
        public static void Report()
        {
            foreach (Billboard board in UnityEngine.Object.FindObjectsOfType<Billboard>())
            {
                Entity unit = board.GetComponentInParent<Entity>();
                SwapSpritesBasedOnEntityFaction icon = board.GetComponentInChildren<SwapSpritesBasedOnEntityFaction>(true);
                DisplayAttackUnderline underline = board.GetComponentInChildren<DisplayAttackUnderline>(true);
                if (unit == null || icon.image.sprite == null) continue; // not started yet
                Vector3 e = board.transform.rotation.eulerAngles;
                Settled(board, e.ToString("F3") + icon.image.sprite.name, "[hud] " + unit.name + "'s canvas faces " + Deg(e.x) + "/" + Deg(e.y) + " (pitch/yaw), icon " + (icon.image.sprite != null ? icon.image.sprite.name : "none")
                    + ", underline " + (underline.attackUnderlineImage.enabled ? underline.attackUnderlineImage.sprite?.name : underline.noAttackUnderlineImage.sprite?.name ?? "none"));
            }
            foreach (Tile tile in UnityEngine.Object.FindObjectsOfType<Tile>())
            {
                ChangeTileMaterial floor = tile.GetComponentInChildren<ChangeTileMaterial>();
                if (floor != null && tile.gridObject != null && tile.tileMaterial == floor.material)
                    Changed(tile, "[tile] " + tile.gridObject.x + "," + tile.gridObject.z + " floor: " + tile.tileMaterial);
                foreach (MeshRenderer temp in tile.GetComponentsInChildren<MeshRenderer>(true))
                    if (temp.name.Contains("TEMP") && tile.gridObject != null)
                        Changed(temp, "[tile] " + tile.gridObject.x + "," + tile.gridObject.z + "'s placeholder " + temp.name + (temp.gameObject.activeSelf ? " shown" : " hidden"));
            }
            Transform quads = Grid.Instance != null ? Grid.Instance.transform.Find("BlackoutQuads") : null;
            if (quads != null)
                Changed(quads, "[fog] blackout quads round the grid: " + string.Join(", ", quads.Cast<Transform>().Select(q => q.name + " at " + F(q.position.x) + "," + F(q.position.z))));
            foreach (MaterialSwapper swapper in UnityEngine.Object.FindObjectsOfType<MaterialSwapper>())
                if (FogOfWarManager.Instance != null && FogOfWarManager.Instance.LargeRenderers != null && FogOfWarManager.Instance.LargeRenderers.Count > 0) // once the fog has taken the renderers
                    Changed(swapper, "[props] " + swapper.name + " shows " + swapper.GetComponent<Renderer>().sharedMaterial.name.Replace(" (Instance)", "")
                        + (FogOfWarManager.Instance.LargeRenderers.TryGetValue(swapper.gameObject, out List<Tile> tiles) ? " (fogged with the wall's " + tiles.Count + " tiles)" : ""));
            foreach (DisableHiddenCollider hidden in UnityEngine.Object.FindObjectsOfType<DisableHiddenCollider>())
                Changed(hidden, "[fog] " + hidden.name + " can " + (hidden.GetComponent<Collider>().enabled ? "" : "not ") + "be clicked");
            foreach (Weapon weapon in UnityEngine.Object.FindObjectsOfType<Weapon>())
            {
                Entity unit = weapon.GetComponentInParent<Entity>();
                bool equipped = unit != null && unit.Unit != null && unit.Unit.CurrentWeapon == weapon;
                Changed(weapon, "[weapon] " + (unit != null ? unit.name : "?") + "'s " + weapon.WeaponName + (equipped ? " equipped (" + weapon.TypeOfWeapon + ")" : " not equipped") + ", model " + (weapon.IsVisible ? "shown" : "hidden"));
            }
            foreach (FallOver fall in UnityEngine.Object.FindObjectsOfType<FallOver>())
                if (Deg(fall.transform.localRotation.eulerAngles.x) != 0 || last.ContainsKey(fall)) // from its fall on
                    Settled(fall, fall.transform.localRotation.eulerAngles.ToString("F3"), "[props] " + fall.GetComponentInParent<Entity>()?.name + "'s " + fall.name + " tilted " + Deg(fall.transform.localRotation.eulerAngles.x) + " degrees");
            foreach (FollowTargetCustom follow in UnityEngine.Object.FindObjectsOfType<FollowTargetCustom>())
                if (follow.target != null)
                    Settled(follow, follow.transform.position.ToString("F3"), "[props] " + follow.name + " at " + F(follow.transform.position.x) + "," + F(follow.transform.position.z));
            foreach (CopyTransform copy in UnityEngine.Object.FindObjectsOfType<CopyTransform>())
                Settled(copy, copy.transform.localPosition.ToString("F3") + copy.transform.localRotation.eulerAngles.ToString("F3"),
                    "[camera] " + copy.name + " copies the main camera: at " + copy.transform.localPosition.ToString("F1") + ", turned " + Deg(copy.transform.localRotation.eulerAngles.x) + "/" + Deg(copy.transform.localRotation.eulerAngles.y));
            foreach (OnParentDestroy trail in UnityEngine.Object.FindObjectsOfType<OnParentDestroy>())
                if (trail.parent == null || trail.transform.parent == null)
                    Changed(trail, "[props] " + trail.name + (trail.parent == null ? ": its glob is gone, the trail goes in " + F(trail.destroyAfter) + " s" : " follows its glob from the level's root"));
            foreach (AddMaterialOnHit coat in UnityEngine.Object.FindObjectsOfType<AddMaterialOnHit>())
                if (coat.transform.parent != null)
                {
                    Entity unit = coat.GetComponentInParent<Entity>();
                    Tile tile = coat.GetComponentInParent<Tile>();
                    Changed(coat, "[props] acid coats " + (unit != null ? unit.name + "'s " : tile != null ? "tile " + tile.gridObject.x + "," + tile.gridObject.z + "'s " : "") + coat.transform.parent.name);
                }
            if (pressed != null && UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != pressed)
            {
                Console.WriteLine("[ui] " + pressed.name + " was selected by the click; it has let the selection go");
                pressed = null;
            }
            HighlighterController[] glows = UnityEngine.Object.FindObjectsOfType<HighlighterController>();
            if (HighlightInteractables.Instance != null && glows.Length > 0)
            {
                var shown = glows.Where(g => (bool)previewed.GetValue(g)).Select(g => g.name).ToArray();
                Changed(previewed, "[highlight] " + (shown.Length > 0 ? "interactables shown: " + string.Join(", ", shown) : "no interactables shown"));
            }
        }

        /// <summary>Prints _line once what it shows (_exact) has stayed the same for a frame: a move or turn is printed where it ends.</summary>
        static void Settled(object _key, string _exact, string _line)
        {
            if (settling.TryGetValue(_key, out string before) && before == _exact && (!last.ContainsKey(_key) || last[_key] != _line)) Changed(_key, _line);
            settling[_key] = _exact;
        }

        static void Changed(object _key, string _line)
        {
            if (last.TryGetValue(_key, out string was) && was == _line) return;
            bool first = was == null;
            last[_key] = _line;
            if (!first || !_line.StartsWith("[highlight] no")) Console.WriteLine(_line);
        }
        #endregion
    }
}
