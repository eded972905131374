using System;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// Filter Key
	/// </summary>
	public enum DSFFilterKey : Int32 {
		/// <summary>
		/// ファイル形式
		/// </summary>
		FileType = 0,
		/// <summary>
		/// 撮影日時
		/// </summary>
		PhotoDate,
		/// <summary>
		/// チェックマーク
		/// </summary>
		Checkmark,
		/// <summary>
		/// レーティング
		/// </summary>
		Rating,
		/// <summary>
		/// モデル名
		/// </summary>
		ModelName,
		/// <summary>
		/// レンズ
		/// </summary>
		LensName,
		/// <summary>
		/// ISO
		/// </summary>
		ISO,
		/// <summary>
		/// シャッタースピード
		/// </summary>
		ShutterSpeed,
		/// <summary>
		/// 絞り値
		/// </summary>
		ApertureValue,
		/// <summary>
		/// 焦点距離
		/// </summary>
		FocalLength,
		/// <summary>
		/// RAWの種類(SRAW1とSRAW2以外)
		/// </summary>
		RAWType,
		/// <summary>
		/// レシピ更新済み
		/// </summary>
		RecipeModified,
		/// <summary>
		/// ピクチャースタイルランキングの最大評価点
		/// </summary>
		PSFScore,
	}
}
