/*
 * Builds a native RBM tool script in one of three ways: from a thumbnail process, as the result
 * script produced by a DSFRBMToolProcess, or by deserializing a saved script file. Each public
 * Create makes the object, publishes it through the out parameter and returns the private Create's
 * error code, so the caller must check the code before using the instance. Only the thumbnail path
 * applies the system recipe, and only the file path disposes the object on error.
 */
using System;
using Selnevel.Dpp.Dsf.Image;
using Selnevel.Dpp.Dsf.RawBurstMode;

namespace Selnevel.Dpp.Dsf.Composite
{
    /// <summary>
    /// RBM Tool
    /// </summary>
    public class DSFRBMToolScript : DSFCompositeScript
    {
        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="imageListManager">DSFImageListManagerクラスのインスタンス</param>
        /// <param name="script">生成したスクリプトクラスのインスタンス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(DSFImageListManager imageListManager, out DSFRBMToolScript script)
        {
            script = new DSFRBMToolScript();
            uint err = DPPMWare.DPP_CORE_S_OK;

            if (null != script)
            {
                // Only the manager's thumbnail process handle is used; the manager is not kept.
                err = script.Create(imageListManager.ThumbnailProcessHandle);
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
        /// <param name="process">RBM Toolのプロセスクラス</param>
        /// <param name="script">生成したスクリプトクラスのインスタンス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(DSFRBMToolProcess process, out DSFRBMToolScript script)
        {
            script = new DSFRBMToolScript();
            uint err = DPPMWare.DPP_CORE_S_OK;

            if (null != script)
            {
                // For a result script, the process object, not this class, produces the native
                // handle.
                err = script.Create(process);
            }
            else
            {
                err = DPPMWare.DPP_CORE_E_OUTOFMEMORY;
            }
            return err;
        }

        /// <summary>
        /// スクリプトシリアライズファイルパスを指定して、スクリプトのインスタンスを生成します。
        /// </summary>
        /// <param name="scriptPath">スクリプトファイルパス</param>
        /// <param name="script">生成したスクリプトクラスのインスタンス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(string scriptPath, out DSFRBMToolScript script)
        {
            script = new DSFRBMToolScript();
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
        /// <returns>エラーコード</returns>
        private uint Create(IntPtr thumbnailProcessHandle)
        {
            // The system recipe is set only when the handle was created; the first failing code is
            // the one returned.
            uint err = DPPMWare.DPP_CORE_S_OK;
            // 生成処理
            err = DPPMWare.DppMWCreateRBMToolScript(thumbnailProcessHandle, out scriptHandle);
            if (DPPMWare.IsOK(err))
            {
                // システムレシピの設定
                err = DSF.SetSystemRecipeToHandle(scriptHandle);
            }

            return err;
        }

        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="process">RBM Toolのプロセスクラス</param>
        /// <returns>エラーコード</returns>
        private uint Create(DSFRBMToolProcess process)
        {
            // scriptHandle is filled directly by the process's CreateResultScript, and its code is
            // returned as is; no system recipe is applied on this path.
            return process.CreateResultScript(out scriptHandle);
        }

        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="scriptPath">アイテムファイルパス</param>
        /// <returns>エラーコード</returns>
        unsafe private uint Create(string scriptPath)
        {
            // err starts as E_UNEXPECTED so an interrupted run counts as a failure in the finally
            // block. Handle creation with no thumbnail process, a read-only open of the existing
            // file, and deserialization run in order, each only if the previous one succeeded. The
            // stream is released in the finally block, and any error disposes the object.
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;

            IntPtr handle = IntPtr.Zero;
            try
            {
                // 生成処理
                err = DPPMWare.DppMWCreateRBMToolScript(IntPtr.Zero, out scriptHandle);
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
    }
}
