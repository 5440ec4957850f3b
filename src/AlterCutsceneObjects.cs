using UnityEngine;
using Solnelix;
using System.Collections.Generic;

/// <summary>
/// Can be used to take a set of predefined locations, and reposition a give gameobject to a new position from the list.
/// </summary>
public class AlterCutsceneObjects : MonoBehaviour {
    //Local Vars
    [Tooltip("Pass in a set of GridObjects to be used as potential locations for the passed in gameobject.")]
    public List<GridObject> allowedPositions = new List<GridObject>();

    //Local Funcs
    /// <summary>
    /// Used to take in a gameobject, and reposition it into one of the possible locations, 
    /// preventing overlap with living entities.
    /// </summary>
    /// <param name="_objToAlter"></param>
    public void RepositionObject(GameObject _objToAlter)
    {
        if (_objToAlter != null)
        {
            //Confirm there is at least one object to possibly reposition to.
            if (allowedPositions.Count > 0)
            {
                //Working list.
                List<GridObject> possibleSetTiles = new List<GridObject>();
                foreach (GridObject grid in allowedPositions)
                {
                    bool shouldAdd = true;
                    // A zero offset looks only at the tile itself, not at its neighbours.
                    List<Entity> entities = grid.GetRelativeGridObjectsWithComponentInParent<Entity>(IntVector2.zero);
                    // A tile is rejected only when a living entity is on it. Dead entities do not
                    // block placement.
                    if (entities.Count > 0)
                    {
                        foreach (Entity ent in entities)
                        {
                            if (ent.IsAlive)
                            {
                                shouldAdd = false;
                                break;
                            }
                        }
                    }
                    if (shouldAdd)
                    {
                        possibleSetTiles.Add(grid);
                    }
                }
                
                if (possibleSetTiles.Count > 0)
                {
                    //Finally, pull a random object from the remaining list.
                    int num = Random.Range(0, possibleSetTiles.Count);
                    GridObject grid = possibleSetTiles[num];
                    if (grid != null)
                    {
                        //Set the position and update the instance.
                        _objToAlter.transform.position = grid.transform.position;
                        GridObject obj = _objToAlter.GetComponent<GridObject>();
                        if (obj != null)
                        {
                            // The grid key is refreshed after the transform moves, so it is taken
                            // from the new position.
                            obj.UpdateGridKey();
                        }
                    }
                }
                else
                {
                    // When every tile is occupied, the object is left where it was.
                    Debug.LogWarning("No unoccupied positions. Defaulting to original position");
                }
            }
            else
            {
                Debug.LogError("No positions were passed into the allowedPositions list! Defaulting position.");
            }
        }
        else
        {
            Debug.LogError("No gameobject passed into the RepositionObject function.");
        }
    }
}
