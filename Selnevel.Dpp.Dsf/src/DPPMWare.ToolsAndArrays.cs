/*
 * Gives managed code access to the native middleware through static wrappers that forward to
 * NativeMethods. It covers the extended DL tool, DL and resize checks, generic native arrays, copy
 * stamp, crop and rotate, Exif/IPTC/XMP, preview processing, print and rename scripts, lens
 * download IDs, picture style, white balance, tone curve and click-based adjustments. Most
 * wrappers pass handles and structs straight through and return the native uint status unchanged.
 * Wrappers that take a string copy it into unmanaged UTF-16 memory and free it in a finally block,
 * while wrappers that return a string read it from a buffer they allocate here or from a pointer
 * the native side returns. Array handles from the DppMWCreate*Array methods are filled with the
 * Add methods, counted with DppMWGetArrayCount, read with the Get and Copy methods, and passed as
 * the IntPtr array arguments that several other calls take.
 */
using System;
using System.Runtime.InteropServices;

namespace Selnevel.Dpp.Dsf
{
    /// <summary>
    /// 中間レイヤー I/F提供クラスです。<br/>
    /// C#から中間ＤＬＬのメソッドを直接使用出来るように定義しています。
    /// </summary>
    public partial class DPPMWare
    {
        #region ユーティリティ関数

        #region 拡張DLツールインターフェース

        /// <summary>
        /// スクリプトを生成します
        /// </summary>
        /// <param name="inThumbnailProcess">生成先</param>
        /// <param name="outExtensionDLToolScript">スクリプトファイルへのポインタ</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCreateExtensionDLToolScript(IntPtr inThumbnailProcess, out IntPtr outExtensionDLToolScript)
        {
            // The script pointer written to the out parameter is the handle that
            // DppMWSetDLCheckFilePathToExtensionDLToolScript and
            // DppMWAddFileToExtensionDLToolScript take later. The native status comes back
            // unchanged, with no IsError filtering.
            return NativeMethods.DppMWCreateExtensionDLToolScript(inThumbnailProcess, out outExtensionDLToolScript);
        }

        /// <summary>
        /// スクリプトを保存
        /// </summary>
        /// <param name="outExtensionDLToolScript">スクリプトファイルへのポインタ</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWSetDLCheckFilePathToExtensionDLToolScript(IntPtr outExtensionDLToolScript)
        {
            // Takes the script pointer produced by DppMWCreateExtensionDLToolScript despite the
            // out prefix in its name, and returns the native status as it is.
            return NativeMethods.DppMWSetDLCheckFilePathToExtensionDLToolScript(outExtensionDLToolScript);
        }

        // 元画像Adddを追加します

        /// <summary>
        /// スクリプトに処理対象のファイルを登録します
        /// </summary>
        /// <param name="inExtensionDLToolScript">スクリプトファイルへのポインタ</param>
        /// <param name="inSrcFilepath">処理対象の元ファイルパス</param>
        /// <param name="inDstFilepath">処理対象の保存先パス</param>
        /// <param name="inMemoryRecipe">入力ファイルの処理済みメモリーレシピのポインタ</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWAddFileToExtensionDLToolScript(IntPtr inExtensionDLToolScript, string inSrcFilepath, string inDstFilepath, IntPtr inMemoryRecipe)
        {
            // Initialised because it is only assigned inside the try block. The native status is
            // returned unchanged, so unlike the IsError-based wrappers further down, a nonzero
            // code that is not classed as an error still reaches the caller.
            uint err = 0;
            // Both pointers start at Zero so the finally block can tell which allocations
            // happened; if the second StringToHGlobalUni throws, only the first copy is freed.
            IntPtr SrcPathPtr = IntPtr.Zero;
            IntPtr DstPathPtr = IntPtr.Zero;
            try
            {
                // Each path is copied into unmanaged memory as a null-terminated UTF-16 string,
                // the form passed to the native call. Both copies must exist at once because the
                // call reads source and destination together.
                SrcPathPtr = Marshal.StringToHGlobalUni(inSrcFilepath);
                DstPathPtr = Marshal.StringToHGlobalUni(inDstFilepath);

                // The memory recipe pointer is handed through untouched; this method neither
                // allocates nor frees it.
                err = NativeMethods.DppMWAddFileToExtensionDLToolScript(inExtensionDLToolScript,SrcPathPtr, DstPathPtr, inMemoryRecipe);
            }
            finally
            {
                // The frees sit in finally so the unmanaged copies are released after a normal
                // return and after an exception alike. The Zero test skips a block whose
                // allocation never took place.
                if(IntPtr.Zero != SrcPathPtr)
                {
                    Marshal.FreeHGlobal(SrcPathPtr);
                }
                if(IntPtr.Zero != DstPathPtr)
                {
                    Marshal.FreeHGlobal(DstPathPtr);
                }
            }

            return err;
        }

        /// <summary>
        /// オリジナルデータが選択されたリストを返します
        /// </summary>
        /// <param name="inExtensionDLToolHandle">DLツールに渡した、SDK側ポインタ</param>
        /// <param name="index">オリジナルデータファイル番号</param>
        /// <param name="filepath">入力ファイルパス</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWGetInputFileNameDLTool(IntPtr inExtensionDLToolHandle, int index, out string filepath)
        {
            // Assigned first because an out parameter must be set on every path, including the
            // early error return, where the caller then sees an empty string.
            filepath = String.Empty;
            IntPtr bufptr = IntPtr.Zero;
            try
            {
                // The native call receives only this pointer and no length, so the name it writes,
                // including its terminating null, has to fit in DPP_TRANSFER_BLOCK_SIZE bytes.
                bufptr = Marshal.AllocHGlobal(DPP_TRANSFER_BLOCK_SIZE);
                // The index is passed through unchecked; DppMWGetSelectFileCountDLTool on the same
                // handle gives the number of selected files the caller can step through.
                uint err = NativeMethods.DppMWGetInputFileNameDLTool(inExtensionDLToolHandle, index, bufptr);
                // On an error status the code is returned as it is, filepath stays empty, and the
                // finally block still frees the buffer.
                if (IsError(err))
                {
                    // 関数エラー
                    return err;
                }

                // 出力パラメータ変換
                filepath = Marshal.PtrToStringUni(bufptr);
            }
            finally
            {
                // Runs after the string has been copied into managed memory by PtrToStringUni, so
                // freeing the buffer cannot affect the returned filepath.
                if (bufptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(bufptr);
                    bufptr = IntPtr.Zero;
                }
            }

            // Success is reported as a literal 0 rather than err. A status that IsError does not
            // treat as an error is therefore collapsed to 0 here.
            return 0;
        } 

        /// <summary>
        /// 選択されたファイル数を取得します
        /// </summary>
        /// <param name="inExtensionDLToolHandle">DLツールに渡した、SDK側ポインタ</param>
        /// <param name="filecount">ファイル数</param>        
        /// <returns>成功／失敗</returns>
        internal static uint DppMWGetSelectFileCountDLTool(IntPtr inExtensionDLToolHandle, out int filecount)
        {
            // The native call writes the count through the out parameter; the status is returned
            // without IsError filtering.
            return NativeMethods.DppMWGetSelectFileCountDLTool(inExtensionDLToolHandle, out filecount);
        }

