/*
 * Holds a cooldown image object set in the inspector, with no behaviour.
 */
using UnityEngine;

public class CoolDownText : MonoBehaviour
{
    public GameObject coolDownImage;
}
