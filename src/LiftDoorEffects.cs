/*
 * Toggles steam particle emission and a set of spinning lights; Awake turns both off. ShowLight
 * enables the lights and makes Update spin each transform around Y at spinSpeed full turns per
 * second. HideLight disables the lights and stops the spin.
 */
using System.Collections.Generic;
using UnityEngine;

public class LiftDoorEffects : MonoBehaviour
{
    public List<ParticleSystem> systems;
    public List<Light> spinLights;
    public List<Transform> spinTransforms;

    public float spinSpeed = 1;
    private bool spin;

    void Awake()
    {
        HideSteam();
        HideLight();
    }

    void Update()
    {
        if (spin)
        {
            // Example: spinSpeed 1 gives 360 degrees per second, and 0.5 gives 180.
            spinTransforms.ForEach(x => x.Rotate(0, Time.deltaTime * 360 * spinSpeed, 0));
        }
    }

    public void ShowSteam()
    {
        // Null entries are skipped, but the list itself must be assigned.
        systems.ForEach(x =>
        {
            if (x != null)
            {
                var em = x.emission;
                em.enabled = true;
            }
        });
    }
    public void HideSteam()
    {
        systems.ForEach(x =>
        {
            if (x != null)
            {
                var em = x.emission;
                em.enabled = false;
            }
        });
    }
    public void ShowLight()
    {
        spinLights.ForEach(x =>
        {
            if (x != null)
            {
                x.enabled = true;
            }
        });
        spin = true;
    }
    public void HideLight()
    {
        spinLights.ForEach(x =>
        {
            if (x != null)
            {
                x.enabled = false;
            }
        });
        spin = false;
    }
}
