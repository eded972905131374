/*
 * Builds a native batch task over a set of images and then applies a property state or a recipe to
 * it. Both constructors go through CreateBatchTaskProcessThumbnail. It collects thumbnail IDs and
 * per-ID flags, hands them to CreateProcess to obtain batchProcessHandle, and runs the supplied
 * action only if that succeeds. batchProcessHandle is inherited state that
 * NeedBatchTaskProgressWindow and Execute compare with zero before they call the native layer. The
 * constructors do not expose the returned error code, so a failed build shows up only as a zero
 * handle, and Execute then returns DPP_ERR_INVALID_HANDLE.
 */
using System;
using System.Collections.Generic;

using Selnevel.Dpp.Dsf.Image;

namespace Selnevel.Dpp.Dsf.Batch {
	/// <summary>
	/// バッチ・タスク・プロセスRC(DSFBatchTaskProcess)
	/// </summary>
	/// <remarks>
	/// タスク関連の処理を実行する
	/// </remarks>
	public class DSFBatchTaskProcess : DSFBatchObject {
		/// <summary>
		/// DSFBatchTaskProcess
		/// </summary>
		/// <param name="images">対象画像</param>
		/// <param name="propertyID">プロパティID</param>
		/// <remarks>
		/// RAWとJPEGを結合して処理するプロパティID
		/// PropertyID.DPP_BATCH_TASK_ID_CROP_ROTATE_RECIPE
		/// PropertyID.DPP_BATCH_TASK_ID_COPY_STAMP_RECIPE
		/// PropertyID.DPP_BATCH_TASK_ID_RETOUCH_SOFT_FOCUS_RECIPE
		/// PropertyID.DPP_BATCH_TASK_ID_RETOUCH_NOISE_REDUC_RECIPE
		/// PropertyID.DPP_BATCH_TASK_ID_RETOUCH_BRUSH_RECIPE
		/// </remarks>
		public DSFBatchTaskProcess(DSFImage[] images, UInt32 propertyID) {
			// The lambda delays SetPropertyState until after the handle exists, because
			// SetPropertyState reads batchProcessHandle.
			var setStateFunc = new Action(() => SetPropertyState(propertyID));

			// These are the property IDs for which each image's attached child is added to the
			// batch next to its parent. propertyID must match one of them exactly.
			UInt32[] targetPropertyID = new UInt32[] {
				// PropertyID.Main.TypeID.DPP_BATCH_TASK_ID_CROP_ROTATE_RECIPE
				(UInt32)(0x0B000001),
				// PropertyID.Main.TypeID.DPP_BATCH_TASK_ID_COPY_STAMP_RECIPE
				(UInt32)(0x0B000002),
				// PropertyID.Main.TypeID.DPP_BATCH_TASK_ID_RETOUCH_SOFT_FOCUS_RECIPE
				(UInt32)(0x0B000003),
				// PropertyID.Main.TypeID.DPP_BATCH_TASK_ID_RETOUCH_NOISE_REDUC_RECIPE
				(UInt32)(0x0B000004),
				// PropertyID.Main.TypeID.DPP_BATCH_TASK_ID_RETOUCH_BRUSH_RECIPE
				(UInt32)(0x0B000005)
			};

			// This is true only for the five listed IDs. For example, 0x0B000003 gives true, while
			// any other ID gives false, and then children are left out of the batch.
			Boolean applyCombineRawAndJpegProprty = Array.Exists(targetPropertyID, p => p == propertyID);

			CreateBatchTaskProcessThumbnail(images, setStateFunc, applyCombineRawAndJpegProprty);
		}

		/// <summary>
		/// DSFBatchTaskProcess
		/// </summary>
		/// <param name="images">対象画像</param>
		/// <param name="recipe">レシピ</param>
		public DSFBatchTaskProcess(DSFImage[] images, DSFRecipe recipe) {
			// The recipe path always passes true, so every non-null image that has a Child gets
			// that child added.
			var setRecipeFunc = new Action(() => SetRecipe(recipe));

			CreateBatchTaskProcessThumbnail(images, setRecipeFunc, true);
		}

