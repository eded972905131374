/*
 * Builds a native HDR composite script from selected images, or by deserializing a saved script
 * file. Unlike the other composite scripts here, creation takes no thumbnail process handle. Both
 * public Create overloads publish the new object through the out parameter first and return the
 * private Create's code, so the caller gets an instance even when the code signals failure. The
 * file-based path also disposes the object on error.
 */
using System;
using Selnevel.Dpp.Dsf.Image;

namespace Selnevel.Dpp.Dsf.Composite
{
    /// <summary>
    /// HDR Composite
    /// </summary>
    public class DSFHDRCompositeScript : DSFCompositeScript
    {
        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="selectImageList">画像リスト</param>
        /// <param name="script">スクリプトクラス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(DSFImage[] selectImageList, out DSFHDRCompositeScript script)
        {
            script = new DSFHDRCompositeScript();
            return script.Create(selectImageList);
        }

        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="scriptPath">スクリプトファイルパス</param>
        /// <param name="script">スクリプトクラス</param>
        /// <returns>エラーコード</returns>
        public static uint Create(string scriptPath, out DSFHDRCompositeScript script)
        {
            script = new DSFHDRCompositeScript();
            return script.Create(scriptPath);
        }

        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="selectImageList">画像リスト</param>
        /// <returns>エラーコード</returns>
        unsafe private uint Create(DSFImage[] selectImageList)
        {
            // Handle creation and the system recipe are each checked, and a failure is returned at
            // once. The returned err is the system recipe's result; AddImage's code is not folded
            // in, so success here says nothing about how many images were registered.
            uint err = DPPMWare.DPP_CORE_S_OK;

            // 生成処理
            err = DPPMWare.DppMWCreateHDRCompositeScript(out scriptHandle);

            if (DPPMWare.IsError(err))
            {
                return err;
            }
            // スクリプトのシステムレシピを設定する
            err = DSF.SetSystemRecipeToHandle(scriptHandle);
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            AddImage(selectImageList);

            return err;
        }

        /// <summary>
        /// スクリプトを生成します。
        /// </summary>
        /// <param name="scriptPath">アイテムファイルパス</param>
        /// <returns>エラーコード</returns>
        unsafe private uint Create(string scriptPath)
        {
            // Each step returns early on error; the finally block still runs, releasing the opened
            // stream and disposing the object because err holds the failing code. Reaching the end
            // means all three steps succeeded.
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;
            IntPtr handle = IntPtr.Zero;

            try
            {
                // 生成処理
                err = DPPMWare.DppMWCreateHDRCompositeScript(out scriptHandle);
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
                    DPPMWare.DppMWRelease(handle);
                    handle = IntPtr.Zero;
                }

                //エラー時はリリースする
                if (DPPMWare.IsError(err))
                {
                    Dispose();
                }
            }

            return DPPMWare.DPP_CORE_S_OK;
        }

        /// <summary>
        /// 入力画像から、現像処理要素をスクリプトに追加します
        /// </summary>
        /// <param name="images">画像リスト</param>
        /// <returns>エラーコード</returns>
        unsafe private uint AddImage(DSFImage[] images)
        {
            uint err = DPPMWare.DPP_CORE_E_UNEXPECTED;

            // Checked up front, so a zero handle returns before any image is touched.
            if (IntPtr.Zero == scriptHandle)
            {
                return DPPMWare.DPP_CORE_D_RELEASED_OBJECT;
            }

            System.Array.ForEach(images, f =>
            {
                DSFRecipe recipe = null;
                // The memory recipe comes first, with a new recipe as the fallback; if even that
                // fails, the lambda returns and this image is not added.
                err = f.GetMemoryRecipe(out recipe);
                if (DPPMWare.IsError(err))
                {
                    err = DSFRecipe.Create(out recipe);
                    if (DPPMWare.IsError(err))
                    {
                        return;
                    }
                }

                // Each image's result replaces err, so the final value reflects only the last
                // image; an empty array leaves E_UNEXPECTED.
                err = DPPMWare.DppMWAddFileToHDRCompositeScript(scriptHandle, f.FullName, recipe.RecipeHandle);

                DPPMWare.IsError(err);

                return;
            });

            return err;
        }
    }
}
