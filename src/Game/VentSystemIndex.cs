namespace Game
{
	/// <summary>
	/// The vent network a @ref Vent belongs to. When a vent has no saved connections it links to
	/// every vent of the same system, so vents of different values never connect.
	/// </summary>
	public enum VentSystemIndex
	{
		One,
		Two,
		Three
	}
}
