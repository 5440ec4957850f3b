/*
 * Declares an ability trigger that adds no members to AbilityTrigger.
 */
using UnityEngine;
using Solnelix;

public class OnMoveTrigger : Game.Abilities.AbilityTrigger
{
}
