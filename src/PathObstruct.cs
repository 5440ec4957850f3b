/*
 * Marker component: an active, enabled instance on a cell marks that cell as obstructed.
 */
using UnityEngine;

public class PathObstruct : MonoBehaviour
{
    void Start()
    {
        
    }
}
