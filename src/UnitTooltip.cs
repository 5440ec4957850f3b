/*
 * Makes sure this object has a Tooltip component, adding one if it is missing, and at Start copies
 * the default text set in the Inspector into it.
 */
using UnityEngine;

public class UnitTooltip : MonoBehaviour
{
    [Multiline] public string defaultTooltip = string.Empty;   
    void Start()
    {
        Tooltip tooltipComponent = GetComponent<Tooltip>();

        if (tooltipComponent == null)
        {
            tooltipComponent = gameObject.AddComponent<Tooltip>();          
        }

        tooltipComponent.tooltip = defaultTooltip;
    }   
}
