namespace InControl
{
	/// <summary>
	/// None is value 0, an unknown range. Each other name lists the range from one end to the
	/// other, so OneToMinusOne is MinusOneToOne reversed, and OneToZero is ZeroToOne reversed.
	/// </summary>
	public enum InputRangeType
	{
		/// <summary>
		/// The input type is not known.
		/// </summary>
		None,

		/// <summary>
		/// Outputs values from -1.0 to 1.0. (Standard for Joystick axes)
		/// </summary>
		MinusOneToOne,

		/// <summary>
		/// Outputs values from 1.0 to -1.0.
		/// </summary>
		OneToMinusOne,

		/// <summary>
		/// Outputs values from 0.0 to 1.0. (Standard for triggers)
		/// </summary>
		ZeroToOne,

		/// <summary>
		/// Outputs values from 0.0 to -1.0. (Standard for triggers)
		/// </summary>
		ZeroToMinusOne,

		/// <summary>
		/// Outputs values from 1.0 to 0.0.
		/// </summary>
		OneToZero,

		/// <summary>
		/// Outputs values from -1.0 to 0.0.
		/// </summary>
		MinusOneToZero,

		/// <summary>
		/// Outputs zero or greater values from 0.0 to -infinity, where 0.0 is neutral position, and negative infinity is full.
		/// </summary>
		ZeroToNegativeInfinity,

		/// <summary>
		/// Outputs zero or greater values from 0.0 to infinity, where 0.0 is neutral position, and positive infinity is full.
		/// </summary>
		ZeroToPositiveInfinity,

		/// <summary>
		/// Outputs any value from negative infinity to positive infinity.
		/// </summary>
		Everything
	}
}
