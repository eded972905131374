/*
 * Builds a native focus-stacking tool script, either from a thumbnail process handle plus a
 * temporary folder path, or by deserializing a saved script file. The public Create overloads
 * publish the new object through the out parameter before creation, so the caller holds it even on
 * failure, and then return the error code. On the fresh path the temporary folder is registered on
 * the script after the system recipe, through the add-file call with no recipe.
 */
using System;
using Selnevel.Dpp.Dsf.Image;

namespace Selnevel.Dpp.Dsf.Composite
{
    /// <summary>
    /// FocusStacking Tool script
    /// </summary>
    public class DSFFocusStackingToolScript : DSFCompositeScript
    {
        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="imageListManager">イメージリストマネージャクラス</param>
        /// <param name="tempFolderPath">スクリプトファイルパス</param>
        /// <param name="script">スクリプトクラス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(DSFImageListManager imageListManager, string tempFolderPath, out DSFFocusStackingToolScript script)
        {
            // Only the thumbnail process handle is taken from the manager.
            script = new DSFFocusStackingToolScript();
            uint err = DPPMWare.DPP_CORE_S_OK;

            if (null != script)
            {
                err = script.Create(imageListManager.ThumbnailProcessHandle, tempFolderPath);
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
        public static uint Create(string scriptPath, out DSFFocusStackingToolScript script)
        {
            script = new DSFFocusStackingToolScript();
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
        /// <param name="tempFolderPath">一時ファイルパス</param>
        /// <returns>エラーコード</returns>
        unsafe private uint Create(IntPtr thumbnailProcessHandle, string tempFolderPath)
        {
            uint err = DPPMWare.DPP_CORE_S_OK;

            // The handle is created, the system recipe is set, then the temp folder is registered.
            // Each step runs only when the previous one succeeded, and the first failing code is
            // returned.
            err = DPPMWare.DppMWCreateFocusStackingToolScript(thumbnailProcessHandle, out scriptHandle);

            if (DPPMWare.IsOK(err))
            {
                err = DSF.SetSystemRecipeToHandle(scriptHandle);
            }

            if (DPPMWare.IsOK(err))
            {
                err = SetTempFolderPath(tempFolderPath);
            }

            return err;
        }

        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="scriptPath">アイテムファイルパス</param>
        /// <returns>エラーコード</returns>
        private unsafe uint Create(string scriptPath)
        {
            // err starts as E_UNEXPECTED so the finally block treats an interrupted run as failed.
            // The stream is released in the finally block, and any error disposes this object.
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;
            IntPtr handle = IntPtr.Zero;
            try
            {
                // 生成処理
                err = DPPMWare.DppMWCreateFocusStackingToolScript(IntPtr.Zero, out scriptHandle);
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
        /// デフォルトの一時ファイルパスをセットします。
        /// </summary>
        /// <param name="tempFolderPath">一時フォルダパス</param>
        /// <returns>エラーコード</returns>
        unsafe private uint SetTempFolderPath(string tempFolderPath)
        {
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;

            if (IntPtr.Zero != scriptHandle)
            {
                // The folder path goes to the add-file call in place of an image path, with a zero
                // recipe handle; tempFolderPath is passed as given, without checking that the
                // folder exists.
                err = DPPMWare.DppMWAddFileToFocusStackingToolScript(scriptHandle, tempFolderPath, IntPtr.Zero);
            }
            else
            {
                err = DPPMWare.DPP_CORE_D_RELEASED_OBJECT;
            }

            return err;
        }
    }
}
