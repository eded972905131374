/*
 * Creates a batch-wrapper process that also registers a destination path for one image. Create
 * stores dsfImage and dstFilePath before it calls Initialize, because the override reads both
 * after the base class has created the handle.
 */
using System;

using Selnevel.Dpp.Dsf.Image;

namespace Selnevel.Dpp.Dsf.BatchWrapper {
	/// <summary>
	/// RAWムービーのRawカットプロセス(DSFRawMovieCutter)
	/// </summary>
	/// <remarks>
	///RawMovieCutter処理を扱う
	/// </remarks>
	public class DSFRawMovieCutter : DSFBatchWrapperProcess {

		private DSFImage dsfImage;
		private String dstFilePath;

		/// <summary>
		/// Create
		/// </summary>
		/// <param name="batchWrapperType">バッチ・ラッパーID</param>
		/// <param name="dsfImage">DSFImage</param>
		/// <param name="dstFilePath">保存先パス</param>
		/// <returns>DSFBatchWrapperProcess</returns>
		public static DSFRawMovieCutter Create(DPPMWare.DppMWBatchWrapperType batchWrapperType, DSFImage dsfImage, String dstFilePath) {
			DSFRawMovieCutter process = new DSFRawMovieCutter();
			if (process == null) {
				return null;
			}

			// Both fields must be set before Initialize runs. Otherwise the override would pass a
			// null image or path to AddDstPathToBatchWrapper.
			process.dsfImage = dsfImage;
			process.dstFilePath = dstFilePath;

			UInt32 code = process.Initialize(batchWrapperType);
			if (DPPMWare.IsError(code)) {
				process.Dispose();
				return null;
			}

			return process;
		}

		/// <summary>
		/// constractor
		/// </summary>
		protected DSFRawMovieCutter() {

		}

		/// <summary>
		/// バッチ・ラッパー処理ハンドル作成
		/// </summary>
		/// <param name="batchWrapperType">バッチ・ラッパーID</param>
		/// <returns>ErrorCode</returns>
		protected override UInt32 Initialize(DPPMWare.DppMWBatchWrapperType batchWrapperType) {
			UInt32 code = base.Initialize(batchWrapperType);
			if (DPPMWare.IsError(code)) {
				return code;
			}

			// This runs after base.Initialize, so batchProcessHandle is already non-zero. A
			// failure here makes Create dispose the object and return null.
			code = this.dsfImage.AddDstPathToBatchWrapper(this.batchProcessHandle, this.dstFilePath);
			if (DPPMWare.IsError(code)) {
				return code;
			}

			return 0U;
		}
	}
}
