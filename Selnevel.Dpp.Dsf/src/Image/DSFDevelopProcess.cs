using System;

using System.Drawing;

namespace Selnevel.Dpp.Dsf.Image
{
    using Utility;
    /// <summary>
    /// Class contains operations to develop an image file
    /// </summary>
    public class DSFDevelopProcess : DSFProcessObject
    {
        /// <summary>
        /// Gets the file path.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Create DSFDevelopProcess from raw image file
        /// </summary>
        /// <param name="filePath">the file path</param>
        /// <param name="developProcess">new instance of DSFDevelopProcess</param>
        /// <returns>the execution result</returns>
        public static uint Create(string filePath, out DSFDevelopProcess developProcess)
        {
            // The instance is returned even on failure; ProcessHandle stays zero, so later calls
            // return 97.
            developProcess = new DSFDevelopProcess();
            return developProcess.Create(filePath);
        }

        private uint Create(string filePath)
        {
            // Set before the SDK call, so GetFullName reports the path even if creation fails.
            this.FilePath = filePath;
            uint result = DPPMWare.DPP_ERR_INTERNAL_ERROR;
            IntPtr handle = IntPtr.Zero;
            try
            {
                result = DPPMWare.DppMWCreateDevelopProcess(filePath, out handle);
                if (DPPMWare.IsError(result))
                {
                    return result;
                }
                this.ProcessHandle = handle;
            }
            finally
            {
                // Releases a handle that the SDK may have produced even though it reported an
                // error, because it was never given to ProcessHandle.
                if (DPPMWare.IsError(result))
                {
                    if (handle != IntPtr.Zero)
                    {
                        DPPMWare.DppMWRelease(handle);
                        handle = IntPtr.Zero;
                    }
                }
            }
            return DPPMWare.kDppMWError_NoError;
        }

        /// <summary>
        /// Get the raw thumbnail of current loaded image file
        /// </summary>
        /// <param name="thumbnailAreaSize">the wanted size of thumbnail</param>
        /// <param name="thumbnailImage">
        /// The raw thumbnail of current loaded image file
        /// Null if failed to get raw thumbnail
        /// </param>
        /// <returns>the execution result</returns>
        public uint GetRawThumbnail(Size thumbnailAreaSize, out Bitmap thumbnailImage)
        {
            thumbnailImage = null;
            if (this.ProcessHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            uint result = DPPMWare.DPP_ERR_INTERNAL_ERROR;
            DPPMWare.DppRect clipRect = new DPPMWare.DppRect();
            // Get thumbnail image rect
            result = this.GetPropertyDataWithID(this.ProcessHandle, DPPMWare.PropID_ThumbnailDisplayArea, out clipRect);
            if (DPPMWare.IsError(result))
            {
                return result;
            }

            DPPMWare.DppSize areaSize = new DPPMWare.DppSize();
            areaSize.width = thumbnailAreaSize.Width;
            areaSize.height = thumbnailAreaSize.Height;
            DPPMWare.DppRect thumbnailRect = new DPPMWare.DppRect();
            double scale = 0;
            // Fits the clip size into the requested area; the rect that comes out sets the output
            // thumbnail size.
            result = DPPMWare.DppMWCalculateImageFitRect(areaSize, clipRect.size, out thumbnailRect, ref scale);
            if (DPPMWare.IsError(result))
            {
                return result;
            }
            IntPtr hThumbnailImage = IntPtr.Zero;
            try
            {
                result = DPPMWare.DppMWProcessImage(
                this.ProcessHandle,
                DPPMWare.DppImageSource.Thumbnail,
                clipRect,
                thumbnailRect.size,
                out hThumbnailImage);

                if (DPPMWare.IsError(result))
                {
                    return result;
                }
                // A successful call can still return no image; in that case a placeholder of the
                // fitted size is returned instead of null.
                this.IsInvalidImage = (hThumbnailImage == IntPtr.Zero);
                if (this.IsInvalidImage == false)
                {
                   thumbnailImage = DSFUtility.CreateBitmapImage(hThumbnailImage);
                }
                else
                {
                    thumbnailImage = DSFUtility.GetInvalidImageEx(thumbnailRect.size.ConvertToSize());
                }
            }
            finally
            {
                // The SDK image is released after it has been converted into a Bitmap.
                if (hThumbnailImage != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(hThumbnailImage);
                    hThumbnailImage = IntPtr.Zero;
                }
            }

            return DPPMWare.kDppMWError_NoError;
        }

        /// <summary>
        /// Get full name of develop process
        /// </summary>
        /// <returns>full name of develop process.</returns>
        public override string GetFullName()
        {
            return this.FilePath;
        }
    }
}
