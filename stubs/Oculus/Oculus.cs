// Stand-in for the Oculus Utilities' OVRInput and the Oculus Avatar SDK types that
// src/OvrAvatarTypes.cs refers to (a device stand-in): the touch controllers' poses are what the
// host feeds (SetLocalControllerPose); until then they sit at the tracking origin.
using System.Collections.Generic;
using UnityEngine;

public static class OVRInput
{
    static readonly Dictionary<Controller, KeyValuePair<Vector3, Quaternion>> poses = new Dictionary<Controller, KeyValuePair<Vector3, Quaternion>>();

    /// <summary>The host's part: where a touch controller is, relative to the tracking origin.</summary>
    public static void SetLocalControllerPose(Controller controllerType, Vector3 position, Quaternion rotation)
    {
        poses[controllerType] = new KeyValuePair<Vector3, Quaternion>(position, rotation);
    }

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
        return poses.TryGetValue(controllerType, out var pose) ? pose.Key : Vector3.zero;
    }

    /// <summary>The controller's rotation relative to the tracking origin; with no controller, none.</summary>
    public static Quaternion GetLocalControllerRotation(Controller controllerType)
    {
        return poses.TryGetValue(controllerType, out var pose) ? pose.Value : Quaternion.identity;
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
