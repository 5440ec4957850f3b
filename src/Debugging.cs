using UnityEngine;

public class Debugging : MonoBehaviour
{
    /// <summary>
    /// Draws a line between 2 target transforms
    /// </summary>
    /// <param name="_start">start point</param>
    /// <param name="_end">end point</param>
    /// <param name="_offset">ray offset</param>
    /// <param name="_color">ray colour</param>
    /// <param name="_duration">duration of vis</param>
    public static void DrawLine(Transform _start, Transform _end, Vector3 _offset, Color _color, float _duration)
    {
        Debug.DrawLine(_start.position + _offset, _end.position + _offset, _color, _duration);
    }

    /// <summary>
    /// Draws a line between two Positions
    /// </summary>
    /// <param name="_start">start point</param>
    /// <param name="_end">end point</param>
    /// <param name="_offset">ray offset</param>
    /// <param name="_color">ray colour</param>
    /// <param name="_duration">duration of vis</param>
    public static void DrawLine(Vector3 _start, Vector3 _end, Vector3 _offset, Color _color, float _duration)
    {
        Debug.DrawLine(_start + _offset, _end + _offset, _color, _duration);
    }

    /// <summary>
    /// Draws a Ray from the start vector
    /// </summary>
    /// <param name="_start">start point</param>
    /// <param name="_direction">ray direction</param>
    /// <param name="_offset">ray offset</param>
    /// <param name="_color">ray color</param>
    /// <param name="_duration">duration of vis</param>
    public static void DrawRay(Vector3 _start, Vector3 _direction, Vector3 _offset, Color _color, float _duration)
    {
        // The ray is drawn as a line, so its length equals the direction's magnitude.
        Debug.DrawLine(_start + _offset, _start + _offset + _direction, _color, _duration);
    }

    /// <summary>
    /// Draws an arrow with a head and a tail
    /// </summary>
    /// <param name="_start">start point</param>
    /// <param name="_end">end point</param>
    /// <param name="_headLength">head</param>
    /// <param name="_width">width of the plank for the head</param>
    /// <param name="_color">line color</param>
    public static void DrawArrowGizmo(Vector3 _start, Vector3 _end, float _headLength, float _width, Color _color)
    {
        Gizmos.color = _color;
        Gizmos.DrawLine(_start, _end);

        float distance = Vector3.Distance(_start, _end);
        // Sets the head's base _headLength back from the end; coinciding points make distance zero
        // and the ratio undefined.
        Vector3 centerOfEndArrow = Vector3.Lerp(_start, _end, (distance - _headLength) / distance);

        // Perpendicular to the arrow in the horizontal plane; a vertical arrow gives a zero cross
        // product and no visible head.
        Vector3 sideways = Vector3.Cross((_end - _start).normalized, Vector3.up) * _width;

        Gizmos.DrawLine(centerOfEndArrow + sideways, _end);
        Gizmos.DrawLine(centerOfEndArrow - sideways, _end);
    }
}
