/*
 * Ties a scene object to one cell of the grid. The cell coordinates x and z are read from the
 * world position through the Grid's conversions. Writing them moves the object to that cell and
 * registers it again in the grid's lookup, so cell queries find it at the new cell. Start does the
 * first registration. Every Get... query adds an offset to the object's current cell and hands
 * that cell to the grid, which does the search; the in-front variants work out the offset from the
 * facing direction. The position and rotation properties hold the values a save records.
 */
using AdvancedInspector;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Solnelix
{
    [SelectionBase]
    [AdvancedInspector(false, false)]
    public class GridObject : MonoBehaviour
    {
        [Inspect()]
        public bool saveGridObject;
        /// <summary>
        /// On read, gives the cell column from world x, or 0 when no grid is found. On write, moves
        /// the object to the centre of cell (value, current z), keeps its height, then registers it
        /// again.
        /// </summary>
        [Inspect()]
        public int x
        {
            get
            {
                if (grid != null)
                {
                    return grid.WorldXToGridSpaceX(transform.position.x);
                }
                return 0;
            }
            set
            {
                if (grid != null)
                {
                    Vector3 _newPos = grid.GetPositionFromGridSpace(new IntVector2(value, z));
                    _newPos.y = transform.position.y;
                    transform.position = _newPos;
                    UpdateGridKey();
                }
            }
        }
        /// <summary>
        /// Works like x but for the row; the current x is read back from the transform, so setting
        /// z never moves the column.
        /// </summary>
        [Inspect()]
        public int z
        {
            get
            {
                if (grid != null)
                {
                    return grid.WorldZToGridSpaceZ(transform.position.z);
                }
                return 0;
            }
            set
            {
                if (grid != null)
                {
                    Vector3 _newPos = grid.GetPositionFromGridSpace(new IntVector2(x, value));
                    _newPos.y = transform.position.y;
                    transform.position = _newPos;
                    UpdateGridKey();
                }
            }
        }

        /// <summary>
        /// Edits localPos instead of the cell taken from world space, then applies it as the local
        /// position through UpdateTransform; writes are dropped when no grid is found.
        /// </summary>
        [Inspect(InspectorLevel.Advanced)]
        public int xLocal
        {
            get
            {
                return localPos.x;
            }
            set
            {
                if (grid != null)
                {
                    localPos.x = value;
                    UpdateTransform();
                }
            }
        }
        [Inspect(InspectorLevel.Advanced)]
        public int zLocal
        {
            get
            {
                return localPos.y;
            }
            set
            {
                if (grid != null)
                {
                    localPos.y = value;
                    UpdateTransform();
                }
            }
        }

        /// <summary>
        /// Cell offset used by UpdateTransform and filled by SetFromPosition; its y component holds
        /// the grid z, as zLocal shows.
        /// </summary>
        public IntVector2 localPos;
        private IntVector2 gridKey;

        /// <summary>
        /// Setting assigns x and then z, and z's setter reads x back from the transform, so both
        /// parts land: (3, 5) first moves to (3, old z), then to (3, 5), and registers twice.
        /// </summary>
        [GameSave()]
        public IntVector2 position
        {
            get
            {
                return new IntVector2(x, z);
            }
            set
            {
                x = value.x; z = value.y;
            }
        }
        [GameSave()]
        public Vector3 rotation
        {
            get
            {
                return transform.rotation.eulerAngles;
            }
            set
            {
                transform.rotation = Quaternion.Euler(value);
            }
        }

        /// <summary>
        /// Objects the grid reports at this object's own cell (offset zero); null when no grid is
        /// found.
        /// </summary>
        [ReadOnly, Expandable(false)]
        [Spacing(3, 0)]
        public List<GridObject> Occupants
        {
            get
            {
                return GetRelativeGridObjects<GridObject>(IntVector2.zero);
            }
        }

        /// <summary>
        /// Registers at the starting cell; grid must resolve by now, since its result is used
        /// without a null check.
        /// </summary>
        void Start()
        {
            grid.AddGridObjectToDict(this, position);
        }

        /// <summary>
        /// Static, so the first Grid resolved is shared by every GridObject; once it is set, later
        /// objects never fall back to their own parent Grid.
        /// </summary>
        private static Grid gridCache;

        /// <summary>
        /// Prefers the Grid singleton and falls back to the nearest Grid among the parents.
        /// </summary>
        public Grid grid
        {
            get
            {
                if (gridCache == null)
                {
                    gridCache = Grid.Instance;
                }
                if (gridCache == null)
                {
                    gridCache = GetComponentInParent<Grid>();
                }
                return gridCache;
            }
        }
        /// <summary>
        /// The offset is added to the current cell, so (0, 1) is the neighbour one row up; returns
        /// null without a grid.
        /// </summary>
        public List<GridObject> GetRelativeGridObjects<T>(IntVector2 _relative, Predicate<T> _match = null)
        {
            if (grid == null)
            {
                return null;
            }
            return grid.GetGridObjects<T>(position + _relative, _match);
        }
        /// <summary>
        /// These helpers go straight to Grid.Instance instead of the cached grid, so they need the
        /// singleton to exist.
        /// </summary>
        public T GetRelativeGridObjectWithComponentInParent<T>(IntVector2 _relative, Predicate<T> _match = null) where T : Component
        {
            return Grid.Instance.GetGridObjectWithComponentInParent<T>(position + _relative, _match);
        }
        public List<T> GetRelativeGridObjectsWithComponentInParent<T>(IntVector2 _relative, Predicate<T> _match = null) where T : Component
        {
            return Grid.Instance.GetGridObjectsWithComponentInParent<T>(new IntVector2(x, z) + _relative, _match);
        }
        public T GetRelativeGridObjectWithComponent<T>(IntVector2 _relative, Predicate<T> _match = null) where T : Component
        {
            return Grid.Instance.GetGridObjectWithComponent<T>(position + _relative, _match);
        }
        public List<T> GetRelativeGridObjectsWithComponent<T>(IntVector2 _relative, Predicate<T> _match = null) where T : Component
        {
            return Grid.Instance.GetGridObjectsWithComponent<T>(new IntVector2(x, z) + _relative, _match);
        }
        /// <summary>
        /// Rounds each facing component to -1, 0 or 1 before scaling by the grid's IV2Scale, so
        /// facing (0.71, 0, 0.71) gives (1, 1) and facing (0.38, 0, 0.92) gives (0, 1). The offset
        /// is then multiplied by _range, so range 2 looks at the single cell two steps ahead, not
        /// along the whole line.
        /// </summary>
        public T GetGridObjectWithComponentInFront<T>(int _range) where T : Component
        {
            if (grid == null)
            {
                return default(T);
            }
            IntVector2 fowardComp;
            Vector3 dir = transform.forward;
            fowardComp = IntVector2.Scale(new IntVector2(Mathf.RoundToInt(dir.x), Mathf.RoundToInt(transform.forward.z)), grid.IV2Scale);
            return grid.GetGridObjectWithComponent<T>(position + fowardComp * _range);
        }
        public List<T> GetGridObjectsWithComponentInFront<T>(int _range) where T : Component
        {
            if (grid == null)
            {
                return null;
            }
            IntVector2 fowardComp;
            Vector3 dir = transform.forward;
            fowardComp = IntVector2.Scale(new IntVector2(Mathf.RoundToInt(dir.x), Mathf.RoundToInt(transform.forward.z)), grid.IV2Scale);
            return grid.GetGridObjectsWithComponent<T>(position + fowardComp * _range);
        }
        public List<T> GetGridObjectsWithComponentInParentInFront<T>(int _range) where T : Component
        {
            if (grid == null)
            {
                return null;
            }
            IntVector2 fowardComp;
            Vector3 dir = transform.forward;
            fowardComp = IntVector2.Scale(new IntVector2(Mathf.RoundToInt(dir.x), Mathf.RoundToInt(transform.forward.z)), grid.IV2Scale);
            return grid.GetGridObjectsWithComponentInParent<T>(position + fowardComp * _range);
        }

        /// <summary>
        /// The only place localPos reaches the transform; it sets localPosition, while x and z set
        /// the world position.
        /// </summary>
        public void UpdateTransform()
        {
            if (grid != null)
            {
                transform.localPosition = grid.GetPositionFromGridSpace(localPos);
            }
        }
        /// <summary>
        /// Copies only the world position and leaves rotation and parent as they are, then
        /// refreshes the grid entry.
        /// </summary>
        public void SetPosition(Transform _trans)
        {
            gameObject.transform.position = _trans.position;
            UpdateGridKey();
        }
        /// <summary>
        /// Inverse of UpdateTransform: works out localPos again from the current local position.
        /// </summary>
        public void SetFromPosition()
        {
            if (grid != null)
            {
                localPos = grid.WorldToGridSpace(transform.localPosition);
            }
        }
        [Inspect(InspectorLevel.Debug)]
        public IntVector2 GridKey
        {
            get
            {
                return gridKey;
            }
            set
            {
                gridKey = value;
            }
        }
        /// <summary>
        /// Call after any move so the grid's lookup and the cached tile match the new cell; the x
        /// and z setters and SetPosition all do this.
        /// </summary>
        public void UpdateGridKey()
        {
            if (grid != null)
            {
                grid.AddGridObjectToDict(this, position);
                currentTile = grid.GetGridObjectWithComponent<Tile>(position);
            }
        }
        /// <summary>
        /// Cache for tile; UpdateGridKey refreshes it, and the first read fills it when it is null.
        /// </summary>
        private Tile currentTile;
        /// <summary>
        /// Tile at the object's own cell; it stays stale if the object moves without UpdateGridKey.
        /// </summary>
        public Tile tile
        {
            get
            {
                if (currentTile == null)
                {
                    currentTile = GetRelativeGridObjectWithComponent<Tile>(IntVector2.zero);
                }
                return currentTile;
            }
        }
    }
}
