/*
 * Holds references to the three UI Text fields for a lifeform's health, armour and attack.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifeformStats : MonoBehaviour
{
    public Text healthText;
    public Text armourText;
    public Text attackText;
}
