/*
 * Wraps the exported functions of a native DppHDRView.dll, found next to the executing assembly,
 * behind a lazily created singleton whose static methods forward each call to a delegate resolved
 * by export name. Each native wrapper follows one pattern: assert that it runs on the thread that
 * first read Instance, return 7 when the instance is missing or disposed or the export was not
 * found, otherwise call the native function, then log any non-zero result. Create and release
 * wrappers keep static counts of live factories, controllers, brushes, text formats and bitmaps,
 * and Dispose asserts that these counts are back to zero. Two system properties read at load time
 * can do three things: force the HDR-supported answer, replace the flags passed to the native
 * initialize and support calls, and, through their high bits, switch on assertions and trace
 * logging.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Selnevel.Dpp.Common.Win32;
using static Selnevel.Dpp.Dsf.DPPMWare;
using NativeMethods = Selnevel.Dpp.Common.Win32.NativeMethods;

namespace Selnevel.Dpp.Dsf
{
    /// <summary>
    /// HDR表示を行うライブラリを操作する為の機能を提供する。
    /// </summary>
    public class DppHDRView : IDisposable
    {
        /// <summary>
        /// DppHDRViewMetaData構造体。
        /// </summary>
        public struct DppHDRViewMetaData
        {
            /// <summary>該当コンテンツの赤環境色のディスプレイ最大値。</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public ushort[] redPrimary;
            /// <summary>該当コンテンツの緑環境色のディスプレイ最大値。</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public ushort[] greenPrimary;
            /// <summary>該当コンテンツの青環境色のディスプレイ最大値。</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public ushort[] bluePrimary;
            /// <summary>該当コンテンツのホワイトポイント。</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public ushort[] whitePoint;
            /// <summary>該当コンテンツの最大輝度。</summary>
            public UInt32 maxMasteringLuminance;
            /// <summary>該当コンテンツの最小輝度。</summary>
            public UInt32 minMasteringLuminance;
            /// <summary>該当コンテンツの最大コンテンツ光量レベル。</summary>
            public UInt16 maxContentLightLevel;
            /// <summary>該当コンテンツの最大平均光量レベル。</summary>
            public UInt16 maxFrameAverageLightLevel;
        }

        /// <summary>
        /// 文字列の整列方法を定義する。
        /// </summary>
        public enum DppHDRViewTextFormat_TextAlignment
        {
            /// <summary>開始位置で文字列を配置</summary>
            Leading = 0,
            /// <summary>終了位置で文字列を配置</summary>
            Trailing,
            /// <summary>開始位置と終了位置の中央に文字列を配置</summary>
            Center,
            /// <summary>ボックスの境界が位置合わせされるたびに、各段落の末尾から末尾まで両端揃えの位置合わせを行います。</summary>
            Justified
        }

        /// <summary>
        /// パラグラフの整列方法を定義する。
        /// </summary>
        public enum DppHDRViewTextFormat_ParagraphAlignment
        {
            /// <summary>開始位置で文字列を配置。縦書きではtop,横書きではleft。</summary>
            Near = 0,
            /// <summary>終了位置で文字列を配置。縦書きではbottom,横書きではright。</summary>
            Far = 1,
            /// <summary>開始位置と終了位置の中央に文字列を配置</summary>
            Center = 2,
        }

        /// <summary>
        /// 描画関数をサンプルアプリケーションへ通知するコールバック関数の型
        /// </summary>
        /// <param name="inOverlayRender">DppHDRViewOverlayRender_SetCallback API で指定したoverlayRender</param>
        /// <param name="inContext">DppHDRViewOverlayRender_SetCallback API で指定したcontext</param>
        /// <returns></returns>
        public delegate uint DppHDRViewOverlayRenderCallback(IntPtr inOverlayRender, IntPtr inContext);


        /// <summary>
        /// 指定した矩形に文字列を描画
        /// </summary>
        /// <param name="inOverlayRender"></param>
        /// <param name="inText"></param>
        /// <param name="inRect"></param>
        /// <param name="inTextFormat"></param>
        /// <param name="inBrush"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        private delegate UInt32 DppHDRViewOverlayRender_DrawText_Delegate(IntPtr inOverlayRender,
            IntPtr inText, DppRect inRect, IntPtr inTextFormat, IntPtr inBrush);
        /// <summary>
        /// These private delegate types mirror the DLL's exports. getFunctionDelegate turns each
        /// exported address into one of them, so each parameter list and order must match the
        /// native signature exactly, or the call is marshaled with the wrong stack layout.
        /// </summary>
        private delegate uint DppHDRViewController_Release_Delegate(IntPtr inController);
        /// <summary>
        /// The third argument is the flags word. The public wrapper may replace the caller's value
        /// with the flags read from the system property at load time.
        /// </summary>
        private delegate uint DppHDRViewController_Initialize_Delegate(IntPtr inController, IntPtr inHWnd, uint inParam);
        private delegate uint DppHDRViewController_Terminate_Delegate(IntPtr inController);
        private delegate uint DppHDRViewController_Render_Delegate(IntPtr inController);
        private delegate uint DppHDRViewController_NotifyViewMoved_Delegate(IntPtr inController);
        private delegate uint DppHDRViewController_NotifyViewSizeChanged_Delegate(IntPtr inController);
        /// <summary>
        /// The metadata struct is passed by value. Its four primary and white-point arrays are
        /// marshaled inline as two ushorts each because of ByValArray with SizeConst 2, followed by
        /// the two 32-bit luminance fields and the two 16-bit light levels.
        /// </summary>
        private delegate uint DppHDRViewController_SetMetaData_Delegate(IntPtr inController, DppHDRViewMetaData inMetaData);
        private delegate uint DppHDRViewController_SetImageData_Delegate(IntPtr inController, IntPtr inImage,
            DppPoint inImageLocation);
        private delegate uint DppHDRViewController_SetBackgroundColor_Delegate(IntPtr inController,
            DppRGB inBackgroundColor);
        /// <summary>
        /// The out IntPtr receives the overlay-render handle that the DLL creates for this
        /// controller. The draw, callback and overlay resource functions take that handle.
        /// </summary>
        private delegate uint DppHDRViewController_GetOverlayRender_Delegate(IntPtr inController,
            out IntPtr outOverlayRender);
        /// <summary>
        /// The callback parameter is a managed delegate. The interop marshaler converts it into a
        /// native function pointer when this export is invoked.
        /// </summary>
        private delegate uint DppHDRViewOverlayRender_SetCallback_Delegate(IntPtr inOverlayRender,
            DppHDRViewOverlayRenderCallback inCallback, IntPtr inContext);

        /// <summary>
        /// 指定座標を起点に直線を描画
        /// </summary>
        /// <param name="inOverlayRender"></param>
        /// <param name="inPoint1"></param>
        /// <param name="inPoint2"></param>
        /// <param name="inBrush"></param>
        /// <param name="inStrokeWidth"></param>
        /// <param name="inStrokeStyle"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        private delegate UInt32 DppHDRViewOverlayRender_DrawLine_Delegate(IntPtr inOverlayRender,
            DppPoint inPoint1, DppPoint inPoint2, IntPtr inBrush, Single inStrokeWidth, IntPtr inStrokeStyle);
        private delegate UInt32 DppHDRViewOverlayRender_DrawRectangle_Delegate(IntPtr inOverlayRender, DppRect inRect,
            IntPtr inBrush, Single inStrokeWidth, IntPtr inStrokeStyle);
        private delegate UInt32 DppHDRViewOverlayRender_DrawEllipse_Delegate(IntPtr inOverlayRender, DppPoint inPoint,
            Single inRadius, IntPtr inBrush, Single inStrokeWidth, IntPtr inStrokeStyle);
        private delegate UInt32 DppHDRViewOverlayRender_DrawBitmap_Delegate(IntPtr inOverlayRender,
            IntPtr inBitmap, DppRect inRect);
        /// <summary>
        /// The brush, text-format and bitmap release exports each take only the handle that the
        /// matching factory function produced.
        /// </summary>
        private delegate uint DppHDRViewBrush_Release_Delegate(IntPtr inBrush);
        private delegate uint DppHDRViewTextFormat_Release_Delegate(IntPtr inTextFormat);

        /// <summary>
        /// IDWriteTextFormat::SetTextAlignment
        /// </summary>
        /// <param name="inTextFormat"></param>
        /// <param name="inTextAlignment"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        private delegate UInt32 DppHDRViewTextFormat_SetTextAlignment_Delegate(IntPtr inTextFormat,
            DppHDRViewTextFormat_TextAlignment inTextAlignment);

        /// <summary>
        /// IDWriteTextFormat::SetParagraphAlignment
        /// </summary>
        /// <param name="inTextFormat"></param>
        /// <param name="inParagraphAlignment"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        private delegate UInt32 DppHDRViewTextFormat_SetParagraphAlignment_Delegate(IntPtr inTextFormat,
            DppHDRViewTextFormat_ParagraphAlignment inParagraphAlignment);
        private delegate uint DppHDRViewBitmap_Release_Delegate(IntPtr inBitmap);

        /// <summary>
        /// These delegates cover the controller, overlay, brush, text-format and bitmap exports and
        /// are filled by initializeFactory. A field left null because its export is missing makes
        /// its wrapper return 7 instead of throwing.
        /// </summary>
        DppHDRViewController_Release_Delegate controller_Release;
        DppHDRViewController_Initialize_Delegate controller_Initialize;
        DppHDRViewController_Terminate_Delegate controller_Terminate;
        DppHDRViewController_Render_Delegate controller_Render;
        DppHDRViewController_NotifyViewMoved_Delegate controller_NotifyViewMoved;
        DppHDRViewController_NotifyViewSizeChanged_Delegate controller_NotifyViewSizeChanged;
        DppHDRViewController_SetMetaData_Delegate controller_SetMetaData;
        DppHDRViewController_SetImageData_Delegate controller_SetImageData;
        DppHDRViewController_SetBackgroundColor_Delegate controller_SetBackgroundColor;
        DppHDRViewController_GetOverlayRender_Delegate controller_GetOverlayRender;
        DppHDRViewOverlayRender_SetCallback_Delegate overlayRender_SetCallback;
        DppHDRViewOverlayRender_DrawText_Delegate overlayRender_DrawText;
        DppHDRViewOverlayRender_DrawLine_Delegate overlayRender_DrawLine;
        DppHDRViewOverlayRender_DrawRectangle_Delegate overlayRender_DrawRectangle;
        DppHDRViewOverlayRender_DrawEllipse_Delegate overlayRender_DrawEllipse;
        DppHDRViewOverlayRender_DrawBitmap_Delegate overlayRender_DrawBitmap;
        DppHDRViewBrush_Release_Delegate brush_Release;
        DppHDRViewTextFormat_Release_Delegate textFormat_Release;
        DppHDRViewTextFormat_SetTextAlignment_Delegate textFormat_SetTextAlignment;
        DppHDRViewTextFormat_SetParagraphAlignment_Delegate textFormat_SetParagraphAlignment;
        DppHDRViewBitmap_Release_Delegate bitmap_Release;

        /// <summary>
        /// DppHDRViewControllerを解放する。
        /// </summary>
        /// <param name="inController">解放するDppHDRViewController</param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewController_Release(IntPtr inController)
        {
            // Evaluating isMainThread reads Instance. On the first call of the process, this
            // creates the singleton and reads the debug flags before assertForDebug checks
            // isNeedsAssert, so even the very first call is checked.
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                // Instance is read once into a local, so the null check, the disposed check, the
                // export check and the call all use the same object.
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.controller_Release != null))
                {
                    result = instance.controller_Release(inController);
                }
                else
                {
                    // 7 is the shared not-ready code. It is returned when there is no instance,
                    // the singleton was disposed, or the DLL lacked this export.
                    result = 7;
                }
            }

            // Only a successful release lowers the controller count raised by
            // DppHDRViewFactory_CreateController. A native failure or a not-ready 7 leaves the
            // count as it is, so the Dispose check later reports that controller as unreleased.
            if (result == 0)
            {
                numberOfControllers--;
            }
            else
            {
                // Results are logged in lowercase hex, and only when logging was switched on at
                // load. For example, result 7 logs err=7 and result 26 logs err=1a.
                writeLogForDebug($"DSF,DppHDRViewController_Release,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// DppHDRViewControllerインスタンスを初期化する。
        /// </summary>
        /// <param name="inController">初期化するDppHDRViewController</param>
        /// <param name="inHWnd">描画先ウィンドウハンドル</param>
        /// <param name="inParam">DppHDRViewFactory_IsHDRSupported で取得した flags。 flags のビット18が"1"
        /// の場合は ProcessCreateWindowExW を WS_EX_NOREDIRECTIONBITMAP を渡して実行してください。</param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewController_Initialize(IntPtr inController, IntPtr inHWnd, uint inParam = 0)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.controller_Initialize != null))
                {
                    // Once the logging property has been read, its whole value replaces the
                    // caller's inParam. For example, a stored 0x80800009 is passed even when the
                    // caller gave 0. Without a stored value the caller's flags go through
                    // unchanged.
                    uint workParam = inParam;
                    // flagsForLog is stored whenever the property read returned 0, even if its
                    // high bits do not match the debug marker, so any successfully read value
                    // overrides the argument.
                    if (instance.flagsForLog != null)
                    {
                        workParam = (uint)instance.flagsForLog;
                    }
                    result = instance.controller_Initialize(inController, inHWnd, workParam);
                }
                else
                {
                    result = 7;
                }
            }

            // Initialize changes no counter. Only the create and release wrappers touch the static
            // counts that Dispose checks.
            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewController_Initialize,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// DppHDRViewControllerインスタンスを破棄する。
        /// </summary>
        /// <param name="inController">破棄するDppHDRViewController</param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewController_Terminate(IntPtr inController)
        {
            // Terminate leaves numberOfControllers unchanged. Only DppHDRViewController_Release
            // lowers it, so a terminated controller still needs releasing to pass the Dispose
            // check.
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.controller_Terminate != null))
                {
                    result = instance.controller_Terminate(inController);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewController_Terminate,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// 指定した DppHDRViewController の内容を描画する
        /// </summary>
        /// <param name="inController">描画するDppHDRViewController</param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備を完了していない
        /// </returns>
        public static uint DppHDRViewController_Render(IntPtr inController)
        {
            // Render keeps no managed state about whether the controller was initialized or has an
            // image. The DLL's result code is the only feedback, and any non-zero value is just
            // logged and returned.
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.controller_Render != null))
                {
                    result = instance.controller_Render(inController);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewController_Render,err={result:x}");
            }

            return result;
        }

        /// <summary>
        /// ウィンドウの通知関数
        /// </summary>
        /// <param name="inController"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewController_NotifyViewMoved(IntPtr inController)
        {
            // The move notification carries only the controller handle. The DLL works out the new
            // position itself from the window it was given in Initialize.
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.controller_NotifyViewMoved != null))
                {
                    result = instance.controller_NotifyViewMoved(inController);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewController_NotifyViewMoved,err={result:x}");
            }

            return result;
        }

        /// <summary>
        /// ウィンドウサイズ変更通知関数
        /// </summary>
        /// <param name="inController"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewController_NotifyViewSizeChanged(IntPtr inController)
        {
            // The size-change notification likewise carries only the controller handle. Any new
            // window size is obtained by the DLL, not passed from here.
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.controller_NotifyViewSizeChanged != null))
                {
                    result = instance.controller_NotifyViewSizeChanged(inController);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewController_NotifyViewSizeChanged,err={result:x}");
            }

            return result;
        }

        /// <summary>
        /// メタデータの設定関数
        /// </summary>
        /// <param name="inController"></param>
        /// <param name="inMetaData"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewController_SetMetaData(IntPtr inController, DppHDRViewMetaData inMetaData)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.controller_SetMetaData != null))
                {
                    // The struct is copied at the call. Changing the caller's arrays afterwards
                    // does not affect the metadata already handed to the DLL.
                    result = instance.controller_SetMetaData(inController, inMetaData);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewController_SetMetaData,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// 表示する画像データの設定関数
        /// </summary>
        /// <param name="inController"></param>
        /// <param name="inImage"></param>
        /// <param name="inImageLocation"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewController_SetImageData(IntPtr inController,
            IntPtr inImage, DppPoint inImageLocation)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.controller_SetImageData != null))
                {
                    // The image pointer and its location are forwarded as is. This wrapper does
                    // not check inImage for zero, nor does it count images.
                    result = instance.controller_SetImageData(inController, inImage, inImageLocation);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewController_SetImageData,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// 表示している画像の背景色を変更
        /// </summary>
        /// <param name="inController"></param>
        /// <param name="inBackgroundColor"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewController_SetBackgroundColor(IntPtr inController, DppRGB inBackgroundColor)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.controller_SetBackgroundColor != null))
                {
                    // The colour struct is passed by value. The wrapper does not range-check its
                    // components.
                    result = instance.controller_SetBackgroundColor(inController, inBackgroundColor);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewController_SetBackgroundColor,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// DppHDRViewOverlayRenderの取得関数
        /// </summary>
        /// <param name="inController"></param>
        /// <param name="outOverlayRender"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewController_GetOverlayRender(IntPtr inController, out IntPtr outOverlayRender)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.controller_GetOverlayRender != null))
                {
                    // On success the DLL fills outOverlayRender. The overlay draw functions,
                    // SetCallback and the overlay brush and bitmap factories take that handle.
                    result = instance.controller_GetOverlayRender(inController, out outOverlayRender);
                }
                else
                {
                    // C# requires an out parameter to be assigned on every path, so the not-ready
                    // branch hands back IntPtr.Zero.
                    outOverlayRender = IntPtr.Zero;
                    result = 7;
                }
            }

            // Fetching the overlay render changes none of the static counters, so Dispose does not
            // check it.
            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewController_GetOverlayRender,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// 描画関数をサンプルアプリケーションへ通知するコールバック関数の設定
        /// </summary>
        /// <param name="inController"></param>
        /// <param name="inCallback"></param>
        /// <param name="inContext"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewOverlayRender_SetCallback(IntPtr inController,
            DppHDRViewOverlayRenderCallback inCallback, IntPtr inContext)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.overlayRender_SetCallback != null))
                {
                    // inController is forwarded in the overlay-render position of the export.
                    // inCallback is turned by the marshaler into a native function pointer for the
                    // DLL to invoke, together with inContext, when it draws the overlay.
                    result = instance.overlayRender_SetCallback(inController, inCallback, inContext);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewOverlayRender_SetCallback,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// 指定した矩形に文字列を描画
        /// </summary>
        /// <param name="inOverlayRender"></param>
        /// <param name="inText"></param>
        /// <param name="inRect"></param>
        /// <param name="inTextFormat"></param>
        /// <param name="inBrush"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewOverlayRender_DrawText(IntPtr inOverlayRender,
            string inText, DppRect inRect, IntPtr inTextFormat, IntPtr inBrush)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.overlayRender_DrawText != null))
                {
                    // The text is copied into unmanaged memory as NUL-terminated UTF-16 because
                    // the export takes a raw pointer. A null string yields IntPtr.Zero, which is
                    // passed through and then skipped by the free below.
                    IntPtr text = Marshal.StringToHGlobalUni(inText);
                    result = instance.overlayRender_DrawText(inOverlayRender, text, inRect, inTextFormat, inBrush);
                    if (IntPtr.Zero != text)
                    {
                        // The buffer is freed as soon as the export returns, so the text pointer
                        // is valid only for the duration of the DrawText call.
                        Marshal.FreeHGlobal(text);
                    }
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewOverlayRender_DrawText,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// 指定座標を起点に直線を描画
        /// </summary>
        /// <param name="inOverlayRender"></param>
        /// <param name="inPoint1"></param>
        /// <param name="inPoint2"></param>
        /// <param name="inBrush"></param>
        /// <param name="inStrokeWidth"></param>
        /// <param name="inStrokeStyle"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewOverlayRender_DrawLine(IntPtr inOverlayRender, DppPoint inPoint1, DppPoint inPoint2,
            IntPtr inBrush, Single inStrokeWidth, IntPtr inStrokeStyle)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.overlayRender_DrawLine != null))
                {
                    // The brush and stroke-style handles are passed through without a check. A
                    // zero stroke style is simply forwarded to the DLL.
                    result = instance.overlayRender_DrawLine(inOverlayRender, inPoint1, inPoint2, inBrush, inStrokeWidth, inStrokeStyle);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewOverlayRender_DrawLine,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// 指定座標を起点に四角形を描画
        /// </summary>
        /// <param name="inOverlayRender"></param>
        /// <param name="inRect"></param>
        /// <param name="inBrush"></param>
        /// <param name="inStrokeWidth"></param>
        /// <param name="inStrokeStyle"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewOverlayRender_DrawRectangle(IntPtr inOverlayRender,
            DppRect inRect, IntPtr inBrush, Single inStrokeWidth, IntPtr inStrokeStyle)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.overlayRender_DrawRectangle != null))
                {
                    // The rectangle uses the same brush, width and stroke-style arguments as
                    // DrawLine, but with a DppRect in place of two points.
                    result = instance.overlayRender_DrawRectangle(inOverlayRender, inRect, inBrush, inStrokeWidth, inStrokeStyle);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewOverlayRender_DrawRectangle,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// 指定座標を起点に楕円を描画する
        /// </summary>
        /// <param name="inOverlayRender"></param>
        /// <param name="inPoint"></param>
        /// <param name="inRadius"></param>
        /// <param name="inBrush"></param>
        /// <param name="inStrokeWidth"></param>
        /// <param name="inStrokeStyle"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewOverlayRender_DrawEllipse(IntPtr inOverlayRender,
            DppPoint inPoint, Single inRadius, IntPtr inBrush, Single inStrokeWidth, IntPtr inStrokeStyle)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.overlayRender_DrawEllipse != null))
                {
                    // The ellipse takes one centre point and a single radius, so through this
                    // wrapper it is drawn with equal radii.
                    result = instance.overlayRender_DrawEllipse(inOverlayRender, inPoint, inRadius, inBrush, inStrokeWidth, inStrokeStyle);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewOverlayRender_DrawEllipse,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// 指定した位置に画像を描画
        /// </summary>
        /// <param name="inOverlayRender"></param>
        /// <param name="inBitmap"></param>
        /// <param name="inRect"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewOverlayRender_DrawBitmap(IntPtr inOverlayRender, IntPtr inBitmap, DppRect inRect)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.overlayRender_DrawBitmap != null))
                {
                    // The bitmap handle comes from one of the two bitmap factory functions. The
                    // wrapper neither checks it nor changes numberOfBitmaps, because drawing does
                    // not transfer ownership.
                    result = instance.overlayRender_DrawBitmap(inOverlayRender, inBitmap, inRect);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewOverlayRender_DrawBitmap,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// DppHDRViewBrushを解放する
        /// </summary>
        /// <param name="inBrush"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備していない
        /// </returns>
        public static uint DppHDRViewBrush_Release(IntPtr inBrush)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.brush_Release != null))
                {
                    result = instance.brush_Release(inBrush);
                }
                else
                {
                    result = 7;
                }
            }

            // The brush count pairs with DppHDRViewFactory_CreateSolidColorBrushForOverlayRender.
            // For example, two brushes created and one released leaves 1, which triggers the brush
            // assertion in Dispose.
            if (result == 0)
            {
                numberOfBrushes--;
            }
            else
            {
                writeLogForDebug($"DSF,DppHDRViewBrush_Release,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// DppHDRViewTextFormat を解放
        /// </summary>
        /// <param name="inTextFormat"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewTextFormat_Release(IntPtr inTextFormat)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.textFormat_Release != null))
                {
                    result = instance.textFormat_Release(inTextFormat);
                }
                else
                {
                    result = 7;
                }
            }

            // The text-format count pairs with DppHDRViewFactory_CreateTextFormat, and only a zero
            // result lowers it.
            if (result == 0)
            {
                numberOfTextFormats--;
            }
            else
            {
                writeLogForDebug($"DSF,DppHDRViewTextFormat_Release,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// IDWriteTextFormat::SetTextAlignment
        /// </summary>
        /// <param name="inTextFormat"></param>
        /// <param name="inTextAlignment"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewTextFormat_SetTextAlignment(IntPtr inTextFormat,
            DppHDRViewTextFormat_TextAlignment inTextAlignment)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.textFormat_SetTextAlignment != null))
                {
                    // The enum is marshaled as its underlying int value: Leading 0, Trailing 1,
                    // Center 2 and Justified 3.
                    result = instance.textFormat_SetTextAlignment(inTextFormat, inTextAlignment);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewTextFormat_SetTextAlignment,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// IDWriteTextFormat::SetParagraphAlignment
        /// </summary>
        /// <param name="inTextFormat"></param>
        /// <param name="inParagraphAlignment"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewTextFormat_SetParagraphAlignment(IntPtr inTextFormat,
            DppHDRViewTextFormat_ParagraphAlignment inParagraphAlignment)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.textFormat_SetParagraphAlignment != null))
                {
                    // The paragraph alignment is passed as an int: Near 0, Far 1 and Center 2.
                    result = instance.textFormat_SetParagraphAlignment(inTextFormat, inParagraphAlignment);
                }
                else
                {
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewTextFormat_SetParagraphtAlignment,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// DppHDRViewBitmap を解放
        /// </summary>
        /// <param name="inBitmap"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewBitmap_Release(IntPtr inBitmap)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.bitmap_Release != null))
                {
                    result = instance.bitmap_Release(inBitmap);
                }
                else
                {
                    result = 7;
                }
            }

            // Both bitmap factories, from a file and from an HBITMAP, raise this same counter, so
            // either kind of bitmap is balanced by this release.
            if (result == 0)
            {
                numberOfBitmaps--;
            }
            else
            {
                writeLogForDebug($"DSF,DppHDRViewBitmap_Release,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// Gets the controller, overlay render, brush, text format and bitmap functions from the dll.
        /// </summary>
        private void initializeFactory()
        {
            // Each export is looked up by its exact name. A missing name leaves its field null,
            // and the matching wrapper then reports 7 at call time instead of the load failing as
            // a whole.
            controller_Release =
                getFunctionDelegate<DppHDRViewController_Release_Delegate>("DppHDRViewController_Release");
            controller_Initialize =
                getFunctionDelegate<DppHDRViewController_Initialize_Delegate>("DppHDRViewController_Initialize");
            controller_Terminate =
                getFunctionDelegate<DppHDRViewController_Terminate_Delegate>("DppHDRViewController_Terminate");
            controller_Render =
                getFunctionDelegate<DppHDRViewController_Render_Delegate>("DppHDRViewController_Render");
            controller_NotifyViewMoved =
                getFunctionDelegate<DppHDRViewController_NotifyViewMoved_Delegate>("DppHDRViewController_NotifyViewMoved");
            controller_NotifyViewSizeChanged =
                getFunctionDelegate<DppHDRViewController_NotifyViewSizeChanged_Delegate>("DppHDRViewController_NotifyViewSizeChanged");
            controller_SetMetaData =
                getFunctionDelegate<DppHDRViewController_SetMetaData_Delegate>("DppHDRViewController_SetMetaData");
            controller_SetImageData =
                getFunctionDelegate<DppHDRViewController_SetImageData_Delegate>("DppHDRViewController_SetImageData");
            controller_SetBackgroundColor =
                getFunctionDelegate<DppHDRViewController_SetBackgroundColor_Delegate>("DppHDRViewController_SetBackgroundColor");
            controller_GetOverlayRender =
                getFunctionDelegate<DppHDRViewController_GetOverlayRender_Delegate>("DppHDRViewController_GetOverlayRender");
            overlayRender_SetCallback =
                getFunctionDelegate<DppHDRViewOverlayRender_SetCallback_Delegate>("DppHDRViewOverlayRender_SetCallback");
            overlayRender_DrawText =
                getFunctionDelegate<DppHDRViewOverlayRender_DrawText_Delegate>("DppHDRViewOverlayRender_DrawText");
            overlayRender_DrawLine =
                getFunctionDelegate<DppHDRViewOverlayRender_DrawLine_Delegate>("DppHDRViewOverlayRender_DrawLine");
            overlayRender_DrawRectangle =
                getFunctionDelegate<DppHDRViewOverlayRender_DrawRectangle_Delegate>("DppHDRViewOverlayRender_DrawRectangle");
            overlayRender_DrawEllipse =
                getFunctionDelegate<DppHDRViewOverlayRender_DrawEllipse_Delegate>("DppHDRViewOverlayRender_DrawEllipse");
            overlayRender_DrawBitmap =
                getFunctionDelegate<DppHDRViewOverlayRender_DrawBitmap_Delegate>("DppHDRViewOverlayRender_DrawBitmap");
            brush_Release =
                getFunctionDelegate<DppHDRViewBrush_Release_Delegate>("DppHDRViewBrush_Release");
            textFormat_Release =
                getFunctionDelegate<DppHDRViewTextFormat_Release_Delegate>("DppHDRViewTextFormat_Release");
            textFormat_SetTextAlignment =
                getFunctionDelegate<DppHDRViewTextFormat_SetTextAlignment_Delegate>("DppHDRViewTextFormat_SetTextAlignment");
            textFormat_SetParagraphAlignment =
                getFunctionDelegate<DppHDRViewTextFormat_SetParagraphAlignment_Delegate>("DppHDRViewTextFormat_SetParagraphAlignment");
            bitmap_Release =
                getFunctionDelegate<DppHDRViewBitmap_Release_Delegate>("DppHDRViewBitmap_Release");
        }


        /// <summary>
        /// This method is called from Dispose just before FreeLibrary and has an empty body. The
        /// resolved delegates stay assigned, and only the disposed flag keeps the wrappers from
        /// calling them afterwards.
        /// </summary>
        private void terminateFactory()
        {
        }


        /// <summary>
        /// Gets whether the caller runs on the thread that created the instance.
        /// </summary>
        private static bool isMainThread
        {
            // The check compares the current managed thread ID with the one recorded when Instance
            // first created the singleton. Reading Instance here can itself create it, in which
            // case the current thread becomes the recorded one and the check passes.
            get
            {
                bool isMatch = false;
                {
                    var instance = Instance;
                    if (instance != null)
                    {
                        // Any thread other than the recorded one yields false. When asserts are
                        // enabled, this makes every wrapper's assertForDebug fire with the
                        // worker-thread message.
                        isMatch = (Thread.CurrentThread.ManagedThreadId == instance.mainTreadID);
                    }
                }
                return isMatch;
            }
        }


        /// <summary>
        /// The property is true only when the DLL file was found, LoadLibrary returned a handle,
        /// and the singleton is not disposed. It does not guarantee that every export resolved, so
        /// individual wrappers can still return 7.
        /// </summary>
        public static bool CanUse
        {
            get
            {
                bool result = false;
                // Here the instance is read before the assert, unlike the wrappers. Either way the
                // singleton exists before the assert flag is checked.
                var instance = Instance;
                assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
                if ((instance != null) &&
                    (!instance.disposed))
                {
                    result = instance.canUse;
                }
                return result;
            }
        }


        /// <summary>
        /// The singleton is created on first access and never replaced. After Dispose the same
        /// disposed object keeps being returned, so for the rest of the process every wrapper
        /// answers 7 and CanUse is false.
        /// </summary>
        public static DppHDRView Instance
        {
            get
            {
                // The null check and the assignment are not synchronized; the singleton is only
                // meant to be created on one thread, which then becomes the owner thread.
                if (instance == null)
                {
                    instance = new DppHDRView();
                    if (instance != null)
                    {
                        // The thread that first reads Instance becomes the only thread that
                        // isMainThread accepts for all later calls.
                        instance.mainTreadID = Thread.CurrentThread.ManagedThreadId;
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// This is the module handle from LoadLibrary. It stays zero when the DLL file is absent or
        /// fails to load, and is reset to zero after FreeLibrary.
        /// </summary>
        IntPtr handle = IntPtr.Zero;

        /// <summary>
        /// Initialize a new instance of the DppHDRView class.
        /// </summary>
        private DppHDRView()
        {
            {
                // The DLL is looked for only in the directory of the assembly that contains this
                // class. When the file is missing, LoadLibrary is not attempted, handle stays
                // zero, and every export stays unresolved.
                var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DppHDRView.dll");
                if (File.Exists(path))
                {
                    handle = NativeMethods.LoadLibrary(path);
                }
            }

            if (IntPtr.Zero != handle)
            {
                // canUse is set as soon as the module loads, before any property or export lookup,
                // so it stays true even if some exports are missing.
                canUse = true;
                bool isHDRForced = false;
                // When the IsHDRForced property reads successfully, its value is kept, and
                // DppHDRViewFactory_IsHDRSupported then returns it instead of asking the DLL. If
                // the read fails, the field stays null and no override applies.
                uint result = DPPMWare.DppMWGetSystemPropertyData<bool>(DPPMWare.DppSystemPropertyID.IsHDRForced, out isHDRForced);
                if (result == 0)
                {
                    this.isHDRForced = isHDRForced;
                }
                uint workFlagsForLog = 0;
                // The same flags word serves two roles: it becomes the flags override for
                // Initialize and IsHDRSupported, and it supplies the debug switches decoded just
                // below.
                result = DPPMWare.DppMWGetSystemPropertyData<uint>(
                    DPPMWare.DppSystemPropertyID.Process_Standard_IO_Log_HDR, out workFlagsForLog);
                if (result == 0)
                {
                    flagsForLog = workFlagsForLog;
                    // The debug switches take effect only when the top 16 bits equal 0x8080. For
                    // example, 0x80800009 shifts to 0x8080, then bit 0x08 turns on assertions and
                    // bit 0x01 turns on logging. A value of 0x00000009 is still stored as the
                    // flags override but enables neither switch.
                    if (0x8080u == (workFlagsForLog >> 16))
                    {
                        isNeedsAssert = (workFlagsForLog & 0x08) != 0;
                        isNeedsWriteLog = (workFlagsForLog & 0x01) != 0;
                    }
                }
                // initializeController resolves the factory exports, and initializeFactory
                // resolves the controller, overlay, brush, text-format and bitmap exports. Both
                // run only when the module is loaded, because GetProcAddress needs its handle.
                initializeController();
                initializeFactory();
            }
        }


        /// <summary>
        /// Finalizes an instance of the DppHDRView class.
        /// </summary>
        ~DppHDRView()
        {
            // The finalizer runs only when Dispose never suppressed finalization, so this
            // assertion flags a singleton that was never disposed explicitly. Dispose(false) then
            // marks it disposed but leaves the library loaded, because only the disposing path
            // frees it.
            assertForDebug(disposed, "DSF,DppHDRView,DisposeSingleton is NOT called.");
            this.Dispose(false);
        }


        /// <summary>
        /// Release all resources used by the Process singleton.
        /// </summary>
        public static void DisposeSingleton()
        {
            // The assertion enforces the same owner-thread rule as the wrappers, since disposing
            // frees the module that those wrappers call into.
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            // Reading Instance creates and loads the singleton if none exists yet, and it is then
            // disposed at once.
            var instance = Instance;
            if (instance != null)
            {
                instance.Dispose();
            }
        }


        /// <summary>
        /// Releases all resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Finalization is suppressed only after Dispose(true) has returned, so the finalizer's
            // assertion never fires for an explicitly disposed singleton.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Releases all resources.
        /// </summary>
        /// <param name="disposing">
        /// If true, it specifies that managed resources should be freed.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Each leak check compares a static count of successful creates minus successful
            // releases with zero. These checks run on every Dispose call, including repeated calls
            // and the finalizer path, and they take effect only when asserts are enabled.
            assertForDebug(numberOfFactories == 0, "DSF,DppHDRView,DppHDRViewFactory is NOT released.");
            assertForDebug(numberOfControllers  == 0, "DSF,DppHDRView,DppHDRViewController is NOT released.");
            assertForDebug(numberOfBrushes  == 0, "DSF,DppHDRView,DppHDRViewBrush is NOT released.");
            assertForDebug(numberOfTextFormats  == 0, "DSF,DppHDRView,DppHDRViewTextFormat is NOT released.");
            assertForDebug(numberOfBitmaps == 0, "DSF,DppHDRView,DppHDRViewBitmap is NOT released.");
            // A second Dispose does nothing beyond repeating the leak assertions, because the
            // disposed flag is already set.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Free the managed resources here
                    if (IntPtr.Zero != this.handle)
                    {
                        // The terminate hooks run before FreeLibrary, because afterwards the
                        // resolved delegates point into an unloaded module. The handle is then
                        // zeroed so a later Dispose finds nothing to free.
                        terminateController();
                        terminateFactory();
                        NativeMethods.FreeLibrary(this.handle);
                        this.handle = IntPtr.Zero;
                    }
                }

                // The disposed flag is set even when disposing is false. From then on every
                // wrapper returns 7, whether or not the library was actually unloaded.
                this.disposed = true;
            }
        }


        /// <summary>
        /// Get a function pointer and convert to a delegate.
        /// </summary>
        /// <typeparam name="T">
        /// The delegate type.
        /// </typeparam>
        /// <param name="functionName">
        /// The function name.
        /// </param>
        /// <returns>
        /// The delegate function.
        /// </returns>
        private T getFunctionDelegate<T>(string functionName) where T : class
        {
            // GetProcAddress looks up the export by its exact name in the loaded module and yields
            // zero when no such export exists.
            IntPtr mi = NativeMethods.GetProcAddress(handle, functionName);

            if (IntPtr.Zero != mi)
            {
                // The unmanaged address is wrapped in a delegate of type T. The as cast keeps the
                // generic return typed, with the class constraint allowing null.
                return Marshal.GetDelegateForFunctionPointer(mi, typeof(T)) as T;
            }

            // A null return is the signal that every wrapper tests before calling, so an absent
            // export never causes an exception at load.
            return null;
        }


        /// <summary>
        /// The dispose flag (True - disposed).
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// The field stays -1 until Instance records the creating thread, and isMainThread compares
        /// against it.
        /// </summary>
        private int mainTreadID = -1;
        /// <summary>
        /// The field is null when the IsHDRForced property could not be read. When it has a value,
        /// that value replaces the DLL's HDR support answer.
        /// </summary>
        private bool? isHDRForced = null;
        /// <summary>
        /// The field is null when the logging property could not be read. When it has a value, that
        /// value replaces inParam in Initialize and IsHDRSupported.
        /// </summary>
        private uint? flagsForLog = null;
        /// <summary>
        /// The two debug switches are static and start false, so assertForDebug and
        /// writeLogForDebug do nothing until the constructor decodes a flags word with the 0x8080
        /// marker.
        /// </summary>
        private static bool isNeedsAssert = false;
        private static bool isNeedsWriteLog = false;
        /// <summary>
        /// These counters are static and shared by every handle of their kind. They rise on
        /// successful creates, fall on successful releases, and are compared with zero in Dispose.
        /// </summary>
        private static int numberOfFactories = 0;
        private static int numberOfControllers = 0;
        private static int numberOfBrushes = 0;
        private static int numberOfTextFormats = 0;
        private static int numberOfBitmaps = 0;
        /// <summary>
        /// The field is true once LoadLibrary succeeded. CanUse reports it only while the singleton
        /// is not disposed.
        /// </summary>
        private bool canUse = false;
        /// <summary>
        /// This is the backing field for Instance. It is assigned once and never cleared, not even
        /// by Dispose.
        /// </summary>
        private static DppHDRView instance = null;

        /// <summary>
        /// These delegates cover the factory exports and are filled by initializeController. Each
        /// is null when its export is missing, and the matching wrapper then returns 7.
        /// </summary>
        DppHDRViewFactory_Create_Delegate factory_Create;
        DppHDRViewFactory_Release_Delegate factory_Release;
        DppHDRViewFactory_CreateController_Delegate factory_CreateController;
        DppHDRViewFactory_CreateTextFormat_Delegate factory_CreateTextFormat;
        DppHDRViewFactory_CreateSolidColorBrushForOverlayRender_Delegate factory_CreateSolidColorBrushForOverlayRender;
        DppHDRViewFactory_CreateBitmapFromFileForOverlayRender_Delegate factory_CreateBitmapFromFileForOverlayRender;
        DppHDRViewFactory_CreateBitmapFromHBitmapForOverlayRender_Delegate factory_CreateBitmapFromHBitmapForOverlayRender;
        DppHDRViewFactory_IsHDRSupported_Delegate factory_IsHDRSupported;


        /// <summary>
        /// IDppHDRViewFactory生成関数
        /// </summary>
        /// <param name="outFactory"></param>
        /// <returns>
        /// 0:成功
        /// 1:不明なエラー
        /// 2:メモリ確保失敗
        /// DppHDRViewFactory_IsHDRSupported によりサポートしていないことが判明した場合は
        /// 本APIを実行してはならないので注意してください
        /// </returns>
        private delegate UInt32 DppHDRViewFactory_Create_Delegate(out IntPtr outFactory);

        /// <summary>
        /// DppHDRViewFactory を解放する。
        /// </summary>
        /// <param name="inFactory"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        private delegate UInt32 DppHDRViewFactory_Release_Delegate(IntPtr inFactory);
        /// <summary>
        /// IDppHDRViewController生成関数
        /// </summary>
        /// <param name="inFactory"></param>
        /// <param name="outController"></param>
        /// <returns>
        /// 0:成功
        /// 1:不明なエラー
        /// 2:メモリ確保に失敗
        /// </returns>
        private delegate UInt32 DppHDRViewFactory_CreateController_Delegate(IntPtr inFactory, out IntPtr outController);

        /// <summary>
        /// テキストフォーマットを作成
        /// </summary>
        /// <param name="inFactory"></param>
        /// <param name="inFontFamilyName"></param>
        /// <param name="inFontSize"></param>
        /// <param name="inLocaleName"></param>
        /// <param name="outTextFormat"></param>
        /// <returns>
        /// 0:成功
        /// 1:不明なエラー発生
        /// 2:メモリ確保に失敗しました
        /// </returns>
        private delegate UInt32 DppHDRViewFactory_CreateTextFormat_Delegate(IntPtr inFactory, IntPtr inFontFamilyName,
            float inFontSize, IntPtr inLocaleName, out IntPtr outTextFormat);


        /// <summary>
        /// 単色ブラシを作成
        /// </summary>
        /// <param name="inFactory"></param>
        /// <param name="inOverlayRender"></param>
        /// <param name="inColor"></param>
        /// <param name="outBrush"></param>
        /// <returns>
        /// 0:成功
        /// 1:不明なエラー発生
        /// 2:メモリ確保に失敗しました
        /// 7:DLLが準備できていない
        /// </returns>
        private delegate uint DppHDRViewFactory_CreateSolidColorBrushForOverlayRender_Delegate(IntPtr inFactory,
            IntPtr inOverlayRender, DppRGB inColor, out IntPtr outBrush);

        /// <summary>
        /// ファイルから ID2D1Bitmap を作成
        /// </summary>
        /// <param name="inFactory"></param>
        /// <param name="inOverlayRender"></param>
        /// <param name="inPath"></param>
        /// <param name="outBitmap"></param>
        private delegate UInt32 DppHDRViewFactory_CreateBitmapFromFileForOverlayRender_Delegate(IntPtr inFactory,
            IntPtr inOverlayRender, IntPtr inPath, out IntPtr outBitmap);

        /// <summary>
        /// 指定された HBITMAP から ID2D1Bitmap を作成
        /// </summary>
        /// <param name="inFactory"></param>
        /// <param name="inOverlayRender"></param>
        /// <param name="inHBitmap"></param>
        /// <param name="outBitmap"></param>
        /// <returns>
        /// 0:成功
        /// 1:不明なエラー発生
        /// HDR非対応モニタの場合
        /// 2:メモリ確保に失敗しました
        /// 7:DLLが準備できていない
        /// </returns>
        private delegate uint DppHDRViewFactory_CreateBitmapFromHBitmapForOverlayRender_Delegate(IntPtr inFactory,
            IntPtr inOverlayRender, IntPtr inHBitmap, out IntPtr outBitmap);

        /// <summary>
        /// HDRがサポートされているかを確認する
        /// </summary>
        /// <param name="inController"></param>
        /// <param name="inHWnd"></param>
        /// <param name="inParam"></param>
        /// <param name="outIsSupported"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        private delegate UInt32 DppHDRViewFactory_IsHDRSupported_Delegate(IntPtr inController, IntPtr inHWnd, uint inParam, out bool outIsSupported);

        /// <summary>
        /// DppHDRViewFactory を生成
        /// </summary>
        /// <param name="outFactory"></param>
        /// <returns>
        /// 0:成功
        /// 1:不明なエラー
        /// 2:メモリ確保失敗
        /// DppHDRViewFactory_IsHDRSupported によりサポートしていないことが判明した場合は
        /// 本APIを実行してはならないので注意してください。
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewFactory_Create(out IntPtr outFactory)
        {
            // The owner-thread assertion applies here too, because the factory handle created
            // below is the root from which controllers, text formats, brushes and bitmaps are
            // made.
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.factory_Create != null))
                {
                    // On success the DLL writes the new factory handle into outFactory. The later
                    // create functions take that handle as inFactory.
                    result = instance.factory_Create(out outFactory);
                }
                else
                {
                    outFactory = IntPtr.Zero;
                    result = 7;
                }
            }

            // A zero result raises numberOfFactories. DppHDRViewFactory_Release lowers it again,
            // and Dispose asserts it is back to 0.
            if (result == 0)
            {
                numberOfFactories++;
            }
            else
            {
                writeLogForDebug($"DSF,DppHDRViewFactory_Create,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// DppHDRViewFactory を解放する。
        /// </summary>
        /// <param name="inFactory"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewFactory_Release(IntPtr inFactory)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.factory_Release != null))
                {
                    // The factory handle is passed to the DLL unchecked. A zero or already
                    // released handle is left for the DLL to report.
                    result = instance.factory_Release(inFactory);
                }
                else
                {
                    result = 7;
                }
            }

            if (result == 0)
            {
                numberOfFactories--;
            }
            else
            {
                writeLogForDebug($"DSF,DppHDRViewFactory_Release,err={result:x}");
            }

            return result;
        }

        /// <summary>
        /// DppHDRViewController生成関数
        /// </summary>
        /// <param name="inFactory"></param>
        /// <param name="outController"></param>
        /// <returns>
        /// 0:成功
        /// 1:不明なエラー
        /// 2:メモリ確保に失敗
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewFactory_CreateController(IntPtr inFactory, out IntPtr outController)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.factory_CreateController != null))
                {
                    // On success the DLL writes the controller handle. That handle feeds
                    // Initialize, Render, the setters and GetOverlayRender, and is finally
                    // released with DppHDRViewController_Release.
                    result = instance.factory_CreateController(inFactory, out outController);
                }
                else
                {
                    outController = IntPtr.Zero;
                    result = 7;
                }
            }

            if (result == 0)
            {
                numberOfControllers++;
            }
            else
            {
                writeLogForDebug($"DSF,DppHDRViewFactory_CreateController,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// テキストフォーマットを作成
        /// </summary>
        /// <param name="inFactory"></param>
        /// <param name="inFontFamilyName"></param>
        /// <param name="inFontSize"></param>
        /// <param name="inLocaleName"></param>
        /// <param name="outTextFormat"></param>
        /// <returns>
        /// 0:成功
        /// 1:不明なエラー発生
        /// 2:メモリ確保に失敗しました
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewFactory_CreateTextFormat(IntPtr inFactory, string inFontFamilyName,
            float inFontSize, string inLocaleName, out IntPtr outTextFormat)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.factory_CreateTextFormat != null))
                {
                    // Both strings are marshaled to separate unmanaged UTF-16 buffers for the
                    // call. Each is freed on its own afterwards, and a null string yields
                    // IntPtr.Zero, which is passed through and never freed.
                    IntPtr fontFamilyName = Marshal.StringToHGlobalUni(inFontFamilyName);
                    IntPtr localeName = Marshal.StringToHGlobalUni(inLocaleName);
                    result = instance.factory_CreateTextFormat(inFactory,
                        fontFamilyName, inFontSize, localeName, out outTextFormat);
                    if (IntPtr.Zero != fontFamilyName)
                    {
                        Marshal.FreeHGlobal(fontFamilyName);
                    }
                    if (IntPtr.Zero != localeName)
                    {
                        Marshal.FreeHGlobal(localeName);
                    }
                }
                else
                {
                    outTextFormat = IntPtr.Zero;
                    result = 7;
                }
            }

            if (result == 0)
            {
                // The text-format count rises only when the DLL reports success, so a failed
                // creation does not need a matching release.
                numberOfTextFormats++;
            }
            else
            {
                writeLogForDebug($"DSF,DppHDRViewFactory_CreateTextFormat,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// 単色ブラシを作成
        /// </summary>
        /// <param name="inFactory"></param>
        /// <param name="inOverlayRender"></param>
        /// <param name="inColor"></param>
        /// <param name="outBrush"></param>
        /// <returns>
        /// 0:成功
        /// 1:不明なエラー発生
        /// 2:メモリ確保に失敗しました
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewFactory_CreateSolidColorBrushForOverlayRender(IntPtr inFactory,
            IntPtr inOverlayRender, DppRGB inColor, out IntPtr outBrush)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.factory_CreateSolidColorBrushForOverlayRender != null))
                {
                    // The brush is created against a specific overlay render, so that overlay
                    // handle must come from GetOverlayRender on a live controller.
                    result = instance.factory_CreateSolidColorBrushForOverlayRender(inFactory, inOverlayRender, inColor, out outBrush);
                }
                else
                {
                    outBrush = IntPtr.Zero;
                    result = 7;
                }
            }

            if (result == 0)
            {
                numberOfBrushes++;
            }
            else
            {
                writeLogForDebug($"DSF,DppHDRViewFactory_CreateSolidColorBrushForOverlayRender,err={result:x}");
            }

            return result;
        }

        /// <summary>
        /// ファイルから ID2D1Bitmap を作成
        /// </summary>
        /// <param name="inFactory"></param>
        /// <param name="inOverlayRender"></param>
        /// <param name="inPath"></param>
        /// <param name="outBitmap"></param>
        /// <returns>
        /// 0:成功
        /// 1:不明なエラー発生
        /// 上記以外のエラーコード : 対応フォーマット外で ID2D1Bitmap が作成できない
        /// 2:メモリ確保に失敗しました
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewFactory_CreateBitmapFromFileForOverlayRender(IntPtr inFactory,
            IntPtr inOverlayRender, string inPath, out IntPtr outBitmap)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.factory_CreateBitmapFromFileForOverlayRender != null))
                {
                    // The path is marshaled as NUL-terminated UTF-16 and freed right after the
                    // call. A non-zero result, including a code for an unsupported image format,
                    // leaves the bitmap count unchanged.
                    IntPtr path = Marshal.StringToHGlobalUni(inPath);
                    result = instance.factory_CreateBitmapFromFileForOverlayRender(inFactory, inOverlayRender, path, out outBitmap);
                    if (IntPtr.Zero != path)
                    {
                        Marshal.FreeHGlobal(path);
                    }
                }
                else
                {
                    outBitmap = IntPtr.Zero;
                    result = 7;
                }
            }

            if (result == 0)
            {
                numberOfBitmaps++;
            }
            else
            {
                writeLogForDebug($"DSF,DppHDRViewFactory_CreateBitmapFromFileForOverlayRender,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// 指定された HBITMAP から ID2D1Bitmap を作成
        /// </summary>
        /// <param name="inFactory"></param>
        /// <param name="inOverlayRender"></param>
        /// <param name="inHBitmap"></param>
        /// <param name="outBitmap"></param>
        /// <returns>
        /// 0:成功
        /// 1:不明なエラー発生
        /// HDR非対応モニタの場合
        /// 2:メモリ確保に失敗しました
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewFactory_CreateBitmapFromHBitmapForOverlayRender(IntPtr inFactory,
            IntPtr inOverlayRender, IntPtr inHBitmap, out IntPtr outBitmap)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.factory_CreateBitmapFromHBitmapForOverlayRender != null))
                {
                    // The HBITMAP is passed straight through. This wrapper neither frees nor takes
                    // over the GDI bitmap; it only counts the resulting overlay bitmap when the
                    // result is 0.
                    result = instance.factory_CreateBitmapFromHBitmapForOverlayRender(inFactory, inOverlayRender, inHBitmap, out outBitmap);
                }
                else
                {
                    outBitmap = IntPtr.Zero;
                    result = 7;
                }
            }

            if (result == 0)
            {
                numberOfBitmaps++;
            }
            else
            {
                writeLogForDebug($"DSF,DppHDRViewFactory_CreateBitmapFromHBitmapForOverlayRender,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// HDRがサポートされているかを確認する
        /// </summary>
        /// <param name="inFactory"></param>
        /// <param name="inHWnd"></param>
        /// <param name="inParam"></param>
        /// <param name="outIsSupported"></param>
        /// <returns>
        /// 0:成功
        /// 7:DLLが準備できていない
        /// </returns>
        public static uint DppHDRViewFactory_IsHDRSupported(IntPtr inFactory, IntPtr inHWnd, uint inParam, out bool outIsSupported)
        {
            assertForDebug(isMainThread, "DSF,DppHDRView,Function is called on worker thread.");
            uint result = 0;
            {
                var instance = Instance;
                if ((instance != null) &&
                    (!instance.disposed) &&
                    (instance.factory_IsHDRSupported != null))
                {
                    // If IsHDRForced was read at load, that value is returned with result 0 and
                    // the export is not called. A forced true therefore reports support whatever
                    // the monitor. The export must still have resolved, because the null check
                    // comes first.
                    if (instance.isHDRForced != null)
                    {
                        outIsSupported = (bool)instance.isHDRForced;
                    }
                    else
                    {
                        // This is the same flags override as in Initialize. A stored flags value
                        // replaces inParam; for example, 0x80800009 is passed even when the caller
                        // gave 0.
                        uint workParam = inParam;
                        if (instance.flagsForLog != null)
                        {
                            workParam = (uint)instance.flagsForLog;
                        }
                        result = instance.factory_IsHDRSupported(inFactory, inHWnd, workParam, out outIsSupported);
                    }
                }
                else
                {
                    outIsSupported = false;
                    result = 7;
                }
            }

            if (result != 0)
            {
                writeLogForDebug($"DSF,DppHDRViewFactory_IsHDRSupported,err={result:x}");
            }

            return result;
        }


        /// <summary>
        /// Gets the factory functions from the dll.
        /// </summary>
        private void initializeController()
        {
            // Despite its name, this method resolves only the factory exports. It runs before
            // initializeFactory in the constructor, and any missing export leaves its field null.
            factory_Create = getFunctionDelegate<DppHDRViewFactory_Create_Delegate>("DppHDRViewFactory_Create");
            factory_Release = getFunctionDelegate<DppHDRViewFactory_Release_Delegate>("DppHDRViewFactory_Release");
            factory_CreateController = getFunctionDelegate<DppHDRViewFactory_CreateController_Delegate>("DppHDRViewFactory_CreateController");
            factory_CreateTextFormat = getFunctionDelegate<DppHDRViewFactory_CreateTextFormat_Delegate>("DppHDRViewFactory_CreateTextFormat");
            factory_CreateSolidColorBrushForOverlayRender = getFunctionDelegate<DppHDRViewFactory_CreateSolidColorBrushForOverlayRender_Delegate>("DppHDRViewFactory_CreateSolidColorBrushForOverlayRender");
            factory_CreateBitmapFromFileForOverlayRender = getFunctionDelegate<DppHDRViewFactory_CreateBitmapFromFileForOverlayRender_Delegate>("DppHDRViewFactory_CreateBitmapFromFileForOverlayRender");
            factory_CreateBitmapFromHBitmapForOverlayRender = getFunctionDelegate<DppHDRViewFactory_CreateBitmapFromHBitmapForOverlayRender_Delegate>("DppHDRViewFactory_CreateBitmapFromHBitmapForOverlayRender");
            factory_IsHDRSupported = getFunctionDelegate<DppHDRViewFactory_IsHDRSupported_Delegate>("DppHDRViewFactory_IsHDRSupported");
        }


        /// <summary>
        /// This method is called from Dispose before FreeLibrary and has an empty body. It changes
        /// no delegates, so only the disposed flag stops later calls.
        /// </summary>
        private void terminateController()
        {
        }


        /// <summary>
        /// デバッグ用の設定が有効な場合にアサートを発生させる。
        /// </summary>
        /// <param name="isSucceed"></param>
        /// <param name="message"></param>
        private static void assertForDebug(bool isSucceed, string message)
        {
            // Trace.Assert runs only when bit 0x08 was set in a flags word with the 0x8080 marker.
            // Otherwise the condition the caller passed is evaluated and then ignored.
            if (isNeedsAssert)
            {
                Trace.Assert(isSucceed, message);
            }
        }
        /// <summary>
        /// Messages go to the Trace listeners, and only when bit 0x01 was set in a flags word with
        /// the 0x8080 marker. Otherwise every log call is a no-op.
        /// </summary>
        private static void writeLogForDebug(string message)
        {
            if (isNeedsWriteLog)
            {
                Trace.WriteLine(message);
            }
        }
    }
}
