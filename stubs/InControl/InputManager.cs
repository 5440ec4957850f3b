// Stand-in for InControl's InputManager and InputDevice: no game controllers are attached unless the
// host attaches one (a device stand-in: the host feeds its stick); otherwise the active device is
// InControl's null device, whose controls read 0.
namespace InControl
{
    public static class InputManager
    {
        static InputDevice attached;

        /// <summary>The device last used; with no controllers, the null device.</summary>
        public static InputDevice ActiveDevice { get { return attached ?? InputDevice.Null; } }

        /// <summary>The host's part: a controller is plugged in (null unplugs it).</summary>
        public static void AttachDevice(InputDevice _device) { attached = _device; }
    }

    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None");

        public string Name { get; private set; }

        public InputDevice(string _name)
        {
            Name = _name;
        }

        /// <summary>The right stick's horizontal axis, -1 to 1, as the host feeds it; the null device's reads 0.</summary>
        public float RightStickX { get { return this == Null ? 0f : rightStickX; } set { rightStickX = UnityEngine.Mathf.Clamp(value, -1f, 1f); } }
        float rightStickX;
    }
}