		/// <summary>
		/// CreateBatchTaskProcessThumbnailを作成
		/// </summary>
		/// <param name="images">対象画像</param>
		/// <param name="batchTaskAction">バッチタスクの開始後に行う処理</param>
		/// <param name="applyCombineRawAndJpegPropertyID">プロパティIDによる結合動作の有無</param>
		/// <returns>エラーコード</returns>
		private UInt32 CreateBatchTaskProcessThumbnail(DSFImage[] images, Action batchTaskAction, Boolean applyCombineRawAndJpegPropertyID) {

			// If a handle already exists, this returns success without building a new one, so the
			// existing handle is never replaced.
			if (batchProcessHandle != IntPtr.Zero) {
				return 0U;
			}

			// Only images[0] is checked, and its ThumbnailProcessHandle is used for the whole
			// batch. The later images are assumed to belong to the same thumbnail process.
			if (images == null || images.Length == 0 || images[0] == null || images[0].ThumbnailProcessHandle == IntPtr.Zero) {
				return DPPMWare.DPP_ERR_INTERNAL_ERROR;
			}

			// サムネイル処理ハンドル
			IntPtr processHandle = images[0].ThumbnailProcessHandle;

			// サムネイルIDリスト
			List<UInt64> thumbnailIDList = new List<UInt64>();

			// サムネイルIDごとの動作指示ビットフィールド情報
			List<Int32> inParamList = new List<Int32>();

			// Null entries are skipped. Each image adds its own ID, and when combining applies and
			// it has a Child, the child's ID follows directly with the same flag. Example: A has
			// child A2 and B has none, with combining on, gives IDs [A, A2, B] and flags [2, 2,
			// 0]. With combining off the result is [A, B] and [0, 0].
			Array.ForEach(images, new Action<DSFImage>(i => {
				if (i != null) {
					DSFImage child = i.Child;
					Int32 flags = (applyCombineRawAndJpegPropertyID && child != null) ? 0x0002 : 0x0000;

					thumbnailIDList.Add(i.ThumbnailID);
					inParamList.Add(flags);

					if (applyCombineRawAndJpegPropertyID && child != null) {
						thumbnailIDList.Add(child.ThumbnailID);
						inParamList.Add(flags);
					}
				}
			}));

			// The two lists always grow together, so the ID array and the flag array keep the same
			// length and index order.
			UInt32 ret = CreateProcess(processHandle, thumbnailIDList.ToArray(), inParamList.ToArray());

			if (DPPMWare.IsError(ret)) {
				return ret;
			}

			// This runs only once the handle exists. Its own return code is ignored, and 0 is
			// returned.
			batchTaskAction();

			return 0U;
		}

