using System;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// Sort Key
	/// </summary>
	public enum DSFSortKey : Int32 {
		/// <summary>
		/// ファイル名
		/// </summary>
		FileName = 0,
		/// <summary>
		/// ファイル形式
		/// </summary>
		FileType,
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
		/// 独自(デフォルト昇順)
		/// </summary>
		Custom,
		/// <summary>
		/// 画像サイズ
		/// </summary>
		ImageSize,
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