        /// <summary>
        /// DLツールプロセスを生成します
        /// </summary>
        /// <param name="inScriptFilePath">スクリプトファイルパス (UTF-16 文字列)</param>
        /// <param name="inProgressCallback">プログレスコールバック関数</param>
        /// <param name="inProcessContextForProgressCallback">プログレス関数に渡されるアプリケーション用コンテキストポインタ</param>
        /// <param name="outExtensionDLToolHandle">DLツールプロセスハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCreateExtensionDLToolProcess(string inScriptFilePath, DppBatchProgressCallback inProgressCallback, IntPtr inProcessContextForProgressCallback, out IntPtr outExtensionDLToolHandle)
        {
            // As in DppMWAddFileToExtensionDLToolScript, the status is returned unchanged and not
            // filtered through IsError.
            uint err = 0;
            IntPtr scriptFilePathPtr = IntPtr.Zero;

            try
            {
                // Only the script path needs marshalling; the callback delegate and its context
                // pointer are forwarded as they are.
                scriptFilePathPtr = Marshal.StringToHGlobalUni(inScriptFilePath);

                // The progress delegate is marshalled to a native function pointer, and this
                // method keeps no reference to it. The caller must keep the delegate reachable for
                // as long as the native side may invoke it, or the garbage collector may reclaim
                // it.
                err = NativeMethods.DppMWCreateExtensionDLToolProcess(scriptFilePathPtr, inProgressCallback, inProcessContextForProgressCallback, out outExtensionDLToolHandle);
            }
            finally
            {
                // The path copy is freed once the native call returns or throws; the process
                // handle already written to the out parameter is not affected.
                if (IntPtr.Zero != scriptFilePathPtr)
                {
                    Marshal.FreeHGlobal(scriptFilePathPtr);
                }
            }

            return err;
        }

        /// <summary>
        /// DLツールプロセスを実行します（DLツールプロセスを終了します）
        /// </summary>
        /// <param name="inExtensionDLToolHandle">DLツールプロセスハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWExecuteExtensionDLTool(IntPtr inExtensionDLToolHandle)
        {
	        // Runs the process handle produced by DppMWCreateExtensionDLToolProcess and returns
	        // the native status unchanged.
	        return NativeMethods.DppMWExecuteExtensionDLTool(inExtensionDLToolHandle);
        }

        /// <summary>
        /// DLツールプロセスを実行し、処理した画像をリストビューコールバックで通知します
        /// </summary>
        /// <param name="inExtensionDLToolHandle">DLツールプロセスハンドル</param>
        /// <param name="inListViewCallback">リストビューコールバック関数</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWExecuteExtensionDLToolListView(IntPtr inExtensionDLToolHandle, DppListViewCallback inListViewCallback)
        {
            // Same handle as DppMWExecuteExtensionDLTool, with a list view callback in place of a
            // plain run. This method holds no reference to the delegate either, so the caller
            // keeps it alive while the call can report images.
            return NativeMethods.DppMWExecuteExtensionDLToolListView(inExtensionDLToolHandle, inListViewCallback);
        }

        /// <summary>
        /// 指定されたファイルがDL処理できるかどうかを取得します
        /// </summary>
        /// <param name="inFileName">ファイル名</param>
        /// <param name="outCanDLProcess">TRUE：DL処理可能 / FALSE：DL処理不可</param>
        /// <returns>成功／失敗</returns>
        public static uint DppMWCanDLProcess(string inFileName, out bool outCanDLProcess)
        {
            // Starts at Zero so that the finally block skips FreeHGlobal if the string copy below
            // throws before assigning it.
            IntPtr FilePathPtr = IntPtr.Zero;

            try
            {
                // A null inFileName yields IntPtr.Zero from StringToHGlobalUni, which is then
                // passed to the native call and skipped by the free below.
                FilePathPtr = Marshal.StringToHGlobalUni(inFileName);
                // The native call writes outCanDLProcess. The call comes before any return, so the
                // out parameter is set on every path that returns normally.
                uint err = NativeMethods.DppMWCanDLProcess(FilePathPtr, out outCanDLProcess);

                // Worked cases: err 0 returns 0 at the end; an err that IsError accepts is
                // returned here; any other nonzero err also ends as 0.
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                if (FilePathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(FilePathPtr);
                    FilePathPtr = IntPtr.Zero;
                }
            }
            // Reached after the finally block has released the path copy; the success code is
            // always 0, whatever the native call returned short of an error.
            return 0;
        }

        /// <summary>
        /// 指定されたファイルのDLサポート情報を取得します
        /// </summary>
        /// <param name="inFileName">ファイル名</param>
        /// <param name="outDLSupportInfo">DLサポート情報</param>
        /// <returns>成功／失敗</returns>
        public static uint DppMWGetDLSupportInfo(string inFileName, out DppDLSupportInfo outDLSupportInfo)
        {
            // Follows the same allocate, call, filter and free pattern as DppMWCanDLProcess, with
            // a DppDLSupportInfo struct as the result.
            IntPtr FilePathPtr = IntPtr.Zero;

            try
            {
                FilePathPtr = Marshal.StringToHGlobalUni(inFileName);
                // The native side fills the DppDLSupportInfo struct through the out parameter
                // before any return path can be taken.
                uint err = NativeMethods.DppMWGetDLSupportInfo(FilePathPtr, out outDLSupportInfo);

                // An error code is returned here; every other status becomes 0 at the end of the
                // method.
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // Frees the UTF-16 copy of the path on success, on error return and on exception.
                if (FilePathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(FilePathPtr);
                    FilePathPtr = IntPtr.Zero;
                }
            }
            return 0;
        }

        /// <summary>
        /// レンズダウンロードで比較する対象で使用するライブラリを取得します。
        /// </summary>
        /// <param name="inFileName">対象ファイルのパス</param>
        /// <param name="outlensDownloadID">ライブラリのレンズダウンロード補正レンズID</param>
        /// <returns>Error Code</returns>
        public static uint DppMWGetLensDownloadID(string inFileName, out UInt32 outlensDownloadID)
        {
            // Same pattern as DppMWCanDLProcess; the single lens download ID for one file comes
            // back through the UInt32 out parameter.
            IntPtr FilePathPtr = IntPtr.Zero;

            try
            {
                FilePathPtr = Marshal.StringToHGlobalUni(inFileName);
                // For many thumbnails at once, DppMWGetLensDownloadIDArray takes arrays of IDs
                // instead of a single path.
                uint err = NativeMethods.DppMWGetLensDownloadID(FilePathPtr, out outlensDownloadID);

                // An error status is passed back as it is; other statuses end as 0 below.
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // Releases the path copy whichever way the try block was left.
                if (FilePathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(FilePathPtr);
                    FilePathPtr = IntPtr.Zero;
                }
            }
            return 0;
        }

        /// <summary>
        /// オリジナルデータがUPS補正に指示を行います
        /// </summary>
        /// <param name="inExtensionDLToolHandle">プロセスハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWExecuteExtensionDLUPSTool(IntPtr inExtensionDLToolHandle)
        {
            // Takes the same DL tool process handle as the other Execute wrappers and returns the
            // native status unchanged.
            return NativeMethods.DppMWExecuteExtensionDLUPSTool(inExtensionDLToolHandle);
        }

        #endregion

        #region 画像Resize機能インターフェース

        /// <summary>
        /// 指定されたファイルがDL処理できるかどうかを取得します
        /// </summary>
        /// <param name="inFileName">ファイル名</param>
        /// <param name="outCanDLResize">TRUE：DL処理可能 / FALSE：DL処理不可</param>
        /// <returns>成功／失敗</returns>
        public static uint DppMWCanDLResize(string inFileName, out bool outCanDLResize)
        {
            // Same marshalling pattern as DppMWCanDLProcess, calling the resize check instead.
            IntPtr FilePathPtr = IntPtr.Zero;

            try
            {
                FilePathPtr = Marshal.StringToHGlobalUni(inFileName);
                // outCanDLResize is written by the native call, which runs before any return path.
                uint err = NativeMethods.DppMWCanDLResize(FilePathPtr, out outCanDLResize);

                // Only an error code is returned here; other statuses become 0 at the end.
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // Frees the path copy after the call, on both success and failure.
                if (FilePathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(FilePathPtr);
                    FilePathPtr = IntPtr.Zero;
                }
            }
            return 0;
        }

