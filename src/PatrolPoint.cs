/*
 * Marks a patrol route position on the grid, with flags for stopping or rotating there. Awake
 * hides any mesh renderer, adds a GridObject if missing, and subscribes to the environment
 * initialise event. The handler for that event caches the tile at this grid position. Selecting
 * the point in the editor draws its parent route's gizmos.
 */
using Solnelix;
using UnityEngine;

public class PatrolPoint : MonoBehaviour, IPreview
{
    public bool stopHere = false;
    public bool rotateHere = false;

    private GridObject gridObj;
    private Tile tile;

    public void Awake()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();

        gridObj = GetComponent<GridObject>();
        if(gridObj == null)
        {
            gridObj = gameObject.AddComponent<GridObject>();
        }

        if (renderer != null)
        {
            renderer.enabled = false;
        }

        InitialisationManager.Instance.onEnviroInitialise += OnInit;
    }

    private void OnInit()
    {
        // CurrentTile stays null until the environment initialise event fires.
        tile = gridObject.GetRelativeGridObjectsWithComponent<Tile>(IntVector2.zero).First();
    }

    public void OnPreview(Transform _transform)
    {
        Gizmos.matrix = Matrix4x4.identity; 
    }

    public GridObject gridObject { get { return gridObj; } }
    public Tile CurrentTile { get { return tile; } }

    private void OnDrawGizmosSelected()
    {
        if (transform.parent != null)
        {
            PatrolRoute patRoute = transform.parent.GetComponent<PatrolRoute>();

            if (patRoute != null)
            {
                patRoute.OnDrawGizmosSelected();
            }
        }
    }
}
