/*
 * Wraps the native DSF middleware calls as static members of the partial DPPMWare class, and moves
 * data between managed values and the unmanaged memory those calls read and write. Most members
 * hand their arguments straight to NativeMethods and return its uint status, where 0 means success
 * and IsError decides failure. The other members allocate HGlobal buffers or native array objects,
 * call the native function, and copy the result back into a managed string, structure, array or
 * list. Each of these frees what it allocated in a finally block, so an early error return or an
 * exception still releases the memory. Native arrays are released through DppMWRelease, which
 * treats a zero handle as already released.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Selnevel.Dpp.Common.Win32;

namespace Selnevel.Dpp.Dsf
{
    /// <summary>
    /// .NETでの DSFライブラリのアクセスメソッドを提供するクラス
    /// </summary>
    public partial class DPPMWare
    {
        /// <summary>
        /// ライブラリの初期化
        /// </summary>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWInitialize()
        {
            // The native initialization status is kept in err and returned unchanged at the end,
            // so callers see only this result.
            uint err = NativeMethods.DppMWInitialize();

            DppDebugSaveStr("hoge", 0, 0, "abcdあいう");
            DppDebugOutput(DppDebugLoadStr("hoge", 0, 0, null));

            // Callers compare this value with IsError; a nonzero status from the native
            // initialization comes back as is.
            return err;
        }

        /// <summary>
        /// ライブラリの終了処理。
        /// ライブラリを呼び出し終わったら、必ずこのメソッド呼ばせること
        /// </summary>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWTerminate()
        {
            // A plain pass-through; the returned status comes straight from the native library
            // with no managed cleanup around it.
            return NativeMethods.DppMWTerminate();
        }

        /// <summary>
        /// 限られた状況下で使用する Refreshメソッド。
        /// Refreshを呼び出すと、現在ののデータが破棄され、ファイル一覧が再取得される。
        /// </summary>
        /// <param name="inProcessHandle">Refreshを実行するThumbnailProcessのハンドル</param>
        /// <param name="inMode">Refresh種別</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWRefreshEx(IntPtr inProcessHandle, DppRefreshMode inMode)
        {
            // The refresh kind is passed as the DppRefreshMode enum value, so any value in the
            // enum's underlying range reaches native code without a check here.
            return NativeMethods.DppMWRefreshEx(inProcessHandle, inMode);
        }

        /// <summary>
        /// Refresh メソッド
        /// </summary>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        public static uint DppMWRefreshResourceData()
        {
            // Takes no handle, so unlike DppMWRefreshEx it acts on no particular ThumbnailProcess;
            // it is also one of the few public members in this part of the class.
            return NativeMethods.DppMWRefreshResourceData();
        }

        /// <summary>
        /// サムネイル無効時に、Property設定情報を再構築し設定
        /// </summary>
        /// <param name="inProcessHandle">サムネイル情報を再取得するThumbnailProcessのハンドル</param>
        /// <param name="inThumbnailID">サムネイルID</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWRecreateProperty(IntPtr inProcessHandle, ulong inThumbnailID)
        {
            // Forwards the handle and the 64-bit thumbnail ID unchanged; nothing is allocated, so
            // there is nothing to release afterwards.
            return DPPMWare.NativeMethods.DppMWRecreateProperty(inProcessHandle, inThumbnailID);
        }

        /// <summary>
        /// Images Changedコールバック呼び出し
        /// </summary>
        /// <param name="inProcessHandle">処理を行う ThumbnailProcessのハンドル</param>
        /// <param name="inThumbnailIDArray">対象の ThumbnailID。NULL を指定した場合は、全てのサムネイルで実行</param>
        /// <param name="inParam">コールバックへ渡す変更原因</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWCallImageChangedCallback(
            IntPtr inProcessHandle,
            IntPtr inThumbnailIDArray,
            DppMWCallImageChangedCallbackParam inParam)
        {
            // The ID array is a raw pointer to a native array object, so passing IntPtr.Zero sends
            // NULL across; the caller builds and releases any array it passes.
            return DPPMWare.NativeMethods.DppMWCallImageChangedCallback(inProcessHandle, inThumbnailIDArray, inParam);
        }

        /// <summary>
        /// Property Changedコールバック呼び出し
        /// </summary>
        /// <param name="inProcessHandle">処理を行う ThumbnailProcessのハンドル</param>
        /// <param name="inThumbnailIDArray">対象の ThumbnailID。NULL を指定した場合は、全てのサムネイルで実行</param>
        /// <param name="inParam">コールバックへ渡す変更原因</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWCallPropertyChangedCallback(
            IntPtr inProcessHandle,
            IntPtr inThumbnailIDArray,
            DppMWCallImageChangedCallbackParam inParam)
        {
            // Takes the same DppMWCallImageChangedCallbackParam type as the image-changed call, so
            // both notifications carry their change cause in the same structure.
            return DPPMWare.NativeMethods.DppMWCallPropertyChangedCallback(inProcessHandle, inThumbnailIDArray, inParam);
        }

        /// <summary>
        /// データセット環境情報設定メソッド
        /// </summary>
        /// <param name="inPropertyID">PropertyID</param>
        /// <param name="inPropertyData">データアドレス</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWSetSystemPropertyData(DppSystemPropertyID inPropertyID, [In, MarshalAs(UnmanagedType.AsAny)]object inPropertyData)
        {
            // Marshal.SizeOf(object) measures the unmanaged layout of the boxed value, so
            // inPropertyData must be a type with a marshalable layout or SizeOf throws
            // ArgumentException before the native call. The AsAny attribute marshals the same
            // object as the data block, so the size and the bytes passed always come from one
            // value.
            return NativeMethods.DppMWSetSystemPropertyData(inPropertyID, 0, Marshal.SizeOf(inPropertyData), inPropertyData);
        }

        /// <summary>
        /// 文字列変換版
        /// </summary>
        /// <param name="inPropertyID">PropertyID</param>
        /// <param name="inPropertyData">パス</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWSetSystemPropertyDataString(DppSystemPropertyID inPropertyID, string inPropertyData)
        {
            // err starts at 0 and holds the native status once the call has run; if
            // StringToHGlobalUni throws, the exception passes through after finally runs, and
            // nothing is returned.
            uint err = 0;
            IntPtr pathPtr = IntPtr.Zero;
            try
            {
                // The size passed to native code is the fixed DPP_TRANSFER_BLOCK_SIZE constant,
                // not a figure computed from the length of inPropertyData.
                int size = DPP_TRANSFER_BLOCK_SIZE;
                // StringToHGlobalUni copies the string into newly allocated unmanaged memory as
                // UTF-16 with a trailing null character; this memory belongs to this method and is
                // freed below.
                pathPtr = Marshal.StringToHGlobalUni(inPropertyData);
                // The same native setter as the object overload is used here, but it receives a
                // pointer to the copied characters instead of a marshaled object.
                err = NativeMethods.DppMWSetSystemPropertyData(inPropertyID, 0, size, pathPtr);
            }
            finally
            {
                // The zero check keeps FreeHGlobal from running when the allocation never
                // happened, for example when StringToHGlobalUni threw before assigning pathPtr.
                if (pathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pathPtr);
                    pathPtr = IntPtr.Zero;
                }
            }
            return err;
        }

        /// <summary>
        /// Windowsのパスに関する情報を取得するメソッド
        /// </summary>
        /// <typeparam name="T">取得したい構造体</typeparam>
        /// <param name="inPropertyID">プロパティID</param>
        /// <param name="outPropertyData">取得したい構造体のポインタ</param>
        /// <returns></returns>
        internal static uint DppMWGetSystemPropertyData<T>(DppSystemPropertyID inPropertyID, out T outPropertyData)
        {
            // デフォルト値を返す
            outPropertyData = default;

            // The pointer starts at zero so that finally can tell whether AllocHGlobal succeeded
            // before it tries to free anything.
            IntPtr propertyDataPointer = IntPtr.Zero;
            try
            {
                // The buffer size is the unmanaged size of T, not its managed size. For example, a
                // struct laid out as two 32-bit ints gives 8, so native code is told it may write
                // 8 bytes.
                int inPropertySize = Marshal.SizeOf(typeof(T));
                propertyDataPointer = Marshal.AllocHGlobal(inPropertySize);

                // Native code fills the buffer it is given; the size sent is the same value used
                // for the allocation, so the two cannot disagree.
                uint resultCode = NativeMethods.DppMWGetSystemPropertyData(
                    inPropertyID, 0, (uint)inPropertySize, propertyDataPointer);

                // エラーが発生していた場合はデフォルト値を返す
                if (DPPMWare.IsError(resultCode))
                {
                    // Returning from inside try still runs finally, so the buffer is freed on the
                    // error path too, and outPropertyData keeps the default assigned at the top.
                    return resultCode;
                }

                // PtrToStructure builds a new managed T from the unmanaged bytes; the copy is
                // complete before finally frees the buffer, so no part of the result points into
                // freed memory.
                outPropertyData = (T)Marshal.PtrToStructure(propertyDataPointer, typeof(T));
            }
            finally
            {
                // Runs on every exit from try, whether by success, error return or exception, and
                // frees the buffer only if AllocHGlobal got as far as returning it.
                if (propertyDataPointer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(propertyDataPointer);
                    propertyDataPointer = IntPtr.Zero;
                }
            }

            // Reached only after PtrToStructure has filled outPropertyData; every native failure
            // has already returned its own code.
            return 0;   //DPP_SUCCESS
        }

        /// <summary>
        /// データセット環境情報取得メソッド
        /// </summary>
        /// <param name="inPropertyID">PropertyID</param>
        /// <param name="outPathData">パス</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetSystemPropertyDataString(DppSystemPropertyID inPropertyID, out string outPathData)
        {
            // The empty string is what callers receive whenever this method returns an error code.
            outPathData = string.Empty;

            IntPtr pathPtr = IntPtr.Zero;
            try
            {
                // AllocHGlobal takes bytes, so the buffer holds MAX_PATH2x bytes and half that
                // many UTF-16 characters, including the terminator.
                int size = NativeDefinitions.MAX_PATH2x;
                pathPtr = Marshal.AllocHGlobal(size);
                // The byte size is cast to uint for the native signature; the cast does not change
                // the value because it comes from a positive constant.
                uint err = NativeMethods.DppMWGetSystemPropertyData(inPropertyID, 0, (uint)size, pathPtr);
                if (IsError(err))
                {
                    return err;
                }
                // PtrToStringUni reads UTF-16 characters up to the first null, so the string's
                // length depends on where native code put the terminator, not on the buffer size.
                outPathData = Marshal.PtrToStringUni(pathPtr);
            }
            finally
            {
                // The buffer is freed after the string has been copied out; outPathData is a
                // managed copy and does not depend on the unmanaged memory.
                if (pathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pathPtr);
                    pathPtr = IntPtr.Zero;
                }
            }
            return 0;   //DPP_SUCCESS
        }
        
        /// <summary>
        /// オブジェクト参照カウンタを 1 加算
        /// </summary>
        /// <param name="inRef">対象のオブジェクト</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWRetain(IntPtr inRef)
        {
            // 引数チェック
            if (inRef == IntPtr.Zero)
            {
                // A zero handle counts as success without calling native code, so callers can pass
                // a handle that was never set and not check it first.
                return 0;   //DPP_SUCCESS
            }

            // Only nonzero handles reach the native reference counter; the status it returns comes
            // back unchanged.
            return NativeMethods.DppMWRetain(inRef);
        }

        /// <summary>
        /// オブジェクト参照カウンタを 1 減算
        /// </summary>
        /// <param name="inRef">対象のオブジェクト</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWRelease(IntPtr inRef)
        {
            // 引数チェック
            if (inRef == IntPtr.Zero)
            {
                // As in DppMWRetain, a zero handle returns success at once; this lets the finally
                // blocks in this class call DppMWRelease without a guard of their own.
                return 0;   //DPP_SUCCESS
            }

            // Each successful DppMWRetain on a handle is matched by one call here; the native side
            // owns the counter, and this wrapper keeps no count of its own.
            return NativeMethods.DppMWRelease(inRef);
        }

        /// <summary>
        /// オブジェクトを Streamに出力
        /// </summary>
        /// <param name="inRef">出力元のオブジェクト</param>
        /// <param name="outStream">保存先の Stream</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWSerialize(IntPtr inRef, IntPtr outStream)
        {
            // Both the object and the target stream are native handles the caller owns; nothing is
            // retained or released here.
            return NativeMethods.DppMWSerialize(inRef, outStream);
        }

        /// <summary>
        /// StreamからDppのオブジェクトを作成
        /// </summary>
        /// <param name="inStream">元となる Stream</param>
        /// <param name="outRef">保存先のオブジェクト</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWDeserialize(IntPtr inStream, IntPtr outRef)
        {
            // outRef is passed by value as a pointer, so native code writes the new object through
            // it instead of through a managed out parameter.
            return NativeMethods.DppMWDeserialize(inStream, outRef);
        }

        /// <summary>
        /// サムネイルの動作を中断
        /// </summary>
        /// <param name="inThumbnailHandle">対象の ThumbnailProcessのハンドル</param>
        /// <param name="inThumbnailIDArray">対象の ThumbnailID。NULL を指定した場合は、全てのサムネイルで中断</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWStopProcessing(IntPtr inThumbnailHandle, IntPtr inThumbnailIDArray)
        {
            // A zero ID array reaches native code as NULL, which stops processing for every
            // thumbnail of the given ThumbnailProcess.
            return NativeMethods.DppMWStopProcessing(inThumbnailHandle, inThumbnailIDArray);
        }

        /// <summary>
        /// 空のRecipeを作成
        /// </summary>
        /// <param name="outRecipe">作成したレシピ</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWCreateRecipe(out IntPtr outRecipe)
        {
            // The new recipe handle comes back through the managed out parameter;
            // DppMWGetGroupRecipe and DppMWGetPartialRecipe make their empty recipes with the same
            // native function.
            return NativeMethods.DppMWCreateRecipe(out outRecipe);
        }

        /// <summary>
        /// 全レシピを取得
        /// </summary>
        /// <param name="inProcessRef">処理を行う ThumbnailProcessのハンドル</param>
        /// <param name="inID">サムネイルID</param>
        /// <param name="outRecipe">得られたレシピのハンドル</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetFullRecipeWithID(IntPtr inProcessRef, ulong inID, IntPtr outRecipe)
        {
            // outRecipe is an existing recipe handle passed by value, so the caller creates the
            // recipe first (for example with DppMWCreateRecipe) and native code fills it.
            return NativeMethods.DppMWGetFullRecipeWithID(inProcessRef, inID, outRecipe);
        }

        /// <summary>
        /// 全レシピを取得(パラメータ付き)
        /// </summary>
        /// <param name="inProcessRef">処理を行う ThumbnailProcessのハンドル</param>
        /// <param name="inID">サムネイルID</param>
        /// <param name="inParam">パラメータ</param>
        /// <param name="outRecipe">得られたレシピのハンドル</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetFullRecipeWithIDEx(IntPtr inProcessRef, ulong inID, int inParam, IntPtr outRecipe)
        {
            // Same as DppMWGetFullRecipeWithID with an extra int argument, which is forwarded
            // unchanged.
            return NativeMethods.DppMWGetFullRecipeWithIDEx(inProcessRef, inID, inParam, outRecipe);
        }

        /// <summary>
        /// メモリ情報(ImageProperties)を取得
        /// </summary>
        /// <param name="inProcessRef">処理を行う ThumbnailProcessのハンドル</param>
        /// <param name="inID">サムネイルID</param>
        /// <param name="outRecipe">得られたレシピのハンドル</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetMemoryRecipeWithID(IntPtr inProcessRef, ulong inID, IntPtr outRecipe)
        {
            // Follows the same pattern: the caller supplies an existing recipe handle in outRecipe
            // for native code to fill.
            return NativeMethods.DppMWGetMemoryRecipeWithID(inProcessRef, inID, outRecipe);
        }

        /// <summary>
        /// 指定したレシピから指定したプロパティだけを含むレシピを作成
        /// </summary>
        /// <param name="inBaseRef">基となるレシピ</param>
        /// <param name="inThumbnailID">サムネイルID</param>
        /// <param name="inPropertyGroupIDArray">取得対象のプロパティグループ</param>
        /// <param name="outRecipe">作成したレシピ</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetGroupRecipe(IntPtr inBaseRef, ulong inThumbnailID, uint[] inPropertyGroupIDArray, out IntPtr outRecipe)
        {
            // err holds the status of the most recent native step, and every failure returns it at
            // once.
            uint err = 0;
            // Starts at zero so that finally releases the number array only if
            // DppMWCreateNumberArray actually produced one.
            IntPtr propertyGroupArray = IntPtr.Zero;

            // 失敗したときのために初期化しておく
            outRecipe = IntPtr.Zero;

            // レシピを作成
            err = DPPMWare.NativeMethods.DppMWCreateRecipe(out outRecipe);
            // If the recipe cannot be created, no number array exists yet, so the method returns
            // before entering try.
            if (IsError(err))
            {
                // Sets outRecipe back to zero so that callers never get back whatever native code
                // might have left in it on failure.
                outRecipe = IntPtr.Zero;
                return err;
            }

            // From here on, outRecipe holds the created recipe whether or not the later steps
            // succeed; finally releases only the number array.
            try
            {
                // NumberArray を作成
                err = DPPMWare.NativeMethods.DppMWCreateNumberArray(out propertyGroupArray);
                // Because this check is inside try, finally runs on this return too; it sees a
                // zero handle if creation failed and so skips the release.
                if (IsError(err))
                {
                    return err;
                }

                // プロパティグループ要素を追加
                foreach (var inPropertyGroupID in inPropertyGroupIDArray)
                {
                    // The cast to int keeps the 32-bit pattern in an unchecked context, so a group
                    // ID such as 0x80000001 arrives as a negative int. A null
                    // inPropertyGroupIDArray throws in the foreach statement, and finally still
                    // releases the number array.
                    err = DPPMWare.NativeMethods.DppMWAddNumberArrayItem(propertyGroupArray, (int)inPropertyGroupID);
                    if (IsError(err))
                    {
                        // Stops at the first item that cannot be added, so the group recipe is
                        // never requested with a partly built list.
                        return err;
                    }
                }

                // 指定した RecipeID の Recipeから、指定したプロパティグループに属するプロパティのみを抜き出した Recipe を作成
                err = DPPMWare.NativeMethods.DppMWGetGroupRecipe(inBaseRef, inThumbnailID, propertyGroupArray, outRecipe);
                // Native code fills the recipe created above; a failure returns its code, and
                // finally then releases the number array.
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // The number array is needed only while the native call runs, so it is released
                // here on every exit, including after success.
                if (propertyGroupArray != IntPtr.Zero)
                {
                    DppMWRelease(propertyGroupArray);
                    propertyGroupArray = IntPtr.Zero;
                }
            }

            // The recipe handle in outRecipe is now the caller's to release.
            return 0;   // DPP_SUCCESS
        }

        /// <summary>
        /// ファイルに記述してあるレシピを取得
        /// </summary>
        /// <param name="inProcessRef">処理を行う ThumbnailProcessのハンドル</param>
        /// <param name="inID">サムネイルID</param>
        /// <param name="outRecipe">得られたレシピのハンドル</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetFileRecipeWithID(IntPtr inProcessRef, ulong inID, IntPtr outRecipe)
        {
            // Like the other WithID getters, this writes into a recipe handle the caller created
            // beforehand.
            return NativeMethods.DppMWGetFileRecipeWithID(inProcessRef, inID, outRecipe);
        }

        /// <summary>
        /// 指定したレシピで指定したプロパティを上書き(パラメータ付き)
        /// </summary>
        /// <param name="inProcessRef">処理を行う ThumbnailProcessのハンドル</param>
        /// <param name="inID">サムネイルID</param>
        /// <param name="inParam">パラメータ</param>
        /// <param name="inRecipe">設定するレシピ</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        public static uint DppMWSetRecipeWithIDEx(IntPtr inProcessRef, ulong inID, int inParam, IntPtr inRecipe)
        {
            // Public and a direct pass-through; inRecipe stays owned by the caller after the call.
            return NativeMethods.DppMWSetRecipeWithIDEx(inProcessRef, inID, inParam, inRecipe);
        }

        /// <summary>
        /// 同一画像補正のレシピを反映する
        /// </summary>
        /// <param name="inProcessRef">処理を行う ThumbnailProcessのハンドル</param>
        /// <param name="inThumbnailID">サムネイルID</param>
        /// <param name="inDirection">取り込むレシピの種類</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        public static uint DppMWApplySameImageRecipe(IntPtr inProcessRef, ulong inThumbnailID, DppMWApplySameImageRecipeDirection inDirection)
        {
            // The direction enum value is forwarded as given; there is no managed check of its
            // range.
            return NativeMethods.DppMWApplySameImageRecipe(inProcessRef, inThumbnailID, inDirection);
        }

        /// <summary>
        /// プロパティデータサイズ及びデータタイプ取得
        /// </summary>
        /// <param name="inRef">オブジェクト</param>
        /// <param name="inID">サムネイルのID</param>
        /// <param name="inPropertyID">Property ID</param>
        /// <param name="inParam">PropertyID に対する 付加情報</param>
        /// <param name="outDataType">Property の データタイプ</param>
        /// <param name="outSize">Property のデータ サイズ</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetPropertySizeWithID(
            IntPtr inRef, ulong inID, uint inPropertyID, int inParam,
            out DppDataType outDataType, out int outSize)
        {
            // Gives the size and type of a property; callers can use outSize to size the buffer
            // passed to DppMWGetPropertyDataWithID.
            return NativeMethods.DppMWGetPropertySizeWithID(inRef, inID, inPropertyID, inParam, out outDataType, out outSize);
        }

        /// <summary>
        /// プロパティデータ取得
        /// </summary>
        /// <param name="inRef">オブジェクト</param>
        /// <param name="inID">サムネイルのID</param>
        /// <param name="inPropertyID">Property ID</param>
        /// <param name="inParam">PropertyID に対する 付加情報</param>
        /// <param name="inPropertySize">Property へ設定する データサイズ</param>
        /// <param name="outPropertyData">Property の データアドレス</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetPropertyDataWithID(
            IntPtr inRef, ulong inID, uint inPropertyID, int inParam,
            int inPropertySize, IntPtr outPropertyData)
        {
            // The caller owns outPropertyData and must make it at least inPropertySize bytes long;
            // this overload copies nothing back into managed memory.
            return NativeMethods.DppMWGetPropertyDataWithID(inRef, inID, inPropertyID, inParam, inPropertySize, outPropertyData);
        }

        /// <summary>
        ///  プロパティデータ取得
        /// </summary>
        /// <typeparam name="T">取得したい構造体</typeparam>
        /// <param name="inRef">オブジェクト</param>
        /// <param name="inID">サムネイルのID</param>
        /// <param name="inPropertyID">Property ID</param>
        /// <param name="inParam">プロパティの付加情報</param>
        /// <param name="outPropertyData">Propertyのデータアドレス</param>
        /// <returns></returns>
        internal static uint DppMWGetPropertyDataWithID<T>(
            IntPtr inRef, ulong inID, uint inPropertyID, int inParam,
            out T outPropertyData)
        {
            // デフォルト値を返す
            outPropertyData = default;

            // Follows the same allocate, fill, copy and free pattern as
            // DppMWGetSystemPropertyData<T>, but through the per-thumbnail property call.
            IntPtr propertyDataPointer = IntPtr.Zero;
            try
            {
                // The size comes from T's unmanaged layout and is passed to native code as the
                // buffer size, so T must match the layout native code writes for this property.
                int inPropertySize = Marshal.SizeOf(typeof(T));
                propertyDataPointer = Marshal.AllocHGlobal(inPropertySize);

                uint resultCode = NativeMethods.DppMWGetPropertyDataWithID(
                    inRef, inID, inPropertyID, inParam, inPropertySize, propertyDataPointer);

                // エラーが発生していた場合はデフォルト値を返す
                if (DPPMWare.IsError(resultCode))
                {
                    // Returning here still frees the buffer in finally; outPropertyData keeps the
                    // default value assigned at the top.
                    return resultCode;
                }

                // The new T is built before the buffer is freed, so it holds its own copy of the
                // data.
                outPropertyData = (T)Marshal.PtrToStructure(propertyDataPointer, typeof(T));
            }
            finally
            {
                if (propertyDataPointer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(propertyDataPointer);
                    propertyDataPointer = IntPtr.Zero;
                }
            }

            return 0;
        }

        /// <summary>
        /// プロパティデータ取得（文字列型）。
        /// </summary>
        /// <param name="inRef">オブジェクト</param>
        /// <param name="inID">サムネイルのID</param>
        /// <param name="inPropertyID">Property ID</param>
        /// <param name="inParam">プロパティの付加情報</param>
        /// <param name="outPropertyData">Propertyのデータアドレス</param>
        /// <returns></returns>
        internal static uint DppMWGetPropertyStringDataWithID(
            IntPtr inRef, ulong inID, uint inPropertyID, int inParam,
            out string outPropertyData)
        {
            // Callers receive an empty string on every error return.
            outPropertyData = string.Empty;

            IntPtr propertyDataPointer = IntPtr.Zero;
            try
            {
                // The buffer is exactly DPP_TRANSFER_BLOCK_SIZE bytes, and native code is told the
                // same size, so the text it writes is bounded by that many bytes.
                int inPropertySize = DPP_TRANSFER_BLOCK_SIZE;
                propertyDataPointer = Marshal.AllocHGlobal(inPropertySize);

                uint resultCode = NativeMethods.DppMWGetPropertyDataWithID(
                    inRef, inID, inPropertyID, inParam, inPropertySize, propertyDataPointer);
                if (IsError(resultCode))
                {
                    return resultCode;
                }

                // Reads UTF-16 characters up to the first null inside the buffer and copies them
                // into a managed string before the buffer is freed.
                outPropertyData = Marshal.PtrToStringUni(propertyDataPointer);
            }
            finally
            {
                if (propertyDataPointer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(propertyDataPointer);
                    propertyDataPointer = IntPtr.Zero;
                }
            }
            return 0;
        }

        /// <summary>
        ///  LENSアイコンとDLOアイコンの情報を取得
        /// </summary>
        /// <param name="inRef">RAWファイルを扱っている ThumbnailProcessのハンドル</param>
        /// <param name="inID">サムネイルのID</param>
        /// <param name="lensIcon">LENSアイコン表示状態</param>
        /// <param name="dloIcon">DLOアイコン表示状態</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetLensOrDloIconInfoWithID(IntPtr inRef, ulong inID, out bool lensIcon, out bool dloIcon)
        {
            // Both flags are set to false first, so a failed native call leaves them false rather
            // than unassigned.
            lensIcon = false;
            dloIcon = false;

            // アイコン情報の取得
            DppIconInfo iconInfo;
            // A single icon query fills a DppIconInfo structure; this method keeps only its lens
            // and DLO flags.
            uint err = DPPMWare.NativeMethods.DppMWGetIconInfoWithID(inRef, inID, out iconInfo);
            if (IsError(err))
            {
                return err;
            }

            // Reached only on success; the flags are copied out of the structure that native code
            // filled.
            lensIcon = iconInfo.LensIcon;
            dloIcon = iconInfo.DLOIcon;

            return 0;
        }


        /// <summary>
        ///  GPSアイコンの情報を取得
        /// </summary>
        /// <param name="inRef">RAWファイルを扱っている ThumbnailProcessのハンドル</param>
        /// <param name="inID">サムネイルのID</param>
        /// <param name="gpsIcon">GPSアイコン表示状態</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetGpsIconInfoWithID(IntPtr inRef, ulong inID, out bool gpsIcon)
        {
            // false is the value callers get back when the icon query fails.
            gpsIcon = false;

            // アイコン情報の取得
            DppIconInfo iconInfo;
            // Uses the same DppIconInfo query as DppMWGetLensOrDloIconInfoWithID, but reads only
            // the GPS flag from it.
            uint err = DPPMWare.NativeMethods.DppMWGetIconInfoWithID(inRef, inID, out iconInfo);
            if (IsError(err))
            {
                return err;
            }

            gpsIcon = iconInfo.GPSIcon;

            return 0;
        }

        /// <summary>
        /// 部分レシピを取得
        /// </summary>
        /// <param name="inProcessRef">処理を行う ThumbnailProcessのハンドル</param>
        /// <param name="inThumbnailID">サムネイルで有効なID</param>
        /// <param name="inPropertyIDs">取得するPropertyID配列</param>
        /// <param name="outRecipe">作成したレシピのポインタ</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetPartialRecipe(IntPtr inProcessRef, ulong inThumbnailID, uint[] inPropertyIDs,
            out IntPtr outRecipe)
        {
            // Follows the same order as DppMWGetGroupRecipe: create the recipe, build a number
            // array of IDs, ask native code to fill the recipe, then release the array.
            uint err = 0;
            IntPtr propertyIDArray = IntPtr.Zero;

            // 失敗したときのために初期化しておく
            outRecipe = IntPtr.Zero;

            // レシピを作成
            err = DPPMWare.NativeMethods.DppMWCreateRecipe(out outRecipe);
            // If creation fails, outRecipe is set back to zero and no array has been made yet, so
            // there is nothing to release.
            if (IsError(err))
            {
                outRecipe = IntPtr.Zero;
                return err;
            }

            // After this point the created recipe stays in outRecipe even if a later step fails;
            // only the ID array is released in finally.
            try
            {
                // NumberArray を作成
                err = NativeMethods.DppMWCreateNumberArray(out propertyIDArray);
                if (IsError(err))
                {
                    return err;
                }

                // PropertyID を追加
                foreach (var inPropertyID in inPropertyIDs)
                {
                    // Each property ID is cast from uint to int, keeping its bit pattern in an
                    // unchecked context; a null inPropertyIDs throws here, and finally releases
                    // the array.
                    err = NativeMethods.DppMWAddNumberArrayItem(propertyIDArray, (int)inPropertyID);
                    if (IsError(err))
                    {
                        return err;
                    }
                }

                // 指定した RecipeID の Recipeから、指定した Property のみを含んだ Recipe を作成
                err = NativeMethods.DppMWGetPartialRecipe(inProcessRef, inThumbnailID, propertyIDArray, outRecipe);
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // The ID array is released on every exit; it is needed only for the native call
                // above.
                if (propertyIDArray != IntPtr.Zero)
                {
                    DppMWRelease(propertyIDArray);
                    propertyIDArray = IntPtr.Zero;
                }
            }

            return 0;   // DPP_SUCCESS
        }

        /// <summary>
        /// プロパティデータ設定
        /// </summary>
        /// <param name="inRef">ThumbnailObject</param>
        /// <param name="inID">サムネイルのID</param>
        /// <param name="inPropertyID">Property ID</param>
        /// <param name="inParam">プロパティの付加情報</param>
        /// <param name="inPropertySize">Property へ設定する データサイズ</param>
        /// <param name="inPropertyData">Propertyへ設定するデータのポインタ</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWSetPropertyDataWithIDValue(
            IntPtr inRef, ulong inID, uint inPropertyID, int inParam,
            int inPropertySize, [In, MarshalAs(UnmanagedType.AsAny)]object inPropertyData)
        {
            // The AsAny marshaling turns the object into a temporary block for the call; the size
            // comes from the caller, so it must match the data the object marshals to.
            return DPPMWare.NativeMethods.SetPropertyDataWithID(inRef, inID, inPropertyID, inParam, inPropertySize, inPropertyData);
        }

        /// <summary>
        /// プロパティデータ設定
        /// </summary>
        /// <param name="inRef">ThumbnailObject</param>
        /// <param name="inID">サムネイルのID</param>
        /// <param name="inPropertyID">Property ID</param>
        /// <param name="inParam">プロパティの付加情報</param>
        /// <param name="inPropertySize">Property へ設定する データサイズ</param>
        /// <param name="inPropertyData">Propertyへ設定するデータのポインタ</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWSetPropertyDataWithIDPtr(
            IntPtr inRef, ulong inID, uint inPropertyID, int inParam,
            int inPropertySize, IntPtr inPropertyData)
        {
            // Every overload here that builds its own buffer ends with this call, so they all
            // reach native code the same way.
            return DPPMWare.NativeMethods.DppMWSetPropertyDataWithID(inRef, inID, inPropertyID, inParam, inPropertySize, inPropertyData);
        }

        /// <summary>
        /// プロパティデータ設定
        /// </summary>
        /// <param name="inRef">ThumbnailObject</param>
        /// <param name="inID">サムネイルのID</param>
        /// <param name="inPropertyID">PropertyID</param>
        /// <param name="inParam">プロパティの付加情報</param>
        /// <param name="inPropertyData">Propertyへ設定するデータ</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWSetPropertyDataWithID<T>(
            IntPtr inRef, ulong inID, uint inPropertyID, int inParam, T inPropertyData)
        {
            // Zero until AllocHGlobal succeeds, so finally frees only memory that was actually
            // allocated.
            IntPtr propertyData = IntPtr.Zero;
            try
            {
                // Marshal.SizeOf<T>(value) gives the unmanaged size of the value's layout; a T
                // without a marshalable layout throws here, before anything is allocated.
                int inPropertySize = Marshal.SizeOf<T>(inPropertyData);
                propertyData = Marshal.AllocHGlobal(inPropertySize);
                // StructureToPtr writes the value's unmanaged form into the new buffer, which
                // native code then reads using the size computed above.
                Marshal.StructureToPtr(inPropertyData, propertyData, true);

                // Goes through the IntPtr wrapper rather than NativeMethods directly, so this path
                // matches the byte, double and string overloads.
                uint err = DPPMWare.DppMWSetPropertyDataWithIDPtr(inRef, inID, inPropertyID, inParam, inPropertySize, propertyData);
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // Frees the buffer after the native call has returned, on success, error or
                // exception alike.
                if (propertyData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(propertyData);
                    propertyData = IntPtr.Zero;
                }
            }
            return 0;   //DPP_SUCCESS
        }

        /// <summary>
        /// プロパティデータ設定
        /// </summary>
        ///   Blob型で確保して利用する
        /// <param name="inRef">ThumbnailObject</param>
        /// <param name="inID">サムネイルのID</param>
        /// <param name="inPropertyID">Property ID</param>
        /// <param name="inParam">プロパティの付加情報</param>
        /// <param name="inPropertyData">Propertyへ設定するデータ</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWSetPropertyDataWithID(
            IntPtr inRef, ulong inID, uint inPropertyID, int inParam, byte[] inPropertyData)
        {
            IntPtr propertyData = IntPtr.Zero;
            try
            {
                // One byte per array element, so a 16-byte array sends a 16-byte block; a null
                // array throws NullReferenceException at this line, before anything is allocated.
                int inPropertySize = inPropertyData.Length;
                propertyData = Marshal.AllocHGlobal(inPropertySize);
                // Marshal.Copy moves all Length bytes into the unmanaged buffer starting at offset
                // 0, so the buffer holds exactly the caller's array.
                Marshal.Copy(inPropertyData, 0, propertyData, inPropertyData.Length);

                // The size passed to native code is the array length, the same figure used for the
                // allocation.
                uint err = DPPMWare.DppMWSetPropertyDataWithIDPtr(inRef, inID, inPropertyID, inParam, inPropertySize, propertyData);
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // The unmanaged copy is freed here; the caller's byte array is never changed.
                if (propertyData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(propertyData);
                    propertyData = IntPtr.Zero;
                }
            }
            return 0;   //DPP_SUCCESS
        }

        /// <summary>
        /// プロパティデータ設定
        /// </summary>
        ///   Blob型で確保して利用する
        /// <param name="inRef">ThumbnailObject</param>
        /// <param name="inID">サムネイルのID</param>
        /// <param name="inPropertyID">Property ID</param>
        /// <param name="inParam">プロパティの付加情報</param>
        /// <param name="inPropertyData">Propertyへ設定するデータ</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWSetPropertyDataWithID(IntPtr inRef, ulong inID, uint inPropertyID, int inParam, double[] inPropertyData)
        {
            IntPtr propertyData = IntPtr.Zero;
            try
            {
                // Each element takes sizeof(double), which is 8 bytes, so three values give 3 × 8
                // = 24 bytes; a null array throws here.
                int inPropertySize = inPropertyData.Length * sizeof(double);
                propertyData = Marshal.AllocHGlobal(inPropertySize);
                // The Marshal.Copy count is in elements, not bytes, so passing Length copies every
                // double into the 24-byte buffer from the example above.
                Marshal.Copy(inPropertyData, 0, propertyData, inPropertyData.Length);

                // The size in bytes computed above is what native code is told, matching the
                // allocation.
                uint err = DPPMWare.DppMWSetPropertyDataWithIDPtr(inRef, inID, inPropertyID, inParam, inPropertySize, propertyData);
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // Frees the buffer of doubles once the native call has returned.
                if (propertyData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(propertyData);
                    propertyData = IntPtr.Zero;
                }
            }
            return 0;   //DPP_SUCCESS
        }

        /// <summary>
        /// プロパティデータ設定（文字列型）
        /// </summary>
        ///   Blob型で確保して利用する
        /// <param name="inRef">ThumbnailObject</param>
        /// <param name="inID">サムネイルのID</param>
        /// <param name="inPropertyID">Property ID</param>
        /// <param name="inParam">プロパティの付加情報</param>
        /// <param name="inPropertyData">Propertyへ設定するデータ</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWSetPropertyDataWithID(
            IntPtr inRef, ulong inID, uint inPropertyID, int inParam, string inPropertyData)
        {
            IntPtr propertyData = IntPtr.Zero;
            try
            {
                // As in DppMWSetSystemPropertyDataString, the size sent is the fixed block
                // constant, not a figure computed from the string's length.
                int inPropertySize = DPP_TRANSFER_BLOCK_SIZE;
                // The string is copied to unmanaged memory as UTF-16 with a null terminator;
                // StringToHGlobalUni returns IntPtr.Zero for a null string, and finally then skips
                // the free.
                propertyData = Marshal.StringToHGlobalUni(inPropertyData);
                // Passes through the same pointer wrapper as the other buffer overloads, with the
                // copied characters as the data.
                uint err = DPPMWare.DppMWSetPropertyDataWithIDPtr(inRef, inID, inPropertyID, inParam, inPropertySize, propertyData);
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // The unmanaged copy of the string is freed after the native call, whatever its
                // outcome.
                if (propertyData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(propertyData);
                    propertyData = IntPtr.Zero;
                }
            }
            return 0;   //DPP_SUCCESS
        }

        /// <summary>
        /// プロパティスティタス取得
        /// </summary>
        /// <param name="inRef">オブジェクト</param>
        /// <param name="inThumbnailID">サムネイルのID</param>
        /// <param name="inPropertyID">Property ID</param>
        /// <param name="outPropertyState">Property のスティタス</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetPropertyStateWithID(IntPtr inRef, ulong inThumbnailID, uint inPropertyID, out DppState outPropertyState)
        {
            // The state comes back through a managed out parameter that native code fills; nothing
            // is allocated here.
            return DPPMWare.NativeMethods.DppMWGetPropertyStateWithID(inRef, inThumbnailID, inPropertyID, out outPropertyState);
        }

        /// <summary>
        /// プロパティスティタス設定
        /// </summary>
        /// <param name="inRef">ThumbnailObject</param>
        /// <param name="inThumbnailID">サムネイルのID</param>
        /// <param name="inPropertyID">Property ID</param>
        /// <param name="inPropertyState">Property の スティタス</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWSetPropertyStateWithID(IntPtr inRef, ulong inThumbnailID, uint inPropertyID, DppState inPropertyState)
        {
            // Sets a property's state with no extra parameter; DppMWSetPropertyStateWithIDEx is
            // the same call with an int forwarded to native code.
            return DPPMWare.NativeMethods.DppMWSetPropertyStateWithID(inRef, inThumbnailID, inPropertyID, inPropertyState);
        }

        /// <summary>
        /// プロパティスティタス設定（パラメータ付き）
        /// </summary>
        /// <param name="inRef">ThumbnailObject</param>
        /// <param name="inThumbnailID">サムネイルのID</param>
        /// <param name="inPropertyID">Property ID</param>
        /// <param name="inParam">プロパティの付加情報</param>
        /// <param name="inPropertyState">Property の スティタス</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWSetPropertyStateWithIDEx(
            IntPtr inRef, ulong inThumbnailID, uint inPropertyID, int inParam, DppState inPropertyState)
        {
            // inParam is forwarded as an int with no managed check.
            return DPPMWare.NativeMethods.DppMWSetPropertyStateWithIDEx(inRef, inThumbnailID, inPropertyID, inParam, inPropertyState);
        }

        /// <summary>
        /// プロパティがデフォルト値に等しいか取得
        /// </summary>
        /// <param name="inRef">RAWファイルを扱っている ThumbnailProcessのハンドル</param>
        /// <param name="inThumbnailID">サムネイルで有効なID</param>
        /// <param name="inPropertyID">一部分だけ設定するプロパティ。</param>
        /// <param name="outIsDefault">判定結果がdefaultに同じなら TRUE、異なるなら FALSE</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWIsPropertyDefaultValueWithID(
            IntPtr inRef, ulong inThumbnailID, uint inPropertyID, out bool outIsDefault)
        {
            // The default check is done by native code, and its result is marshaled back as a bool
            // through the out parameter.
            return DPPMWare.NativeMethods.DppMWIsPropertyDefaultValueWithID(inRef, inThumbnailID, inPropertyID, out outIsDefault);
        }

        /// <summary>
        /// Streamオブジェクトを作成（ファイル用）
        /// </summary>
        /// <param name="inFileName">Streamで使用するファイルの名称</param>
        /// <param name="inCreateDisposition">ファイルオープン時の処理方法。</param>
        /// <param name="inDesiredAccess">出力アクセス種別</param>
        /// <param name="outStream">作成したStreamのアドレス</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWCreateFileStream(string inFileName, DppFileCreateDisposition inCreateDisposition, DppAccess inDesiredAccess, out IntPtr outStream)
        {
            // The file name is copied to unmanaged memory because the native call takes a pointer,
            // not a managed string.
            IntPtr filePathPtr = IntPtr.Zero;
            try
            {
                filePathPtr = Marshal.StringToHGlobalUni(inFileName);
                // outStream is assigned through the native out parameter before the status is
                // checked, so on error it holds whatever native code wrote.
                uint err = DPPMWare.NativeMethods.DppMWCreateFileStream(filePathPtr, inCreateDisposition, inDesiredAccess, out outStream);
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // The path copy is freed once the native call has returned; the stream does not
                // keep the caller's managed string.
                if (filePathPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(filePathPtr);
                    filePathPtr = IntPtr.Zero;
                }
            }
            return 0;
        }

        /// <summary>
        /// Streamオブジェクトを作成（メモリ用）
        /// </summary>
        /// <param name="inUserBuffer">確保したメモリへのポインタ</param>
        /// <param name="inBufferSize">確保したメモリのサイズ</param>
        /// <param name="outStream">作成したStreamのアドレス</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWCreateMemoryStreamFromPointer(IntPtr inUserBuffer, uint inBufferSize, out IntPtr outStream)
        {
            // The caller's buffer is passed by pointer and its size as uint; the caller keeps the
            // buffer alive and owns it.
            return DPPMWare.NativeMethods.DppMWCreateMemoryStreamFromPointer(inUserBuffer, inBufferSize, out outStream);
        }

        /// <summary>
        /// Streamオブジェクトを作成（メモリ用）。
        /// 内部で確保した領域を使う場合に使用する。
        /// </summary>
        /// <param name="inBufferSize">内部で確保するメモリのサイズ</param>
        /// <param name="outStream">作成したStreamのアドレス</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWCreateMemoryStream(uint inBufferSize, out IntPtr outStream)
        {
            // Native code allocates inBufferSize bytes itself; the stream handle returned in
            // outStream is what the caller releases.
            return DPPMWare.NativeMethods.DppMWCreateMemoryStream(inBufferSize, out outStream);
        }

        /// <summary>
        /// Streamオブジェクトのバッファ  領域の先頭アドレスを取得
        /// Stream#flush() を呼び出してから本メソッドを実行すること
        /// </summary>
        /// <param name="inStreamRef">対象のストリーム</param>
        /// <param name="outPointer">先頭アドレス</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetPointer(IntPtr inStreamRef, out IntPtr outPointer)
        {
            // The returned address points into the stream's own buffer; DppMWGetLength gives the
            // count of bytes stored there.
            return DPPMWare.NativeMethods.DppMWGetPointer(inStreamRef, out outPointer);
        }

        /// <summary>
        /// Streamオブジェクトに蓄えられた現在の データサイズ（バイト数）を取得する
        /// </summary>
        /// <param name="inStreamRef">対象のストリーム</param>
        /// <param name="outLength">オブジェクトに蓄えられた現在のサイズ</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetLength(IntPtr inStreamRef, out uint outLength)
        {
            // Reports the data currently stored in the stream, in bytes, through a uint out
            // parameter.
            return DPPMWare.NativeMethods.DppMWGetLength(inStreamRef, out outLength);
        }

        /// <summary>
        /// ImageObjectのイメージデータの情報を取得
        /// </summary>
        /// <param name="inImageRef">対象の ImageObject</param>
        /// <param name="outImageInfo">アドレス。DppImageInfo構造体</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetImageInfo(IntPtr inImageRef, out DppImageInfo outImageInfo)
        {
            // DppImageInfo is filled through the out parameter by native code; nothing managed is
            // allocated.
            return DPPMWare.NativeMethods.DppMWGetImageInfo(inImageRef, out outImageInfo);
        }

        /// <summary>
        /// Stream ObjectにImage でRAWデータを書き込む
        /// </summary>
        /// <param name="inImageRef">ImageObjectのイメージデータ</param>
        /// <param name="inImageType">Image Dataの種類</param>
        /// <param name="inBytesPerLine">GDI+ で使用する場合のみ。Scan line のバイト数。DPP_TARGET_DATA_TYPE_GDI_BMP 使用時は必ず 4バイト境界にすること</param>
        /// <param name="outStream">書き込むStreamObject</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWWriteImageToStream(
            IntPtr inImageRef, DppTargetImageType inImageType, uint inBytesPerLine, IntPtr outStream)
        {
            // inBytesPerLine is forwarded unchanged; any alignment the image type needs is up to
            // the caller.
            return DPPMWare.NativeMethods.DppMWWriteImageToStream(inImageRef, inImageType, inBytesPerLine, outStream);
        }

        /// <summary>
        /// ImageObjectをサイズ変更
        /// </summary>
        /// <param name="inImage">対象の ImageObject</param>
        /// <param name="inTargetSize">変更後の画像サイズ</param>
        /// <param name="inMethod">サイズ変更に使用するメソッド</param>
        /// <param name="outImage">変換後の ImageObject</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWResizeImage(
            IntPtr inImage, DppSize inTargetSize, DppScalingMethod inMethod, out IntPtr outImage)
        {
            // inTargetSize is passed by value as a DppSize structure, and the resized image comes
            // back as a new handle in outImage.
            return DPPMWare.NativeMethods.DppMWResizeImage(inImage, inTargetSize, inMethod, out outImage);
        }

        /// <summary>
        /// 指定したフォーマットを元に ImageObject作成
        /// </summary>
        /// <param name="inImageType">Image Data の種類</param>
        /// <param name="inImageStream">ImageDataを扱っている StreamObject</param>
        /// <param name="inImageSize">イメージサイズ</param>
        /// <param name="inBytesPerLine">GDI+ で使用する場合のみ。Scan line のバイト数。DPP_TARGET_DATA_TYPE_GDI_BMP 使用時は必ず 4バイト境界にすること</param>
        /// <param name="outImage">作成された ImageObject</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWCreateImage(
            DppTargetImageType inImageType, IntPtr inImageStream, DppSize inImageSize, uint inBytesPerLine, out IntPtr outImage)
        {
            // Builds a new image from the stream's data, reading it according to inImageType,
            // inImageSize and inBytesPerLine.
            return NativeMethods.DppMWCreateImage(inImageType, inImageStream, inImageSize, inBytesPerLine, out outImage);
        }

        /// <summary>
        /// 警告色表示
        /// </summary>
        /// <param name="ioImageRef">警告色を適用する ImageObject</param>
        /// <param name="inApplyShadowWarning">警告色表示 オン/オフ制御値。</param>
        /// <param name="inBitsPerSampleShadowThreshold"></param>
        /// <param name="inShadowThreshold"></param>
        /// <param name="inShadowWarningColor"></param>
        /// <param name="inApplyHighlightWarning"></param>
        /// <param name="inBitsPerSampleHighlightThreshold"></param>
        /// <param name="inHighlightThreshold"></param>
        /// <param name="inHighlightWarningColor"></param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWApplyWarningColorToImage(
            IntPtr ioImageRef,
            int inApplyShadowWarning,
            uint inBitsPerSampleShadowThreshold,
            uint inShadowThreshold,
            DppRGB inShadowWarningColor,
            int inApplyHighlightWarning,
            uint inBitsPerSampleHighlightThreshold,
            uint inHighlightThreshold,
            DppRGB inHighlightWarningColor)
        {
            // Both pointers start at zero so that finally frees only the blocks whose allocation
            // succeeded.
            IntPtr shadowWarningColorPtr = IntPtr.Zero;
            IntPtr highlightWarningColorPtr = IntPtr.Zero;
            try
            {
                // Each warning color gets a fixed 32-byte block rather than
                // Marshal.SizeOf<DppRGB>(); the structure is written from the start of that block.
                shadowWarningColorPtr = Marshal.AllocHGlobal(32);       // DppDeveloperなどと合わせている
                highlightWarningColorPtr = Marshal.AllocHGlobal(32);    // DppDeveloperなどと合わせている
                // The two DppRGB values are copied into unmanaged memory because the native call
                // takes them by pointer, not by value.
                Marshal.StructureToPtr(inShadowWarningColor, shadowWarningColorPtr, true);
                Marshal.StructureToPtr(inHighlightWarningColor, highlightWarningColorPtr, true);

                // The flags and thresholds are forwarded unchanged; only the two colors are sent
                // as pointers to the blocks filled above.
                uint err = DPPMWare.NativeMethods.DppMWApplyWarningColorToImage(
                    ioImageRef,
                    inApplyShadowWarning,
                    inBitsPerSampleShadowThreshold,
                    inShadowThreshold,
                    shadowWarningColorPtr,
                    inApplyHighlightWarning,
                    inBitsPerSampleHighlightThreshold,
                    inHighlightThreshold,
                    highlightWarningColorPtr);
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // Each color block is checked and freed on its own, so if the second allocation
                // throws, the first block is still released.
                if (shadowWarningColorPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(shadowWarningColorPtr);
                    shadowWarningColorPtr = IntPtr.Zero;
                }
                if (highlightWarningColorPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(highlightWarningColorPtr);
                    highlightWarningColorPtr = IntPtr.Zero;
                }
            }
            return 0;   //DPP_SUCCESS
        }


        /// <summary>
        /// プリントプロファイルのパスを取得
        /// </summary>
        /// <param name="inProfileFolderPath">プロファイルフォルダのパス</param>
        /// <param name="outPathNameList">プリントプロファイルのパスリスト</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetPrintProfilePathAndNameArray(string inProfileFolderPath, out List<Tuple<string, string>> outPathNameList)
        {
            // The native method group is turned into a Func<IntPtr, IntPtr, IntPtr, uint>, so its
            // signature must take three pointers and return uint for this to compile.
            return DppMWGetProfilePathAndNameArray(NativeMethods.DppMWGetPrintProfilePathAndNameArray,
                inProfileFolderPath, out outPathNameList);
        }

        /// <summary>
        /// カラースペースを取得
        /// </summary>
        /// <param name="inImage">対象の ImageObject</param>
        /// <param name="outColorSpace">カラースペース</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetImageColorSpace(IntPtr inImage, out DppColorSpace outColorSpace)
        {
            // The color space comes back as an enum through the out parameter; the image handle
            // stays owned by the caller.
            return NativeMethods.DppMWGetImageColorSpace(inImage, out outColorSpace);
        }

        /// <summary>
        /// カラースペースを変換
        /// </summary>
        /// <param name="ioImage">変更する ImageObject</param>
        /// <param name="inColorSpace">変換後のカラースペース</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWConvertImageColorSpace(IntPtr ioImage, DppColorSpace inColorSpace)
        {
            // Converts the image in place; the handle the caller passes in is the image that gets
            // changed.
            return NativeMethods.DppMWConvertImageColorSpace(ioImage, inColorSpace);
        }

        /// <summary>
        /// HDRの処理方式を変換
        /// </summary>
        /// <param name="ioImage">変更する ImageObject</param>
        /// <param name="inProcessMode">変換後のHDRのモード</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWConvertImageHDRProcessMode(IntPtr ioImage, DppHDRProcessMode inProcessMode)
        {
            // Like DppMWConvertImageColorSpace, this changes the given image in place rather than
            // returning a new one.
            return NativeMethods.DppMWConvertImageHDRProcessMode(ioImage, inProcessMode);
        }

        /// <summary>
        /// 指定したオブジェクトの複製を作成
        /// </summary>
        /// <param name="inImage">複製する ImageObject</param>
        /// <param name="inBitCount">再計数するビットカウント数。再計数しない場合は 0</param>
        /// <param name="outImage">複製された ImageObject</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWCopyImage(IntPtr inImage, uint inBitCount, out IntPtr outImage)
        {
            // inBitCount is forwarded as given; the copy comes back in outImage as a separate
            // handle.
            return NativeMethods.DppMWCopyImage(inImage, inBitCount, out outImage);
        }

        /// <summary>
        /// シミュレーションプロファイルのパスを取得
        /// </summary>
        /// <param name="inProfileFolderPath">プロファイルフォルダのパス</param>
        /// <param name="outPathNameList">シミュレーションプロファイルのパスリスト</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetSimulationProfilePathAndNameArray(string inProfileFolderPath, out List<Tuple<string, string>> outPathNameList)
        {
            // Shares one helper with the print profile list and differs only in the native
            // function passed to it.
            return DppMWGetProfilePathAndNameArray(NativeMethods.DppMWGetSimulationProfilePathAndNameArray,
                inProfileFolderPath, out outPathNameList);
        }

        /// <summary>
        /// 各種プロファイルのパスを取得し、Tuple型のリストで返す
        /// </summary>
        /// <param name="getArrayFunc">各種プロファイルの名前と場所を取得する関数(マネージド)</param>
        /// <param name="inProfileFolderPath">プロファイルフォルダのパス</param>
        /// <param name="outPathNameList">プロファイル名とパスのペア</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        private static uint DppMWGetProfilePathAndNameArray(Func<IntPtr, IntPtr, IntPtr, uint> getArrayFunc, string inProfileFolderPath, out List<Tuple<string, string>> outPathNameList)
        {
            // The list is created before any check, so every return, including errors, hands back
            // a non-null list that may be empty.
            outPathNameList = new List<Tuple<string, string>>();
            if (getArrayFunc == null)
            {
                // A null function returns an error before any native array or string is allocated.
                return DPP_ERR_INTERNAL_ERROR;
            }

            // The starting value is always overwritten by the first native call before anything
            // reads it.
            uint err = DPP_ERR_INTERNAL_ERROR;
            IntPtr inPathArray = IntPtr.Zero;
            IntPtr inNameArray = IntPtr.Zero;
            IntPtr inProfilePath = IntPtr.Zero;

            try
            {
                // The path array and the name array are separate native objects that the given
                // function fills in parallel, one entry per profile.
                err = NativeMethods.DppMWCreatePathArray(out inPathArray);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                // If this step fails, the path array made above is still released in finally.
                err = NativeMethods.DppMWCreateStringArray(out inNameArray);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // The folder path is copied to unmanaged UTF-16 memory; it is freed in finally
                // together with the two arrays.
                inProfilePath = Marshal.StringToHGlobalUni(inProfileFolderPath);
                // The given function fills both arrays; any error it returns ends the method
                // before anything is read.
                err = getArrayFunc(inProfilePath, inPathArray, inNameArray);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                int count = 0;
                // The count comes from the path array only; the loop assumes the name array has an
                // entry at each of those indexes.
                err = DppMWGetArrayCount(inPathArray, out count);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                for (int index = 0; index < count; index++)
                {
                    string profilePath = String.Empty;
                    string profileName = String.Empty;
                    // Entries are paired by index, so the path and the name at the same index
                    // belong to the same profile.
                    err = DppMWCopyPathArrayItem(inPathArray, index, out profilePath);
                    if (DPPMWare.IsError(err))
                    {
                        // A failed item is skipped rather than ending the loop; with 3 entries
                        // where index 1 cannot be read, the list gets the entries at indexes 0 and
                        // 2, and the method still returns 0.
                        continue;
                    }
                    err = DppMWCopyStringArrayItem(inNameArray, index, out profileName);
                    if (DPPMWare.IsError(err))
                    {
                        continue;
                    }
                    // Each tuple holds the path first and the name second, in that order.
                    outPathNameList.Add(Tuple.Create(profilePath, profileName));
                }
            }
            finally
            {
                // Both arrays are released and the folder path freed on every exit, including the
                // early error returns inside try.
                if (inPathArray != IntPtr.Zero)
                {
                    DppMWRelease(inPathArray);
                    inPathArray = IntPtr.Zero;
                }
                if (inNameArray != IntPtr.Zero)
                {
                    DppMWRelease(inNameArray);
                    inNameArray = IntPtr.Zero;
                }
                if (inProfilePath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inProfilePath);
                    inProfilePath = IntPtr.Zero;
                }
            }
            // Returns success even when some items were skipped; callers learn about skipped items
            // only from a shorter list.
            return 0;
        }

        /// <summary>
        /// シミュレーションプロファイルを適用
        /// </summary>
        /// <param name="ioImageRef">適用する ImageObject</param>
        /// <param name="path">適用するプロファイルのパス</param>
        /// <param name="inRenderingIntent">レンダリングインテント</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWApplySimulationProfile(IntPtr ioImageRef, DppRenderingIntent inRenderingIntent, string path)
        {
            IntPtr inProfileAndImage = IntPtr.Zero;
            try
            {
                // The profile path is copied to unmanaged UTF-16 memory because the native call
                // takes a pointer.
                inProfileAndImage = Marshal.StringToHGlobalUni(path);
                // The rendering intent is forwarded unchanged along with the pointer to the
                // profile path.
                uint err = NativeMethods.DppMWApplySimulationProfile(ioImageRef, inRenderingIntent, inProfileAndImage);
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // The path copy is freed once the native call returns, on success, error or
                // exception.
                if (inProfileAndImage != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inProfileAndImage);
                    inProfileAndImage = IntPtr.Zero;
                }
            }
            return 0;
        }
        /// <summary>
        /// This overload puts the path before the intent, and the intent defaults to DontCare; a
        /// call with only an image and a path resolves here. Otherwise it behaves exactly like the
        /// overload above.
        /// </summary>
        internal static uint DppMWApplySimulationProfile(IntPtr ioImageRef, string path, DppRenderingIntent inRenderingIntent = DppRenderingIntent.DontCare)
        {
            IntPtr inProfileAndImage = IntPtr.Zero;
            try
            {
                // Same steps as the other overload: copy the path, call native code, free the copy
                // in finally.
                inProfileAndImage = Marshal.StringToHGlobalUni(path);
                uint err = NativeMethods.DppMWApplySimulationProfile(ioImageRef, inRenderingIntent, inProfileAndImage);
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                if (inProfileAndImage != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inProfileAndImage);
                    inProfileAndImage = IntPtr.Zero;
                }
            }
            return 0;

        }
        /// <summary>
        /// デバイスプロファイルを適用
        /// (シミュレーションプロファイルと中身はほぼ同じ。本当はシミュレーションプロファイルにするのがいいかと思われたけど既存のコードに合わせる。)
        /// </summary>
        /// <param name="ioImageRef">適用する ImageObject</param>
        /// <param name="path">適用するプロファイルのパス</param>
        /// <param name="inRenderingIntent">レンダリングインテント</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWApplyDeviceProfile(IntPtr ioImageRef, DppRenderingIntent inRenderingIntent, string path)
        {
            // Same steps as the simulation profile wrapper, but the call goes to the native device
            // profile function.
            IntPtr inProfileAndImage = IntPtr.Zero;
            try
            {
                inProfileAndImage = Marshal.StringToHGlobalUni(path);
                // The intent comes before the path pointer in the native call, as it does for the
                // simulation profile.
                uint err = NativeMethods.DppMWApplyDeviceProfile(ioImageRef, inRenderingIntent, inProfileAndImage);
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                if (inProfileAndImage != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inProfileAndImage);
                    inProfileAndImage = IntPtr.Zero;
                }
            }
            return 0;
        }

        /// <summary>
        /// The intent defaults to DontCare here, so callers that pass only an image and a path get
        /// this overload.
        /// </summary>
        internal static uint DppMWApplyDeviceProfile(
            IntPtr ioImageRef,
            string path,
            DppRenderingIntent inRenderingIntent = DppRenderingIntent.DontCare)
        {
            IntPtr inProfileAndImage = IntPtr.Zero;
            try
            {
                // The unmanaged path copy lives only for the duration of the native call.
                inProfileAndImage = Marshal.StringToHGlobalUni(path);
                uint err = NativeMethods.DppMWApplyDeviceProfile(ioImageRef, inRenderingIntent, inProfileAndImage);
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                if (inProfileAndImage != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inProfileAndImage);
                    inProfileAndImage = IntPtr.Zero;
                }
            }
            return 0;
        }

        /// <summary>
        /// モニタープロファイルを適用
        /// (シミュレーションプロファイルと中身はほとんど同じ。本当はシミュレーションプロファイルにするのがいいかと思われたけど既存のコードに合わせる。)
        /// </summary>
        /// <param name="ioImageRef">適用する ImageObject</param>
        /// <param name="path">適用するプロファイルのパス</param>
        /// <param name="inRenderingIntent">レンダリングインテント</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWApplyMonitorProfile(
            IntPtr ioImageRef,
            string path,
            DppRenderingIntent inRenderingIntent = DppRenderingIntent.DontCare)
        {
            // Only a path-first form exists for monitor profiles, with the same DontCare default
            // as the other path-first overloads.
            IntPtr inProfileAndImage = IntPtr.Zero;
            try
            {
                inProfileAndImage = Marshal.StringToHGlobalUni(path);
                // Calls the native monitor profile function; the buffer handling matches the
                // simulation and device wrappers.
                uint err = NativeMethods.DppMWApplyMonitorProfile(ioImageRef, inRenderingIntent, inProfileAndImage);
                if (IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                if (inProfileAndImage != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(inProfileAndImage);
                    inProfileAndImage = IntPtr.Zero;
                }
            }
            return 0;
        }

        /// <summary>
        /// 指定した処理をキャンセル
        /// </summary>
        /// <param name="inHandle">中断するプロセスのハンドル</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWCancelProcess(IntPtr inHandle)
        {
            // The handle is forwarded as given; no zero check is done here, unlike DppMWRetain and
            // DppMWRelease.
            return DPPMWare.NativeMethods.DppMWCancelProcess(inHandle);
        }

        /// <summary>
        /// 指定した処理のプロセス情報を取得
        /// </summary>
        /// <param name="inHandle">プロセスハンドル</param>
        /// <param name="outProcessType">プロセスの処理種別</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetProcessInfo(IntPtr inHandle, out DppProcessType outProcessType)
        {
            // The process type comes back through the out parameter as a DppProcessType value.
            return DPPMWare.NativeMethods.DppMWGetProcessInfo(inHandle, out outProcessType);
        }

        /// <summary>
        /// プロセス終了コールバック解除
        /// </summary>
        /// <param name="inHandle">プロセスハンドル</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWClearProcessEventHandler(IntPtr inHandle)
        {
            // Clears only the event handler registered for this handle; the progress callback is
            // cleared by its own call.
            return DPPMWare.NativeMethods.DppMWClearProcessEventHandler(inHandle);
        }

        /// <summary>
        /// プロセス通知コールバック解除
        /// </summary>
        /// <param name="inHandle">プロセスハンドル</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWClearProcessProgressCallback(IntPtr inHandle)
        {
            // The counterpart of DppMWClearProcessEventHandler for the progress callback; each has
            // to be called separately to clear both.
            return DPPMWare.NativeMethods.DppMWClearProcessProgressCallback(inHandle);
        }

        /// <summary>
        /// ブックマークフォルダの一覧を取得
        /// </summary>
        /// <param name="pathArray">ブックマークフォルダパスの配列</param>
        /// <returns>エラーの場合はエラーコード、そうでなければ0（DPP_SUCCESS）</returns>
        internal static uint DppMWGetBookmarkFolderList(out string[] pathArray)
        {
            // An empty array, never null, is what callers get on every error return.
            pathArray = new string[] { };
            // ブックマークフォルダパスを格納するためのデータ構造を作る
            IntPtr path = IntPtr.Zero;
            // The path array is created before try, so if creation fails there is no handle for
            // finally to release.
            uint err = NativeMethods.DppMWCreatePathArray(out path);
            if (IsError(err))
            {
                return err;
            }

            try
            {
                // ブックマークフォルダパスををアンマネージドで取得する
                err = NativeMethods.DppMWGetBookmarkFolderList(path);
                if (IsError(err))
                {
                    return err;
                }

                // ブックマークフォルダパスの数
                int arrayCount = 0;
                // Calls the native count function directly, while the profile helper uses the
                // DppMWGetArrayCount wrapper.
                err = NativeMethods.DppMWGetArrayCount(path, out arrayCount);
                if (IsError(err))
                {
                    return err;
                }

                List<string> result = new List<string>();
                // ブックマークフォルダパスの数に対応してループし、それぞれの値を Stringの配列に格納する
                for (int index = 0; index < arrayCount; index++)
                {
                    // Starts as an empty string so it always has a value before the copy call
                    // fills it.
                    string folderPath = string.Empty;           
                    err = DppMWCopyPathArrayItem(path, index, out folderPath);
                    if (IsError(err))
                    {
                        // The first unreadable item ends the loop, unlike the profile helper,
                        // which skips it. With 4 paths where index 2 fails, the result holds
                        // indexes 0 and 1, and the method still returns 0.
                        break;
                    }
                    result.Add(folderPath);
                }
                // 返却用の配列に Listを変換する
                pathArray = result.ToArray();
            }
            finally
            {
                if (path != IntPtr.Zero)
                {
                    // The native path array is released on every exit from try, including early
                    // error returns and after the paths have been copied out.
                    DppMWRelease(path);
                    path = IntPtr.Zero;
                }
            }
            // 成功したときは 0
            return 0;
        }
    }
}