        /// <summary>
        /// 指定されたファイルがDL処理できるかどうかをSDKで取得します（DE解析時間短縮）
        /// </summary>
        /// <param name="inProcessHandle">プロセスハンドル</param>
        /// <param name="inThumbnailID">サムネイルハンドル</param>
        /// <param name="outCanDLResize">TRUE：DL処理可能 / FALSE：DL処理不可</param>
        /// <returns>成功／失敗</returns>
        public static uint DppMWCanDLResizeForImageServer(IntPtr inProcessHandle, UInt64 inThumbnailID, out bool outCanDLResize)
        {
            // Identifies the image by process handle and thumbnail ID rather than by path, so no
            // string is marshalled and the status is returned unfiltered.
            return NativeMethods.DppMWCanDLResizeForImageServer(inProcessHandle, inThumbnailID, out outCanDLResize);
        }


        #endregion

        #region 汎用配列関数エクスポート

        /// <summary>UInt32 数値用</summary>
        internal static uint DppMWCreateNumberArray(out IntPtr outArray)
        {
            // Each creator returns an opaque native array handle through the out parameter. Each
            // element type has its own creator, add method and get method in this group, so a
            // handle should be filled and read with the methods of its own type.
            return NativeMethods.DppMWCreateNumberArray(out outArray);
        }

        /// <summary>UInt64 数値用</summary>
        internal static uint DppMWCreateNumber64Array(out IntPtr outArray)
        {
            // Holds 64-bit values; the IntPtr array arguments of DppMWCreatePrintScriptEx,
            // DppMWCreateRenameScript and DppMWGetLensDownloadIDArray are handles of this kind of
            // array.
            return NativeMethods.DppMWCreateNumber64Array(out outArray);
        }

        /// <summary>パス用</summary>
        internal static uint DppMWCreatePathArray(out IntPtr outArray)
        {
            // Filled by DppMWAddPathArrayItem and read back through either DppMWCopyPathArrayItem
            // overload.
            return NativeMethods.DppMWCreatePathArray(out outArray);
        }

        /// <summary>文字列用</summary>
        internal static uint DppMWCreateStringArray(out IntPtr outArray)
        {
            // Filled by DppMWAddStringArrayItem and read back as a raw pointer through
            // DppMWGetStringArrayItem or as a managed string through DppMWCopyStringArrayItem.
            return NativeMethods.DppMWCreateStringArray(out outArray);
        }

        /// <summary>DppAFFrame用</summary>
        internal static uint DppMWCreateAFFrameArray(out IntPtr outArray)
        {
            // Elements are read back one at a time by DppMWGetAFFrameArrayItem, which converts
            // each one into a managed DppAFFrame.
            return NativeMethods.DppMWCreateAFFrameArray(out outArray);
        }

        /// <summary>DppPoint用</summary>
        internal static uint DppMWCreatePointArray(out IntPtr outArray)
        {
            // Points go in by value through DppMWAddPointArrayItem and come out into a caller
            // buffer through DppMWGetPointArrayItem; DppMWCalculateToneCurve takes handles of
            // point arrays.
            return NativeMethods.DppMWCreatePointArray(out outArray);
        }

        /// <summary>DppAFFrame取得</summary>
        internal static uint DppMWGetAFFrameArrayItem(IntPtr inArray, int inIndex, out DppAFFrame outFrame)
        {
            // A default frame is assigned first so the out parameter is set even when the native
            // call fails.
            outFrame = new DppAFFrame();
            IntPtr strptr = IntPtr.Zero;
            try
            {
                // A 64-byte unmanaged block receives one frame; the native call is given no size,
                // so the DppAFFrame it writes must fit in those 64 bytes.
                strptr = Marshal.AllocHGlobal(64);//WORKAROUND
                // inIndex is passed through without a range check; DppMWGetArrayCount gives the
                // number of elements.
                uint err = NativeMethods.DppMWGetAFFrameArrayItem(inArray, inIndex, strptr);
                // On an error status the caller gets the default frame and the error code, and the
                // block is still freed.
                if (IsError(err))
                {
                    // 関数エラー
                    return err;
                }

                // PtrToStructure copies the bytes into a managed DppAFFrame following the struct's
                // marshalling layout, so the result no longer depends on the block freed below.
                outFrame = (DppAFFrame)Marshal.PtrToStructure(strptr, typeof(DppAFFrame));
            }
            finally
            {
                // Frees the 64-byte block on every exit from the try block.
                if (strptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(strptr);
                    strptr = IntPtr.Zero;
                }
            }
            return 0;
        }

        /// <summary>数値追加</summary>
        internal static uint DppMWAddNumberArrayItem(IntPtr inArray, int inValue)
        {
            // The value is passed as int, while DppMWGetNumberArrayItem returns items of this
            // array type as UInt32; the status is returned unchanged.
            return NativeMethods.DppMWAddNumberArrayItem(inArray, inValue);
        }

        /// <summary>数値追加</summary>
        internal static uint DppMWAddNumber64ArrayItem(IntPtr inArray, UInt64 inValue)
        {
            // Appends to a 64-bit number array, for example when building the thumbnail ID arrays
            // used by the script creators.
            return NativeMethods.DppMWAddNumber64ArrayItem(inArray, inValue);
        }

        /// <summary>パス追加</summary>
        internal static uint DppMWAddPathArrayItem(IntPtr inArray, string inPath)
        {
            // Starts at Zero so the finally block can skip freeing when the string copy never took
            // place.
            IntPtr strptr = IntPtr.Zero;
            try
            {
                // The path becomes a null-terminated UTF-16 copy in unmanaged memory for the
                // duration of the native call.
                strptr = Marshal.StringToHGlobalUni(inPath);
                // The copy is freed as soon as this call returns, so the native array must not
                // keep this pointer beyond the call.
                uint err = NativeMethods.DppMWAddPathArrayItem(inArray, strptr);
                // An error status is returned as it is; any other status becomes 0 at the end.
                if (IsError(err))
                {
                    // 関数エラー
                    return err;
                }
            }
            finally
            {
                // Releases the unmanaged copy whether the call succeeded, failed or threw.
                if (strptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(strptr);
                    strptr = IntPtr.Zero;
                }
            }
            return 0;
        }

        /// <summary>文字列追加</summary>
        internal static uint DppMWAddStringArrayItem(IntPtr inArray, string inPath)
        {
            // Same pattern as DppMWAddPathArrayItem for a string array; the parameter named inPath
            // carries any string item.
            IntPtr strptr = IntPtr.Zero;
            try
            {
                // Copied as null-terminated UTF-16; the copy lives only until the finally block
                // below.
                strptr = Marshal.StringToHGlobalUni(inPath);
                // As with paths, the pointer is freed right after this call returns, so it must
                // not be kept beyond the call.
                uint err = NativeMethods.DppMWAddStringArrayItem(inArray, strptr);
                // Only an error code escapes here; other statuses are reported as 0.
                if (IsError(err))
                {
                    // 関数エラー
                    return err;
                }
            }
            finally
            {
                // Frees the copy on every path out of the try block.
                if (strptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(strptr);
                    strptr = IntPtr.Zero;
                }
            }
            return 0;
        }

        /// <summary>DppPoint追加</summary>
        internal static uint DppMWAddPointArrayItem(IntPtr inArray, DppPoint inPoint)
        {
            // DppPoint is passed by value, so nothing is allocated or freed here.
            return NativeMethods.DppMWAddPointArrayItem(inArray, inPoint);
        }

        /// <summary>サイズ取得</summary>
        internal static uint DppMWGetArrayCount(IntPtr inArray, out int outCount)
        {
            // The count written to outCount is the number of items the index-based getters below
            // can be asked for.
            return NativeMethods.DppMWGetArrayCount(inArray, out outCount);
        }

        /// <summary>数値用</summary>
        internal static uint DppMWGetNumberArrayItem(IntPtr inArray, UInt32 inIndex, out UInt32 outValue)
        {
            // This getter takes its index as UInt32, while the other index-based getters in this
            // group take int.
            return NativeMethods.DppMWGetNumberArrayItem(inArray, inIndex, out outValue);
        }

        /// <summary>数値取得</summary>
        internal static uint DppMWGetNumber64ArrayItem(IntPtr inArray, int inIndex, out UInt64 outValue)
        {
            // Reads one 64-bit item by index into the out parameter; the status is unfiltered.
            return NativeMethods.DppMWGetNumber64ArrayItem(inArray, inIndex, out outValue);
        }

