using System;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// Preview Action Type
	/// </summary>
	public enum DSFPreviewActionType : Int32 {
		/// <summary>
		/// Default
		/// </summary>
		Default = 0,

		/// <summary>
		/// Scroll
		/// </summary>
		Scroll = 1,

		/// <summary>
		/// Scroll End
		/// </summary>
		ScrollEnd = 2,

		/// <summary>
		/// Property Change
		/// </summary>
		PropertyChange = 3,

		/// <summary>
		/// RGB Info
		/// </summary>
		RGBInfo = 4,
	}
}
