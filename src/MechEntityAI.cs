using Game.Abilities;
using Game.Abilities.Effects;
using Solnelix;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handles all of the AI operations for a mech entity
/// </summary>
[AddComponentMenu("Ability Effect/MechAI Effect")]
public class MechEntityAI : GuardEntityAI
{
    private AnimatorController aniCont;

    //sets up all the settings/variables needed
    protected override void Start()
    {
        // Mechs without an AnimatorController in their children still work, but CO_RotateMech then
        // returns at once without rotating.
        aniCont = User.GetComponentInChildren<AnimatorController>();
        SetUp(User);
    }

    //runs the inherited guard turn logic
    public override IEnumerator DoTurn(Entity _user)
    {
        yield return StartCoroutine(base.DoTurn(_user));
    }
    //the turn logic for when the mech is in Calm mode
    public override IEnumerator CalmTurn()
    {
        yield return StartCoroutine(base.CalmTurn());
    }
    //the logic for a mech in Suspicious mode
    public override IEnumerator SuspiciousTurn()
    {
        yield return StartCoroutine(base.SuspiciousTurn());
    }
    //the logic for a mech in Alert mode
    public override IEnumerator AlertTurn()
    {
        yield return StartCoroutine(base.AlertTurn());
    }

    private void SetUp(Entity _user)
    {
        if(_user != null)
        {
        }
    }

    //finds an enemy to target and calculates the rotation needed to face the enemy when attacking (mechs can only attack where they are currently facing)
    public void RotateMechToFaceEnemy(Entity _user, Entity _defender)
    {
        // The defender must not be null, or this line throws.
        Vector3 vectorBetween = _defender.transform.position - _user.transform.position;
        float angle = CalculateAngle(vectorBetween);
        StartCoroutine(CO_RotateMech(angle));
    }

    //calculates the angle needed to face a target
    private float CalculateAngle(Vector3 _vectorBetween)
    {
        float angle = Vector3.Angle(User.transform.forward, _vectorBetween);
        // The y of the cross product picks the turn side: Vector3.Angle only returns 0 to 180, so
        // this gives the angle a sign from -180 to 180.
        if (Vector3.Cross(User.transform.forward, _vectorBetween).y < 0) //if the cross product points down, the target is on the other side
        { angle = -angle; }      //changes the sign of the angle (so it is actually -90 or +90, instead of 90)
        return angle;
    }

    //rotates the mech
    private IEnumerator CO_RotateMech(float _angle)
    {
        // The loop below waits until the damped animator value equals the target angle; if it
        // never gets there, the coroutine never ends.
        if (aniCont != null)
        {
            aniCont.SetDampedFloat("MechRotation", _angle, 180.0f);
            while (!Mathf.Approximately(aniCont.GetFloat("MechRotation"), _angle))
            {
                yield return null;
            }
        }
    }
}
