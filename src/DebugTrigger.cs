/*
 * Adds no members, so it behaves exactly as the base Trigger.
 */
using UnityEngine;

public class DebugTrigger : Trigger
{
   
}