        /// <summary>文字列取得</summary>
        internal static uint DppMWGetStringArrayItem(IntPtr inArray, int inIndex, out IntPtr outString)
        {
            // Returns the native string pointer itself. This method neither copies nor frees it;
            // DppMWCopyStringArrayItem wraps the same call and turns the pointer into a managed
            // string.
            return NativeMethods.DppMWGetStringArrayItem(inArray, inIndex, out outString);
        }

        /// <summary>パス取得ポインタ</summary>
        internal static uint DppMWCopyPathArrayItem(IntPtr inArray, int inIndex, int inLength, IntPtr outString)
        {
            // The caller supplies the buffer and its length; the string overload below shows the
            // sizing used in this class.
            return NativeMethods.DppMWCopyPathArrayItem(inArray, inIndex, inLength, outString);
        }

        /// <summary>パス取得文字列</summary>
        internal static uint DppMWCopyPathArrayItem(IntPtr inArray, int inIndex, out string outString)
        {
            // Set first so the out parameter holds an empty string if the native call fails.
            outString = String.Empty;

            IntPtr strptr = IntPtr.Zero;
            try
            {
                // Two bytes per UTF-16 character, so DPP_MAX_PATH * 2 bytes holds DPP_MAX_PATH
                // characters; for example, 4 characters would need 8 bytes.
                strptr = Marshal.AllocHGlobal(DPP_MAX_PATH * 2);
                // The length passed is in characters, matching the buffer just allocated in bytes.
                uint err = NativeMethods.DppMWCopyPathArrayItem(inArray, inIndex, DPP_MAX_PATH, strptr);
                // On error the code is returned, outString stays empty, and the finally block
                // frees the buffer.
                if (IsError(err))
                {
                    // 関数エラー
                    return err;
                }

                // 出力パラメータ変換
                outString = Marshal.PtrToStringUni(strptr);
            }
            finally
            {
                // Frees the path buffer on success, error return and exception.
                if (strptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(strptr);
                    strptr = IntPtr.Zero;
                }
            }
            // A status that IsError does not flag is reported as 0.
            return 0;
        }

        /// <summary>文字列取得</summary>
        internal static uint DppMWCopyStringArrayItem(IntPtr inArray, int inIndex, out string outString)
        {
            // An empty string stands as the result if the native call reports an error.
            outString = String.Empty;
            IntPtr strptr = IntPtr.Zero;
            try
            {
                // Receives a pointer to the string from the native array; unlike the path
                // overload, no buffer is allocated here.
                IntPtr tmpptr = IntPtr.Zero;
                // Same native call as DppMWGetStringArrayItem; the difference is that the result
                // is converted to a managed string.
                uint err = NativeMethods.DppMWGetStringArrayItem(inArray, inIndex, out tmpptr);
                // On error the code is returned and outString remains empty.
                if (IsError(err))
                {
                    // 関数エラー
                    return err;
                }

                // 出力パラメータ変換
                outString = Marshal.PtrToStringUni(tmpptr);
            }
            finally
            {
                if (strptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(strptr);
                    strptr = IntPtr.Zero;
                }
            }
            // The pointer obtained from the array is not freed in this method.
            return 0;
        }

        /// <summary>DppPoint取得</summary>
        internal static uint DppMWGetPointArrayItem(IntPtr inArray, int inIndex, IntPtr outValue)
        {
            // outValue is an unmanaged buffer that the caller allocates and frees, unlike
            // DppMWGetAFFrameArrayItem, which manages its own block.
            return NativeMethods.DppMWGetPointArrayItem(inArray, inIndex, outValue);
        }

        #endregion

        #region コピースタンプツールインターフェース

        /// <summary>
        /// 複写スタンプモードに遷移する際に、ペンを設定します
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inPenType">ペンの種類</param>
        /// <param name="inRadius">ペン半径</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWSetCopyStampMask(IntPtr inPreviewHandle, DppStampPenType inPenType, UInt32 inRadius)
        {
            // Sets the pen on the preview handle that the later Apply calls on the same handle
            // use; the status is forwarded unchanged.
            return NativeMethods.DppMWSetCopyStampMask(inPreviewHandle, inPenType, inRadius);
        }

        /// <summary>
        /// 複写スタンプモードに遷移する際に、ペンを設定します（ぼかし度対応）
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inPenType">ペンの種類</param>
        /// <param name="inRadius">ペン半径</param>
        /// <param name="inFeather">ぼかし度</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWSetCopyStampMaskEx(IntPtr inPreviewHandle, DppStampPenType inPenType, UInt32 inRadius, UInt32 inFeather)
        {
            // Same as DppMWSetCopyStampMask with an extra feather value, sent to a separate native
            // entry point.
            return NativeMethods.DppMWSetCopyStampMaskEx(inPreviewHandle, inPenType, inRadius, inFeather);
        }

        /// <summary>
        /// 複写スタンプモードでブラシを押下した際、複写スタンプモードにセットされたペンを用いて画像処理を実行します
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inSrcStampPoint">コピー元の座標 left:x, top:y</param>
        /// <param name="inDstStampPoint">コピー先の座標 left:x, top:y</param>
        /// <param name="inSrcImageRect">コピー元画像の領域</param>
        /// <param name="inDstImageSize">コピー先画像サイズ</param>
        /// <param name="outImage">イメージハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWApplyCopyStamp(IntPtr inPreviewHandle, DppPoint inSrcStampPoint, DppPoint inDstStampPoint, DppRect inSrcImageRect, DppSize inDstImageSize, out IntPtr outImage)
        {
            // The processed image comes back as a handle through outImage; the rect and size
            // arguments are passed through to the native call unchanged.
            return NativeMethods.DppMWApplyCopyStamp(inPreviewHandle, inSrcStampPoint, inDstStampPoint, inSrcImageRect, inDstImageSize, out outImage);
        }

        /// <summary>
        /// 複写スタンプモードでブラシドラッグ時、複写スタンプモードにセットされたペンを用いて画像処理を実行します
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inSrcStampPoint">コピー元の座標 left:x, top:y</param>
        /// <param name="inDstStampPoint">コピー先の座標 left:x, top:y</param>
        /// <param name="inSrcImageRect">コピー元画像の領域</param>
        /// <param name="inDstImageSize">コピー先画像サイズ</param>
        /// <param name="outImage">イメージハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWApplyLineCopyStamp(IntPtr inPreviewHandle, DppPoint inSrcStampPoint, DppPoint inDstStampPoint, DppRect inSrcImageRect, DppSize inDstImageSize, out IntPtr outImage)
        {
            // Takes exactly the same arguments as DppMWApplyCopyStamp and differs only in the
            // native entry point it calls.
            return NativeMethods.DppMWApplyLineCopyStamp(inPreviewHandle, inSrcStampPoint, inDstStampPoint, inSrcImageRect, inDstImageSize, out outImage);
        }

        /// <summary>
        /// コピー元座標を自動算出し、ゴミ取りを行います
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inDustReductionType">ゴミ取りの対象ピクセル数に対する補正強度</param>
        /// <param name="inDstStampPoint">コピー先の座標 left:x, top:y</param>
        /// <param name="inSrcImageRect">コピー元画像の領域</param>
        /// <param name="inDstImageSize">コピー先画像サイズ</param>
        /// <param name="outImage">イメージハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWApplyDustReduction(IntPtr inPreviewHandle, DppDustReductionType inDustReductionType, DppPoint inDstStampPoint, DppRect inSrcImageRect, DppSize inDstImageSize, out IntPtr outImage)
        {
            // Takes no source point, unlike DppMWApplyCopyStamp; a DppDustReductionType is passed
            // in its place.
            return NativeMethods.DppMWApplyDustReduction(inPreviewHandle, inDustReductionType, inDstStampPoint, inSrcImageRect, inDstImageSize, out outImage);
        }

