/*
 * Holds a card sprite and a unit name set in the Inspector.
 */
using UnityEngine;
using Solnelix;

public class UnitCard : MonoBehaviour
{
    public Sprite unitCardSprite;
    public string unitName;

    private void Start()
    {
    }

    public void DisplayCard(UnitCardTemplate _unitCardTemplate)
    {

    }

    public void HideCard(UnitCardTemplate _unitCardTemplate)
    {

    }
}
