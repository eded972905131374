using System;
using Selnevel.Dpp.Dsf.Image;

namespace Selnevel.Dpp.Dsf.Batch {
	/// <summary>
	/// 印刷バッチ・タスク・プロセスRC(DSFPrintBatchTaskProcess)
	/// </summary>
	/// <remarks>
	/// 印刷関連のタスク処理を扱う
	/// </remarks>
	public class DSFPrintBatchTaskProcess : DSFBatchTaskProcess {

		/// <summary>
		/// DSFPrintBatchTaskProcess
		/// </summary>
		/// <param name="images">対象画像</param>
		/// <param name="propertyID">プロパティID</param>
		public DSFPrintBatchTaskProcess(DSFImage[] images, UInt32 propertyID) : base(images, propertyID) {
		

		}

		/// <summary>
		/// PrintModeの設定
		/// </summary>
		/// <param name="mode">PrintModeのState</param>
		/// <returns>エラーコード</returns>
		public UInt32 SetPrintMode(UInt32 mode) {
			// Same no-handle code 97 as Execute in the base class.
			if (batchProcessHandle == IntPtr.Zero) {
				return DPPMWare.DPP_ERR_INVALID_HANDLE;
			}

			// The mode is written as a 4-byte value to property 0x000B0001 of item 0.
			return DPPMWare.DppMWSetPropertyDataWithIDValue(batchProcessHandle, 0UL, DPPMWare.PropID_PrintMode, 0, sizeof(Int32), mode);

		}
	}
}
