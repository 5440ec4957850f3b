/*
 * A component whose only member is an empty constructor.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeTreeUIParent : MonoBehaviour
{
    public UpgradeTreeUIParent()
    {
    }
}
