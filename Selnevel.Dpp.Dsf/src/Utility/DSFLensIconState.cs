using System;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// DSFLensIconState
	/// </summary>
	public enum DSFLensIconState : Int32 {
		/// <summary>
		/// 表示しない
		/// </summary>
		None = 0,

		/// <summary>
		/// レンズアイコンを表示
		/// </summary>
		Lens = 1,

		/// <summary>
		/// DLOアイコンを表示
		/// </summary>
		DLO = 2,

	}
}
