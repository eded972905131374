using System;
using System.Collections.Generic;
using Selnevel.Dpp.Dsf.Image.Preview;

namespace Selnevel.Dpp.Dsf
{
    /// <summary>
    /// Library-wide entry points: engine start and stop, the system recipe handed to scripts and
    /// batches, and the monitor profile applied to the images shown by the image list and the
    /// open previews.
    /// </summary>
    public static class DSF
    {
        /// <summary>
        /// Success code of the library's methods.
        /// </summary>
        public const uint kDsfSuccess = DPPMWare.DPP_ERR_OK;

        /// <summary>
        /// Engine recipe that holds the system recipe. Created by Initialize and released by
        /// Terminate.
        /// </summary>
        private static IntPtr systemRecipe = IntPtr.Zero;

        private static readonly object systemRecipeLock = new object();

        /// <summary>
        /// The monitor profile path set last. Used for the image list and for every open preview
        /// that has no path of its own.
        /// </summary>
        private static string currentMonitorProfilePath = string.Empty;

        /// <summary>
        /// The open previews, each with its own monitor profile path (empty when it has none).
        /// </summary>
        private static readonly Dictionary<DSFPreviewProcess, string> previewProcesses = new Dictionary<DSFPreviewProcess, string>();

        private static readonly object previewProcessesLock = new object();

        /// <summary>
        /// Starts the engine and creates the system recipe. Call this before any other method of
        /// the library.
        /// </summary>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        public static uint Initialize()
        {
            uint err = DPPMWare.DppMWInitialize();
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            lock (systemRecipeLock)
            {
                return DPPMWare.DppMWCreateRecipe(out systemRecipe);
            }
        }

        /// <summary>
        /// Releases the system recipe and stops the engine. Call this after every other handle of
        /// the library has been released.
        /// </summary>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        public static uint Terminate()
        {
            lock (systemRecipeLock)
            {
                if (systemRecipe != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(systemRecipe);
                    systemRecipe = IntPtr.Zero;
                }
            }

            return DPPMWare.DppMWTerminate();
        }

        /// <summary>
        /// Sets the system recipe held here to the given script or process handle.
        /// </summary>
        /// <param name="handle">受け取るスクリプトまたはプロセスのハンドル</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        public static uint SetSystemRecipeToHandle(IntPtr handle)
        {
            lock (systemRecipeLock)
            {
                return DPPMWare.DppMWSetSystemRecipe(handle, systemRecipe);
            }
        }

        /// <summary>
        /// Takes the system recipe of the given handle into the system recipe held here.
        /// </summary>
        /// <param name="handle">システムレシピを持つプロセスのハンドル</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        public static uint SetSystemRecipeFromHandle(IntPtr handle)
        {
            lock (systemRecipeLock)
            {
                return DPPMWare.DppMWGetSystemRecipe(handle, systemRecipe);
            }
        }

        /// <summary>
        /// Registers an open preview with its monitor profile path (empty for none).
        /// </summary>
        public static void AddPreviewProcess(DSFPreviewProcess previewProcess, string monitorProfilePath)
        {
            lock (previewProcessesLock)
            {
                previewProcesses[previewProcess] = monitorProfilePath;
            }
        }

        /// <summary>
        /// Removes a preview that is being closed.
        /// </summary>
        public static void RemovePreviewProcess(DSFPreviewProcess previewProcess)
        {
            lock (previewProcessesLock)
            {
                previewProcesses.Remove(previewProcess);
            }
        }

        /// <summary>
        /// Sets the monitor profile path of the preview and makes it the current one, which the
        /// image list and the previews without a path of their own use from then on.
        /// </summary>
        public static void ChangeMonitorPrifilePath(DSFPreviewProcess previewProcess, string monitorProfilePath)
        {
            lock (previewProcessesLock)
            {
                // Only an open preview keeps a path; a closed one is not registered again.
                if (previewProcesses.ContainsKey(previewProcess))
                {
                    previewProcesses[previewProcess] = monitorProfilePath;
                }
                currentMonitorProfilePath = monitorProfilePath;
            }
        }

        /// <summary>
        /// Applies the current monitor profile to an image of the image list. Nothing is applied
        /// while no profile path is set.
        /// </summary>
        /// <param name="image">適用する ImageObject</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        public static uint SetColorProfileImage(IntPtr image)
        {
            string path;
            lock (previewProcessesLock)
            {
                path = currentMonitorProfilePath;
            }

            return ApplyMonitorProfile(image, path);
        }

        /// <summary>
        /// Applies the monitor profile of the preview to its image, or the current one when the
        /// preview has none. Nothing is applied while no profile path is set.
        /// </summary>
        /// <param name="previewProcess">画像を表示するプレビュー</param>
        /// <param name="image">適用する ImageObject</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        public static uint SetColorProfileImage(DSFPreviewProcess previewProcess, IntPtr image)
        {
            string path;
            lock (previewProcessesLock)
            {
                if (!previewProcesses.TryGetValue(previewProcess, out path) || string.IsNullOrEmpty(path))
                {
                    path = currentMonitorProfilePath;
                }
            }

            return ApplyMonitorProfile(image, path);
        }

        private static uint ApplyMonitorProfile(IntPtr image, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return kDsfSuccess;
            }

            return DPPMWare.DppMWApplyMonitorProfile(image, path);
        }
    }
}
