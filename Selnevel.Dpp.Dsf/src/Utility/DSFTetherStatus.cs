/*
 * Tether state as bit flags that can be combined; for example, Connection | Tether gives 0x0005.
 */
using System;
using System.Runtime.InteropServices;

namespace Selnevel.Dpp.Dsf.Utility {
	/// <summary>
	/// DSFTetherStatus
	/// </summary>
	[FlagsAttribute]
	[Serializable]
	[ComVisible(true)]
	public enum DSFTetherStatus : int {
		Connection  = 0x0001, // 接続中
		Cooperation = 0x0002, // カメラ動画制御
		Tether      = 0x0004, // テザー撮影中
	}
}
