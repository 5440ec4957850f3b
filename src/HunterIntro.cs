/*
 * Holds the cutscene pieces for the hunter's lift entrance and exposes small steps that forward to
 * them: typewriter text, opening the lift doors, steam and lights on every LiftDoorEffects entry,
 * and a lift sound.
 */
using UnityEngine;
using System.Collections.Generic;
using Solnelix;


public class HunterIntro : MonoBehaviour {
    //Local Vars
    public TypewriterText typewriter;
    //Local Components
    public LiftDoorControl liftControl;
    public AudioLibrary liftSound;
    public Transform liftPosition;
    

    //Local Variables
    public List<LiftDoorEffects> liftDoorEffects;


    //Local Funcs
    private void ShowHunterText()
    {
        if (typewriter != null)
        {
            typewriter.ShowText();
        }
    }
    private void HideHunterText()
    {
        if (typewriter != null)
        {
            typewriter.HideText();
        }
    }
    void OpenLiftDoors()
    {
        if (liftControl)
        {
            liftControl.OpenLiftDoors();
        }
    }
    void StartSteam()
    {
        liftDoorEffects.ForEach(x => x.ShowSteam());
    }
    void StopSteam()
    {
        liftDoorEffects.ForEach(x => x.HideSteam());
    }
    void HideLights()
    {
        liftDoorEffects.ForEach(x => x.HideLight());
    }
    void ShowLights()
    {
        liftDoorEffects.ForEach(x => x.ShowLight());
    }

    void LiftSound()
    {
        if (liftSound != null)
        {
            // Plays the lift sound at liftPosition and destroys the returned object's GameObject
            // three seconds later so finished sound objects do not pile up.
            GameObject go = liftSound.PlayWithEffects(liftPosition.position).gameObject;
            Destroy(go, 3);
        }
    }
}
