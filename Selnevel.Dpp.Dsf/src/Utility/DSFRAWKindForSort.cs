using System;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// RAW Kind For Sort
	/// </summary>
	public enum DSFRAWKindForSort : Int32 {
		/// <summary>
		/// CRAW
		/// </summary>
		CRAW = 0,
		/// <summary>
		/// LRAW
		/// </summary>
		LRAW,
		/// <summary>
		/// MRAW
		/// </summary>
		MRAW,
		/// <summary>
		/// SRAW
		/// </summary>
		SRAW,
		/// <summary>
		/// SRAW1
		/// </summary>
		SRAW1,
		/// <summary>
		/// SRAW2
		/// </summary>
		SRAW2,
		/// <summary>
		/// dpRAW
		/// </summary>
		DPRAW,
		/// <summary>
		/// RAWバーストモード
		/// </summary>
		RawBurstMode,
		/// <summary>
		/// CRM
		/// </summary>
		CRM,
		/// <summary>
		/// 判別不可
		/// </summary>
		UnKnown,
	}
}
