/*
 * Start runs as a coroutine, so this object's name is logged one frame later.
 */
using UnityEngine;
using System.Collections;

public class InvestigateTile : MonoBehaviour
{
    private IEnumerator Start()
    {
        yield return null;
        Debug.Log("Investigate Tile: " + name);
    }
}
