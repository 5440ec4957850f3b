using Solnelix;
using UnityEngine;

public class ThrowGrenade : MonoBehaviour, ITracerEffect {
    public GameObject grenadeObject;
    public Transform start;
    public Transform end;
    public float time;
    public float distance;
    public float timeToReachGoal;
    public float angle = 20;
    public float speed = 1;

    public void SetEffectPositions(Transform _startTransform, Transform _targetTransform)
    {
        Vector3 direction = _targetTransform.position - _startTransform.position;
        direction.Normalize();

        distance = Vector3.Distance(_startTransform.position, _targetTransform.position);
        // Flight time grows with distance: a target 10 units away at speed 1 takes 10 seconds to
        // reach.
        timeToReachGoal = distance / speed;

        GameObject nade = Instantiate(grenadeObject, _startTransform.position, Quaternion.identity);
        if (nade.GetComponent<DestroyEffectAfterTime>() != null)
        {//used for bullet effects
            // Setting the effect's lifetime to the flight time removes it as it arrives at the
            // target.
            nade.GetComponent<DestroyEffectAfterTime>().timer = timeToReachGoal;
        }
        Vector3 pushForce = CalculateSpeed(_startTransform.position, _targetTransform.position, timeToReachGoal);
        // VelocityChange applies the velocity at once and ignores the rigidbody's mass, so the arc
        // does not depend on the prefab's mass.
        nade.GetComponent<Rigidbody>().AddForce(pushForce, ForceMode.VelocityChange);
    }

    void Update()
    {
    }

    //calculates direction and speed to shoot towards target
    Vector3 ShootProjectile(Transform _target, Transform _start, float _angle, float _speed, float _time)
    {
        Vector3 dir = _target.position - _start.position; // get target direction

        float h = dir.y;                                  // get height difference
        dir.y = 0;                                        // retain only the horizontal direction

        float dist = dir.magnitude;                       // get horizontal distance
        float a = _angle * Mathf.Deg2Rad;                           // convert angle to radians
        dir.y = dist * Mathf.Tan(a);                      // set dir to the elevation angle
        dist += h / Mathf.Tan(a);                         // correct for small height differences

        // Calculate the velocity magnitude
        float velocity = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a)) * _speed;
        return velocity * dir.normalized;
    }

    //shoots towards direction
    private Vector3 CalculateSpeed(Vector3 origin, Vector3 target, float timeToTarget)
    {
        // assumes we want to hit the target at "timeToTarget".

        Vector3 toTarget = target - origin; // get target direction

        // split the y and xz components
        Vector3 toTargetXZ = toTarget;
        toTargetXZ.y = 0;
        float yDisplacement = toTarget.y;
        float xzDisplacement = toTargetXZ.magnitude;

        // This solves the launch velocity that lands on the target after exactly timeToTarget
        // under gravity, without drag. For a level target 10 units away over 2 s, the grenade
        // moves 5 per second horizontally and starts at 0.5 * 9.81 * 2 = 9.81 per second upward.
        float time = timeToTarget;

        // number of meters to move up in one second
        float ySpeed = yDisplacement / time;

        // number of meters on xz-plane to move in one second
        float xzSpeed = xzDisplacement / time;

        // add these speeds together in an upward direction
        float ySpeedWithGravity = ySpeed + ((1.0f / 2.0f) * Physics.gravity.magnitude * time);
        Vector3 resultDirection = toTargetXZ.normalized;

        resultDirection *= xzSpeed;
        resultDirection.y = ySpeedWithGravity;

        return resultDirection;
    }

    public string PlainEnglish(GameObject _prefab, string _aoePlainEnglish)
    {
        string pName = _prefab ? _prefab.name : string.Empty;
        return pName.An_Or_A() + pName + " will be connected between the user and " + _aoePlainEnglish + ".";
    }
}
