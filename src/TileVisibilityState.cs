/// <summary>
/// The state of visibility of a Tile
/// </summary>
public enum TileVisibilityState
{
	/// <summary>
	/// Revealed by remains of a tile where player has been before
	/// </summary>
	Blackout,
	/// <summary>
	/// Gets revealed by going close to a tile without being able to see the actual content
	/// </summary>
	Shroud,
	/// <summary>
	/// Revealed by the Controlled Objects
	/// </summary>
	Visible,
	/// <summary>
	/// Revealed by the Controlled Objects, used when the previous visibility state has been lost.
	/// (If you go close to a grass tile (block los) via a water tile (does not block los), that tile gets revealed.
	/// Upon leaving the shroud state, it goes to purge state (to 'reveal'/game through the blocking los tile)
	/// </summary>
	Purge
}
