/*
 * Slides its own transform from where it stands to a target set by StartDoorAnimation, advancing
 * progress by speed times frame time each Update, so a speed of 1 takes about a second.
 * Door.SlideDoor starts it and polls FinishedMoving. Movement is animated only while the parent
 * Door is Opening or Closing and visible under fog of war; otherwise the transform snaps to the
 * target.
 */
using UnityEngine;

public class DoorAnimation : MonoBehaviour
{
    private Door parentDoor;

    private Vector3 target = Vector3.zero;
    private Vector3 startPos = Vector3.zero;

    private float speed;

    private bool finishedMoving;
    public bool FinishedMoving
    {
        get { return finishedMoving; }
    }

    private float progress;

    private void Awake()
    {
        parentDoor = GetComponentInParent<Door>();
    }

    public void StartDoorAnimation(float _speed, Vector3 _target)
    {
        speed = _speed;
        target = _target;
        progress = 0f;

        startPos = transform.localPosition;

        finishedMoving = false;
    }

    private void Update()
    {
        MoveDoor();
    }

    private void MoveDoor()
    {
        if (parentDoor.CurrentState == Door.DoorState.Closing || parentDoor.CurrentState == Door.DoorState.Opening)
        {
            if (FogOfWarManager.Instance.IsDoorVisible(parentDoor))
            {
                if (progress < 1f)
                {
                    // The lerp uses progress before it is advanced, and the frame after progress
                    // reaches 1 snaps exactly to the target and reports done.
                    transform.localPosition = Vector3.Lerp(startPos, target, progress);
                    progress += Time.deltaTime * speed;
                }
                else
                {
                    transform.localPosition = target;
                    finishedMoving = true;
                }
            }
            else
            {
                transform.localPosition = target;
                finishedMoving = true;
            }
        }
        else
        {
            transform.localPosition = target;
            finishedMoving = true;
        }
    }
}
