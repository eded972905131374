/*
 * Wraps a native extension deep-learning tool script. It creates the script handle, applies the
 * system recipe, registers input and output image files, reads and writes script properties by ID,
 * and runs a saved script in a separate tool process. The static Create overloads build the object
 * and hand it out even on failure; the error code tells whether the handle is usable. Each
 * instance method first checks the inherited scriptHandle and returns DPP_CORE_D_RELEASED_OBJECT
 * when it is zero. During Execute the native layer reports progress through ListViewCallback,
 * which re-raises each report as the NotifyListViewProgress event with the source and destination
 * paths.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Selnevel.Dpp.Dsf.Image;
using System.IO;

namespace Selnevel.Dpp.Dsf.Composite
{
    /// <summary>
    /// Extension Deep Learning Tool
    /// </summary>
    public class DSFExtensionDLToolScript : DSFCompositeScript
    {
        /// <summary>
        /// リストビュークラス
        /// </summary>
        protected DPPMWare.DppListViewCallback ListViewHandler;

        /// <summary>
        /// 最後に処理した画像のFilepathを通知する為のイベントハンドラ
        /// </summary>
        public event Action<string, string> NotifyListViewProgress = delegate { };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DSFExtensionDLToolScript()
        {
            // The callback is wired here, so every instance has it ready before Execute, whichever
            // Create built it.
            ListViewHandler += new DPPMWare.DppListViewCallback(ListViewCallback);
        }

        /// <summary>
        /// 強化(偽NR)スクリプトのインスタンスを生成します。
        /// </summary>
        /// <param name="script">生成したスクリプトクラスのインスタンス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(out DSFExtensionDLToolScript script)
        {
            // This overload makes a script with no thumbnail process and no images; files are
            // added later through the public AddImage.
            script = new DSFExtensionDLToolScript();
            uint err = DPPMWare.DPP_CORE_S_OK;

            if (null != script)
            {
                err = script.Create();
            }
            else
            {
                err = DPPMWare.DPP_CORE_E_OUTOFMEMORY;
            }
            return err;
        }

        /// <summary>
        /// 強化(偽NR)スクリプトのインスタンスを生成します。
        /// </summary>
        /// <returns>エラーコード</returns>
        private uint Create()
        {
            // Three steps run in order: create the handle, set the system recipe, then set the DL
            // check file path. Each step runs only if the previous one succeeded. err starts as
            // E_UNEXPECTED so an exception before the first call still counts as a failure in the
            // finally block.
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;
            try
            {
                // 生成処理
                err = DPPMWare.DppMWCreateExtensionDLToolScript(IntPtr.Zero, out scriptHandle);
                if (DPPMWare.IsOK(err))
                {
                    // スクリプトのシステムレシピを設定する
                    err = DSF.SetSystemRecipeToHandle(scriptHandle);
                }
                if (DPPMWare.IsOK(err))
                {
                    // Only the script handle is passed to this call, and it runs after the system
                    // recipe is in place.
                    err = DPPMWare.DppMWSetDLCheckFilePathToExtensionDLToolScript(scriptHandle);
                }
            }
            finally
            {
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
        /// 処理対象ファイルをスクリプト要素に追加します
        /// </summary>
        /// <param name="inImageFilePathList">入力画像ファイルパスリスト</param>
        /// <param name="outImageFilePathList">出力画像ファイルパスリスト</param>
        /// <returns>エラーメッセージ</returns>
        public uint AddImage(List<string> inImageFilePathList, List<string> outImageFilePathList)
        {
            // The two lists are paired by index, so outImageFilePathList must hold at least as
            // many entries as inImageFilePathList or the indexer throws.
            uint err = DPPMWare.DPP_CORE_S_OK;
            if (IntPtr.Zero != this.scriptHandle)
            {
                // Every file is added with a zero recipe handle, unlike the private AddImage,
                // which passes each image's own recipe.
                IntPtr recipeHandle = IntPtr.Zero;
                if (DPPMWare.IsOK(err))
                {
                    for (int i = 0; i < inImageFilePathList.Count; i++)
                    {
                        // Each call overwrites err, so the returned code reflects only the final
                        // pair; an empty input list returns DPP_CORE_S_OK.
                        err = DPPMWare.DppMWAddFileToExtensionDLToolScript(this.scriptHandle, inImageFilePathList[i], outImageFilePathList[i], recipeHandle);
                    }
                }
            }
            else
            {
                err = DPPMWare.DPP_CORE_D_RELEASED_OBJECT;
            }
            return err;
        }

        /// <summary>
        /// 強化(偽NR)スクリプトのインスタンスを生成します。
        /// </summary>
        /// <param name="imageListManager">DSFImageListManagerクラスのインスタンス</param>
        /// <param name="selectImageList">選択画像リスト</param>
        /// <param name="script">生成したスクリプトクラスのインスタンス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(DSFImageListManager imageListManager, DSFImage[] selectImageList, out DSFExtensionDLToolScript script)
        {
            // Here the selected images are registered during creation, so the script comes back
            // already holding its work list.
            script = new DSFExtensionDLToolScript();
            uint err = DPPMWare.DPP_CORE_S_OK;

            if (null != script)
            {
                err = script.Create(imageListManager.ThumbnailProcessHandle, selectImageList);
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
        public static uint Create(string scriptPath, out DSFExtensionDLToolScript script)
        {
            script = new DSFExtensionDLToolScript();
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
        /// 強化(偽NR)スクリプトのインスタンスを生成します。
        /// </summary>
        /// <param name="thumbnailProcessHandle">DSFThumbnailProcessクラスのサムネイルプロセス</param>
        /// <param name="selectImageList">選択画像</param>
        /// <returns>エラーコード</returns>
        private unsafe uint Create(IntPtr thumbnailProcessHandle, DSFImage[] selectImageList)
        {
            // The handle is created, the system recipe is set, and the images are registered, each
            // step gated on the previous one succeeding. If no image is registered (an empty
            // selection, or every image unsupported or invalid), AddImage returns
            // DPP_CORE_E_UNEXPECTED and this Create fails.
            uint err = DPPMWare.DppMWCreateExtensionDLToolScript(thumbnailProcessHandle, out scriptHandle);
            if (DPPMWare.IsOK(err))
            {
                err = DSF.SetSystemRecipeToHandle(scriptHandle);
            }
            if (DPPMWare.IsOK(err))
            {
                err = AddImage(selectImageList);
            }

            return err;
        }

        /// <summary>
        /// 強化(偽NR)スクリプトのインスタンスを生成します。
        /// </summary>
        /// <param name="scriptPath">スクリプトファイルパス</param>
        /// <returns>エラーコード</returns>
        private uint Create(string scriptPath)
        {
            // Opens the saved file read-only as an existing file and deserializes it into a new
            // handle made with no thumbnail process. The stream is released in the finally block
            // whether or not loading worked, and any failure disposes this object.
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;
            IntPtr handle = IntPtr.Zero;
            try
            {
                // 生成処理
                err = DPPMWare.DppMWCreateExtensionDLToolScript(IntPtr.Zero, out scriptHandle);
                if (DPPMWare.IsOK(err))
                {
                    // シリアライズされたファイルを開く
                    err = DPPMWare.DppMWCreateFileStream(scriptPath, DPPMWare.DppFileCreateDisposition.OpenExisting,
                            DPPMWare.DppAccess.Read, out handle);
                }
                if (DPPMWare.IsOK(err))
                {
                    err = DPPMWare.DppMWDeserialize(handle, scriptHandle);
                }
            }
            finally
            {
                DPPMWare.DppMWRelease(handle);
                //エラー時はリリースする
                if (DPPMWare.IsError(err))
                {
                    this.Dispose();
                }
            }

            return err;
        }

        /// <summary>
        /// 処理対象ファイルをスクリプト要素に追加します
        /// </summary>
        /// <param name="images">入力画像リスト</param>
        /// <returns>エラーメッセージ</returns>
        private unsafe uint AddImage(DSFImage[] images)
        {
            // err starts as E_UNEXPECTED and is overwritten only by images that pass the filter,
            // so an empty array, or one holding only skipped images, returns that code.
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;

            if (IntPtr.Zero != scriptHandle)
            {
                System.Array.ForEach(images, f =>
                    {
                        // Unsupported or invalid images are passed over without a message and
                        // leave err unchanged.
                        if (f.IsSupportedFile && !f.IsInvalidImage)
                        {
                            DSFRecipe recipe = null;
                            // The image's in-memory recipe is preferred; if it cannot be fetched,
                            // a new recipe is created so the file can still be added.
                            err = f.GetMemoryRecipe(out recipe);
                            if (DPPMWare.IsError(err))
                            {
                                err = DSFRecipe.Create(out recipe);
                            }

                            if (DPPMWare.IsOK(err))
                            {
                                // The output name is built beside the source file. For example,
                                // D:\pics\IMG_1.CR3 gives D:\pics\IMG_1_Nn.CRN. If that file
                                // exists, count goes to 2 and the loop tries IMG_1_Nn(2).CRN, then
                                // (3), and so on, so the first numbered name is (2), not (1).
                                string src = f.FullName;
                                string dir = Path.GetDirectoryName(src);
                                string name = Path.GetFileNameWithoutExtension(src);
                                string ext = ".CRN";
                                string dst = dir + @"\" + name + "_Nn" + ext;
                                int count = 1;
                                while (File.Exists(dst))
                                {
                                    count++;
                                    dst = dir + @"\" + name + "_Nn" + "(" + count + ")" + ext;
                                }

                                // Each image's result replaces err, so a failed add is not
                                // reported if a later image succeeds; the returned code is that of
                                // the last image processed.
                                err = DPPMWare.DppMWAddFileToExtensionDLToolScript(scriptHandle, f.FullName, dst, recipe.RecipeHandle);
                            }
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

        /// <summary>
        /// 指定したインデックスの入力画像ファイルパスを取得します。
        /// </summary>
        /// <param name="index">入力画像のインデックス</param>
        /// <param name="filepath">入力画像のファイルパス</param>
        /// <returns>エラーコード</returns>
        public uint GetInputFileName(int index, out string filepath)
        {
            // filepath is set to empty before the handle check so the out value is defined on
            // every path; index goes to the native call as given, with no range check here.
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;
            filepath = string.Empty;
            if (scriptHandle != IntPtr.Zero)
            {
                err = DPPMWare.DppMWGetInputFileNameDLTool(scriptHandle, index, out filepath);
            }
            else
            {
                err = DPPMWare.DPP_CORE_D_RELEASED_OBJECT;
            }
            return err;
        }

        /// <summary>
        /// 処理対象ファイルの数を返します
        /// </summary>
        /// <param name="filecount">ファイル数</param>
        /// <returns>エラーコード</returns>
        public uint GetSelectFileCount(out int filecount)
        {
            // err starts as DPP_CORE_S_OK here, and filecount stays 0 whenever the handle is zero.
            uint err = DPPMWare.DPP_CORE_S_OK;
            filecount = 0;
            if (scriptHandle != IntPtr.Zero)
            {
                err = DPPMWare.DppMWGetSelectFileCountDLTool(scriptHandle, out filecount);
            }
            else
            {
                err = DPPMWare.DPP_CORE_D_RELEASED_OBJECT;
            }
            return err;
        }

        /// <summary>
        /// プロパティIDを生成します。
        /// </summary>
        /// <typeparam name="T">設定データの型</typeparam>
        /// <param name="inPropertyID">プロパティID</param>
        /// <param name="inPropertyData">プロパティデータ</param>
        /// <returns>エラーコード</returns>
        public uint SetPropertyData<T>(uint inPropertyID, T inPropertyData)
        {
            // Both zero arguments are fixed for every property access in this class; only the
            // property ID and the value vary.
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_CORE_D_RELEASED_OBJECT;
            }

            return DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, inPropertyID, 0, inPropertyData);
        }

        /// <summary>
        /// プロパティIDからプロパティデータを取得します。
        /// </summary>
        /// <typeparam name="T">取得データの型</typeparam>
        /// <param name="inPropertyID">プロパティID</param>
        /// <param name="outPropertyData">プロパティデータ</param>
        /// <returns>エラーコード</returns>
        public uint GetPropertyData<T>(uint inPropertyID, out T outPropertyData)
        {
            // default(T) is assigned before the handle check so callers get a defined value even
            // when the released-object code is returned.
            outPropertyData = default(T);
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_CORE_D_RELEASED_OBJECT;
            }

            return DPPMWare.DppMWGetPropertyDataWithID(scriptHandle, 0, inPropertyID, 0, out outPropertyData);
        }

        /// <summary>
        /// プロパティIDを生成します。
        /// </summary>
        /// <param name="inPropertyID">プロパティID</param>
        /// <param name="inPropertyData">パス</param>
        /// <returns>エラーコード</returns>
        public uint SetPropertyStringData(uint inPropertyID, [MarshalAs(UnmanagedType.LPWStr)] string inPropertyData)
        {
            // The string goes through the same native set call as SetPropertyData, guarded by the
            // same zero-handle check.
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_CORE_D_RELEASED_OBJECT;
            }

            return DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, inPropertyID, 0, inPropertyData);
        }

        /// <summary>
        /// プロパティIDを生成します。
        /// </summary>
        /// <param name="inPropertyID">プロパティID</param>
        /// <param name="path">パス</param>
        /// <returns>エラーコード</returns>
        public uint GetPropertyStringData(uint inPropertyID, out string path)
        {
            // Strings are read with the dedicated string getter, not GetPropertyData<T>; path
            // stays empty when the handle is zero.
            path = string.Empty;
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_CORE_D_RELEASED_OBJECT;
            }

            return DPPMWare.DppMWGetPropertyStringDataWithID(scriptHandle, 0, inPropertyID, 0, out path);
        }

        /// <summary>
        /// 保存したスクリプトファイルをDLツールプロセスで実行します。処理した画像はNotifyListViewProgressで通知します。
        /// </summary>
        /// <param name="scriptPath">スクリプトファイルパス</param>
        /// <returns>エラーコード</returns>
        public uint Execute(string scriptPath)
        {
            // Execute does not use this object's handle. It starts a tool process from the file at
            // scriptPath, so the script must be saved there first. The process handle is released
            // after execution whether that succeeded or not; if the process could not be created,
            // there is nothing to release.
            IntPtr processHandle;
            uint err = DPPMWare.DppMWCreateExtensionDLToolProcess(scriptPath, null, IntPtr.Zero, out processHandle);
            if (DPPMWare.IsOK(err))
            {
                err = DPPMWare.DppMWExecuteExtensionDLToolListView(processHandle, ListViewHandler);
                DPPMWare.DppMWRelease(processHandle);
            }
            return err;
        }

        /// <summary>
        /// DMSGに通知するコールバック
        /// </summary>
        /// <param name="inSrcFilepath">inSrcFilepath</param>
        /// <param name="inDstFilepath">inDstFilepath</param>
        /// <returns>エラーコード</returns>
        private uint ListViewCallback([MarshalAs(UnmanagedType.LPWStr)] string inSrcFilepath, [MarshalAs(UnmanagedType.LPWStr)] string inDstFilepath)
        {
            //イベント発行
            NotifyListViewProgress(inSrcFilepath, inDstFilepath);
            // Always reports success back to the native layer, whatever the event handlers do; an
            // exception thrown by a handler is not caught here.
            return DPPMWare.DPP_CORE_S_OK;
        }
    }

}
