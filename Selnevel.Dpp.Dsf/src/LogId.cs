namespace Selnevel.Dpp.Dsf {
	#region ログID
	/// <summary>
	/// ログID
	/// </summary>
	public enum LogId : uint {
		/// <summary>
		/// Values are grouped by kind in blocks of 10000.
		/// </summary>
		temp = 0U,

		// システム系
		i000001 = 1U,
		/// <summary>
		/// System IDs sit below 10000; each later group starts at a multiple of 10000.
		/// </summary>
		i000002 = 2U,

		// 表示系
		i010001 = 10001U,

		// 操作系
		i020001 = 20001U,

		// ファイル系
		i030001 = 30001U,

		// 編集系
		i040001 = 40001U,

		// 印刷系
		i050001 = 50001U,
		/// <summary>
		/// Only the print group has several IDs, numbered in a row from 50001.
		/// </summary>
		i050002 = 50002U,
		i050003 = 50003U,
		i050004 = 50004U,
		i050005 = 50005U,
		i050006 = 50006U,
		i050007 = 50007U,

		// 設定系
		i060001 = 60001U,

		// DB系
		i070001 = 70001U,
	}
	#endregion

}
