/*
 * Wraps a native RAW movie tool script. It creates the script as a plain script or as a result
 * script, or deserializes it from a file, and exposes playback and display settings as properties
 * backed by native property IDs. Each property getter returns false, 0 or null when the handle is
 * zero or the native read fails. Each setter does nothing on a zero handle and discards the native
 * call's result. The public Create overloads publish the object through the out parameter first
 * and return the creation code.
 */
using System;
using System.Windows.Forms;
using Selnevel.Dpp.Dsf.Image;

namespace Selnevel.Dpp.Dsf.Composite
{
    /// <summary>
    /// Raw Movie
    /// </summary>
    public class DSFRawMovieToolScript : DSFCompositeScript
    {
        /// <summary>
        /// サウンドのミュート
        /// </summary>
        public bool IsSoundMuted
        {
            get
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return false;
                }

                bool isMuted = false;
                // A zero handle and a read error both come out as false, the same as a real
                // unmuted state.
                uint error = DPPMWare.DppMWGetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_IsSoundMuted, 0, out isMuted);
                if (DPPMWare.IsError(error))
                {
                    return false;
                }

                return isMuted;
            }
            set
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return;
                }

                // The set result is not returned, so a failed write goes unreported; reading the
                // property back is the only way to confirm it.
                DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_IsSoundMuted, 0, value);
            }
        }
        /// <summary>
        /// 再生ボリューム
        /// </summary>
        public uint SoundVolume
        {
            get
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return 0;
                }

                uint soundvolume = 0;
                // Volume is read as a uint; 0 stands for a zero handle, a read error or a real
                // zero volume alike.
                uint error = DPPMWare.DppMWGetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_SoundVolume, 0, out soundvolume);
                if (DPPMWare.IsError(error))
                {
                    return 0;
                }

                return soundvolume;
            }
            set
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return;
                }

                // The value reaches the native call as given, with no range check in this class.
                DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_SoundVolume, 0, value);
            }
        }

        /// <summary>
        /// ビューイング LUT のステータス
        /// </summary>
        public bool ViewingLUTStatus
        {
            get
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return false;
                }

                bool ViewingLUTStatus = false;
                // As with IsSoundMuted, false also covers a zero handle or a failed read.
                uint error = DPPMWare.DppMWGetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_ViewingLUTStatus, 0, out ViewingLUTStatus);
                if (DPPMWare.IsError(error))
                {
                    return false;
                }

                return ViewingLUTStatus;
            }
            set
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return;
                }

                DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_ViewingLUTStatus, 0, value);
            }
        }

        /// <summary>
        /// ビュー アシットモード
        /// </summary>
        public uint ViewAssistMode
        {
            get
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return 0;
                }

                uint ViewAssistMode = 0;
                // The mode is a raw uint from native code; 0 is also returned on a zero handle or
                // error, so it cannot be told apart from a failure.
                uint error = DPPMWare.DppMWGetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_VPP_ViewAssistMode, 0, out ViewAssistMode);
                if (DPPMWare.IsError(error))
                {
                    return 0;
                }

                return ViewAssistMode;
            }
            set
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return;
                }

                DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_VPP_ViewAssistMode, 0, value);
            }
        }
        /// <summary>
        /// HDR ディスプレイが有効か
        /// </summary>
        public bool IsHDRDisplayEnabled
        {
            get
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return false;
                }

                bool IsHDRDisplayEnabled = false;
                // false here can mean disabled, a zero handle or a failed read.
                uint error = DPPMWare.DppMWGetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_VPP_IsHDRDisplayEnabled, 0, out IsHDRDisplayEnabled);
                if (DPPMWare.IsError(error))
                {
                    return false;
                }

                return IsHDRDisplayEnabled;
            }
            set
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return;
                }

                DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_VPP_IsHDRDisplayEnabled, 0, value);
            }
        }
        /// <summary>
        /// HDRアイコンが要求されて入るか
        /// </summary>
        public bool IsHDRIconRequired
        {
            get
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return false;
                }

                bool IsHDRIconRequired = false;
                // false here can mean not required, a zero handle or a failed read.
                uint error = DPPMWare.DppMWGetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_VPP_IsHDRIconRequired, 0, out IsHDRIconRequired);
                if (DPPMWare.IsError(error))
                {
                    return false;
                }

                return IsHDRIconRequired;
            }
            set
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return;
                }

                DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_VPP_IsHDRIconRequired, 0, value);
            }
        }
        /// <summary>
        /// ムービー情報プロパティ
        /// </summary>
        public DPPMWare.DppRawMovieInfo? RawMovieInfo
        {
            get
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    // null, not a zeroed struct, signals a zero handle or a failed read, so
                    // callers can tell missing data from a zeroed record.
                    return default(DPPMWare.DppRawMovieInfo?);
                }

                // Read into a non-nullable struct, then wrapped as nullable on return.
                DPPMWare.DppRawMovieInfo rawMovieInfo = default(DPPMWare.DppRawMovieInfo);
                uint error = DPPMWare.DppMWGetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_RAWMovieInfo, 0, out rawMovieInfo);
                if (DPPMWare.IsError(error))
                {
                    return default(DPPMWare.DppRawMovieInfo?);
                }

                return rawMovieInfo;
            }
            set
            {
                if (scriptHandle == IntPtr.Zero)
                {
                    return;
                }
                // Assigning null is ignored; it neither clears nor writes anything.
                if (!value.HasValue)
                {
                    return;
                }

                DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, DPPMWare.PropID_RAWMovieInfo, 0, value);
            }
        }

        /// <summary>
        /// インスタンスを生成します
        /// </summary>
        /// <param name="imageListManager">イメージリストマネージャクラス</param>
        /// <param name="script">生成したスクリプトクラスのインスタンス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(DSFImageListManager imageListManager, out DSFRawMovieToolScript script)
        {
            script = new DSFRawMovieToolScript();
            uint err = DPPMWare.DPP_CORE_S_OK;

            if (null != script)
            {
                // The manager path always makes a non-result script; needsWriteRecipe is false,
                // and that branch does not use it anyway.
                err = script.Create(imageListManager.ThumbnailProcessHandle, false, false);
            }
            else
            {
                err = DPPMWare.DPP_CORE_E_OUTOFMEMORY;
            }
            return err;
        }

        /// <summary>
        /// インスタンスを生成します
        /// </summary>
        /// <param name="processHandle">プロセスハンドル</param>
        /// <param name="needsWriteRecipe">レシピファイルを出力するかどうか</param>
        /// <param name="script">生成したスクリプトクラスのインスタンス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(IntPtr processHandle, bool needsWriteRecipe, out DSFRawMovieToolScript script)
        {
            script = new DSFRawMovieToolScript();
            uint err = DPPMWare.DPP_CORE_S_OK;

            if (null != script)
            {
                // This overload always creates a result script. processHandle goes where the
                // private Create takes a thumbnail process handle, and needsWriteRecipe is
                // forwarded.
                err = script.Create(processHandle, true, needsWriteRecipe);
            }
            else
            {
                err = DPPMWare.DPP_CORE_E_OUTOFMEMORY;
            }
            return err;
        }

        /// <summary>
        /// スクリプトシリアライズファイルパスを指定して、
        /// スクリプトのインスタンスを生成します
        /// </summary>
        /// <param name="scriptPath">スクリプトシリアライズファイルパス</param>
        /// <param name="script">生成したスクリプトクラスのインスタンス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(string scriptPath, out DSFRawMovieToolScript script)
        {
            script = new DSFRawMovieToolScript();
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
        /// インスタンスを生成します
        /// </summary>
        /// <param name="thumbnailProcessHandle">サムネイルプロセスハンドル</param>
        /// <param name="isResultScript">リザルトスクリプトかどうか</param>
        /// <param name="needsWriteRecipe">レシピファイルを出力するかどうか</param>
        /// <returns>エラーコード</returns>
        private uint Create(IntPtr thumbnailProcessHandle, bool isResultScript, bool needsWriteRecipe)
        {
            // isResultScript chooses the native create call, and needsWriteRecipe reaches only the
            // result-script call; for example, (h, false, true) makes a non-result script and the
            // true is unused. Either branch then gets the system recipe if creation succeeded.
            uint err = DPPMWare.DPP_CORE_S_OK;
            // 生成処理
            if (isResultScript)
            {
                err = DPPMWare.DppMWCreateRawMovieToolResultScript(thumbnailProcessHandle, needsWriteRecipe, out scriptHandle);
            }
            else
            {
                err = DPPMWare.DppMWCreateRawMovieToolScript(thumbnailProcessHandle, out scriptHandle);
            }
            if (DPPMWare.IsOK(err))
            {
                // スクリプトのシステムレシピを設定する
                err = DSF.SetSystemRecipeToHandle(scriptHandle);
            }
            return err;
        }

        /// <summary>
        /// インスタンスを生成します
        /// </summary>
        /// <param name="scriptPath">シリアライズファイルパス</param>
        /// <returns>エラーコード</returns>
        private uint Create(string scriptPath)
        {
            // Deserialization always starts from a non-result script with no process handle. err
            // starts as E_UNEXPECTED so an interrupted run is treated as failed, the stream is
            // released in the finally block, and any error disposes the object.
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;
            IntPtr handle = IntPtr.Zero;
            try
            {
                // 生成処理
                err = DPPMWare.DppMWCreateRawMovieToolScript(IntPtr.Zero, out scriptHandle);
                if (DPPMWare.IsOK(err))
                {
                    // シリアライズされたファイルを開く
                    err = DPPMWare.DppMWCreateFileStream(scriptPath, DPPMWare.DppFileCreateDisposition.OpenExisting, DPPMWare.DppAccess.Read, out handle);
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
