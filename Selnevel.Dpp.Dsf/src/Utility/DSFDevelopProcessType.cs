using System;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// Develop Process Type
	/// </summary>
	public enum DSFDevelopProcessType : Int32 {
		/// <summary>
		/// Default
		/// </summary>
		Default = 0,
		/// <summary>
		/// RAWのみ
		/// </summary>
		RawOnly = 1,
		/// <summary>
		/// Before/After 2画像
		/// </summary>
		BeforeAfter2Image = 2,
		/// <summary>
		/// Before/After 左右分割
		/// </summary>
		BeforeAfterSplitLeftRight = 3,
		/// <summary>
		/// Before/After 上下分割
		/// </summary>
		BeforeAfterSplitTopBottom = 4,
	}
}
