namespace InControl
{
	/// <summary>
	/// This is the type of binding usually created via binding source listening.
	/// </summary>
	public enum BindingSourceType
	{
		/// <summary>
		/// The binding source type is not known.
		/// </summary>
		None,

		/// <summary>
		/// The binding source is a device input, like a button or analog input.
		/// </summary>
		DeviceBindingSource,

		/// <summary>
		/// The binding source is a keyboard key.
		/// </summary>
		KeyBindingSource,

		/// <summary>
		/// The binding source is a mouse button or analog axis.
		/// </summary>
		MouseBindingSource,

		/// <summary>
		/// The binding is a device binding that is not mapped to a device control.
		/// </summary>
		UnknownDeviceBindingSource
	}
}
