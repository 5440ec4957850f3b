// Stand-in for InControl's InputManager and InputDevice: no game controllers are attached here, so
// the active device is InControl's null device, whose controls read 0.
namespace InControl
{
    public static class InputManager
    {
        /// <summary>The device last used; with no controllers, the null device.</summary>
        public static InputDevice ActiveDevice { get { return InputDevice.Null; } }
    }

    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None");

        public string Name { get; private set; }

        private InputDevice(string _name)
        {
            Name = _name;
        }

        /// <summary>The right stick's horizontal axis, -1 to 1; the null device has no stick.</summary>
        public float RightStickX { get { return 0f; } }
    }
}
