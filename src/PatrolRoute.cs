using UnityEngine;
using System.Collections.Generic;

public class PatrolRoute : GameBehaviour
{
    #region PatrolTypes
    //an enum to organize the options of routes
    public enum PatrolType
    {
        Loop,
        BounceBack
    }
    #endregion

    #region PublicVariables
    //a list of all the patrol points that the route should travel through
    public List<PatrolPoint> route = new List<PatrolPoint>();
    //the type of route that the guard/alien should follow when it reaches the end of the list
    public PatrolType patrolType;
    #endregion

    //helper variables
    private int lastDrawnFrame = -1;

    #region InitialHelper
    //actually adds the patrol points in order of the child objects on the actor
    protected override void Start()
    {
        base.Start();
        // Child points are collected only when the inspector list is empty; a list filled in by
        // hand is kept as it is, and children without a PatrolPoint are skipped.
        if (route.Count == 0 && transform.childCount > 0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                PatrolPoint p = child.GetComponent<PatrolPoint>();
                if (p != null)
                {
                    route.Add(p);
                }
            }
        }
    }
    #endregion

    #region Return Functions
    //gets the closest patrol point to the given grid
    public PatrolPoint ClosestPatrolPoint(GameObject _lifeform)
    {
        // Returns null for an empty route; points more than 99999 units away can never be chosen.
        float smallestDistance = 99999;
        PatrolPoint p = null;

        if (route.Count > 0)
        {
            Vector3 lifeformPosition = _lifeform.transform.position;
            Vector3 lifeformForward = _lifeform.transform.forward;
            foreach (PatrolPoint point in route)
            {
                float distance = 0.0f;
                Vector3 pointPosition = point.transform.position;
                Vector3 pointForward = point.transform.forward;

                distance = Vector3.Distance(lifeformPosition, pointPosition);
                if(point.rotateHere)
                {
                    // The angle term is at most 0.0018 in size and never positive, so it only
                    // breaks near ties in favour of rotating points facing away from the lifeform.
                    distance += (Vector3.Angle(lifeformForward, pointForward) - 180.0f) * 0.00001f;
                }

                if (distance < smallestDistance)
                {
                    smallestDistance = distance;
                    p = point;
                }
            }
        }
        return p;
    }

    //if its the beginning of the route
    public bool IsStart(int _current)
    {
        if (_current == 0) { return true; }
        else { return false; }
    }

    //if its the end of the route
    public bool IsEnd(int _current)
    {
        // With an empty route, IsEnd is true only for -1.
        if (_current == route.Count - 1) { return true; }
        else { return false; }
    }

    //meant to return the next point in the route (based on the route's patrol type, if at the end, it should return 0 to loop back to the start)
    public int NextPoint(int _current, int _direction = 1)
    {
        _current += _direction;
        // Only the upper end wraps to 0; stepping below 0 with a negative direction is clamped to
        // 0 by ClampToRoute.
        if (_current >= route.Count) { _current = 0; }

        return ClampToRoute(_current);
    }
    #endregion

    #region HelperFunctions
    //restricts the input to between 0 and the max number in the array
    private int ClampToRoute(int _index)
    {
        // Mathf.Clamp returns the minimum of 0 when the route is empty and the maximum is -1.
        return Mathf.Clamp(_index, 0, route.Count - 1);
    }
    #endregion

    #region DrawingPatrolPoints
    //draws the patrol points and their routes based on the attached patrol points/patrol route script values
    public void OnDrawGizmosSelected()
    {
        // Draws at most once per rendered frame while playing, but every time in the editor.
        if (lastDrawnFrame != Time.renderedFrameCount || Application.isPlaying == false)
        {
            // Nothing is drawn while any slot in the route is unassigned, since the code below
            // would dereference it.
            if (route.Exists(x => x == null)) { return; }
            if (patrolType == PatrolType.Loop)
            {
                //loops from one point to another and draws an arrow between them
                for (int i = 0; i < route.Count - 1; i++)
                {
                    var start = route[i].transform.position;
                    var end = route[i + 1].transform.position;

                    Debugging.DrawArrowGizmo(LockedY(start), LockedY(end), 0.3f, 0.3f, Color.green);
                }
                //connects the first and last to get a cycle
                if (route.Count >= 2)
                {
                    Debugging.DrawArrowGizmo(LockedY(route[route.Count - 1].transform.position), LockedY(route[0].transform.position), 0.3f, 0.3f, Color.green);
                }
            }
            else
            {
                //loops from one point to another and draws an arrow between them
                for (int i = 0; i < route.Count - 1; i++)
                {
                    Vector3 middle = Vector3.Lerp(route[i].transform.position, route[i + 1].transform.position, 0.5f);
                    Debugging.DrawArrowGizmo(LockedY(middle), LockedY(route[i].transform.position), 0.3f, 0.3f, Color.green);
                    Debugging.DrawArrowGizmo(LockedY(middle), LockedY(route[i + 1].transform.position), 0.3f, 0.3f, Color.green);
                }
            }
            //loops though each point in the route to draw the correct gizmos
            for (int i = 0; i < route.Count; i++)
            {
                //changes color depending on if it needs to stop or not
                if (route[i].stopHere) { Gizmos.color = Color.red; }
                else { Gizmos.color = Color.green; }
                Gizmos.DrawLine(LockedY(route[i].transform.position), LockedY(route[i].transform.position) + Vector3.up * 1.0f);

                //if it start to rotate (meaning there is a new point to rotate to, draws an arrow showing that rotation)
                if (route[i].rotateHere)
                {
                    Debugging.DrawArrowGizmo(LockedY(route[i].transform.position), LockedY(route[i].transform.position + route[i].transform.forward * 0.5f),
                        0.2f, 0.2f, Color.yellow);
                }
            }
            // This stores Time.frameCount while the check above compares Time.renderedFrameCount.
            lastDrawnFrame = Time.frameCount;
        }
    }
    #endregion

    /// <summary>
    /// Returns the point used for drawing the gizmos (currently unchanged)
    /// </summary>
    /// <param name="_point">the point to draw</param>
    /// <returns>The same point</returns>
    private Vector3 LockedY(Vector3 _point)
    {
        return _point;
    }
}
