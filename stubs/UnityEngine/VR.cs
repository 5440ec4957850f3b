// Stand-in for UnityEngine.VR (plain engine stand-in: no headset; VR is off until the code turns it on, and the setting is kept).
namespace UnityEngine.VR
{
    /// <summary>The VR settings: enabled is kept as set (off at start).</summary>
    public static class VRSettings
    {
        public static bool enabled { get; set; }
    }

    /// <summary>Head tracking: with no headset there is no pose to recenter.</summary>
    public static class InputTracking
    {
        public static void Recenter() { }
    }
}
