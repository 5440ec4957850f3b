/*
 * Tracks whether an entity is in a given room and raises events about it. Start reports the
 * initial state through isInRoomInitial or notInRoomInitial. After each move of the entity ends,
 * CheckIfInRoom compares the entity's room with the inRoom flag and raises enteredRoomEvent or
 * leftRoomEvent only when the state changes. inRoom is marked GameSave and is not serialized by
 * Unity.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;
using Game;

public class RoomCheckTrigger : MonoBehaviour
{
    public Entity entityToCheck;
    public Room room;
    public UnityEvent isInRoomInitial;
    public UnityEvent notInRoomInitial;
    public UnityEvent enteredRoomEvent;
    public UnityEvent leftRoomEvent;
    [NonSerialized]
    [GameSave]
    bool inRoom;
    
    void Start()
    {
        CheckIfInRoomInitial();
        if (entityToCheck != null)
        {
            // Remove-then-add, both here and in OnEnable, leaves one listener when both run.
            entityToCheck.Events.onMoveEnd.RemoveListener(CheckIfInRoom);
            entityToCheck.Events.onMoveEnd.AddListener(CheckIfInRoom);
        }
    }

    void OnEnable()
    {
        if (entityToCheck != null)
        {
            entityToCheck.Events.onMoveEnd.RemoveListener(CheckIfInRoom);
            entityToCheck.Events.onMoveEnd.AddListener(CheckIfInRoom);
        }
    }

    void CheckIfInRoomInitial()
    {
        if (entityToCheck.CurrentRoom == room)
        {
            inRoom = true;
            isInRoomInitial.Invoke();
        }
        else
        {
            inRoom = false;
            notInRoomInitial.Invoke();
        }
    }

    void CheckIfInRoom()
    {
        var doInRoom = false;
        // While inactive, the listener removes itself on the next move; OnEnable adds it back.
        if (gameObject.activeInHierarchy)
        {
            if (entityToCheck.CurrentRoom == room)
            {
                doInRoom = true;
            }
            // Events fire only on a change: moving within the room, or staying outside it, raises
            // nothing.
            switch (doInRoom)
            {
                case false:
                    if (inRoom)
                    {
                        NotInRoomTriggered();
                    }
                    break;
                case true:
                    if (!inRoom)
                    {
                        InRoomTriggered();
                    }
                    break;
                default:
                    break;
            }
        }
        else if (entityToCheck != null)
        {
            entityToCheck.Events.onMoveEnd.RemoveListener(CheckIfInRoom);
        }
    }

    void InRoomTriggered()
    {
        inRoom = true;
        enteredRoomEvent.Invoke();
    }

    void NotInRoomTriggered()
    {
        inRoom = false;
        leftRoomEvent.Invoke();
    }
}