		/// <summary>
		/// CreateProcessを作成
		/// </summary>
		/// <param name="processHandle">サムネイル処理ハンドル</param>
		/// <param name="thumbnailIDs">サムネIDリスト</param>
		/// <param name="inParams">サムネIDごとの動作指示ビットフィールド情報</param>
		/// <returns>エラーコード</returns>
		private UInt32 CreateProcess(IntPtr processHandle, UInt64[] thumbnailIDs, Int32[] inParams) {
			// This repeats the caller's guard, so an existing handle is kept and reported as
			// success.
			if (batchProcessHandle != IntPtr.Zero) {
				return 0U;
			}

			IntPtr thumbnailIDHandle = IntPtr.Zero;
			IntPtr inParamHandle = IntPtr.Zero;

			try {

				UInt32 ret = DPPMWare.DPP_ERR_INTERNAL_ERROR;

				//====================
				// サムネイルID配列の取得
				//====================
				ret = DPPMWare.DppMWCreateNumber64Array(out thumbnailIDHandle);
				if (DPPMWare.IsError(ret)) {
					return ret;
				}

				//====================
				// サムネイルID配列
				foreach (UInt64 thumbnailID in thumbnailIDs) {
					// Any failed append returns at once, and the finally block still releases both
					// native arrays.
					ret = DPPMWare.DppMWAddNumber64ArrayItem(thumbnailIDHandle, thumbnailID);
					if (DPPMWare.IsError(ret)) {
						return ret;
					}
				}

				//====================
				// サムネイルIDごとの動作指示ビットフィールド情報配列の取得
				//====================
				ret = DPPMWare.DppMWCreateNumberArray(out inParamHandle);
				if (DPPMWare.IsError(ret)) {
					return ret;
				}

				//====================
				// サムネイルIDごとの動作指示ビットフィールド情報配列
				foreach (Int32 inParam in inParams) {
					ret = DPPMWare.DppMWAddNumberArrayItem(inParamHandle, inParam);
					if (DPPMWare.IsError(ret)) {
						return ret;
					}
				}

				//====================
				// バッチ処理
				//====================
				ret = DPPMWare.DppMWCreateBatchTaskProcessEx(processHandle, thumbnailIDHandle, inParamHandle, batchProgressHandler, IntPtr.Zero, out batchProcessHandle);
				// The out handle is reset to zero on failure, so the zero checks in the other
				// methods treat the task as never created.
				if (DPPMWare.IsError(ret)) {
					batchProcessHandle = IntPtr.Zero;
					return ret;
				}

			} finally {
				// The temporary ID and flag arrays are released on every path, including success,
				// once the batch call has been made. The batch handle itself is kept.
				if (thumbnailIDHandle != IntPtr.Zero) {
					DPPMWare.DppMWRelease(thumbnailIDHandle);
					thumbnailIDHandle = IntPtr.Zero;
				}

				if (inParamHandle != IntPtr.Zero) {
					DPPMWare.DppMWRelease(inParamHandle);
					inParamHandle = IntPtr.Zero;
				}
			}


			return 0U;
		}

		/// <summary>
		/// プロパティIDに対して、Stateの切替を設定
		/// </summary>
		/// <param name="propertyID">プロパティID</param>
		/// <returns>エラーコード</returns>
		private UInt32 SetPropertyState(UInt32 propertyID) {
			// This sets the given property to DppState.On on the batch handle, and the error code
			// passes straight back.
			return DPPMWare.DppMWSetPropertyStateWithIDEx(batchProcessHandle, 0UL, propertyID, 0, DPPMWare.DppState.On);
		}

		/// <summary>
		/// RecipeのStateを設定
		/// </summary>
		/// <param name="recipe">RecipLink</param>
		/// <returns>エラーコード</returns>
		private UInt32 SetRecipe(DSFRecipe recipe) {
			// recipe must be non-null, because its RecipeHandle is read directly and passed to the
			// batch handle.
			return DPPMWare.DppMWSetRecipeWithIDEx(batchProcessHandle, 0UL, 0, recipe.RecipeHandle);
		}
	

		/// <summary>
		/// DisplayProgressWindowが必要
		/// </summary>
		/// <returns>true:必要／false:不要またはエラー</returns>
		public Boolean NeedBatchTaskProgressWindow() {
			// This returns false both when no handle exists and when the native query fails, so
			// false does not separate "not needed" from an error.
			if (batchProcessHandle == IntPtr.Zero) {
				return false;
			}

			Boolean result = false;
			UInt32 ret = DPPMWare.DppMWNeedBatchTaskProgressWindow(batchProcessHandle, out result);
			if (DPPMWare.IsError(ret)) {
				return false;
			}

			return result;
		}

		/// <summary>
		/// バッチタスクを開始
		/// </summary>
		public UInt32 Execute() {
			// Without a handle there is nothing to run, so this returns DPP_ERR_INVALID_HANDLE
			// instead of calling the native layer.
			if (batchProcessHandle == IntPtr.Zero) {
				return DPPMWare.DPP_ERR_INVALID_HANDLE;
			}

			return DPPMWare.DppMWExecuteBatchTask(batchProcessHandle);
		}
	}
}
