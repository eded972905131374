using System;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// Preview Process Type
	/// </summary>
	public enum DSFPreviewProcessType : Int32 {
		/// <summary>
		/// 通常
		/// </summary>
		Normal = 0,

		/// <summary>
		/// 比較
		/// </summary>
		Multi = 1,

		/// <summary>
		/// 編集
		/// </summary>
		SecondWindow = 2,

		/// <summary>
		/// 編集(小窓)
		/// </summary>
		SmallWindow = 3,

		/// <summary>
		/// 回転・傾き補正
		/// </summary>
		CropRotate = 4,

		/// <summary>
		/// コピースタンプ
		/// </summary>
		CopyStamp = 5,

		/// <summary>
		/// ﾚﾝｽﾞ光学補正(機会光学補正)
		/// </summary>
		Lens = 6,

		/// <summary>
		/// ナビゲーション
		/// </summary>
		Navigator = 7,

		/// <summary>
		/// 硬調化&ノイズ低減 ブラシ
		/// </summary>
		Brush = 8,

	}

}
