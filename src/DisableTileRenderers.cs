/*
 * On every game start, hides meshes named with TEMP on this object's tile: it takes the Tile in
 * its own grid cell and deactivates each child MeshRenderer object whose name contains TEMP.
 */
using Solnelix;
using UnityEngine;

public class DisableTileRenderers : MonoBehaviour
{
    private GridObject gridObj;

    private void Awake()
    {
        gridObj = GetComponent<GridObject>();
        // Subscribing in Awake puts the handler in place before the game-start event is raised;
        // later raises just hide the same objects again.
        InitialisationManager.Instance.onGameStartEvery += DisableTileRenderer;
    }

    public void DisableTileRenderer()
    {
        if (gridObj != null)
        {
            var gameObject = gridObj.GetRelativeGridObjectsWithComponent<Tile>(IntVector2.zero, null).First();
            if (gameObject != null)
            {
                var componentsInChildren = gameObject.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer i in componentsInChildren)
                {
                    if (i != null && i.gameObject.name.Contains("TEMP"))
                    {
                        i.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            Debug.LogError("GridObject not found. Tile renderers not disabled");
        }
    }
}
