/*
 * Builds an exposure composite script handle in the native DPPMWare layer, either from an image
 * list manager's thumbnail process or by deserializing a saved script file. Each public static
 * Create makes the object and stores it in the out parameter before the private Create runs, then
 * returns that private Create's error code. The caller therefore always receives an instance and
 * must check the code to know whether it is usable. Only the file-based path disposes the object
 * when a step fails.
 */
using System;
using Selnevel.Dpp.Dsf.Image;

namespace Selnevel.Dpp.Dsf.Composite
{
    /// <summary>
    /// Exposure Composite
    /// </summary>
    public class DSFExpCompositeScript : DSFCompositeScript
    {
        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="imageListManager">イメージリストマネージャクラス</param>
        /// <param name="script">スクリプトクラス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(DSFImageListManager imageListManager, out DSFExpCompositeScript script)
        {
            script = new DSFExpCompositeScript();
            // Only the manager's thumbnail process handle is passed on; the manager itself is not
            // kept by the script.
            return script.Create(imageListManager.ThumbnailProcessHandle);
        }

        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="scriptPath">スクリプトファイルパス</param>
        /// <param name="script">スクリプトクラス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(string scriptPath, out DSFExpCompositeScript script)
        {
            script = new DSFExpCompositeScript();
            return script.Create(scriptPath);
        }

        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="thumbnailProcessHandle">サムネイルプロセスハンドル</param>
        /// <returns>エラーコード</returns>
        private uint Create(IntPtr thumbnailProcessHandle)
        {
            uint err = 0;
            // The new handle lands in the inherited scriptHandle field, and the system recipe can
            // only be applied once that handle exists, so a failed create returns at once.
            err = DPPMWare.DppMWCreateExpCompositeScript(thumbnailProcessHandle, out scriptHandle);
            if (DPPMWare.IsError(err))
            {
                return err;
            }
            err = DSF.SetSystemRecipeToHandle(scriptHandle);
            DPPMWare.IsError(err);
            return err;
        }

        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="scriptPath">スクリプトファイルパス</param>
        /// <returns>エラーコード</returns>
        private uint Create(string scriptPath)
        {
            // err starts as E_UNEXPECTED so that if an exception escapes before any call assigns
            // it, the finally block still sees an error and disposes the object.
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;
            IntPtr handle = IntPtr.Zero;

            try
            {
                // 生成処理
                err = DPPMWare.DppMWCreateExpCompositeScript(IntPtr.Zero, out scriptHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // シリアライズされたファイルを開く
                err = DPPMWare.DppMWCreateFileStream(scriptPath, DPPMWare.DppFileCreateDisposition.OpenExisting,
                    DPPMWare.DppAccess.Read, out handle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // ロードして反映します
                err = DPPMWare.DppMWDeserialize(handle, scriptHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // ファイルハンドルを解放する
                if (IntPtr.Zero != handle)
                {
                    // The stream handle is released only if it was opened, and whether or not
                    // deserialization succeeded.
                    DPPMWare.DppMWRelease(handle);
                    handle = IntPtr.Zero;
                }

                //エラー時はリリースする
                if (DPPMWare.IsError(err))
                {
                    Dispose();
                }
            }

            // Every error path has already returned inside the try, so reaching this line means
            // creation, opening and deserialization all succeeded.
            return DPPMWare.DPP_CORE_S_OK;
        }
    }
}
