using System;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// Click Type
	/// </summary>
	public enum DSFClickType : Int32 {
		/// <summary>
		/// 無し
		/// </summary>
		None = 0,

		// 現像系
		/// <summary>
		/// ホワイトバランス
		/// </summary>
		WhiteBalance = 1,
		/// <summary>
		/// シャドウ
		/// </summary>
		Shadow = 2,
		/// <summary>
		/// グレー
		/// </summary>
		Gray = 3,
		/// <summary>
		/// ハイライト
		/// </summary>
		Hilight = 4,
		/// <summary>
		/// クリック指定補正
		/// </summary>
		SendWhiteBalance = 5
	}
}
