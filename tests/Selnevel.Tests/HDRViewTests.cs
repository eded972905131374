/*
 * Loads the HDR view library and drives a factory, controller, overlay brush, text format and
 * overlay callback through one render. It then releases them in turn, unloads the library and
 * checks that it stays unloaded. Whether the library is loaded is read from the process's memory
 * map.
 */
using System;
using System.Drawing;
using System.IO;
using Selnevel.Dpp.Dsf;
using Selnevel.Dpp.Dsf.HDR;
using Selnevel.Dpp.Dsf.Image.Preview;
using Xunit;

namespace Selnevel.Tests
{
    /// <summary>
    /// The HDR display view: DppHDRView.dll, loaded beside the library on first use and released by
    /// DisposeSingleton, after which the process never loads it again. This is the only test that
    /// uses it.
    /// </summary>
    [Collection("Engine")]
    public class HDRViewTests
    {
        /// <summary>
        /// /proc/self/maps lists every file mapped into this process, so the DLL's name appears
        /// there only while it is loaded.
        /// </summary>
        static bool Loaded() => File.ReadAllText("/proc/self/maps").Contains("/DppHDRView.dll");

        [Fact]
        public void TheViewIsLoadedUsedAndReleasedForGood()
        {
            IntPtr window = new IntPtr(0x4001);
            var rect = new DPPMWare.DppRect { size = new DPPMWare.DppSize { width = 100, height = 20 } };

            Assert.True(DppHDRView.CanUse);
            // Reading CanUse is enough for the library to be mapped.
            Assert.True(Loaded());
            Assert.Equal(0u, DppHDRView.DppHDRViewFactory_Create(out IntPtr factory));
            Assert.Equal(0u, DppHDRView.DppHDRViewFactory_IsHDRSupported(factory, window, 0, out bool isHDR));
            Assert.Equal(0u, DSFHDRViewController.Create(factory, out DSFHDRViewController controller));
            using (controller)
            using (var preview = new DSFPreviewProcess(null))
            {
                IntPtr handle = controller.ControllerHandle;
                Assert.Equal(0u, DppHDRView.DppHDRViewController_Initialize(handle, window));
                preview.DrawToHDRView(controller, new Rectangle(0, 0, 100, 20));
                Assert.Equal(0u, DppHDRView.DppHDRViewController_GetOverlayRender(handle, out IntPtr overlay));
                Assert.Equal(0u, DppHDRView.DppHDRViewFactory_CreateSolidColorBrushForOverlayRender(factory, overlay, new DPPMWare.DppRGB { bitsPerSample = 8, R = 255 }, out IntPtr brush));
                Assert.Equal(0u, DppHDRView.DppHDRViewFactory_CreateTextFormat(factory, "Sans", 12f, "en-us", out IntPtr format));
                // The view asks the overlay callback to draw when it renders.
                uint drawn = 1;
                DppHDRView.DppHDRViewOverlayRenderCallback draw = (render, context) =>
                    drawn = DppHDRView.DppHDRViewOverlayRender_DrawText(render, "text", rect, format, brush);
                Assert.Equal(0u, DppHDRView.DppHDRViewOverlayRender_SetCallback(overlay, draw, IntPtr.Zero));

                Assert.Equal(0u, DppHDRView.DppHDRViewController_Render(handle));

                Assert.Equal(0u, drawn);
                // The unmanaged side holds only a pointer to draw, so KeepAlive keeps the delegate
                // reachable until after Render has used it.
                GC.KeepAlive(draw);
                // Brush, text format and controller are released first, then the using block
                // disposes the controller and preview, and the factory goes last.
                Assert.Equal(0u, DppHDRView.DppHDRViewBrush_Release(brush));
                Assert.Equal(0u, DppHDRView.DppHDRViewTextFormat_Release(format));
                Assert.Equal(0u, DppHDRView.DppHDRViewController_Terminate(handle));
            }
            Assert.Equal(0u, DppHDRView.DppHDRViewFactory_Release(factory));

            DppHDRView.DisposeSingleton();

            Assert.False(Loaded());
            // Released for good: the view is not loaded again, and every call answers 7.
            Assert.False(DppHDRView.CanUse);
            // After DisposeSingleton no call reloads the library: Create answers 7 and hands back
            // a zero factory, and the map still lacks the DLL.
            Assert.Equal(7u, DppHDRView.DppHDRViewFactory_Create(out factory));
            Assert.Equal(IntPtr.Zero, factory);
            Assert.False(Loaded());
        }
    }
}
