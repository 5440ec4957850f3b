/*
 * Cuts or restores the movement and vision links around the cell it stands on, so passage or sight
 * through that cell can be blocked. Each pass finds the PathNode at its world position and applies
 * the current blockMovement and blockVision flags to that node's links with every cell in the
 * surrounding 3 by 3 square. With blockDiagonals it also applies them to the links between
 * neighbouring orthogonal cells. Passes run on enable, on disable and from each setter, and a pass
 * while disabled or inactive restores links instead of cutting them.
 */
using AdvancedInspector;
using UnityEngine;

namespace Solnelix
{
    [AdvancedInspector(false, false)]
    public class PathRemoveConnections : MonoBehaviour, IPreview
    {
        [Inspect]
        public bool blockMovement = false;
        [Inspect]
        public bool blockVision = false;
        [Inspect]
        public bool showPreview = false;
        [Inspect]
        public bool blockDiagonals = true;
        [Inspect]
        public bool recalulateThroughWalls = false;
        private bool prevBlockMove = false;
        private bool prevBlockVision = false;
        private bool prevBlockDiagonals = false;
        private bool regen = false;
        /// <summary>
        /// When disabled, enabled or activeInHierarchy is false, so every link is added back and the block is
        /// undone.
        /// </summary>
        void OnEnable()
        {
            OnPathGenBlockPhase();
        }
        void OnDisable()
        {
            OnPathGenBlockPhase();
        }
        /// <summary>
        /// The 3 by 3 loop includes the centre offset (0, 0), which pairs the node with itself.
        /// </summary>
        void OnPathGenBlockPhase()
        {
            Grid grid = GetComponentInParent<Grid>();
            if (grid != null)
            {
                PathNode pathNode = grid.GetGridObjectsWithComponent<PathNode>(grid.WorldToGridSpace(transform.position)).First();
                if (pathNode != null)
                {
                    GridObject gridO = pathNode.gridObject;
                    for (int _i = -1; _i <= 1; _i++)
                    {
                        for (int _j = -1; _j <= 1; _j++)
                        {
                            PathNode surround = gridO.GetRelativeGridObjectsWithComponent<PathNode>(new IntVector2(_i, _j)).First();
                            AlterConnection(pathNode, surround);
                        }
                    }
                    // Pairs left-up, up-right, right-down and down-left: the diagonal steps that
                    // cut the corner past this cell.
                    if (blockDiagonals)
                    {
                        PathNode diaLeft = gridO.GetRelativeGridObjectsWithComponent<PathNode>(new IntVector2(-1, 0)).First();
                        PathNode diaUp = gridO.GetRelativeGridObjectsWithComponent<PathNode>(new IntVector2(0, 1)).First();
                        PathNode diaRight = gridO.GetRelativeGridObjectsWithComponent<PathNode>(new IntVector2(1, 0)).First();
                        PathNode diaDown = gridO.GetRelativeGridObjectsWithComponent<PathNode>(new IntVector2(0, -1)).First();
                        AlterConnection(diaLeft, diaUp);
                        AlterConnection(diaUp, diaRight);
                        AlterConnection(diaRight, diaDown);
                        AlterConnection(diaDown, diaLeft);
                    }
                }
            }
        }

        /// <summary>
        /// Changes links in both directions at once. Pairs where either node has no Room above its
        /// parent are left unchanged, and so are pairs in different Rooms unless
        /// recalulateThroughWalls is set. Movement and vision are decided separately: a flag that
        /// is off restores its link, so clearing blockVision while blockMovement stays on restores
        /// only the vision links.
        /// </summary>
        public void AlterConnection(PathNode _node1, PathNode _node2)
        {
            if (_node1 != null)
            {
                if (_node2 != null)
                {
                    // The search starts at the parent, so a Room on the node's own object is not
                    // found.
                    Room room1 = _node1.transform.parent.GetComponentInParent<Room>();
                    Room room2 = _node2.transform.parent.GetComponentInParent<Room>();
                    if (room1 != null && room2 != null)
                    {
                        if (room1 == room2 || recalulateThroughWalls)
                        {
                            if (blockMovement && enabled && gameObject.activeInHierarchy)
                            {
                                _node2.RemoveMoveConnection(_node1);
                                _node1.RemoveMoveConnection(_node2);
                            }
                            else
                            {
                                _node2.AddMoveConnection(_node1);
                                _node1.AddMoveConnection(_node2);
                            }

                            if (blockVision && enabled && gameObject.activeInHierarchy)
                            {
                                _node2.RemoveVisionConnection(_node1);
                                _node1.RemoveVisionConnection(_node2);
                            }
                            else
                            {
                                _node2.AddVisionConnection(_node1);
                                _node1.AddVisionConnection(_node2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a box 2 units high over the cell: a full-cell red one for blocked movement and a
        /// slightly smaller yellow one for blocked vision, so both show when both flags are set.
        /// </summary>
        public void OnPreview(Transform _trans)
        {
            if (showPreview)
            {
                Gizmos.matrix = Matrix4x4.identity;
                float height = 2;
                if (blockMovement)
                {
                    Gizmos.color = Color.red;
                    Gizmos.DrawWireCube(_trans.position + Vector3.up * height / 2, Vector3.left + Vector3.forward + Vector3.up * height);
                }
                if (blockVision)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawWireCube(_trans.position + Vector3.up * height / 2, Vector3.left * .9f + Vector3.forward * .9f + Vector3.up * height);
                }
            }
        }
        /// <summary>
        /// Each setter changes one flag and runs the pass again right away.
        /// </summary>
        public void SetBlockMoveTrue()
        {
            blockMovement = true;
            OnPathGenBlockPhase();
        }
        public void SetBlockMoveFalse()
        {
            blockMovement = false;
            OnPathGenBlockPhase();
        }
        public void SetBlockVisionTrue()
        {
            blockVision = true;
            OnPathGenBlockPhase();
        }
        public void SetBlockVisionFalse()
        {
            blockVision = false;
            OnPathGenBlockPhase();
        }
        public void SetBlockDiagonalsTrue()
        {
            blockDiagonals = true;
            OnPathGenBlockPhase();
        }
        /// <summary>
        /// Turning diagonal blocking off takes two passes. The first runs with both blocks off and
        /// restores every link, the diagonal pairs included. The second applies the kept flags
        /// without the diagonal step, so those corner links stay restored; a single pass would
        /// leave the diagonal pairs cut.
        /// </summary>
        public void SetBlockDiagonalsFalse()
        {
            bool keepMove = blockMovement;
            bool keepVision = blockVision;
            blockMovement = false;
            blockVision = false;
            OnPathGenBlockPhase();
            blockMovement = keepMove;
            blockVision = keepVision;
            blockDiagonals = false;
            OnPathGenBlockPhase();
        }
    }
}
