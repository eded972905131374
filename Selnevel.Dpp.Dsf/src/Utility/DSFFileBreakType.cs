using System;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// File Break Type
	/// </summary>
	public enum DSFFileBreakType : Int32 {
		/// <summary>
		/// 全て
		/// </summary>
		All = 0,
		/// <summary>
		/// 先頭
		/// </summary>
		Start,
		/// <summary>
		/// 中間
		/// </summary>
		Middle,
		/// <summary>
		/// 最後
		/// </summary>
		End,
		/// <summary>
		/// 無効
		/// </summary>
		Invalid,
	}
}
