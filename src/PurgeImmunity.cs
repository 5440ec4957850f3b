/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using UnityEngine.SceneManagement;
using UnityEngine.AI;
using Solnelix;
using UnityEngine;

using UnityEngine.UI;



using AdvancedInspector;
using TMPro;

public class PurgeImmunity : MonoBehaviour
{
}