        /// <summary>
        /// ゴミ情報を用いた複写（タッチアップ）を実行します
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inSrcImageRect">コピー元画像の領域</param>
        /// <param name="inDstImageSize">コピー先画像サイズ</param>
        /// <param name="outImage">イメージハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWApplyDustDeleteData(IntPtr inPreviewHandle, DppRect inSrcImageRect, DppSize inDstImageSize, out IntPtr outImage)
        {
            // Needs neither source nor destination points, only the region and output size for the
            // returned image.
            return NativeMethods.DppMWApplyDustDeleteData(inPreviewHandle, inSrcImageRect, inDstImageSize, out outImage);
        }

        /// <summary>
        /// 複写完了時、編集結果の確定を行います
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCommitCopyStamp(IntPtr inPreviewHandle)
        {
            // Takes only the preview handle and returns no image; the status is forwarded
            // unchanged.
            return NativeMethods.DppMWCommitCopyStamp(inPreviewHandle);
        }

        /// <summary>
        /// 複写スタンプモードのボタン状態を取得します
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="outCanDDD">true:機能を実行可能/false:機能を実行不可</param>
        /// <param name="outCanRevert">true:機能を実行可能/false:機能を実行不可</param>
        /// <param name="outCanUndo">true:機能を実行可能/false:機能を実行不可</param>
        /// <param name="outCanRedo">true:機能を実行可能/false:機能を実行不可</param>
        /// <param name="outCanApplyAll">true:機能を実行可能/false:機能を実行不可</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWGetCopyStampCapability(IntPtr inPreviewHandle, out bool outCanDDD, out bool outCanRevert, out bool outCanUndo, out bool outCanRedo, out bool outCanApplyAll)
        {
            // All five flags are out parameters written by the native call; they fit the Revert,
            // Undo, Redo and ApplyAll wrappers that follow.
            return NativeMethods.DppMWGetCopyStampCapability(inPreviewHandle, out outCanDDD, out outCanRevert, out outCanUndo, out outCanRedo, out outCanApplyAll);
        }

        /// <summary>
        /// 複写スタンプにより行われた編集を、ひとつ前の編集を行う前に戻します
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inSrcImageRect">コピー元画像の領域</param>
        /// <param name="inDstImageSize">コピー先画像サイズ</param>
        /// <param name="outImage">イメージハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWRevertCopyStamp(IntPtr inPreviewHandle, DppRect inSrcImageRect, DppSize inDstImageSize, out IntPtr outImage)
        {
            // Like the other history calls, it returns an updated image handle sized by
            // inSrcImageRect and inDstImageSize.
            return NativeMethods.DppMWRevertCopyStamp(inPreviewHandle, inSrcImageRect, inDstImageSize, out outImage);
        }

        /// <summary>
        /// 複写スタンプにより行われた編集の結果として取得する画像を、一つ前の編集作業結果へ戻します
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inSrcImageRect">コピー元画像の領域</param>
        /// <param name="inDstImageSize">コピー先画像サイズ</param>
        /// <param name="outImage">イメージハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWUndoCopyStamp(IntPtr inPreviewHandle, DppRect inSrcImageRect, DppSize inDstImageSize, out IntPtr outImage)
        {
            // Same argument shape as DppMWRevertCopyStamp and DppMWRedoCopyStamp; only the native
            // entry point differs.
            return NativeMethods.DppMWUndoCopyStamp(inPreviewHandle, inSrcImageRect, inDstImageSize, out outImage);
        }

        /// <summary>
        /// 複写スタンプにより行われた編集の結果として取得する画像を、次にやり直した編集作業結果へ戻します
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inSrcImageRect">コピー元画像の領域</param>
        /// <param name="inDstImageSize">コピー先画像サイズ</param>
        /// <param name="outImage">イメージハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWRedoCopyStamp(IntPtr inPreviewHandle, DppRect inSrcImageRect, DppSize inDstImageSize, out IntPtr outImage)
        {
            // Pairs with DppMWUndoCopyStamp; DppMWGetCopyStampCapability reports whether each is
            // currently available.
            return NativeMethods.DppMWRedoCopyStamp(inPreviewHandle, inSrcImageRect, inDstImageSize, out outImage);
        }

        /// <summary>
        /// ゴミ情報を用いた複写（タッチアップ）を全画像に実行します
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inSrcImageRect">コピー元画像の領域</param>
        /// <param name="inDstImageSize">コピー先画像サイズ</param>
        /// <param name="outImage">イメージハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWApplyAllCopyStamp(IntPtr inPreviewHandle, DppRect inSrcImageRect, DppSize inDstImageSize, out IntPtr outImage)
        {
            // Returns a new image handle through outImage, as the single-image calls do.
            return NativeMethods.DppMWApplyAllCopyStamp(inPreviewHandle, inSrcImageRect, inDstImageSize, out outImage);
        }

        #endregion

        #region トリミングインターフェース

        /// <summary>
        /// ユーザトリミング情報をクリアします（全画像のクリア）
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCropRotateClearCropInfo(IntPtr inPreviewHandle)
        {
            // Works on the whole preview handle; DppMWCropRotateClearCropInfoEx targets one
            // thumbnail instead.
            return NativeMethods.DppMWCropRotateClearCropInfo(inPreviewHandle);
        }

        /// <summary>
        /// ユーザトリミング情報をクリアします（一枚だけクリア）
        /// </summary>
        internal static uint DppMWCropRotateClearCropInfoEx(IntPtr inProcessHandle,UInt64 inThumbnailID,Int32 inParam)
        {
            // Addresses one image by process handle and thumbnail ID; inParam is forwarded without
            // interpretation.
            return NativeMethods.DppMWCropRotateClearCropInfoEx(inProcessHandle,inThumbnailID,inParam);
        }

        /// <summary>
        /// フルビューを回転補正、トリミング補正処理済画像を出力
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inArbitraryAngle">任意角度</param>
        /// <param name="outImage">イメージハンドル</param>
        /// <param name="outFullviewSize">回転補正前画像サイズ</param>
        /// <param name="outValidRect">補正後画像領域</param>
        /// <param name="outIsUserCrop">ユーザートリミングの有無</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCropRotateProcessCropRotateImage(IntPtr inPreviewHandle, double inArbitraryAngle, out IntPtr outImage, out DppSize outFullviewSize, out DppRect outValidRect, out bool outIsUserCrop)
        {
            // Returns the processed image together with the geometry;
            // DppMWCropRotateGetCropRotateInfo returns the same geometry without producing an
            // image.
            return NativeMethods.DppMWCropRotateProcessCropRotateImage(inPreviewHandle, inArbitraryAngle, out outImage, out outFullviewSize, out outValidRect, out outIsUserCrop);
        }

        /// <summary>
        /// 撮影画像の表示枠領域を指定
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inViewSize">表示枠</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCropRotateNotifyImageViewSize(IntPtr inPreviewHandle, DppSize inViewSize)
        {
            // Passes the display frame size by value to the native side.
            return NativeMethods.DppMWCropRotateNotifyImageViewSize(inPreviewHandle, inViewSize);
        }

        /// <summary>
        /// 現在のトリミング補正情報を取得
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="outFullviewSize">回転補正前画像サイズ</param>
        /// <param name="outValidRect">補正後画像領域</param>
        /// <param name="outIsUserCrop">ユーザートリミングの有無</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCropRotateGetCropRotateInfo(IntPtr inPreviewHandle, out DppSize outFullviewSize, out DppRect outValidRect, out bool outIsUserCrop)
        {
            // Reads geometry only, with no angle input; the Ex variant below also takes an angle
            // and returns the rotated image size.
            return NativeMethods.DppMWCropRotateGetCropRotateInfo(inPreviewHandle, out outFullviewSize, out outValidRect, out outIsUserCrop);
        }

