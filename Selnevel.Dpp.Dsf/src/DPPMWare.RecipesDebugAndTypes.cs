/*
 * Wraps native DPP middleware calls for recipes, collections, layers, image regions, file streams
 * and a debug console, and declares the delegates, enums and structs that cross the interop
 * boundary. Managed strings are copied into unmanaged buffers, passed to NativeMethods, and freed
 * in finally blocks, so early error returns do not leak them. Paths and names travel as UTF-16,
 * and fixed 520-byte buffers receive UTF-16 output. The debug helpers use zero-terminated UTF-8
 * through Str2Utf8IntPtr and IntPtr2Str. Most wrappers return the native uint status, and IsError
 * throws OutOfMemoryException for status 3 instead of returning it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
namespace Selnevel.Dpp.Dsf
{
    /// <summary>
    /// DPPMware関数を呼び出すクラス
    /// </summary>
    public partial class DPPMWare
    {

        /// <summary>
        /// Lets the native call fill a 520-byte unmanaged buffer, which holds 260 UTF-16 code units
        /// of two bytes each, then reads the text back into dpp4DataFolderPath. On an error status
        /// the out string stays empty and that status is returned. The return inside try still runs
        /// the finally block, so the buffer is released on every path, including when IsError
        /// throws for status 3.
        /// </summary>
        internal static uint DppMWCopyDPP4DataFolderpath(out string dpp4DataFolderPath)
        {
            dpp4DataFolderPath = string.Empty;
            IntPtr outFolderPathPtr = IntPtr.Zero;
            try
            {
                outFolderPathPtr = Marshal.AllocHGlobal(520); // 260 * 2
                {
                    var err = DPPMWare.NativeMethods.DppMWCopyDPP4DataFolderpath(DPPMWare.PropertyGroupID_FileName, outFolderPathPtr);
                    if (IsError(err)) { return err; }

                    // PtrToStringUni reads up to the first null character, so the text written by
                    // native code must be null-terminated within the 520 bytes.
                    dpp4DataFolderPath = Marshal.PtrToStringUni(outFolderPathPtr);
                }
            }
            finally
            {
                if (outFolderPathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(outFolderPathPtr);
                    outFolderPathPtr = IntPtr.Zero;
                }
            }
            return (uint)ErrorID.OK;
        }

        /// <summary>
        /// Like the other one-line forwarders, this passes the native status back untouched, so
        /// status 3 reaches the caller as a number rather than as an OutOfMemoryException.
        /// </summary>
        internal static uint DppMWSetSystemRecipe(IntPtr inRef, IntPtr inRecipe)
        {
            var err = NativeMethods.DppMWSetSystemRecipe(inRef, inRecipe);
            return err;
        }

        internal static uint DppMWGetSystemRecipe(IntPtr inRef, IntPtr outRecipe)
        {
            return NativeMethods.DppMWGetSystemRecipe(inRef, outRecipe);
        }

        /// <summary>
        /// The Ex revert calls identify an image by process handle plus 64-bit thumbnail ID;
        /// inParam is handed to native code unchanged.
        /// </summary>
        internal static uint DppMWRevertRecipeToCapturedEx(IntPtr inProcessRef, ulong inThumbnailID, int inParam)
        {
            return NativeMethods.DppMWRevertRecipeToCapturedEx(inProcessRef, inThumbnailID, inParam);
        }

        internal static uint DppMWRevertRecipeItemToCapturedEx(IntPtr inProcessRef, ulong inThumbnailID, uint inPropertyID, int inParam)
        {
            return NativeMethods.DppMWRevertRecipeItemToCapturedEx(inProcessRef, inThumbnailID, inPropertyID, inParam);
        }

        internal static uint DppMWRevertRecipeToLastSavedEx(IntPtr inProcessRef, ulong inThumbnailID, int inParam)
        {
            return NativeMethods.DppMWRevertRecipeToLastSavedEx(inProcessRef, inThumbnailID, inParam);
        }

        internal static uint DppMWIsRecipeModified(IntPtr inProcessRef, ulong inThumbnailID, out bool outModified)
        {
            return NativeMethods.DppMWIsRecipeModified(inProcessRef, inThumbnailID, out outModified);
        }

        /// <summary>
        /// The compare mode crosses to native code as the underlying value of DppRecipeCompareMode,
        /// and the result flag comes back through the out parameter.
        /// </summary>
        internal static uint DppMWIsRecipeModifiedEx(IntPtr inProcessRef, ulong inThumbnailID, DppRecipeCompareMode inMode, out bool outModified)
        {
            return NativeMethods.DppMWIsRecipeModifiedEx(inProcessRef, inThumbnailID, inMode, out outModified);
        }

        internal static uint DppMWCommitRecipe(IntPtr inProcessRef, ulong inThumbnailID)
        {
            return NativeMethods.DppMWCommitRecipe(inProcessRef, inThumbnailID);
        }

        /// <summary>
        /// Copies the target path into a temporary UTF-16 buffer for the call. The buffer is freed
        /// in finally whether the call succeeds, returns an error status early or throws. Success
        /// is reported as ErrorID.OK rather than the raw status.
        /// </summary>
        internal static uint DppMWSaveImageFileAs(IntPtr inProcessRef, ulong inThumbnailID, string inFilePath)
        {
            IntPtr inFilePathPtr = IntPtr.Zero;
            try
            {
                inFilePathPtr = Marshal.StringToHGlobalUni(inFilePath);
                var err = NativeMethods.DppMWSaveImageFileAs(inProcessRef, inThumbnailID, inFilePathPtr);
                if (IsError(err)) { return err; }
            }
            finally
            {
                if (inFilePathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inFilePathPtr);
                    inFilePathPtr = IntPtr.Zero;
                }
            }
            return (uint)ErrorID.OK;
        }

        #region sample delegate
        /// <summary>
        /// Encodes str as UTF-8 into a new HGlobal block one byte longer than the encoding and sets
        /// that last byte to zero. For "é" the encoding is two bytes, so a three-byte block is
        /// allocated with the terminator at offset 2. The caller owns the block and must release it
        /// with Marshal.FreeHGlobal, which every caller here does in a finally block. A null str
        /// makes Encoding.GetBytes throw before anything is allocated.
        /// </summary>
        static private IntPtr Str2Utf8IntPtr(string str)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
            IntPtr buf_ptr = Marshal.AllocHGlobal(bytes.Length + 1);
            // The terminator sits at offset bytes.Length, just past the data, so writing it before
            // the copy overwrites nothing.
            Marshal.WriteByte(buf_ptr, bytes.Length, 0); // 0終端
            Marshal.Copy(bytes, 0, buf_ptr, bytes.Length);
            return buf_ptr;
        }

        /// <summary>
        /// Counts bytes from buf_ptr up to the first zero byte, then decodes exactly that many
        /// bytes as UTF-8. For the bytes 0x61 0x62 0x00 the loop stops at i = 2 and the result is
        /// "ab"; a zero at offset 0 yields an empty string. The scan has no length limit, so the
        /// memory must contain a zero terminator.
        /// </summary>
        static private string IntPtr2Str(IntPtr buf_ptr)
        {
            int len = 0;
            for (int i = 0; ; i++)
            {
                if (Marshal.ReadByte(buf_ptr, i) == 0)
                {
                    len = i;
                    break;
                }
            }
            byte[] buf = new byte[len];
            Marshal.Copy(buf_ptr, buf, 0, len);
            return System.Text.Encoding.UTF8.GetString(buf);
        }
        #endregion

        /// <summary>
        /// 文字列をデバッグ出力へ記録します。
        /// </summary>
        public static void DppDebugOutput(string message, params object[] args)
        {
            // A null message returns without logging. Otherwise string.Format runs before any
            // allocation, so mismatched braces or too few args throw FormatException with nothing
            // to free.
            if (message == null)
            {
                return;
            }
            IntPtr ptrMessage = Str2Utf8IntPtr(string.Format(message, args));
            try
            {
                // The buffer is freed as soon as this call returns, so the native side cannot use
                // the pointer after that.
                NativeMethods.DppDebugOutput(ptrMessage);
            }
            finally
            {
                if( ptrMessage != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrMessage);
                }
            }
        }

        //スレッドセーフではないが、開発用なので実害無し
        private static List<DebugCommandDelegateWrap> s_debugCommandDelegateWrapList = new List<DebugCommandDelegateWrap>();

        /// <summary>
        /// コマンドウィンドウに記録します。  
        /// </summary>
        public static void DebugLogTemp(string format, params object[] args)
        {
            // Always logs at DebugLogLevel.log, value 3; a null format returns silently.
            if (format == null)
            {
                return;
            }
            DebugLogTempTxt(DebugLogLevel.log, string.Format(format, args));
        }
        /// <summary>
        /// Converts message to zero-terminated UTF-8, sends it with the level cast to UInt32
        /// (critical 0 through debug 5), and frees the buffer in finally. A null message makes
        /// Str2Utf8IntPtr throw before any allocation, so the pointer stays zero and the finally
        /// block skips the free.
        /// </summary>
        private static void DebugLogTempTxt(DebugLogLevel level, string message)
        {
            IntPtr ptrLogBuf = IntPtr.Zero;
            try
            {
                ptrLogBuf = Str2Utf8IntPtr(message);
                NativeMethods.DppDebugLog((UInt32)level, ptrLogBuf);
            }
            finally
            {
                if( ptrLogBuf != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrLogBuf);
                }
            }
        }

        /// <summary>
        /// The six level helpers differ only in the fixed DebugLogLevel they pass to DppDebugLog
        /// with id and args.
        /// </summary>
        public static void DebugLogCritical(LogId id, params object[] args)
        {
            DppDebugLog(DPPMWare.DebugLogLevel.critical, id, args);
        }
        public static void DebugLogError(LogId id, params object[] args)
        {
            DppDebugLog(DPPMWare.DebugLogLevel.error, id, args);
        }
        public static void DebugLogWarn(LogId id, params object[] args)
        {
            DppDebugLog(DPPMWare.DebugLogLevel.warn, id, args);
        }
        public static void DebugLogLog(LogId id, params object[] args)
        {
            DppDebugLog(DPPMWare.DebugLogLevel.log, id, args);
        }
        public static void DebugLogTrace(LogId id, params object[] args)
        {
            DppDebugLog(DPPMWare.DebugLogLevel.trace, id, args);
        }
        public static void DebugLogDebug(LogId id, params object[] args)
        {
            DppDebugLog(DPPMWare.DebugLogLevel.debug, id, args);
        }
        /// <summary>
        /// Looks up a format string by message ID and formats args into it. The ID is written as
        /// six zero-padded decimal digits, so a LogId with value 42 becomes "000042", and is sent
        /// as UTF-8. The native call writes the format into a StringBuilder with capacity 1000. A
        /// negative result skips logging, and the ID buffer is freed in finally either way.
        /// </summary>
        public static void DppDebugLog(DebugLogLevel level, LogId id, params object[] args)
        {
            IntPtr ptrId = IntPtr.Zero;
            try
            {
                // The cast to UInt32 makes the D6 specifier format the number; a value above six
                // digits, such as 1234567, is printed in full rather than cut.
                ptrId = Str2Utf8IntPtr(string.Format("{0:D6}",(UInt32)id));
                StringBuilder sb = new StringBuilder(1000);
                int result = NativeMethods.DppGetDebugLogFormat(ptrId, sb, sb.Capacity);
                if (result >= 0)
                {
                    // The fetched text is used as a composite format, so its placeholders must
                    // match args: extra args are ignored, and a placeholder index beyond args
                    // throws FormatException.
                    DebugLogTempTxt(level, string.Format(sb.ToString(), args));
                }
            }
            finally
            {
                if (ptrId != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrId);
                }
            }
        }

        /// <summary>
        /// デバッグコマンドをデバッグコマンドウィンドウに登録します。
        /// </summary>
        public static void DppDebugEntryCommand(string name, string description, DebugCommandDelegate callback)
        {
            // Registers a command for the debug command window with a wrapper delegate, so the C#
            // callback receives strings while native code calls with raw pointers. The temporary
            // UTF-8 buffers for name and description are freed in finally.
            IntPtr ptrName        = IntPtr.Zero;
            IntPtr ptrDescription = IntPtr.Zero;
            try
            {
                ptrName        = Str2Utf8IntPtr(name);
                ptrDescription = Str2Utf8IntPtr(description);

                // The wrapper rebuilds string[] from the native argument vector: it reads argc
                // pointers spaced by the process pointer size, so in a 64-bit process argument 2
                // is read at offset 16. It decodes each pointer with IntPtr2Str, then invokes
                // callback with the resulting array. An argc of 0 gives an empty array.
                DebugCommandDelegateWrap d = (argv, argc)=>
                {
                    int ptrSize = Marshal.SizeOf(typeof(IntPtr));
                    string[] args = new string[argc];
                    for (int i = 0; i < argc; i++)
                    {
                        IntPtr ptrArg = Marshal.ReadIntPtr(argv, i * ptrSize);
                        args[i] = IntPtr2Str(ptrArg);
                    }
                    callback(args);
                };
                // Adding the wrapper to the static list keeps a managed reference to it, so the
                // garbage collector cannot reclaim the delegate while native code may still call
                // through its function pointer. Nothing here removes entries or locks the list.
                s_debugCommandDelegateWrapList.Add(d);

                NativeMethods.DppDebugEntryCommand(name, description, d);
            }

            finally
            {
                if( ptrName        != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrName);
                }
                if ( ptrDescription != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrDescription);
                }
            }
        }

        /// <summary>
        /// 保存した内容を読み込みます。  
        /// </summary>
        public static byte[] DppDebugLoad(string name, uint key, byte rev, byte[] def)
        {
            // Reads a stored byte block in two native calls. The first passes a null buffer and
            // length 0; a negative result means no data and the default is returned. Otherwise it
            // gives the size for a buffer, and the second call fills that buffer. The byte count
            // reported by the second call is copied into a managed array. Both unmanaged blocks
            // are freed in finally.
            IntPtr ptrName = IntPtr.Zero;
            IntPtr buf_ptr = IntPtr.Zero;
            byte[] buf_ret = null;
            try
            {
                ptrName = Str2Utf8IntPtr(name);
                int size = NativeMethods.DppDebugLoad(ptrName, key, rev, IntPtr.Zero, 0);
                if (size >= 0)
                {
                    // データがあったので取り出す
                    buf_ptr = Marshal.AllocHGlobal(size);
                    // The second call's return replaces size, so the copy below uses the count
                    // native code reports as written, and a negative value here also falls back to
                    // def.
                    size = NativeMethods.DppDebugLoad(ptrName, key, rev, buf_ptr, size);
                    if (size >= 0)
                    {
                        buf_ret = new byte[size];
                        Marshal.Copy(buf_ptr, buf_ret, 0, size);
                    }
                }
            }
            finally
            {
                if( ptrName != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrName);
                }
                if( buf_ptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buf_ptr);
                }
            }
            // なかったらデフォルト値
            return (buf_ret == null) ? def : buf_ret;
        }

        /// <summary>
        /// 値を保存します。  
        /// </summary>
        public static void DppDebugSave(string name, uint key, byte rev, byte[] buf)
        {
            // Copies buf into a temporary unmanaged block of the same length and passes it with
            // name, key and rev to native code. The native return value is ignored, so the caller
            // gets no sign of failure. A null buf throws at buf.Length after the name buffer
            // already exists, and the finally block still frees that buffer.
            IntPtr ptrName = IntPtr.Zero;
            IntPtr buf_ptr = IntPtr.Zero;
            try
            {
                ptrName = Str2Utf8IntPtr(name);
                buf_ptr = Marshal.AllocHGlobal(buf.Length);
                Marshal.Copy(buf, 0, buf_ptr, buf.Length);
                NativeMethods.DppDebugSave(ptrName, key, rev, buf_ptr, buf.Length);
            }
            finally
            {
                if( ptrName != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrName);
                }
                if( buf_ptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buf_ptr);
                }
            }
        }

        /// <summary>
        /// 文字列を取り出します。  
        /// </summary>
        public static string DppDebugLoadStr(string name, uint key, byte rev, string def)
        {
            // Loads with a null default so a missing entry can be told apart from stored data
            // before def is substituted. Stored bytes are decoded as UTF-8, matching
            // DppDebugSaveStr.
            byte[] buf    = DppDebugLoad(name, key, rev, null);
            return (buf == null) ? def : System.Text.Encoding.UTF8.GetString(buf);
        }

        /// <summary>
        /// 文字列を保存します。  
        /// </summary>
        public static void DppDebugSaveStr(string name, uint key, byte rev, string val)
        {
            // Stores the UTF-8 bytes without a terminator; the length travels separately through
            // DppDebugSave.
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(val);
            DppDebugSave(name, key, rev, buf);
        }

        /// <summary>
        /// Builds a native number array holding every property ID, passes it to the revert call,
        /// and releases it with DppMWRelease in finally, including after each early error return.
        /// Each uint is cast to int, so under default unchecked arithmetic an ID of 0x80000000 is
        /// added as -2147483648 with the same bits. An empty inPropertyIDs sends an empty array; a
        /// null one throws in the foreach, and the array is still released.
        /// </summary>
        internal static uint DppMWRevertRecipeItemsToCapturedEx(IntPtr inProcessRef, ulong inThumbnailID, uint[] inPropertyIDs, int inParam)
        {
            IntPtr numberArray = IntPtr.Zero;
            try
            {
                uint result;
                result = NativeMethods.DppMWCreateNumberArray(out numberArray);
                if (IsError(result))
                {
                    return result;
                }

                foreach (uint propertyId in inPropertyIDs)
                {
                    result = NativeMethods.DppMWAddNumberArrayItem(numberArray, (int)propertyId);
                    if (IsError(result))
                    {
                        return result;
                    }
                }

                result = NativeMethods.DppMWRevertRecipeItemsToCapturedEx(inProcessRef, inThumbnailID, numberArray, inParam);
                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (numberArray != IntPtr.Zero)
                {
                    DppMWRelease(numberArray);
                    numberArray = IntPtr.Zero;
                }
            }
            return (uint)ErrorID.OK;
        }

        /// <summary>
        /// The handle comes back through the out parameter filled by native code; nothing is
        /// allocated on the managed side.
        /// </summary>
        internal static uint DppMWCreateFileRecipeScript(out IntPtr outFileRecipeScriptHandle)
        {
            return NativeMethods.DppMWCreateFileRecipeScript(out outFileRecipeScriptHandle);
        }

        /// <summary>
        /// Calls the native DppMWAdaptFileRecipeScript, whose name differs from this wrapper's. The
        /// path is copied to UTF-16 and freed in finally, as in DppMWSaveImageFileAs.
        /// </summary>
        internal static uint DppMWAdaptFileToRecipeScript(IntPtr inPtr, string inFilePath)
        {
            IntPtr inFilePathPtr = IntPtr.Zero;
            try
            {
                inFilePathPtr = Marshal.StringToHGlobalUni(inFilePath);
                var err = NativeMethods.DppMWAdaptFileRecipeScript(inPtr, inFilePathPtr);
                if (IsError(err)) { return err; }
            }
            finally
            {
                if (inFilePathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inFilePathPtr);
                    inFilePathPtr = IntPtr.Zero;
                }
            }
            return (uint)ErrorID.OK;
        }

        /// <summary>
        /// Only the file path is marshaled here; hRecipe and inPtr are passed through as raw
        /// handles, in the order the native call expects.
        /// </summary>
        internal static uint DppMWAddFileRecipeToFileRecipeScript(IntPtr hRecipe, string inFilePath, IntPtr inPtr)
        {
            IntPtr inFilePathPtr = IntPtr.Zero;
            try
            {
                inFilePathPtr = Marshal.StringToHGlobalUni(inFilePath);
                var err = NativeMethods.DppMWAddFileRecipeToFileRecipeScript(hRecipe, inFilePathPtr, inPtr);
                if (IsError(err)) { return err; }
            }
            finally
            {
                if (inFilePathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inFilePathPtr);
                    inFilePathPtr = IntPtr.Zero;
                }
            }
            return (uint)ErrorID.OK;
        }

        /// <summary>
        /// outStringArray is a handle supplied by the caller and filled by native code; this
        /// wrapper creates and frees nothing.
        /// </summary>
        internal static uint DppMWGetSimpleExifStringArrayWithID(IntPtr inProcessRef, ulong inThumbnailID, IntPtr outStringArray)
        {
            return NativeMethods.DppMWGetSimpleExifStringArrayWithID(inProcessRef, inThumbnailID, outStringArray);
        }

        /// <summary>
        /// outDifferentPropertyIDArray likewise comes from the caller, who keeps ownership of it
        /// after the comparison.
        /// </summary>
        internal static uint DppMWCompareRecipes(IntPtr inPreviewProcess1, IntPtr inPreviewProcess2, IntPtr outDifferentPropertyIDArray)
        {
            return NativeMethods.DppMWCompareRecipes(inPreviewProcess1, inPreviewProcess2, outDifferentPropertyIDArray);
        }

        /// <summary>
        /// The collection name is sent as UTF-16. outFileCount is assigned by the native call's out
        /// parameter, which meets C#'s definite-assignment rule before the early error return.
        /// </summary>
        internal static uint DppMWGetCollectionFileCount(string inCollectionName, out uint outFileCount)
        {
            IntPtr inCollectionNamePtr = IntPtr.Zero;
            try
            {
                inCollectionNamePtr = Marshal.StringToHGlobalUni(inCollectionName);
                var err = NativeMethods.DppMWGetCollectionFileCount(inCollectionNamePtr, out outFileCount);
                if (IsError(err)) { return err; }
            }
            finally
            {
                if (inCollectionNamePtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inCollectionNamePtr);
                    inCollectionNamePtr = IntPtr.Zero;
                }
            }
            return (uint)ErrorID.OK;
        }

        /// <summary>
        /// Same name marshaling as DppMWGetCollectionFileCount; the collection type returns through
        /// the out enum.
        /// </summary>
        internal static uint DppMWGetCollectionType(string inCollectionName, out DppMWCollectionType outCollectionType)
        {
            IntPtr inCollectionNamePtr = IntPtr.Zero;
            try
            {
                inCollectionNamePtr = Marshal.StringToHGlobalUni(inCollectionName);
                var err = NativeMethods.DppMWGetCollectionType(inCollectionNamePtr, out outCollectionType);
                if (IsError(err)) { return err; }
            }
            finally
            {
                if (inCollectionNamePtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inCollectionNamePtr);
                    inCollectionNamePtr = IntPtr.Zero;
                }
            }
            return (uint)ErrorID.OK;
        }

        /// <summary>
        /// Uses the same 520-byte UTF-16 output scheme as DppMWCopyDPP4DataFolderpath, passing the
        /// collection type and PropertyGroupID_FileName to the native call. outCollectionName stays
        /// empty when the call fails.
        /// </summary>
        internal static uint DppMWCopyCollectionNameForType(DppMWCollectionType inCollectionType, out string outCollectionName)
        {
            outCollectionName = string.Empty;
            IntPtr outCollectionNamePtr = IntPtr.Zero;
            try
            {
                outCollectionNamePtr = Marshal.AllocHGlobal(520); // 260 * 2
                {
                    var err = DPPMWare.NativeMethods.DppMWCopyCollectionNameForType(inCollectionType, PropertyGroupID_FileName, outCollectionNamePtr);
                    if (IsError(err)) { return err; }

                    outCollectionName = Marshal.PtrToStringUni(outCollectionNamePtr);
                }
            }
            finally
            {
                if (outCollectionNamePtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(outCollectionNamePtr);
                    outCollectionNamePtr = IntPtr.Zero;
                }
            }
            return (uint)ErrorID.OK;
        }
        /// <summary>
        /// Layers here map onto native part-adjustment groups: the count and selection calls both
        /// target those groups, so inLayerIndex is a group index. The count arrives as a
        /// pointer-sized IntPtr.
        /// </summary>
        internal static uint DppMWGetLayerCount(IntPtr inPreviewHandle, out IntPtr outLayerCount)
        {
            return NativeMethods.DppMWGetPartAdjustmentGroupCount(inPreviewHandle, out outLayerCount);
        }

        internal static uint DppMWSelectLayer(IntPtr inPreviewHandle, uint inLayerIndex)
        {
            return NativeMethods.DppMWSelectPartAdjustmentGroup(inPreviewHandle, inLayerIndex);
        }

        /// <summary>
        /// DppRect and DppPoint are passed by value with sequential layout, so their field order
        /// must match the native structs; the new image returns through outImage.
        /// </summary>
        internal static uint DppMWPartialImage(IntPtr inImage, DppRect inPartialRect, out IntPtr outImage)
        {
            return NativeMethods.DppMWPartialImage(inImage, inPartialRect, out outImage);
        }

        internal static uint DppMWMergeImage(IntPtr inSrcImage, DppRect inSrcRect, IntPtr inDstImage, DppPoint inDstPoint)
        {
            return NativeMethods.DppMWMergeImage(inSrcImage, inSrcRect, inDstImage, inDstPoint);
        }

        internal static uint DppMWCreateMapUtilityScript(out IntPtr outHandle)
        {
            return NativeMethods.DppMWCreateMapUtilityScript(out outHandle);
        }

        /// <summary>
        /// Same UTF-16 path marshaling and finally-block release as the other path-taking wrappers;
        /// inHandle is the handle from DppMWCreateMapUtilityScript.
        /// </summary>
        internal static uint DppMWAddFileToMapUtilityScript(IntPtr inHandle, string inFilepath)
        {
            IntPtr inFilepathPtr = IntPtr.Zero;
            try
            {
                inFilepathPtr = Marshal.StringToHGlobalUni(inFilepath);
                var err = NativeMethods.DppMWAddFileToMapUtilityScript(inHandle, inFilepathPtr);
                if (IsError(err)) { return err; }
            }
            finally
            {
                if (inFilepathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inFilepathPtr);
                    inFilepathPtr = IntPtr.Zero;
                }
            }
            return (uint)ErrorID.OK;
        }

        /// <summary>
        /// Returns the native flag only on an OK status and false on any other status, so a failed
        /// query reads the same as "not too many". Status 3 is the one exception: IsOK throws
        /// OutOfMemoryException instead of returning false.
        /// </summary>
        internal static bool DppMWThumbnailProcessHasTooManyThumbnails(IntPtr inThumbnailHandle)
        {
            bool outTooMany = false;
            var err = NativeMethods.DppMWThumbnailProcessHasTooManyThumbnails(inThumbnailHandle, out outTooMany);
            if (IsOK(err)) { return outTooMany; }
            // 失敗の場合falseを返す
            return false ;
        }

        /// <summary>
        /// As above, any failing status other than 3 yields false, so a failed check cannot be told
        /// apart from "not valid".
        /// </summary>
        internal static bool DppMWIsValidForBatchSave(IntPtr inThumbnailProcess, ulong inThumbnailID)
        {
            bool outValid = false;
            var err = NativeMethods.DppMWIsValidForBatchSave(inThumbnailProcess, inThumbnailID, out outValid);
            if (IsOK(err)) { return outValid; }
            // 失敗の場合falseを返す
            return false;
        }

        /// <summary>
        /// The stream wrappers all act on one native stream handle. Sizes and positions are 32-bit
        /// unsigned, and the seek offset is a signed int, which permits negative offsets.
        /// </summary>
        internal static uint DppMWOpen(IntPtr inStreamRef)
        {
            return NativeMethods.DppMWOpen(inStreamRef);
        }

        internal static uint DppMWClose(IntPtr inStreamRef)
        {
            return NativeMethods.DppMWClose(inStreamRef);
        }

        /// <summary>
        /// outBuffer is memory owned by the caller; outReadSize reports how many bytes the native
        /// call says it placed there.
        /// </summary>
        internal static uint DppMWRead(IntPtr inStreamRef, uint inReadSize, IntPtr outBuffer, out uint outReadSize)
        {
            return NativeMethods.DppMWRead(inStreamRef, inReadSize, outBuffer, out outReadSize);
        }

        internal static uint DppMWWrite(IntPtr inStreamRef, uint inWriteSize, IntPtr inBuffer, out uint outWrittenSize)
        {
            return NativeMethods.DppMWWrite(inStreamRef, inWriteSize, inBuffer, out outWrittenSize);
        }

        internal static uint DppMWSeek(IntPtr inStreamRef, int inSeekOffset, DppSeekOrigin inSeekOrigin)
        {
            return NativeMethods.DppMWSeek(inStreamRef, inSeekOffset, inSeekOrigin);
        }

        internal static uint DppMWGetPosition(IntPtr inStreamRef, out uint outPosition)
        {
            return NativeMethods.DppMWGetPosition(inStreamRef, out outPosition);
        }

        #region delegate defined for DPPMWare
        /// <summary>
        /// delegateを定義します
        /// </summary>
        public delegate uint DppBatchProgressCallback(uint inEvent,
                    [MarshalAs(UnmanagedType.LPWStr)] string inSrcFilepath,
                    [MarshalAs(UnmanagedType.LPWStr)] string inDstFilepath,
                                                      uint   inError,
                                                      uint   inCurrentProcessNum,
                                                      uint   inProcessNum,
                                                      uint   inPercent,
                                                      IntPtr inProcessContext, out bool outCancel);

        /// <summary>
        /// inHandle and inContext are raw pointers passed back to the callback. The uint return and
        /// the out bool outCancel go back to native code, as they do for DppBatchProgressCallback,
        /// whose file paths arrive as UTF-16 strings.
        /// </summary>
        public delegate uint DppCreateHDRImageProgressCallback(IntPtr inHandle, uint inStage, uint inPercent, IntPtr inContext, out bool outCancel);


        /// <summary>
        /// DebugCommandDelegate is what callers register. DebugCommandDelegateWrap has the native
        /// shape, a pointer to argNum pointers to UTF-8 strings, and DppDebugEntryCommand builds
        /// one from the other.
        /// </summary>
        public delegate void DebugCommandDelegate(string[] args); // C#ユーザ向け
        public delegate void DebugCommandDelegateWrap(IntPtr args, int argNum);  // WRAP用
        #endregion

        #region enumration defined for DPPMWare
        /// <summary>
        /// DebugLogの重要度
        /// </summary>
        public enum DebugLogLevel
        {
            /// <summary>
            /// Values run from 0, most severe, to 5, most detailed, and DebugLogTempTxt sends them
            /// to native code as UInt32, so renumbering changes what native code receives.
            /// </summary>
            critical    = 0, // 最大級にヤバい (critical)
            error       = 1, // ヤバい (error)
            warn        = 2, // 警告 (warn)
            log         = 3, // 普通の (log)
            trace       = 4, // 詳細な (trace)
            debug       = 5, // めっちゃ細かい (debug)
        }

        /// <summary>
        /// Selnevel Log のタイプ
        /// </summary>
        public enum DppSelnevelLogType : uint
        {
            /// <summary>
            /// The uint base type keeps these values four bytes wide at the interop boundary.
            /// </summary>
            Off             = 0x00000000,   // 無し
            SelnevelLog        = 0x00000001,   // Selnevel Log
            SelnevelLog2       = 0x00000002,   // Selnevel Log2
            SelnevelLog3       = 0x00000003,   // Selnevel Log3
        }

        /// <summary>
        /// Filter効果
        /// </summary>
        public enum DppFilterEffect : uint
        {
            None                    = 0x00000000,
            Yellow                  = 0x00000001,
            Orange                  = 0x00000002,
            Red                     = 0x00000003,
            Green                   = 0x00000004,
        }

        /// <summary>
        /// データタイプ
        /// </summary>
        public enum DppDataType : uint
        {
            /// <summary>
            /// Codes are not contiguous: scalars run 0x01–0x0E, geometry types 0x14–0x19, arrays
            /// 0x1E–0x26, then 0x65 and 0xFD–0xFF. A new member therefore cannot be numbered by
            /// counting from its neighbours.
            /// </summary>
            Unknown                 = 0x00000000, // 不明
            Bool                    = 0x00000001, // BOOL
            ASCII                   = 0x00000002, // ASCII文字列
            String                  = 0x00000003, // UNICODE文字列
            Int8                    = 0x00000004, // INT8
            UInt8                   = 0x00000005, // UINT8
            Int16                   = 0x00000006, // INT16
            UInt16                  = 0x00000007, // UINT16
            Int32                   = 0x00000008, // INT32
            UInt32                  = 0x00000009, // UINT32
            Int64                   = 0x0000000A, // INT64
            UInt64                  = 0x0000000B, // UINT64
            Float                   = 0x0000000C, // float
            Double                  = 0x0000000D, // double
            ByteBlock               = 0x0000000E, // バイトブロック
            Rational                = 0x00000014, // 有理数
            Point                   = 0x00000015, // DppPoint
            FPoint                  = 0x00000016, // DppFPoint
            Size                    = 0x00000017, // DppSize
            Rect                    = 0x00000018, // DppRect
            Time                    = 0x00000019, // DppTime
            Bool_Array              = 0x0000001E, // BOOL配列
            Int8_Array              = 0x0000001F, // INT8配列
            Int16_Array             = 0x00000020, // INT16配列
            Int32_Array             = 0x00000021, // INT32配列
            UInt8_Array             = 0x00000022, // UINT8配列
            UInt16_Array            = 0x00000023, // UINT16配列
            UInt32_Array            = 0x00000024, // UINT32配列
            Rational_Array          = 0x00000025, // 有理数配列
            Double_Array            = 0x00000026, // double配列
            FocusInfo               = 0x00000065, // DppFocusInfo
            VariableLength          = 0x000000FD, // 可変長
            CDppObject              = 0x000000FE, // JSON等で送る、オブジェクト形式のもの。
            Structure               = 0x000000FF, // 個別定義のもの (DppGammaPoint / DppDispRawGammaInfo / DppFilePath / DppAFFrameInfo / DppRecipeOperationFlags)
        }

        /// <summary>
        /// HDRプロセスモード
        /// </summary>
        public enum DppHDRProcessMode : uint
        {
            SDR         = 0x00000000,
            HDR         = 0x00000001,
            HDRtoSDR    = 0x00000002,
        }

        /// <summary>
        /// HDR画像作成の段階
        /// </summary>
        public enum DppCreateHDRImageStage : uint
        {
            Initialize      = 0x00000000,
            File1           = 0x00000001,
            File2           = 0x00000002,
            File3           = 0x00000003,
            AutoAligning    = 0x00000004,
            CreateHDRImage  = 0x00000005,
        }

        /// <summary>
        /// Treats status 3 as fatal by throwing OutOfMemoryException; any other status returns
        /// whether it equals ErrorID.OK. Because IsError calls IsOK, every wrapper that tests
        /// IsError also throws on 3 instead of returning the code.
        /// </summary>
        public readonly static Func<uint, bool> IsOK           = (err) => 
        {
            if (err == 3u)
            { // ERROR_NOT_ENOUGH_MEMORY
                throw new OutOfMemoryException();
            }
            return err == (uint)ErrorID.OK;
        };
        /// <summary>
        /// Compares against ErrorID.OK without the status-3 exception, so status 3 gives false here
        /// and true from IsErrorWithoutException.
        /// </summary>
        public readonly static Func<uint, bool> IsOKWithoutException =  (err) => { return err == (uint)ErrorID.OK; };
        /// <summary>
        /// These lambdas read IsOK and IsOKWithoutException when invoked, not when the fields are
        /// initialized, so their declaration order does not matter.
        /// </summary>
        public readonly static Func<uint, bool> IsError              =  (err) => { return !IsOK(err); };
        public readonly static Func<uint, bool> IsErrorWithoutException =  (err) => { return !IsOKWithoutException(err); };

        #endregion

        #region struct defined for DPPMWare
        /// <summary>
        /// DPPMwareで使用する構造体内部構造を定義しています。\n
        /// 現在、構造体のサイズのみ規定しています。構造体に独自定義が必要になった場合は関数を作成し余白と同サイズのデータについては
        /// ポインタを返すなどして内部の操作に関数を提供してください。
        /// </summary>
        public struct DppCameraGroupID
        {
            /// <summary>
            /// SizeConst 8 embeds eight uints, 32 bytes, inline in the native layout rather than a
            /// pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public uint[] values;
        }

        /// <summary>
        /// Two 32-bit ints, 8 bytes; ToString of (3, -2) gives "x: 3 y: -2".
        /// </summary>
        public struct DppPoint
        {
            public int x;
            public int y;
            public override string ToString()
            {
                return String.Format("x: {0} y: {1}", x, y);
            }
        }

        /// <summary>
        /// Two doubles, 16 bytes, with the same ToString format as DppPoint.
        /// </summary>
        public struct DppFPoint
        {
            public double x;
            public double y;
            public override string ToString()
            {
                return String.Format("x: {0} y: {1}", x, y);
            }
        }

        public struct DppSize
        {
            public int width;
            public int height;
            public override string ToString()
            {
                return String.Format("w: {0} h: {1}", width, height);
            }
        }

        /// <summary>
        /// Nests DppPoint then DppSize, so the native layout is x, y, width, height, 16 bytes.
        /// Point (1, 2) with size (3, 4) prints as "x: 1 y: 2 w: 3 h: 4".
        /// </summary>
        public struct DppRect
        {
            public DppPoint point;
            public DppSize size;
            public override string ToString()
            {
                return String.Format("{0} {1}", this.point.ToString(),this.size.ToString());
            }
        }

        /// <summary>
        /// The fields are private, so managed code sees only the 16-byte layout of left, right, top
        /// and bottom and cannot read them directly.
        /// </summary>
        public struct DppBox
        {
            Int32 left;
            Int32 right;
            Int32 top;
            Int32 bottom;
        }

        /// <summary>
        /// Four private DppFPoint values of 16 bytes each, 64 bytes in total.
        /// </summary>
        public struct DppFBox
        {
            DppFPoint left;
            DppFPoint right;
            DppFPoint top;
            DppFPoint bottom;
        }

        /// <summary>
        /// Two private doubles, 16 bytes.
        /// </summary>
        public struct DppFRange
        {
            double minValue;
            double maxValue;
        }

        /// <summary>
        /// Three doubles, 24 bytes, in the order hue, saturation, luminance.
        /// </summary>
        public struct DppHSL
        {
            public double hue;
            public double saturation;
            public double luminance;
        }

        public enum DppExpCompositeType : uint
        {
            RGB = 0,
            RAW = 0,
        }

        public enum DppCRAW : uint
        {
            /// <summary>
            /// Unknown is 0xFFFFFFFF, apart from the 1–3 range of the other members, and 0 has no
            /// name.
            /// </summary>
            Unknown         = 0xFFFFFFFF,   // サポート外
            FullRAW         = 0x00000001,
            MRAW            = 0x00000002,
            SRAW            = 0x00000003,

        }

        /// <summary>
        /// 歪曲目的
        /// </summary>
        public enum DppDistortionEffect : uint
        {
            /// <summary>
            /// Unknown is 0xFFFFFFFF, while 0 is the separate AtCaptre member, so a zero value is
            /// not unknown.
            /// </summary>
            Unknown                 = 0xFFFFFFFF,
            AtCaptre                = 0x00000000,
            Linearity               = 0x00000001,
            Distance                = 0x00000002,
            Periphery               = 0x00000003,
            Center                  = 0x00000004,
        }

        /// <summary>
        /// 画質
        /// </summary>
        public enum DppDevelopQuality : uint
        {
            Half                    = 0x00000000,
            Low                     = 0x00000001,
            Normal                  = 0x00000002,
            High                    = 0x00000003,
        }

        /// <summary>
        /// HDR用パラメータ
        /// </summary>
        public struct DppHDRParam
        {
            /// <summary>
            /// Six ushort fields, 12 bytes in this order.
            /// </summary>
            public ushort brightness;
            public ushort saturation;
            public ushort contrast;
            public ushort strength;
            public ushort smoothness;
            public ushort fineness;
        }
        /// <summary>
        /// 顔情報
        /// </summary>
        public struct DppFaceInfo
        {
            /// <summary>
            /// Four separate corner points let the region be any quadrilateral, not only an
            /// axis-aligned box; the struct is 4 + 32 + 4 + 4 = 44 bytes.
            /// </summary>
            public Int32    nID;
            public DppPoint ptLeftTop;
            public DppPoint ptRightTop;
            public DppPoint ptLeftBottom;
            public DppPoint ptRightBottom;
            public Int32    nPose;
            public Int32    nConfidence;
        }


        public struct DppCircularInfo
        {
            /// <summary>
            /// The centre coordinates are signed while radius is unsigned.
            /// </summary>
            public int x;
            public int y;
            public UInt32  radius;
        }

        /// <summary>
        /// フォーカス情報
        /// </summary>
        public struct DppAFFrame
        {
            public DppQuadPoint    frame;
            public int             focus;
        }

        internal struct DppABGM
        {
            public double ab;
            public double gm;
        }

        /// <summary>
        /// 色空間
        /// </summary>
        public enum DppColorSpace : uint
        {
            /// <summary>
            /// Unknown is 0xFFFFFFFF and AtCaptureColorSpace is 0, so the two are distinct. After 5
            /// the codes jump to 0x20, 0x30, 0x40 and 0x50–0x52, so they cannot be iterated as a
            /// contiguous range.
            /// </summary>
            Unknown                 = 0xFFFFFFFF, // 情報がない

            AtCaptureColorSpace     = 0x00000000, // 撮影時設定
            sRGB                    = 0x00000001, // sRGB color space
            AdobeRGB                = 0x00000002, // Adobe RGB (1998)
            WideGamutRGB            = 0x00000003, // Wide Gamut RGB
            AppleRGB                = 0x00000004, // Apple RGB
            ColorMatchRGB           = 0x00000005, // ColorMatch RGB
            ColorSpace_6000         = 0x00000020, // 色空間コードが-6000 (スポーツワイドビュー) -セパレートファイルのみ
            ColorSpace_ICCProfile   = 0x00000030, // セパレートファイル (ICCプロファイル)
            HDR_PQ                  = 0x00000040, // HDR_PQ

            BT709                   = 0x00000050, // HDR動画(10bit) BT.709 (EOS R5 / EOS R6)
            BT2020                  = 0x00000051, // HDR動画(10bit) BT.2020 (EOS R5 / EOS R6)
            CinemaGamut             = 0x00000052, // HDR動画(10bit) Cinema Gamut (EOS R5 / EOS R6)
        }

        /// <summary>
        /// HDRクオリティ
        /// </summary>
        public enum DppHDRQuality : UInt32
        {
            Default      = 0,
            HDRtoSDR     = 1, // HDRからSDRに変換
            HDRPrint     = 2, // HDR印刷

        }

        /// <summary>
        /// HDR合成プリセットパラメータ
        /// </summary>
        public enum DppHDRCompositePresetParameter : UInt32
        {
            Natural      = 0,
            ArtStandard  = 1,
            Graphic      = 2,
            OilPaint     = 3,
            Vintage      = 4,

        }

        /// <summary>
        /// 露出補正合成モード
        /// </summary>
        public enum DppExpCompositeMode : uint
        {
            Add                 = 0x00000000, // 足し合わせ
            Average             = 0x00000001, // 加算平均
            WeightedAverage     = 0x00000002, // 加重平均(加算平均)
            Lighten             = 0x00000003, // 比較（明）
            Darken              = 0x00000004, // 比較（暗）
        }
        /// <summary>
        /// Repeats DppExpCompositeMode member for member with the same values, so a cast between
        /// the two keeps the meaning.
        /// </summary>
        public enum DppExpCompositeMethod : uint
        {
            Add                 = 0x00000000, // 足し合わせ
            Average             = 0x00000001, // 加算平均
            WeightedAverage     = 0x00000002, // 加重平均(加算平均)
            Lighten             = 0x00000003, // 比較（明）
            Darken              = 0x00000004, // 比較（暗）
        }

        public struct DppDLSupportInfo
        {
            /// <summary>
            /// The flags are Int32 rather than bool, so each takes four bytes and is read as an
            /// integer; with lensDownloadID the struct is 20 bytes.
            /// </summary>
            public Int32 bCanDLProcess;
            public Int32 bSupportNLO;
            public Int32 bSupportDLO;
            public Int32 hasDLOLensData;
            public uint  lensDownloadID;
        }

        /// <summary>
        /// Gamma中間点補正情報
        /// </summary>
        public struct DppGammaInfo
        {
            /// <summary>
            /// Seven ints, 28 bytes, in sequential order.
            /// </summary>
            public int denominator;
            public int numeratorShadow;
            public int numeratorHilight;
            public int numeratorMin;
            public int numeratorMax;
            public int correctHilight;
            public int correctShadow;
        }

        public enum DppAutoLightingOptimizer : uint
        {
            Unknown           = 0xFFFFFFFF, // サポート外。もしくはデフォルトで無効となっているため、自動連携調整を実行しない
            Low               = 0x00000000,
            Standard          = 0x00000001,
            Strong            = 0x00000002,
        }

        /// <summary>
        /// 色調変換マトリクス情報
        /// </summary>
        public enum DppSelnevelLogMatrixMode : uint
        {
            Unknown           = 0xFFFFFFFF, // 情報無し
            EOS_Original      = 0x00000001,
            Neutral           = 0x00000002,
        }


        /// <summary>
        /// DispRawAの範囲値を提示するための構造体
        /// </summary>
        public struct DppDispRawGammaInfo
        {
            /// <summary>
            /// Twelve doubles precede the 512-double inline table, so the native struct is 96 +
            /// 4096 = 4192 bytes.
            /// </summary>
            public double inputLimitRangeMin;           // 連携補正有効値(EV)
            public double inputLimitRangeMax;           // 連携補正有効値(EV)
            public double inputRangeMin;                // 見え味設定自体の有効値 (Abs)。自然現像なら inputRangeMinEV、Selnevel Logならドロップゲイン
            public double inputRangeMax;                // 見え味設定自体の有効値 (Abs)。自然現像なら inputRangeMaxEV、Selnevel Logならドロップゲイン
            public double midPoint;                     // 少しややこしいかもしれないが、、、自然現像なら midPointEV を正規化した値、Selnevel Logならドロップゲインから、ドロップベース指標とドロップ率の設定パラメータへ変換した数値になる
            public double outputRangeMin;               // 使用禁止
            public double outputRangeMax;               // 使用禁止
            public double logRangeMin;                  // 使用禁止
            public double logRangeMax;                  // 使用禁止
            public double inputRangeMinEV;              // Selnevel Log選択中はCanon Logのドロップ指標値範囲、自然色選択中は自然現像のガンマ指標値範囲
            public double inputRangeMaxEV;              // Selnevel Log選択中はCanon Logのドロップ指標値範囲、自然色選択中は自然現像のガンマ指標値範囲
            public double midPointEV;                   // Selnevel Log選択中はドロップベース指標値、自然色選択中はガンマ指標中間値
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
            public double[] gammaArray;
        }

        /// <summary>
        /// デジタルレンズオプティマイザの情報
        /// </summary>
        public struct DppExtenderInfo
        {
            /// <summary>
            /// needSelect marshals as a four-byte BOOL by default, followed by the uint
            /// magnification enum.
            /// </summary>
            public bool   needSelect;
            public DppExtenderMagnification   magnification;
        }

        public struct DppGammaPoint
        {
            /// <summary>
            /// Six uints, then 16 inline DppPoint entries, 24 + 128 = 152 bytes.
            /// </summary>
            public uint bitCount;
            public uint inputRangeMin;
            public uint inputRangeMax;
            public uint outputRangeMin;
            public uint outputRangeMax;
            public uint pointNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public DppPoint[] point;
        }

        
        /// <summary>
        /// 色収差情報
        /// </summary>
        public struct DppChromaticAberration
        {
            public double level;
            public double adjustR;
            public double adjustB;
        }

        public struct DppFileBreakInfo
        {
            /// <summary>
            /// hasFileBreak marshals as a four-byte BOOL, then comes a uint and three inline
            /// 16-byte arrays, 4 + 4 + 48 = 56 bytes.
            /// </summary>
            public bool hasFileBreak;
            public uint fileBreakVersion;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] fileBreakUID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] fileBreakNextUID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] fileBreakPreviousUID;
        }

        /// <summary>
        /// DPPメインモード
        /// </summary>
        public enum DppExMainMode : uint
        {
            MainEditMode            = 0x00000000,
            QuickSelectMode         = 0x00000001,
            TetherMode              = 0x00000002,
            SelectEditMode          = 0x00000003,
        }

        public enum DppDustReductionType
        {
            /// <summary>
            /// No base type is given, so this enum is int rather than uint like most here; it is
            /// still four bytes.
            /// </summary>
            Dark                    = 0x00000000,
            Light                   = 0x00000001,
        }

        public enum DppExtenderMagnification : uint
        {
            /// <summary>
            /// The member value is an index, not the factor: x1_4 is 1 and x2_0 is 2.
            /// </summary>
            kDppExtenderMagnification_Unknown = 0, // サポート外
            kDppExtenderMagnification_x1_4    = 1, // 1.4
            kDppExtenderMagnification_x2_0    = 2, // 2.0
        }

        /// <summary>
        /// デジタルレンズオプティマイザ情報
        /// </summary>
        public enum DppExtenderType
        {
            /// <summary>
            /// The members are 0, 1 and 3; value 2 has no name.
            /// </summary>
            ExtenderType_Unknown  = 0,
            ExtenderType_1or2     = 1,
            ExtenderType_3        = 3,
        }

        public enum DppAccess : uint
        {
            /// <summary>
            /// Error is 0xFFFFFFFF, outside the access codes 0–2.
            /// </summary>
            Read            = 0x00000000,  // 読み取りのみ
            Write           = 0x00000001,  // 書き出しのみ
            ReadWrite       = 0x00000002,  // 読み書き
            Error           = 0xFFFFFFFF,  // エラー
        }

        /// <summary>
        /// ファイル作成設定
        /// </summary>
        public enum DppFileCreateDisposition : uint
        {
            CreateNew               = 0x00000000,
            CreateAlways            = 0x00000001,
            OpenExisting            = 0x00000002,
            OpenAlways              = 0x00000003,
            TruncateExsisting       = 0x00000004,
        }


        public enum DppDPRAWMode : uint
        {
            /// <summary>
            /// There is no zero member, so default(DppDPRAWMode) is an unnamed value.
            /// </summary>
            DPFoDPBo                = 0x00000001,
            DPGo                    = 0x00000002,
        }

        /// <summary>
        /// アイコン情報
        /// </summary>
        public struct DppIconInfo
        {
            /// <summary>
            /// The three flags marshal as four-byte BOOL values by default; reserved adds 16 inline
            /// elements after them.
            /// </summary>
            public bool GPSIcon;                                //<! GPSアイコン情報
            public bool LensIcon;                               //<! レンズアイコン情報
            public bool DLOIcon;                                //<! DLOアイコン情報
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public bool[] reserved;                             //<! 予備
        }

        /// <summary>
        /// 現像フィルター情報
        /// </summary>
        public enum DppFileOperation : int
        {
            kDppFileOperation_Unknown         = 0, // 不明
            kDppFileOperation_FilterSort      = 1, // 現像フィルタ
            kDppFileOperation_Commit          = 2, // コミット
        }
        public enum DppFileExtensionType : int
        {
            /// <summary>
            /// Unknown is 0, so a default-initialized value reads as Unknown.
            /// </summary>
            Unknown   = 0x00000000, 
            Cr2       = 0x00000001,
            Crw       = 0x00000002,
            Tiff      = 0x00000003,
            Jpeg      = 0x00000004,
            Mov       = 0x00000005,
            Mp4       = 0x00000006,
            Cr3       = 0x00000007,
            Heif      = 0x00000008,
            Crm       = 0x00000009,
        }

        #endregion

    }   
}
