/*
 * A scene transition that drives a Vortex effect's angle over time. Awake hides the vortex object
 * and Begin shows it. Each transition coroutine evaluates its AnimationCurve over normalised
 * unscaled time, scales it by maxAngle and adds a sine pulse weighted by the curve. TransitionOut
 * finally resets the angle to 0. Update keeps the vortex centre on the mouse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Solnelix;

public class VortexTransition : SceneTransition
{
    // ================================================================================

    public Vortex vortex;

    public AnimationCurve vortexInCurve;

    public AnimationCurve vortexOutCurve;

    public float pulseStrength;

    public float pulseSpeed;

    public float vortexInTime = 1f;

    public float vortexOutTime = 1f;

    public float maxAngle = 100f;

    public override bool IsValid { get { return vortex != null; } }


    // ================================================================================

    void Awake()
    {
        if (IsValid)
            vortex.gameObject.SetActive(false);
    }

    public override void Begin()
    {
        base.Begin();

        if (IsValid)
            vortex.gameObject.SetActive(true);
    }
    
    protected override IEnumerator TransitionIn()
    {
        if (!IsValid)
            yield break;

        float timer = 0;

        while(timer < vortexInTime)
        {
            timer += Time.unscaledDeltaTime;
            // Example: vortexInTime 1, timer 0.5, curve value 0.8 and maxAngle 100 give 80 plus
            // 0.8 times Pulse. Lerp clamps the first curve argument at 1, but the second is
            // unclamped when timer overshoots.
            vortex.angle = vortexInCurve.Evaluate(Mathf.Lerp(0, 1, (timer / vortexInTime))) * maxAngle + Pulse * vortexInCurve.Evaluate(timer / vortexInTime);
            yield return null;
        }
    }

    protected override IEnumerator TransitionOut()
    {
        if (!IsValid)
            yield break;

        float timer = 0;

        while (timer < vortexOutTime)
        {
            timer += Time.unscaledDeltaTime;
            vortex.angle = vortexOutCurve.Evaluate(Mathf.Lerp(0, 1, (timer / vortexOutTime))) * maxAngle + Pulse * vortexOutCurve.Evaluate(timer / vortexOutTime);
            yield return null;
        }
        
        vortex.angle = 0f;
    }

    private void Update()
    {
        Vector2 vortexCenter = Vector2.zero;
        // Dividing by screen size turns pixels into 0..1 fractions; for example, the mouse at
        // (960, 540) on a 1920x1080 screen gives (0.5, 0.5).
        vortexCenter.x = Input.mousePosition.x / Screen.width;
        vortexCenter.y = Input.mousePosition.y / Screen.height;

        vortex.center = vortexCenter;
    }

    public float Pulse
    {
        get
        {
            // Swings between -pulseStrength and +pulseStrength with a period of 2π/pulseSpeed
            // seconds of unscaled time.
            return Mathf.Sin(Time.unscaledTime * pulseSpeed) * pulseStrength;
        }
    }
}
