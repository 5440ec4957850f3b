/*
 * The axes along which a drag may move: both, horizontal or vertical.
 */
namespace InControl
{
	public enum DragAxis
	{
		Both,
		Horizontal,
		Vertical
	}
}
