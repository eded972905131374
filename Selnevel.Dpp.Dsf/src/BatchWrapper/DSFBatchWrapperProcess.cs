/*
 * Wraps a native batch-wrapper process. Create builds the object and calls the virtual Initialize
 * to obtain batchProcessHandle, and on failure it disposes the object and returns null.
 * SetCallbackAction installs actions that turn progress into ProgressUpdated, which carries only
 * the percent, and completion into ProgressCompleted. Execute then starts the native run on the
 * stored handle.
 */
using System;

namespace Selnevel.Dpp.Dsf.BatchWrapper {
	/// <summary>
	/// バッチラッパー・プロセス(DSFBatchWrapperProcess)
	/// </summary>
	/// <remarks>
	///バッチラッパー処理を扱う
	/// </remarks>
	public class DSFBatchWrapperProcess : Batch.DSFBatchObject {
		/// <summary>
		/// 進捗更新イベント
		/// </summary>
		public event EventHandler<Selnevel.Dpp.Common.Utility.DPPEventArgs<UInt32>> ProgressUpdated;

		/// <summary>
		/// 処理完了イベント
		/// </summary>
		public event EventHandler ProgressCompleted;

		/// <summary>
		/// Create
		/// </summary>
		/// <param name="batchWrapperType">バッチ・ラッパーID</param>
		/// <returns>DSFBatchWrapperProcess</returns>
		public static DSFBatchWrapperProcess Create(DPPMWare.DppMWBatchWrapperType batchWrapperType) {
			DSFBatchWrapperProcess process = new DSFBatchWrapperProcess();
			if (process == null) {
				return null;
			}

			// Initialize is virtual, so subclasses can add steps after the handle is created. Any
			// error code from them also causes disposal and a null result.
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
		protected DSFBatchWrapperProcess() {

		}

		/// <summary>
		/// バッチ・ラッパー処理ハンドル作成
		/// </summary>
		/// <param name="batchWrapperType">バッチ・ラッパーID</param>
		/// <returns>ErrorCode</returns>
		protected virtual UInt32 Initialize(DPPMWare.DppMWBatchWrapperType batchWrapperType) {
			IntPtr processHandle = IntPtr.Zero;

			// The inherited batchProgressHandler is passed as the native progress callback, with a
			// zero context pointer.
			UInt32 code = DPPMWare.DppMWCreateBatchWrapperProcess(batchWrapperType, batchProgressHandler, IntPtr.Zero, out processHandle);

			if (DPPMWare.IsError(code)) {
				return code;
			}

			// The handle is stored only on success, so a failed creation leaves batchProcessHandle
			// unchanged.
			this.batchProcessHandle = processHandle;

			return 0U;
		}

		/// <summary>
		/// Set Callback Action
		/// </summary>
		protected override void SetCallbackAction() {

			// Of the six callback values, only percent reaches subscribers. The file paths, error
			// and counts are dropped here.
			this.BatchCurrentProgressAction = (srcFilePath, dstFilePath, dppError, currentProcessNum, processNum, percent) => {
				if (ProgressUpdated != null) {
					ProgressUpdated(
							this,
							new Selnevel.Dpp.Common.Utility.DPPEventArgs<UInt32>(
										percent
								)
						);
				}
			};

			BatchCompletedAction = () => {
				if (ProgressCompleted != null) {
					ProgressCompleted(
							this,
							EventArgs.Empty
						);
				}
			};

		}

		/// <summary>
		/// バッチラッパー処理実行
		/// </summary>
		/// <returns>ErrorCode</returns>
		public UInt32 Execute() {
			// There is no zero-handle check here. Objects returned by Create always hold a handle,
			// because Create returns null whenever Initialize fails.
			return DPPMWare.DppMWExecuteBatchWrapper(this.batchProcessHandle);
		}
	}

}
