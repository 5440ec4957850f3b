/*
 * Declares a passive effect type whose enum of targetable UI elements lists only EndTurnButton; it
 * has no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using AdvancedInspector;

public class DisableUIPassiveEffect : PassiveEffect
{
    //// ================================================================================

    public enum UIElementEnum
    {
        EndTurnButton,
    }
}