        /// <summary>
        /// 任意角度を引数として現在のトリミング補正情報を取得（GPU版のみ使用）
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inArbitraryAngle">任意角度</param>
        /// <param name="outFullviewSize">回転補正前画像サイズ</param>
        /// <param name="outImageSize">回転補正後画像サイズ</param>
        /// <param name="outValidRect">補正後画像領域</param>
        /// <param name="outIsUserCrop">ユーザートリミングの有無</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCropRotateGetCropRotateInfoEx(IntPtr inPreviewHandle, double inArbitraryAngle, out DppSize outFullviewSize, out DppSize outImageSize, 
            out DppRect outValidRect, out bool outIsUserCrop)
        {
            // The angle is a double passed through unchanged; three of the results are structs and
            // the last is a flag.
            return NativeMethods.DppMWCropRotateGetCropRotateInfoEx(inPreviewHandle, inArbitraryAngle, out outFullviewSize, out outImageSize, out outValidRect, out outIsUserCrop);
        }

        /// <summary>
        /// 座標が画像内かを判定
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inPoint">座標</param>
        /// <param name="outOnImage">画像内外判定</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCropRotateCheckPosition(IntPtr inPreviewHandle, DppPoint inPoint, out bool outOnImage)
        {
            // The point is passed by value and the inside or outside result comes back through
            // outOnImage.
            return NativeMethods.DppMWCropRotateCheckPosition(inPreviewHandle, inPoint, out outOnImage);
        }

        /// <summary>
        /// 画像内のみとなる矩形になるよう座標を返却
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inFixedPoint">固定座標</param>
        /// <param name="ioNewPoint">入力：編集座標 出力：新座標</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCropRotateAdjustPosition(IntPtr inPreviewHandle, DppPoint inFixedPoint, out DppPoint ioNewPoint)
        {
            // inFixedPoint is passed by value and the adjusted point comes back through the out
            // parameter.
            return NativeMethods.DppMWCropRotateAdjustPosition(inPreviewHandle, inFixedPoint, out ioNewPoint);
        }

        /// <summary>
        /// トリミング枠の移動において、トリミング枠が画像内となるよう制限
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inCurrentCropRect">編集をする現在のトリミング矩形</param>
        /// <param name="ioNewCropRect">入力：トリミング矩形 出力：制限を加えたトリミング矩形</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCropRotateAdjustXY(IntPtr inPreviewHandle, DppRect inCurrentCropRect, out DppRect ioNewCropRect)
        {
            // The current rect goes in by value and the limited rect comes back through the out
            // parameter.
            return NativeMethods.DppMWCropRotateAdjustXY(inPreviewHandle, inCurrentCropRect, out ioNewCropRect);
        }

        /// <summary>
        /// トリミング枠の移動において、トリミング枠が画像内となるよう制限
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inCurrentCropRect">編集をする現在のトリミング矩形</param>
        /// <param name="ioNewCropRect">入力：トリミング矩形 出力：制限を加えたトリミング矩形</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCropRotateAdjustWH(IntPtr inPreviewHandle, DppRect inCurrentCropRect, out DppRect ioNewCropRect)
        {
            // Same signature as DppMWCropRotateAdjustXY; only the native entry point differs.
            return NativeMethods.DppMWCropRotateAdjustWH(inPreviewHandle, inCurrentCropRect, out ioNewCropRect);
        }

        /// <summary>
        /// 円形状マスクにおいて、編集が可能な円形状マスクとなるよう制限
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inCurrentCircularMask">編集をする現在の円形上マスク領域</param>
        /// <param name="inNewCircularMask">入力：円形上マスク 出力：制限を加えた円形上マスク</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCropRotateAdjustCircularMask(IntPtr inPreviewHandle, DppCircularInfo inCurrentCircularMask, out DppCircularInfo inNewCircularMask)
        {
            // The circular mask struct goes in by value; the adjusted mask comes back through the
            // out parameter.
            return NativeMethods.DppMWCropRotateAdjustCircularMask(inPreviewHandle, inCurrentCircularMask, out inNewCircularMask);
        }

        /// <summary>
        /// 固定アスペクト比離散、枠画像内となるようトリミング抑制
        /// （通常のトリミングと比較して呼び出し回数が多いという点で、API呼び出し回数に注意してください）
        /// </summary>
        /// <param name="inPreviewHandle">プレビュープロセスハンドル</param>
        /// <param name="inRatioList">アスペクト比情報</param>
        /// <param name="inRatio">アスペクト比（横方向）</param>
        /// <param name="ioNewCropRect">入力、編集をする現在のトリミング矩形 出力：制限を加えたトリミング枠</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCropRotateAdjustRatio(IntPtr inPreviewHandle, DppImageCropRatioList inRatioList, DppFPoint inRatio, out DppRect ioNewCropRect)
        {
            // The ratio list and the DppFPoint ratio are passed by value; only the adjusted rect
            // is returned.
            return NativeMethods.DppMWCropRotateAdjustRatio(inPreviewHandle, inRatioList, inRatio, out ioNewCropRect);
        }

        #endregion

        #region Exif IPTC XMP インターフェース

        /// <summary>
        /// 全Exif名ID一覧を取得
        /// </summary>
        /// <param name="outIDArray">Exif名ID配列を受け取る領域</param>
        /// <param name="outStringArray">対応文字列配列を受け取る領域</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWGetAllExifIDStringArray(IntPtr outIDArray, IntPtr outStringArray)
        {
            // Both arguments are caller-supplied native array handles, read back afterwards with
            // the array getters.
            return NativeMethods.DppMWGetAllExifIDStringArray(outIDArray, outStringArray);
        }

        /// <summary>
        /// Exifタグ一覧を取得
        /// </summary>
        /// <param name="inProcessRef">プロセスへの参照値</param>
        /// <param name="inID">バッチ／Proxyは、サムネイルプロセスに紐付くDppFileIDを渡す<br />
        /// スタンドアロンは、サムネイルプロセスに固有なDppThumbnailIDを渡す</param>
        /// <param name="outArray">Exifタグ名ID配列を受け取る領域</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWGetExifIDArrayWithID(IntPtr inProcessRef, UInt64 inID, IntPtr outArray)
        {
            // inID is a single UInt64 whose meaning depends on the process kind; outArray is a
            // native array handle.
            return NativeMethods.DppMWGetExifIDArrayWithID(inProcessRef, inID, outArray);
        }

        /// <summary>
        /// メタ情報文字列を取得(Exif)
        /// </summary>
        /// <param name="inProcessRef">プロセスへの参照値</param>
        /// <param name="inID">バッチ／Proxyは、サムネイルプロセスに紐付くDppFileIDを渡す<br />
        /// スタンドアロンは、サムネイルプロセスに固有なDppThumbnailIDを渡す</param>
        /// <param name="inExifID">Exif名</param>
        /// <param name="outArray">文字列を受け取る領域</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWGetExifStringWithID(IntPtr inProcessRef, UInt64 inID, UInt32 inExifID, IntPtr outArray)
        {
            // The Exif string result lands in the caller's native array handle, not in a managed
            // string.
            return NativeMethods.DppMWGetExifStringWithID(inProcessRef, inID, inExifID, outArray);
        }

        /// <summary>
        /// メタ情報文字列を取得(IPTC/XMP)
        /// </summary>
        /// <param name="inProcessRef">プロセスへの参照値</param>
        /// <param name="inThumbnailID">サムネイルプロセスに固有なDppThumbnailID</param>
        /// <param name="inCategoryID">カテゴリーID</param>
        /// <param name="inPropertyID">プロパティID</param>
        /// <param name="outStringArray">文字列を受け取る領域</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWGetXMPIPTCStringWithID(IntPtr inProcessRef, UInt64 inThumbnailID, DppXMPIPTCCategoryID inCategoryID, DppXMPIPTCPropertyID inPropertyID, IntPtr outStringArray)
        {
            // The category and property enums are passed by value; strings come back in the native
            // array handle.
            return NativeMethods.DppMWGetXMPIPTCStringWithID(inProcessRef, inThumbnailID, inCategoryID, inPropertyID, outStringArray);
        }

        #endregion

        #region 画像処理インターフェース

