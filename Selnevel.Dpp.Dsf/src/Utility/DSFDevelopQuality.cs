using System;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// DSFDevelopQuality
	/// </summary>
	public enum DSFDevelopQuality : Int32 {
		/// <summary>
		/// Half
		/// </summary>
		Half = 0,
		
		/// <summary>
		/// Low
		/// </summary>
		Low = 1,

		/// <summary>
		/// Normal
		/// </summary>
		Normal = 2,

		/// <summary>
		/// High
		/// </summary>
		High = 3,
	}
}
