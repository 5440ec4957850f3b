/*
 * Slides lift doors up and down to open or close them, and saves the opened state and restores it
 * after load. Opening and closing start one SlideDoor coroutine per door and wait on a shared
 * finished flag. Any door's coroutine sets that flag when it reaches its target. Opened becomes
 * true only after the flag flips during opening.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LiftDoorControl : GameBehaviour
{
    public List<Transform> upperDoors = new List<Transform>();
    public List<Transform> lowerDoors = new List<Transform>();
    public float upperOpenY = 0.22f;
    public float lowerOpenY = -1.18f;

    private bool finished;
    [GameSave] private bool opened;
    private DoorAudio doorAud;

    protected override void Awake()
    {
        base.Awake();
        doorAud = GetComponent<DoorAudio>();
    }

    /// <summary>
    /// After load, an open lift snaps each door straight to its open height with no animation.
    /// </summary>
    public override void OnPostLoad()
    {
        base.OnPostLoad();
        if (opened)
        {
            foreach (Transform door in upperDoors)
            {
                door.position = new Vector3(door.position.x, upperOpenY, door.position.z);
            }
            foreach (Transform door in lowerDoors)
            {
                door.position = new Vector3(door.position.x, lowerOpenY, door.position.z);
            }
        }
    }

    private IEnumerator OpenDoors()
    {
        finished = false;

        foreach (Transform door in upperDoors)
        {
            // Upper doors open at speed 0.1 and lower doors at 0.45. Since t advances by speed per
            // second, they take about 10 s and about 2.2 s.
            StartCoroutine(SlideDoor(door, upperOpenY, 0.1f));
        }
        foreach (Transform door in lowerDoors)
        {
            StartCoroutine(SlideDoor(door, lowerOpenY, 0.45f));
        }

        while (!finished)
            yield return null;

        opened = true;
    }
    private IEnumerator CloseDoors()
    {
        finished = false;
        // Cleared before the doors move, so a save made mid-close records the lift as closed.
        opened = false;

        foreach (Transform door in upperDoors)
        {
            StartCoroutine(SlideDoor(door, 0, 0.4f));
        }
        foreach (Transform door in lowerDoors)
        {
            StartCoroutine(SlideDoor(door, 0, 1.8f));
        }

        while (!finished)
            yield return null;
    }

    /// <summary>
    /// Lerps toward the target Y while keeping X and Z. Finished is reset on every moving frame,
    /// then set true at the end, and the exact target is applied.
    /// </summary>
    private IEnumerator SlideDoor(Transform _door, float _yPos, float _speed)
    {
        Vector3 startPos = _door.position;
        Vector3 targetPos = new Vector3(_door.position.x, _yPos, _door.position.z);

        float t = 0;
        while (t < 1)
        {
            _door.position = Vector3.Lerp(startPos, targetPos, t);
            t += Time.deltaTime * _speed;
            finished = false;
            yield return null;
        }

        finished = true;
        _door.position = targetPos;
    }

    public void OpenLiftDoors()
    {
        if (doorAud != null)
        {
            // Needs at least one upper door, because the first one's position is used for the
            // opening sound.
            doorAud.Open(upperDoors[0].position);
        }

        StartCoroutine(OpenDoors());
    }

    public void CloseLiftDoors()
    {
        StartCoroutine(CloseDoors());
    }
}