        /// <summary>
        /// プレビュー画像処理を実行します
        /// </summary>
        internal static uint DppMWProcessPreviewImage(IntPtr inPreviewHandle, DppRect inViewRect, DppRect inSrcRect, DppSize inDstSize, DppPreviewProcessAction inAction, Int32 inParam, IntPtr inTaskContext, IntPtr inSnapshot, out IntPtr outImage)
        {
            // Forwards without any parameter check, unlike DppMWProcessPreviewImageEx below.
            return NativeMethods.DppMWProcessPreviewImage(inPreviewHandle, inViewRect, inSrcRect, inDstSize, inAction, inParam, inTaskContext, inSnapshot, out outImage);
        }

        /// <summary>
        /// プレビュー画像処理を実行します（元画像領域指定）
        /// </summary>
        internal static uint DppMWProcessPreviewImageEx(IntPtr inPreviewHandle, DppRect inSrcRect, DppPreviewProcessAction inAction, Int32 inParam, IntPtr inTaskContext, IntPtr inSnapshot, out IntPtr outImage)
        {
            //仮パラメータ補正
            if (0 > inSrcRect.size.width || 0 > inSrcRect.size.height)
            {
                // A negative width or height is rejected before reaching native code, with
                // outImage set to Zero because out parameters must be assigned. For example, width
                // -1 returns DPP_ERR_INVALID_PARAMETER, while width 0 passes through.
                outImage = System.IntPtr.Zero;
                // The invalid-parameter code is returned directly, without IsError.
                return DPP_ERR_INVALID_PARAMETER;
            }
            // Only non-negative sizes get here; the rest of the arguments are forwarded as they
            // are.
            return NativeMethods.DppMWProcessPreviewImageEx(inPreviewHandle, inSrcRect, inAction, inParam, inTaskContext, inSnapshot, out outImage);
        }

        /// <summary>
        /// outImageRatio is a ref parameter, so the caller's current value is passed in and the
        /// native result overwrites it.
        /// </summary>
        internal static uint DppMWCalculateImageFitRect(DppSize inViewSize, DppSize inImageSize, out DppRect outImageRect, ref double outImageRatio)
        {
            return NativeMethods.DppMWCalculateImageFitRect(inViewSize, inImageSize, out outImageRect, ref outImageRatio);
        }
        /// <summary>
        /// outFileSize is passed by ref, so the caller must initialise it before the call.
        /// </summary>
        internal static uint DppMWEstimateFileSize(DppImageType inDstImageType, DppSize inDstSize, ref UInt64 outFileSize)
        {
            return NativeMethods.DppMWEstimateFileSize(inDstImageType, inDstSize, ref outFileSize);
        }
        /// <summary>
        /// Both scroll flags are ref parameters, so they need initialising before the call; the
        /// fitted rect comes back through out.
        /// </summary>
        internal static uint DppMWCalculateImageScrollRect(DppSize inViewSize, DppSize inImageSize, out DppRect outImageRect, ref bool outNeedHScroll, ref bool outNeedVScroll)
        {
            return NativeMethods.DppMWCalculateImageScrollRect(inViewSize, inImageSize, out outImageRect, ref outNeedHScroll, ref outNeedVScroll);
        }

        #endregion

        #region 印刷スクリプト生成インターフェース

        /// <summary>
        /// スクリプトを生成
        /// </summary>
        /// <param name="outPrintScriptHandle">プリントスクリプトハンドル</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCreatePrintScript(out IntPtr outPrintScriptHandle)
        {
            // The print script handle written here is the one DppMWAddFileToPrintScript takes.
            return NativeMethods.DppMWCreatePrintScript(out outPrintScriptHandle);
        }

        /// <summary>
        /// 印刷スクリプトに印刷対象のファイルを登録
        /// </summary>
        /// <param name="inPrintScriptHandle">プリントスクリプトハンドル</param>
        /// <param name="inTargetFilePath">印刷対象のファイルパス</param>
        /// <param name="inMemoryRecipe">メモリーレシピのポインタ</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWAddFileToPrintScript(IntPtr inPrintScriptHandle, string inTargetFilePath, IntPtr inMemoryRecipe)
        {
            // Starts at Zero so the finally block can tell whether the string copy took place.
            IntPtr TargetPathPtr = IntPtr.Zero;
            try
            {
                // The target path is copied as null-terminated UTF-16 for the native call.
                TargetPathPtr = Marshal.StringToHGlobalUni(inTargetFilePath);
                // The memory recipe pointer is passed through; this method neither allocates nor
                // frees it.
                uint err = NativeMethods.DppMWAddFileToPrintScript(inPrintScriptHandle, TargetPathPtr, inMemoryRecipe);
                // An error status is returned here; any other status is reported as 0.
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // Releases the path copy after the call, whatever its outcome.
                if (TargetPathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(TargetPathPtr);
                    TargetPathPtr = IntPtr.Zero;
                }
            }
            // Success is 0 even when the native call returned a nonzero status that IsError
            // accepts.
            return 0;
        }

        /// <summary>
        /// プロセス指定して、印刷スクリプトを生成 ※EX:参照用
        /// </summary>
        /// <param name="inThumbnailProcess">生成先</param>
        /// <param name="inThumbnailIDArray">サムネイルIDDppArray(ThumbnailID uint 64bit)</param>
        /// <param name="outPrintScript">スクリプトファイルへのポインタ</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCreatePrintScriptEx(IntPtr inThumbnailProcess, IntPtr inThumbnailIDArray, out IntPtr outPrintScript)
        {
            // The thumbnail ID array is a native array handle, such as one built with
            // DppMWCreateNumber64Array and DppMWAddNumber64ArrayItem.
            return NativeMethods.DppMWCreatePrintScriptEx(inThumbnailProcess, inThumbnailIDArray, out outPrintScript);
        }

        /// <summary>
        /// プロセス指定して、印刷スクリプトを生成 ※EX2:フォーカス対応
        /// </summary>
        /// <param name="inThumbnailProcess">生成先</param>
        /// <param name="inThumbnailIDArray">サムネイルIDDppArray(ThumbnailID uint 64bit)</param>
        /// <param name="inFocusThumbnailIndex">フォーカスサムネイルインデックス(0～none)</param>
        /// <param name="inPrintMode">把握する情報(0:コマノミ、1:インデックスのみ、2:両方)</param>
        /// <param name="outPrintScript">スクリプトファイルへのポインタ</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCreatePrintScriptEx2(IntPtr inThumbnailProcess, IntPtr inThumbnailIDArray, UInt32 inFocusThumbnailIndex, DppPrintMode inPrintMode, out IntPtr outPrintScript)
        {
            // Same as DppMWCreatePrintScriptEx with a focus index and a print mode enum forwarded
            // unchanged.
            return NativeMethods.DppMWCreatePrintScriptEx2(inThumbnailProcess, inThumbnailIDArray, inFocusThumbnailIndex, inPrintMode, out outPrintScript);
        }

        /// <summary>
        /// プロセス情報とリストを指定してリネームスクリプトを生成
        /// </summary>
        /// <param name="inThumbnailProcess">生成先</param>
        /// <param name="inThumbnailIDArray">サムネイルIDDppArray(ThumbnailID uint 64bit)</param>
        /// <param name="inCombineRawAndJpeg"><para>RawJPEG画像の扱い　連続撮影のRAW＋JPEG画像は同一番号として扱う(0:個別に扱う 非0:同一として扱う)<br/>
        ///  </para></param>
        /// <param name="outRenameScript">スクリプトファイルへのポインタ</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWCreateRenameScript(IntPtr inThumbnailProcess, IntPtr inThumbnailIDArray, int inCombineRawAndJpeg, out IntPtr outRenameScript)
        {
            // The int flag is forwarded as it is, so any nonzero value is passed through without
            // normalising.
            return NativeMethods.DppMWCreateRenameScript(inThumbnailProcess, inThumbnailIDArray, inCombineRawAndJpeg, out outRenameScript);
        }

