/*
 * Draws and updates the on-map UI for a vent: path pieces from its hiding spot to each connected
 * spot, AP-cost labels on those spots, a hover glow and animated flow on the path materials.
 * GeneratePathUI builds the paths once through CreatePathUI and stores them on each
 * VentConnection, and after that DisplayUI and HideUI only toggle them. A hover change on one vent
 * is pushed through AdjustPathHeight to each selected connected vent, which re-lays its pieces.
 * Each frame, Update on a selected vent reads every connected VentUI's IsHovered to recolour and
 * speed up that connection's flow. Awake must run before the other methods, because nearly all of
 * them read the cached Vent, HidingSpot and highlighter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solnelix;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game {
    public class VentUI : MonoBehaviour {
        /// <summary>
        /// Height in world units added above a path node when pieces are placed or re-laid.
        /// </summary>
        [SerializeField] private float uiHeight = 2.0f;

        [Header("UI Items")] [SerializeField] private Canvas apCostCanvas = null;
        [SerializeField] private TextMeshProUGUI costText = null;
        [SerializeField] private TextMeshProUGUI apValueText = null;
        [SerializeField] private TextMeshProUGUI apText = null;
        [SerializeField] private TextMeshProUGUI emptyText = null;

        [SerializeField] private Image glowImage = null;

        [Header("Path Prefabs")] [SerializeField] private GameObject straightPrefab = null;
        [SerializeField] private GameObject cornerLeftPrefab = null;
        [SerializeField] private GameObject cornerRightPrefab = null;

        private Vent vent;
        private HidingSpot hidingSpot;
        private bool isHovered;

        /// <summary>
        /// Largest per-connection lift used so far, which AdjustHeight uses to raise a hovered path
        /// above all the others.
        /// </summary>
        private Vector3 highestOffset = Vector3.zero;

        /// <summary>
        /// One block is shared by all path renderers, and each renderer's own block is read into it
        /// before it is changed.
        /// </summary>
        private MaterialPropertyBlock mpb;
        private HighlighterController hc;
        private float flowTime;
        private float flowSpeedMod;

        private static readonly Color defaultBackgroundColour = new Color32(45, 45, 45, 255);
        private static readonly Color hoverBackgroundColour = new Color32(64, 7, 7, 255);
        private static readonly Color defaultFlowColour = new Color32(146, 146, 146, 255);
        private static readonly Color hoverFlowColour = new Color32(255, 0, 0, 255);
        private static readonly float defaultSpeed = 2.0f;
        private static readonly float hoverSpeed = 3.3f;

        public bool IsHovered {
            get { return isHovered; }
        }

        private void Awake() {
            vent = GetComponent<Vent>();
            hidingSpot = GetComponent<HidingSpot>();
            mpb = new MaterialPropertyBlock();
            hc = GetComponent<HighlighterController>();
        }

        public void InitUI() {
            DisableGlow();
            ClearUIAPCost();
            ClearUIPath();
        }

        public void DisplayUI() {
            if (!enabled) {
                return;
            }

            // The UI shows when the spot is empty, or when it is occupied and either the
            // occupier's UI or this vent is selected.
            if (hidingSpot.Occupier && (hidingSpot.Occupier.UI.IsCurrentlySelected || vent.IsSelected)
                || !hidingSpot.Occupier) {
                GeneratePathUI();
                DisplayAPCosts();
            }
        }

        public void HideUI() {
            if (!enabled) {
                return;
            }
            ClearUIPath();
            ClearUIAPCost();
        }


        public void HoverEnterUI() {
            // The flag is set before heights are recalculated, because the connected vents'
            // AdjustHeight reads this vent's IsHovered.
            isHovered = true;
            AdjustPathHeight();
            EnableGlow();
        }

        public void HoverExitUI() {
            // The flag is cleared first for the same reason, so the raised path drops back to its
            // own height.
            isHovered = false;
            DisableGlow();
            AdjustPathHeight();
        }

        private void AdjustPathHeight() {
            if (vent.Connections == null) {
                return;
            }

            foreach (var connection in vent.Connections) {
                // Only a selected connected vent shows paths, so only that vent re-lays its
                // pieces.
                if (!connection.OtherVent.IsSelected || connection.OtherVent.Connections == null) {
                    continue;
                }

                connection.OtherVent.VentUI.AdjustHeight();
            }
        }

        public void AdjustHeight() {
            if (!vent.IsSelected || vent.Connections == null) {
                return;
            }

            foreach (var connection in vent.Connections) {
                // Take uiHeight 2 and separations 0, 0.001 and 0.002. Then highestOffset is 0.002,
                // so the path to the hovered vent goes to 2.003 and the others stay at 2.0 and
                // 2.001.
                float height = !connection.OtherVent.VentUI.IsHovered
                    ? connection.separation.y
                    : highestOffset.y + 0.001f;
                height += uiHeight;

                foreach (var element in connection.pathUIElements) {
                    // X and Z are rounded to whole units, and only the height changes.
                    element.transform.position = new Vector3(Mathf.Round(element.transform.position.x), height,
                        Mathf.Round(element.transform.position.z));
                }
            }
        }

        private void Update() {
            if (!vent.IsSelected || vent.Connections == null) {
                return;
            }

            foreach (VentConnection connection in vent.Connections) {
                // The speed is reset for each connection, so a hovered connection does not speed
                // up the next one.
                flowSpeedMod = defaultSpeed;

                for (int i = 0; i < connection.pathRenderers.Count; i++) {
                    var mr = connection.pathRenderers[i];
                    mr.GetPropertyBlock(mpb);
                    // Colours change only when the other vent is hovered and is also a valid
                    // target, but the speed below changes on hover alone.
                    bool connectionIsHovered = vent.IsValidTransferTarget(connection.OtherVent) &&
                                               connection.OtherVent.VentUI.IsHovered;
                    mpb.SetColor("_BackgroundColour", !connectionIsHovered ? defaultBackgroundColour : hoverBackgroundColour);
                    mpb.SetColor("_FlowColour", !connectionIsHovered ? defaultFlowColour : hoverFlowColour);

                    if (connection.OtherVent.VentUI.IsHovered) {
                        flowSpeedMod = hoverSpeed;
                    }

                    mpb.SetFloat("_FlowTime", connection.pathFlowTime);
                    mr.SetPropertyBlock(mpb);
                }

                // Time advances after every renderer has its value, so all pieces of one
                // connection stay in step. For example, at deltaTime 0.02 a hovered connection
                // moves 0.066 and the others move 0.04.
                connection.pathFlowTime += Time.deltaTime * flowSpeedMod;
            }
        }

        private void EnableGlow() {
            if (vent != null) {
                foreach (var _connection in vent.Connections) {
                    // The vent glows if any selected connected vent can transfer into it, and the
                    // first match ends the search.
                    if (_connection.OtherVent.IsValidTransferTarget(vent) && _connection.OtherVent.IsSelected) {
                        hc.allowHighlightInShroud = true;
                        hc.GlowOn();
                        glowImage.enabled = true;
                        break;
                    }
                }
            }
        }

        private void DisableGlow() {
            hc.allowHighlightInShroud = false;
            hc.GlowOff();
            glowImage.enabled = false;
        }

        public void GeneratePathUI() {
            // Once any connection has pieces, all connections are just reactivated and no pieces
            // are rebuilt.
            if (vent.Connections.Exists(x => x.pathUIElements.Count > 0)) {
                foreach (var connection in vent.Connections) {
                    connection.pathUIElements.ForEach(x => x.SetActive(true));
                }
                return;
            }

            List<PathNode> previousNodes = new List<PathNode>();
            // Takes the nodes used by the first connected vent that has built paths, and the
            // filter below keeps this vent's paths on those nodes.
            foreach (var connection in vent.Connections) {
                if (connection.OtherVent != null && connection.OtherVent.allConnectionNodes.Count > 0) {
                    previousNodes.AddRange(connection.OtherVent.allConnectionNodes);
                    break;
                }
            }

            // This neighbour filter refuses diagonal steps, tiles that hold a Vent and, when
            // previousNodes is not empty, any node outside it.
            Pathfinding.AllowFunction allowUp = delegate(PathNode _node, PathNode _node2) {
                IntVector2 dir = _node2.gridObject.position - _node.gridObject.position;
                if (Pathfinding.IsDiagonal(dir.x, dir.y))
                    return false;

                if (Solnelix.Grid.Instance.GetGridObjectsWithComponent<Vent>(_node2.gridObject.position).Count > 0) {
                    return false;
                }

                if (previousNodes.Count > 0 && !previousNodes.Contains(_node2)) {
                    return false;
                }
                
                return true;
            };

            // A step costs 1 plus the truncated X distance, so a step whose X changes by 1.0 costs
            // 2 and a step with the same X costs 1.
            Pathfinding.CostFunction costFunc = (n1, n2) => 1 + (int) Mathf.Abs(n1.transform.position.x - n2.transform.position.x);

            // Connection i is lifted by i times 0.001, so paths of different connections never
            // share exactly the same height.
            Vector3 upOffsetPerConnection = Vector3.up * 0.001f;

            for (int i = 0; i < vent.Connections.Count; i++) {
                VentConnection connect = vent.Connections[i];

                if (connect == null || connect.otherHidingSpot == null || connect.otherHidingSpot.InternalTile == null)
                    continue;

                //Skip existing connections.
                if (connect.pathUIElements.Count > 0) {
                    continue;
                }

                PathNode start = hidingSpot.InternalTile.Node;
                PathNode end = connect.otherHidingSpot.InternalTile.Node;
                List<PathNode> path = Pathfinding.Instance.FindPath(start, end, (x) => x.allConnections, allowUp,
                    costFunc, Pathfinding.DefaultHeuristic);
                // The end node is added to the returned path before pieces are laid.
                path.Add(end);
                CreatePathUI(connect, path, upOffsetPerConnection * i);
            }
        }

        public void CreatePathUI(VentConnection _connection, List<PathNode> _nodes, Vector3 _upOffset) {
            // Pieces go at nodes 1 to Count-3, so the first node and the last two get none. With 6
            // nodes, pieces sit at indices 1, 2 and 3, and a path of fewer than 4 nodes lays
            // nothing.
            for (int i = 1; i < _nodes.Count - 2; i++) {
                Vector3 posA = _nodes[i - 1].transform.position;
                Vector3 posB = _nodes[i    ].transform.position;
                Vector3 posC = _nodes[i + 1].transform.position;
                Vector3 dirA = (posB - posA).normalized;
                Vector3 dirB = (posC - posB).normalized;
                GameObject uiObj = straightPrefab;
                // A node counts as a corner when the incoming and outgoing directions differ by 80
                // to 100 degrees, both ends included.
                if (Within(Vector3.Angle(dirA, dirB), 90.0f, 10.0f)) {
                    Vector3 cross = Vector3.Cross(dirA, dirB);
                    // Heading along +Z and then turning to -X gives a cross product with y = -1,
                    // so a negative y means a left turn.
                    if (cross.y < 0) {
                        uiObj = cornerLeftPrefab;
                    } else {
                        uiObj = cornerRightPrefab;
                    }
                }

                // Each piece is parented here, raised by uiHeight plus the connection's lift, and
                // faces the incoming direction.
                GameObject obj = Instantiate(uiObj, posB + Vector3.up * uiHeight + _upOffset,
                    Quaternion.LookRotation(dirA, Vector3.up), transform);
                _connection.pathNodes = new List<PathNode>(_nodes);
                _connection.pathUIElements.Add(obj);
                _connection.pathRenderers.Add(obj.GetComponentInChildren<MeshRenderer>());
                _connection.separation = _upOffset;
            }

            highestOffset.y = _upOffset.y > highestOffset.y ? _upOffset.y : highestOffset.y;

            // When a connected vent later builds its own paths, these nodes become its
            // previousNodes.
            this.vent.allConnectionNodes.AddRange(_nodes);
        }

        private bool Within(float _a, float _b, float _tolerance) {
            return Mathf.Abs(_a - _b) <= _tolerance;
        }

        private void ClearUIPath() {
            foreach (var connection in vent.Connections) {
                // Pieces are only deactivated, so GeneratePathUI can reactivate them without
                // building them again.
                connection.pathUIElements.ForEach(x => x.SetActive(false));
            }
        }

        private void ClearUIAPCost() {
            foreach (var connection in vent.Connections) {
                var otherUI = connection.otherHidingSpot.GetComponent<VentUI>();
                if (otherUI == null) {
                    continue;
                }

                otherUI.HideAPCost();
            }
        }

        private void DisplayAPCosts() {
            ClearUIAPCost();
            foreach (var connection in vent.Connections) {
                var otherUI = connection.otherHidingSpot.GetComponent<VentUI>();
                if (otherUI == null) {
                    continue;
                }

                // Cost figures show only on other vents while this vent is selected, and otherwise
                // the label shows the empty text.
                otherUI.DisplayUnoccupiedText(otherUI != this && vent.IsSelected);
            }
        }

        public void DisplayUnoccupiedText(bool _displayAP) {
            // The canvas shows only on an unoccupied spot, and the cost texts and the empty text
            // never show together.
            apCostCanvas.gameObject.SetActive(!hidingSpot.Occupier);
            apValueText.gameObject.SetActive(_displayAP);
            apValueText.text = Vent.CalculateVentAPCost().ToString();
            apText.gameObject.SetActive(_displayAP);
            costText.gameObject.SetActive(_displayAP);
            emptyText.gameObject.SetActive(!_displayAP);
        }

        public void HideAPCost() {
            apCostCanvas.gameObject.SetActive(false);
        }

        public void RevealConnections() {
            if (vent.Connections == null) {
                return;
            }

            var hsfow = hidingSpot.ExternalTile.TileFOW;
            // This spot's external tile is revealed while the spot is being entered, exited or
            // occupied, if that tile is still blackout or shroud.
            if (hidingSpot.IsExiting || hidingSpot.IsEntering || hidingSpot.Occupier != null) {
                if (hsfow.FOWState == TileVisibilityState.Blackout || hsfow.FOWState == TileVisibilityState.Shroud) {
                    hsfow.RevealTile();
                }
            }

            if (hidingSpot.Occupier != null) { //Only if i'm occupied
                // The connected spots' internal and external tiles are only raised to shroud, and
                // tiles in any other state are left as they are.
                for (int i = 0; i < vent.Connections.Count; i++) {
                    //internal tile

                    var fow = vent.Connections[i].otherHidingSpot.InternalTile.TileFOW;
                    TestTileFog(fow);

                    //external tile
                    fow = vent.Connections[i].otherHidingSpot.ExternalTile.TileFOW;
                    TestTileFog(fow);
                }
            }
        }

        private void TestTileFog(TileFogOfWar _fow) {
            if (_fow.FOWState == TileVisibilityState.Blackout || _fow.FOWState == TileVisibilityState.Shroud) {
                _fow.ShroudTile(true);
            }
        }
    }
}
