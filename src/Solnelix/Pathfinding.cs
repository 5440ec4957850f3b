/*
 * Runs best-first searches over PathNodes, with the caller giving the neighbour, allow, cost and
 * heuristic rules as delegates. Without a heuristic the open list is first-in first-out, so the
 * search is breadth-first; with one, the list is sorted again by heuristic value after each
 * expansion. Search state lives on the nodes, and the increasing callHash marks which nodes belong
 * to the current search, so no node has to be reset between calls. Awake registers the most
 * recently awakened instance as the shared Instance, and PathNode gizmos read the draw flags.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Solnelix
{
    public class Pathfinding : MonoBehaviour
    {
        private static Pathfinding instance;
        /// <summary>
        /// Open list; the node at index 0 is expanded next.
        /// </summary>
        private List<PathNode> current;
        private Dictionary<PathNode, float> currentHeuristics = new Dictionary<PathNode, float>();

        /// <summary>
        /// Nodes expanded by the last search, in order; each call reuses and clears it.
        /// </summary>
        private List<PathNode> workingNodes = new List<PathNode>();
        /// <summary>
        /// Incremented on each FindPath call; a node whose callHash equals it has already been
        /// reached in this search.
        /// </summary>
        private long callHash = 0;

        public VoidFunction onBasicGeneration;
        public VoidFunction onDiagonalGeneration;
        public bool drawConnections = false;
        public bool drawAllConnections = false;
        public bool drawPath = false;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Allows a diagonal step only when both L-shaped routes are open: the corner cells at (i,
        /// 0) and (0, j) from _node1 must exist, pass _allow when it is given, and be linked from
        /// _node1 and on to _node2. From (2, 2) to (3, 3), cells (3, 2) and (2, 3) must both
        /// qualify, so no corner can be cut.
        /// </summary>
        public static bool AllowDiagonal(PathNode _node1, PathNode _node2, Predicate<PathNode> _allow)
        {
            if (_node1 != null)
            {
                if (_node2 != null)
                {
                    GridObject node1Grid = _node1.GetComponent<GridObject>();
                    GridObject node2Grid = _node2.GetComponent<GridObject>();
                    if (node1Grid != null)
                    {
                        if (node2Grid != null)
                        {
                            int i = node2Grid.x - node1Grid.x;
                            int j = node2Grid.z - node1Grid.z;
                            PathNode adjX = node1Grid.GetRelativeGridObjectsWithComponent<PathNode>(new IntVector2(i, 0)).First();
                            if (adjX != null)
                            {
                                if (_allow == null || _allow(adjX))
                                {
                                    if (_node1.IsConnected(adjX) && adjX.IsConnected(_node2))
                                    {
                                        adjX = node1Grid.GetRelativeGridObjectsWithComponent<PathNode>(new IntVector2(0, j)).First();
                                        if (adjX != null)
                                        {
                                            if (_allow == null || _allow(adjX))
                                            {
                                                if (_node1.IsConnected(adjX) && adjX.IsConnected(_node2))
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the node list from _start to _end with both ends included, or null when _start
        /// is null or _end is never reached.
        /// </summary>
        public List<PathNode> FindPath(PathNode _start, PathNode _end, Pathfinding.SurroundingFunction _surrounding,
            Pathfinding.AllowFunction _allow, Pathfinding.CostFunction _cost, Pathfinding.HeuristicFunction _heuristic = null)
        {
            if (_start != null)
            {
                PathfindingState state = PathfindingState.Running;

                callHash++;
                workingNodes.Clear();
                current = new List<PathNode>();
                currentHeuristics = new Dictionary<PathNode, float>();
                // The start is stamped first, so no neighbour can loop back to it.
                _start.callHash = callHash;
                _start.cameFrom = null;
                _start.distance = 0;
                current.Add(_start);

                while (state == PathfindingState.Running)
                {
                    if (current.Count == 0)
                    {
                        state = PathfindingState.Fail;
                        break;
                    }

                    PathNode currentNode = current[0];
                    current.RemoveAt(0);
                    workingNodes.Add(currentNode);
                    if (currentNode == _end)
                    {
                        state = PathfindingState.Success;
                        break;
                    }
                    HashSet<PathNode> surrounding = _surrounding(currentNode);
                    foreach (PathNode neighbor in surrounding)
                    {
                        if (neighbor == null)
                        {
                            continue;
                        }
                        // A node is closed once it is first accepted, not when it is expanded, so
                        // a later, cheaper route to it is ignored; the first discovery fixes its
                        // cameFrom and distance.
                        if (neighbor.callHash == callHash)
                        {
                            continue;
                        }
                        // These values are written before _allow runs, so _allow sees the step's
                        // tentative diagonals and distance; a rejected neighbour keeps them but is
                        // not stamped and can still be reached from another node.
                        neighbor.cameFrom = null;
                        if (IsDiagonal(neighbor, currentNode))
                        {
                            neighbor.diagonals = currentNode.diagonals + 1;
                        }
                        else
                        {
                            neighbor.diagonals = currentNode.diagonals;
                        }
                        int additionalCost = _cost(currentNode, neighbor);
                        neighbor.distance = currentNode.distance + additionalCost;

                        if (_allow(currentNode, neighbor))
                        {
                            neighbor.callHash = callHash;
                            neighbor.cameFrom = currentNode;
                            if (_heuristic == null)
                            {
                                current.Add(neighbor);
                            }
                            else
                            {
                                // The heuristic reads the distance just updated, which
                                // DefaultHeuristic adds to the straight-line distance.
                                float newHeuristic = _heuristic(neighbor, _end);
                                float prevHeuristic = 0;
                                if (currentHeuristics != null)
                                {
                                    if (currentHeuristics.ContainsKey(neighbor))
                                    {
                                        prevHeuristic = currentHeuristics[neighbor];
                                        if (newHeuristic < prevHeuristic)
                                        {
                                            currentHeuristics[neighbor] = newHeuristic;
                                        }
                                    }
                                    else
                                    {
                                        currentHeuristics.Add(neighbor, newHeuristic);
                                    }
                                    current.Add(neighbor);
                                }
                            }
                        }
                    }
                    // List.Sort is not stable, so nodes with equal heuristic values may be
                    // expanded in any order.
                    if (_heuristic != null)
                    {
                        current.Sort(HeuristicSorter);
                    }
                }
                if (state == PathfindingState.Success)
                {
                    // Walks cameFrom back from _end and reverses; for start A and end C reached
                    // through B this gives [A, B, C], and [A] when _start is _end.
                    List<PathNode> path = new List<PathNode>();
                    PathNode pathCurrent = _end;
                    while (pathCurrent != _start)
                    {
                        path.Add(pathCurrent);
                        pathCurrent = pathCurrent.cameFrom;
                    }
                    path.Add(pathCurrent);
                    path.Reverse();
                    return path;
                }
            }
            return null;
        }
        /// <summary>
        /// Sorts ascending by stored heuristic, so the most promising node comes first; both nodes
        /// must already have an entry.
        /// </summary>
        public int HeuristicSorter(PathNode x, PathNode y)
        {
            if (currentHeuristics != null)
            {
                if (currentHeuristics[x] < currentHeuristics[y])
                {
                    return -1;
                }
                else if (currentHeuristics[y] < currentHeuristics[x])
                {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the live list, which the next search clears.
        /// </summary>
        public List<PathNode> GetExpandedNodes()
        {
            return workingNodes;
        }

        /// <summary>
        /// Defaults for FindPath: every step is allowed and every step costs 1.
        /// </summary>
        public static bool DefaultAllow(PathNode _node1, PathNode _node2)
        {
            return true;
        }
        public static int DefaultCost(PathNode _node1, PathNode _node2)
        {
            return 1;
        }
        /// <summary>
        /// A diagonal step costs 2 when the path so far has an even number of diagonals and 1
        /// otherwise, averaging 1.5; three diagonals in a row cost 2 + 1 + 2 = 5, while straight
        /// steps always cost 1. _node1 is the node being expanded, whose diagonals count does not
        /// include this step.
        /// </summary>
        public static int DefaultDiagonalCost(PathNode _node1, PathNode _node2)
        {
            IntVector2 position = _node1.gridObject.position - _node2.gridObject.position;
            int cost = 1;
            if (IsDiagonal(position.x, position.y) && _node1.diagonals % 2 == 0)
            {
                cost++;
            }
            return cost;
        }
        /// <summary>
        /// Distance travelled so far plus the straight-line world distance to _end; with a null
        /// _end only the distance counts.
        /// </summary>
        public static float DefaultHeuristic(PathNode _node2, PathNode _end)
        {
            float heuristic = 0;
            if (_end != null)
            {
                heuristic = Vector3.Distance(_node2.transform.position, _end.transform.position);
            }
            return _node2.distance + heuristic;
        }
        /// <summary>
        /// Orders by distance travelled alone, ignoring the goal.
        /// </summary>
        public static float DefaultDistanceHeuristic(PathNode _node2, PathNode _end)
        {
            return _node2.distance;
        }

        /// <summary>
        /// True when both offsets are nonzero, whatever their size.
        /// </summary>
        public static bool IsDiagonal(int _i, int _j)
        {
            if (_i == 0)
            {
                return false;
            }
            if (_j == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// True for equal absolute offsets other than zero, so (2, 2) also counts; the int overload
        /// accepts (1, 2) as well.
        /// </summary>
        public static bool IsDiagonal(PathNode _node1, PathNode _node2)
        {
            if (_node1 == null || _node2 == null)
            {
                return false;
            }

            IntVector2 diff = _node2.gridObject.position - _node1.gridObject.position;

            if (diff.x == 0 && diff.y == 0)
            {
                return false;
            }

            if (Mathf.Abs(diff.x) == Mathf.Abs(diff.y))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delegates FindPath uses for neighbours, step permission, step cost and open-list
        /// priority.
        /// </summary>
        public delegate HashSet<PathNode> SurroundingFunction(PathNode _node1);
        public delegate bool AllowFunction(PathNode _node1, PathNode _node2);
        public delegate int CostFunction(PathNode _node1, PathNode _node2);
        public delegate float HeuristicFunction(PathNode _node2, PathNode _end);

        public delegate void VoidFunction();

        private enum PathfindingState
        {
            Running,
            Success,
            Fail
        }

        public static Pathfinding Instance
        {
            get
            {
                return instance;
            }
        }
    }
}