        /// <summary>
        /// スクリプトを差支え
        /// </summary>
        /// <param name="inThumbnailProcess">作業用フォルダ</param>
        /// <param name="inScriptFilepath">スクリプトファイルへのパス</param>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWSetRenameResultScript(IntPtr inThumbnailProcess, string inScriptFilepath)
        {
            // Starts at Zero so the finally block skips the free when the copy never happened.
            IntPtr SrcPathPtr = IntPtr.Zero;
            try
            {
                // The script path is copied to unmanaged UTF-16 for the duration of the call.
                SrcPathPtr = Marshal.StringToHGlobalUni(inScriptFilepath);
                // The thumbnail process pointer is forwarded unchanged alongside the path copy.
                uint err = NativeMethods.DppMWSetRenameResultScript(inThumbnailProcess, SrcPathPtr);
                // Errors are returned as they are; other statuses end as 0.
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // Frees the path copy on success, on error return and on exception.
                if (IntPtr.Zero != SrcPathPtr)
                {
                    Marshal.FreeHGlobal(SrcPathPtr);
                }
            }

            // Reports success as 0 regardless of any nonzero status that IsError does not flag.
            return 0;
        }

        #endregion

        #region レンズダウンロードインターフェスエクスポート

        /// <summary>
        /// レンズダウンロードで比較する対象で使用するライブラリを取得します。（複数対応）
        /// </summary>
        /// <returns>成功／失敗</returns>
        internal static uint DppMWGetLensDownloadIDArray(IntPtr inThumbnailProcess, IntPtr inThumbnailIDArray64, IntPtr outLensDownloadIDArray32)
        {
            // Takes an array handle of 64-bit thumbnail IDs and a second array handle that
            // receives 32-bit lens download IDs.
            return NativeMethods.DppMWGetLensDownloadIDArray(inThumbnailProcess, inThumbnailIDArray64, outLensDownloadIDArray32);
        }

        #endregion

        #region ピクチャースタイルインターフェース

        /// <summary>
        /// 設定可能なその他のピクチャースタイルの情報配列を取得
        /// </summary>
        internal static uint DppMWGetAdditionalPictureStyleArray(IntPtr inProcessRef, UInt64 inThumbnailID, IntPtr outStringArray, IntPtr outPictureStyleArray)
        {
            // Both output arrays are caller-supplied native array handles, one for strings and one
            // for picture style values.
            return NativeMethods.DppMWGetAdditionalPictureStyleArray(inProcessRef, inThumbnailID, outStringArray, outPictureStyleArray);
        }

        /// <summary>
        /// ピクチャースタイルファイルにセット
        /// </summary>
        internal static uint DppMWSetPictureStyleFile(IntPtr inProcessRef, UInt64 inThumbnailID, string inPictureStyleFilepath)
        {
            // Starts at Zero so the cleanup can skip FreeHGlobal if the copy fails.
            IntPtr CustomFilePathPtr = IntPtr.Zero;
            try
            {
                // The style file path becomes unmanaged UTF-16 for the native call.
                CustomFilePathPtr = Marshal.StringToHGlobalUni(inPictureStyleFilepath);

                // The process reference and thumbnail ID are forwarded unchanged next to the path
                // copy.
                uint err = NativeMethods.DppMWSetPictureStyleFile(inProcessRef, inThumbnailID, CustomFilePathPtr);
                // An error code is returned here; any other status becomes 0.
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // Releases the path copy after the call on every exit from the try block.
                if (CustomFilePathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(CustomFilePathPtr);
                    CustomFilePathPtr = IntPtr.Zero;
                }
            }
            return 0;
        }

        /// <summary>
        /// ピクチャースタイルファイルにセット
        /// </summary>
        internal static uint DppMWSetPictureStyleFileEx(IntPtr inProcessRef, UInt64 inThumbnailID, int inParam, string inPictureStyleFilepath)
        {
            // Same as DppMWSetPictureStyleFile except for the extra inParam, which is forwarded
            // unchanged.
            IntPtr CustomFilePathPtr = IntPtr.Zero;
            try
            {
                // Copied as null-terminated UTF-16 and freed below once the call returns.
                CustomFilePathPtr = Marshal.StringToHGlobalUni(inPictureStyleFilepath);

                uint err = NativeMethods.DppMWSetPictureStyleFileEx(inProcessRef, inThumbnailID, inParam, CustomFilePathPtr);
                // Errors are passed back as they are; other statuses become 0 at the end.
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // Frees the path copy whichever way the try block ends.
                if (CustomFilePathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(CustomFilePathPtr);
                    CustomFilePathPtr = IntPtr.Zero;
                }
            }
            return 0;
        }


        #endregion

        #region ホワイトバランスインターフェース

        /// <summary>
        /// ホワイトバランス情報配列を取得
        /// </summary>
        internal static uint DppMWGetAdditionalWhiteBalanceArray(IntPtr inProcessRef, UInt64 inThumbnailID, IntPtr outStringArray, IntPtr outWhiteBalanceArray)
        {
            // Both output arrays are native array handles supplied by the caller, as in
            // DppMWGetAdditionalPictureStyleArray.
            return NativeMethods.DppMWGetAdditionalWhiteBalanceArray(inProcessRef, inThumbnailID, outStringArray, outWhiteBalanceArray);
        }

        #endregion

        #region トーンカーブインターフェース

        /// <summary>
        /// トーンカーブを補間計算し、座標情報を取得
        /// </summary>
        internal static uint DppMWCalculateToneCurve(IntPtr inPointArray, DppToneCurveLineType inLineType, IntPtr outPointArray)
        {
            // Input and output are native point array handles, such as ones made with
            // DppMWCreatePointArray and read back with DppMWGetPointArrayItem.
            return NativeMethods.DppMWCalculateToneCurve(inPointArray, inLineType, outPointArray);
        }

        #endregion

        #region ホワイトバランスクリック・RGBガンマクリックインターフェース

        /// <summary>
        /// ホワイトバランスクリック可否
        /// </summary>
        internal static uint DppMWCanClickWhiteBalance(IntPtr inProcessRef, UInt64 inThumbnailID, out UInt32 outCanClick)
        {
            // The result is a UInt32 rather than a bool; the status is returned unfiltered.
            return NativeMethods.DppMWCanClickWhiteBalance(inProcessRef, inThumbnailID, out outCanClick);
        }

        /// <summary>
        /// ホワイトバランスクリック情報取得
        /// </summary>
        internal static uint DppMWGetClickWhiteBalanceRecipe(IntPtr inProcessRef, UInt64 inThumbnailID, DppPoint inClickPoint, DppImageSource inImageSource, IntPtr outRecipe)
        {
            // The click point and image source go in by value; outRecipe is a caller-supplied
            // pointer that receives the result.
            return NativeMethods.DppMWGetClickWhiteBalanceRecipe(inProcessRef, inThumbnailID, inClickPoint, inImageSource, outRecipe);
        }

        /// <summary>
        /// RGBガンマクリック可否
        /// </summary>
        internal static uint DppMWCanClickRGBGamma(IntPtr inProcessRef, UInt64 inThumbnailID, out UInt32 outCanClick)
        {
            // Like DppMWCanClickWhiteBalance, this reports availability as a UInt32 through the
            // out parameter.
            return NativeMethods.DppMWCanClickRGBGamma(inProcessRef, inThumbnailID, out outCanClick);
        }

        /// <summary>
        /// RGBガンマクリック情報取得
        /// </summary>
        internal static uint DppMWGetClickRGBGammaRecipe(IntPtr inProcessRef, UInt64 inThumbnailID, DppPoint inClickPoint, DppLuminanceType inType, DppImageSource inImageSource, IntPtr outRecipe)
        {
            // Same shape as DppMWGetClickWhiteBalanceRecipe with an added luminance type,
            // forwarded unchanged.
            return NativeMethods.DppMWGetClickRGBGammaRecipe(inProcessRef, inThumbnailID, inClickPoint, inType, inImageSource, outRecipe);
        }

        #endregion
        #endregion
    }
}
