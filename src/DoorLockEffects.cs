/*
 * Shows or hides the door's descendant objects named Locked and Unlocked, inactive ones included,
 * following the Door's onLocked and onUnlocked events. LockTest(true) shows the unlocked set only
 * when aliens are allowed through; any other call shows the locked set.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Door))]
public class DoorLockEffects : MonoBehaviour
{
    private Door door;

    List<Transform> locked = new List<Transform>();
    List<Transform> unlocked = new List<Transform>();

    private void Awake()
    {
        var all = new List<Transform>();
        GetComponentsInChildren(true, all);
        locked = all.FindAll((x) => x.name == "Locked");
        unlocked = all.FindAll((x) => x.name == "Unlocked");

        door = GetComponent<Door>();
        door.onLocked.AddListener(OnLocked);
        door.onUnlocked.AddListener(OnUnlocked);
    }

    private void OnLocked()
    {
        LockTest(false);
    }

    private void OnUnlocked()
    {
        LockTest(true);
    }
    
    public void LockTest(bool _shouldUnlock)
    {
        // As a result, a door barred to aliens always looks locked, even when it is unlocked.
        bool shouldToggle = _shouldUnlock && door.AllowedFactions.HasFlag(Faction.Alien);
        if (shouldToggle)
        {
            locked.ForEach((x) => x.gameObject.SetActive(false));
            unlocked.ForEach((x) => x.gameObject.SetActive(true));
        }
        else
        {
            locked.ForEach((x) => x.gameObject.SetActive(true));
            unlocked.ForEach((x) => x.gameObject.SetActive(false));
        }
    }
}
