/*
 * Small view for a group attack marker that shows or hides the marker object and writes the damage
 * total into its TextMeshPro label.
 */
using UnityEngine;
using TMPro;

public class GroupAttackUIMarker : MonoBehaviour
{
    public GameObject markerParent;
    public TextMeshProUGUI damageTotalTMP;

    public void EnableMarkerUI(bool _enable)
    {
        markerParent.SetActive(_enable);
    }

    public void SetDamageText(string _total)
    {
        damageTotalTMP.text = _total;
    }
}
