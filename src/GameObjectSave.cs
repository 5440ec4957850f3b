/*
 * A marker component whose class carries GameSave and has no members.
 */
using UnityEngine;

[GameSave]
public class GameObjectSave : MonoBehaviour 
{

}
