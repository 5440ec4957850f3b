/*
 * Declares an empty MonoBehaviour component that has no fields or behaviour of its own.
 */
using Solnelix;
using UnityEngine;

public class ExitTile : MonoBehaviour {
}
