using System;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// Batch Data Object Type
	/// </summary>
	public enum DSFBatchDataObjectType : Int32 {
		/// <summary>
		/// バッチ処理の定義
		/// </summary>
		BatchJob,
		/// <summary>
		/// レシピファイル保存
		/// </summary>
		SaveRecipe,
		/// <summary>
		/// アクティブ画像
		/// </summary>
		Activated,
	}
}
