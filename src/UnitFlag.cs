namespace Melradex.Software.Cad.ComponentManager
{
	using System;

	/// <summary>
	/// Which values a parameter holds: its SI value, its imperial value or both.
	/// </summary>
	[Flags]
	public enum UnitFlag
	{
		/// <summary>
		/// </summary>
		None = 0,

		/// <summary>
		/// </summary>
		Si = 1,

		/// <summary>
		/// </summary>
		Imperial = 2
	}
}
