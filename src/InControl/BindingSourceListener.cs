/*
 * Contract for a listener that can be reset and that returns a binding source from a device.
 */
namespace InControl
{
	public interface BindingSourceListener
	{
		void Reset();
		BindingSource Listen( BindingListenOptions listenOptions, InputDevice device );
	}
}
