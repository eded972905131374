using System;
using System.Drawing;
using Selnevel.Dpp.Dsf.Image;

namespace Selnevel.Dpp.Dsf.HDR
{
    /// <summary>
    /// Holds an HDR view controller made by a DppHDRView factory and releases it on Dispose. The
    /// controller is initialized, rendered and terminated through the DppHDRView wrappers with
    /// ControllerHandle.
    /// </summary>
    public class DSFHDRViewController : IDisposable
    {
        private bool disposed = false;

        /// <summary>
        /// Handle of the controller, zero once released.
        /// </summary>
        public IntPtr ControllerHandle { get; private set; }

        private DSFHDRViewController(IntPtr controllerHandle)
        {
            this.ControllerHandle = controllerHandle;
        }

        /// <summary>
        /// Creates a controller with the given factory. On failure controller is null.
        /// </summary>
        /// <param name="factory">DppHDRViewFactory_Create で作成したファクトリ</param>
        /// <param name="controller">作成したコントローラ</param>
        /// <returns>DppHDRViewFactory_CreateController の結果</returns>
        public static uint Create(IntPtr factory, out DSFHDRViewController controller)
        {
            controller = null;
            IntPtr controllerHandle = IntPtr.Zero;
            uint result = DppHDRView.DppHDRViewFactory_CreateController(factory, out controllerHandle);
            if (result != 0)
            {
                return result;
            }

            controller = new DSFHDRViewController(controllerHandle);
            return result;
        }

        /// <summary>
        /// Sets the image to show at the given location of the view. A null image is passed as a
        /// zero handle.
        /// </summary>
        public uint SetImageData(DSFImageObject image, Point location)
        {
            IntPtr imageHandle = (image != null) ? image.DppImage : IntPtr.Zero;
            return DppHDRView.DppHDRViewController_SetImageData(this.ControllerHandle, imageHandle, location.ConvertToDppPoint());
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                if (this.ControllerHandle != IntPtr.Zero)
                {
                    DppHDRView.DppHDRViewController_Release(this.ControllerHandle);
                    this.ControllerHandle = IntPtr.Zero;
                }
                this.disposed = true;
            }
        }
    }
}
