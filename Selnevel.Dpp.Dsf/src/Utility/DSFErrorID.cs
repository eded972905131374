using System;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// Error ID
	/// </summary>
	public enum DSFErrorID : Int32 {
		/// <summary>
		/// 未知のエラー
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// エラー
		/// </summary>
		Error = 1,
	}
}
