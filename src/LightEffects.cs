/*
 * Finds a Light on this object or its children at Start, and disables the component when none
 * exists. AlterIntensity, called from outside, derives a target intensity by setting, adding or
 * subtracting intensityChangeValue. SetIntensity then applies it at once or lerps it over lerpTime
 * seconds in a coroutine.
 */
using AdvancedInspector;
using System.Collections;
using UnityEngine;

[AdvancedInspector(false, false)]
public class LightEffects : MonoBehaviour
{
    private Light lightToAlter;

    private float originalIntensity;
    private Color originalColour;

    [Inspect]
    [SerializeField]
    private bool allowIntensityChange;

    [Inspect]
    [SerializeField]
    private float intensityChangeValue;

    [Tooltip("Should the intensity be set to the value or should the current value be altered by that value?")]
    [Inspect]
    [SerializeField]
    private IntensityAlterType intensityChangeType;

    [Tooltip("Should the light change instantly or change over time?")]
    [Inspect]
    [SerializeField]
    private IntensityChangeSpeed intensityChangeSpeed;

    [Tooltip("How long should the intensity change take?")]
    [Inspect]
    [SerializeField]
    private float lerpTime = 1;

    /// <summary>
    /// IncreaseByIntensity and DecreaseByIntensity work relative to the intensity at call time, not
    /// the value recorded at Start.
    /// </summary>
    private enum IntensityAlterType
    {
        SetToIntensity,
        IncreaseByIntensity,
        DecreaseByIntensity
    }

    private enum IntensityChangeSpeed
    {
        Instant,
        LerpOverTime
    }

    // Use this for initialization
    private void Start()
    {
        lightToAlter = GetComponent<Light>();
        if (lightToAlter == null)
        {
            lightToAlter = GetComponentInChildren<Light>();
        }

        if (lightToAlter != null)
        {
            // Recorded once at Start, before any change.
            originalIntensity = lightToAlter.intensity;
            originalColour = lightToAlter.color;
        }
        else
        {
            // Only stops Unity's per-frame callbacks; AlterIntensity can still be called and needs
            // a light to exist.
            enabled = false;
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void AlterIntensity()
    {
        if (allowIntensityChange)
        {
            // Read at call time: intensity 2 with value 0.5 gives 2.5 when increasing and 1.5 when
            // decreasing.
            var tempIntensity = lightToAlter.intensity;

            switch (intensityChangeType)
            {
                case IntensityAlterType.SetToIntensity:
                    SetIntensity(intensityChangeValue);
                    break;

                case IntensityAlterType.IncreaseByIntensity:
                    tempIntensity += intensityChangeValue;
                    SetIntensity(tempIntensity);
                    break;

                case IntensityAlterType.DecreaseByIntensity:
                    tempIntensity -= intensityChangeValue;
                    SetIntensity(tempIntensity);
                    break;
            }
        }
    }

    private void SetIntensity(float _newIntensity)
    {
        switch (intensityChangeSpeed)
        {
            case IntensityChangeSpeed.Instant:
                lightToAlter.intensity = _newIntensity;
                break;

            case IntensityChangeSpeed.LerpOverTime:
                // Each call starts its own coroutine, and one started while another runs also
                // writes intensity each frame.
                StartCoroutine(LerpToNewIntensity(_newIntensity));
                break;
        }
    }

    private IEnumerator LerpToNewIntensity(float _newIntensity)
    {
        var tempIntensity = lightToAlter.intensity;

        float startIntensity = lightToAlter.intensity;
        for (float t = 0; t < 1;)
        {
            // lerpTime 1 at 60 fps takes about 60 frames; lerpTime 0 gives infinity and finishes
            // in one frame.
            float delta = Time.deltaTime / lerpTime;
            t += delta;
            tempIntensity = Mathf.Lerp(startIntensity, _newIntensity, t);
            lightToAlter.intensity = tempIntensity;
            yield return null;
        }
        lightToAlter.intensity = _newIntensity;
    }
}
