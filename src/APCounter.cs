/*
 * Holds an APValueText reference, assigned in the inspector.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class APCounter : MonoBehaviour
{
    public APValueText apValueTest;
}
