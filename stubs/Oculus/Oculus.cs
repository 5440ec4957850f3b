// Stand-in for the Oculus Utilities' OVRInput and the Oculus Avatar SDK types that
// src/OvrAvatarTypes.cs refers to: no headset or touch controllers are attached here, so
// controllers sit at the tracking origin.
using UnityEngine;

public static class OVRInput
{
    /// <summary>The controllers, as bits: Touch is both touch controllers.</summary>
    [System.Flags]
    public enum Controller
    {
        None = 0,
        LTouch = 0x01,
        RTouch = 0x02,
        Touch = LTouch | RTouch
    }

    /// <summary>The controller's position relative to the tracking origin; with no controller, the origin.</summary>
    public static Vector3 GetLocalControllerPosition(Controller controllerType)
    {
        return Vector3.zero;
    }

    /// <summary>The controller's rotation relative to the tracking origin; with no controller, none.</summary>
    public static Quaternion GetLocalControllerRotation(Controller controllerType)
    {
        return Quaternion.identity;
    }
}

/// <summary>An avatar asset (mesh or texture) loaded by the avatar SDK.</summary>
public class OvrAvatarAsset
{
}

/// <summary>A hand controller's buttons, triggers and stick as the avatar SDK reads them (no field is read here).</summary>
public struct ovrAvatarHandInputState
{
}

/// <summary>A render part's material layers as the avatar SDK passes them (no field is read here).</summary>
public struct ovrAvatarMaterialState
{
}
