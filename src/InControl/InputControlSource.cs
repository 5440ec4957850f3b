/*
 * Contract for reading a control's analog value and its on/off state from an input device.
 */
namespace InControl
{
	public interface InputControlSource
	{
		float GetValue( InputDevice inputDevice );
		bool GetState( InputDevice inputDevice );
	}
}
