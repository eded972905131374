/*
 * Builds a native focus-stacking batch script from a set of images plus four settings, or rebuilds
 * one from a serialized file. The public Create overloads make the object, publish it through the
 * out parameter and return the private Create's error code. The image-based path creates the
 * handle, applies the system recipe, registers every image with its recipe, and then stores
 * complex, bokeh, smooth and the auto-brightness flag as properties. Each step runs only if every
 * earlier one succeeded.
 */
using System;
using Selnevel.Dpp.Dsf.Image;

namespace Selnevel.Dpp.Dsf.Composite
{
    /// <summary>
    /// FocusStacking Batch script
    /// </summary>
    public class DSFFocusStackingBatchScript : DSFCompositeScript
    {
        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="imageListManager">イメージリストマネージャクラス</param>
        /// <param name="selectImageList">画像リスト</param>
        /// <param name="complex">設定データ</param>
        /// <param name="bokeh">設定データ</param>
        /// <param name="smooth">設定データ</param>
        /// <param name="isAutoBrightEnabled">設定データ</param>
        /// <param name="script">生成したスクリプトクラスのインスタンス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(DSFImageListManager imageListManager, DSFImage[] selectImageList, int complex, int bokeh, int smooth, bool isAutoBrightEnabled, out DSFFocusStackingBatchScript script)
        {
            script = new DSFFocusStackingBatchScript();
            uint err = DPPMWare.DPP_CORE_S_OK;

            if (null != script)
            {
                err = script.Create(imageListManager.ThumbnailProcessHandle, selectImageList, complex, bokeh, smooth, isAutoBrightEnabled);
            }
            else
            {
                err = DPPMWare.DPP_CORE_E_OUTOFMEMORY;
            }
            return err;
        }

        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="scriptPath">スクリプトファイルパス</param>
        /// <param name="script">スクリプトクラス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(string scriptPath, out DSFFocusStackingBatchScript script)
        {
            script = new DSFFocusStackingBatchScript();
            uint err = DPPMWare.DPP_CORE_S_OK;

            if (null != script)
            {
                err = script.Create(scriptPath);
            }
            else
            {
                err = DPPMWare.DPP_CORE_E_OUTOFMEMORY;
            }
            return err;
        }

        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="thumbnailProcessHandle">サムネイルプロセスハンドル</param>
        /// <param name="selectImageList">画像リスト</param>
        /// <param name="complex">設定データ</param>
        /// <param name="bokeh">設定データ</param>
        /// <param name="smooth">設定データ</param>
        /// <param name="isAutoBrightEnabled">設定データ</param>
        /// <returns>エラーコード</returns>
        unsafe private uint Create(IntPtr thumbnailProcessHandle, DSFImage[] selectImageList, int complex, int bokeh, int smooth, bool isAutoBrightEnabled)
        {
            // Every step below is gated on err, so the first failure skips all later steps and is
            // returned as is.
            uint err = DPPMWare.DPP_CORE_S_OK;
            // 生成処理
            err = DPPMWare.DppMWCreateFocusStackingBatchScript(thumbnailProcessHandle, out scriptHandle);

            if (DPPMWare.IsOK(err))
            {
                // システムレシピの設定
                err = DSF.SetSystemRecipeToHandle(scriptHandle);
            }

            if (DPPMWare.IsOK(err))
            {
                // Images are registered before the settings, so an empty image array stops the
                // settings from being written, because AddImage then returns
                // DPP_CORE_E_UNEXPECTED.
                err = AddImage(selectImageList);
            }

            if (DPPMWare.IsOK(err))
            {
                // The four settings go to four consecutive property IDs in a fixed order: complex,
                // bokeh, smooth, then the auto-brightness flag as a bool.
                err = DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, 0x00061000, 0, complex);
            }

            if (DPPMWare.IsOK(err))
            {
                err = DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, 0x00061001, 0, bokeh);
            }

            if (DPPMWare.IsOK(err))
            {
                err = DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, 0x00061002, 0, smooth);
            }

            if (DPPMWare.IsOK(err))
            {
                err = DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, 0x00061003, 0, isAutoBrightEnabled);
            }

            return err;
        }

        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="scriptPath">アイテムファイルパス</param>
        /// <returns>エラーコード</returns>
        unsafe private uint Create(string scriptPath)
        {
            // Creates an empty handle with no thumbnail process, opens the existing file read-only
            // and deserializes into it. The stream is released in the finally block, and any
            // error, including one from an exception before err is assigned, disposes the object.
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;
            IntPtr handle = IntPtr.Zero;
            try
            {
                // 生成処理
                err = DPPMWare.DppMWCreateFocusStackingBatchScript(IntPtr.Zero, out scriptHandle);
                if (DPPMWare.IsOK(err))
                {
                    // シリアライズされたファイルを開く
                    err = DPPMWare.DppMWCreateFileStream(scriptPath, DPPMWare.DppFileCreateDisposition.OpenExisting,
                            DPPMWare.DppAccess.Read, out handle);
                }
                if (DPPMWare.IsOK(err))
                {
                    // ロードして反映します
                    err = DPPMWare.DppMWDeserialize(handle, scriptHandle);
                }
            }
            finally
            {
                DPPMWare.DppMWRelease(handle);
                //エラー時はリリースする
                if (DPPMWare.IsError(err))
                {
                    // Dispose
                    this.Dispose();
                }
            }

            return err;
        }

        /// <summary>
        /// 入力画像から、現像処理要素をスクリプトに追加します
        /// </summary>
        /// <param name="images">画像リスト</param>
        /// <returns>エラーコード</returns>
        unsafe private uint AddImage(DSFImage[] images)
        {
            // Every image is added, with no support or validity filter; err starts as
            // E_UNEXPECTED, so an empty array returns that code.
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;

            if (IntPtr.Zero != scriptHandle)
            {
                System.Array.ForEach(images, f =>
                {
                    DSFRecipe recipe = null;
                    // The image's memory recipe is used if it can be fetched, otherwise a new
                    // recipe is created; if both fail, the image is skipped.
                    err = f.GetMemoryRecipe(out recipe);
                    if (DPPMWare.IsError(err))
                    {
                        err = DSFRecipe.Create(out recipe);
                    }
                    if (DPPMWare.IsOK(err))
                    {
                        // Each image's result overwrites err, so the returned code reflects only
                        // the last image, and an earlier failure goes unreported when a later
                        // image succeeds.
                        err = DPPMWare.DppMWAddFileToFocusStackingBatchScript(scriptHandle, f.FullName, recipe.RecipeHandle);
                    }
                    return;
                });
            }
            else
            {
                err = DPPMWare.DPP_CORE_D_RELEASED_OBJECT;
            }

            return err;
        }
    }

}
