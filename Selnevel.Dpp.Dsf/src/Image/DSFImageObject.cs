using System;
using System.Drawing;
using Selnevel.Dpp.Dsf.Print;

namespace Selnevel.Dpp.Dsf.Image
{
    using Selnevel.Dpp.Dsf.Stream;
    using Selnevel.Dpp.Dsf.Utility;
    /// <summary>
    /// Class used to process image
    /// </summary>
    public class DSFImageObject : DSFHandleObject
    {
        /// <summary>
        /// Guards against running this class's dispose logic twice; the base Dispose is still
        /// called each time.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Gets the current context handle DPPImage created by DPP SDK.
        /// </summary>
        public IntPtr DppImage
        {
            get
            {
                return this.procHandle;
            }
        }

        /// <summary>
        /// Gets or sets the HDR process mode
        /// </summary>
        public uint? HDRProcessMode
        {
            get
            {
                uint processMode = 0;
                // Returns null when the property cannot be read, so null means unknown, not zero.
                uint ret = this.GetPropertyDataWithID(DPPMWare.PropID_HDRProcessMode, out processMode);
                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return processMode;
            }
            set
            {
                // Assigning null does nothing; errors from the SDK write are not reported to the
                // caller.
                if (value == null)
                {
                    return;
                }

                uint processMode = (uint)value;
                uint ret = this.SetPropertyDataWithID(DPPMWare.PropID_HDRProcessMode, processMode);
                DPPMWare.IsError(ret);
            }
        }

        /// <summary>
        /// Returns whether HDR image data is converted to SDR image data.
        /// </summary>
        public bool IsConvertedToSDR { get; set; }

        /// <summary>
        /// Gets or sets the maximum luminance of HDR image recorded in HEIF/AVIF.
        /// </summary>
        public uint? MaxDRL
        {
            get
            {
                uint maxDRL = 0;
                uint ret = this.GetPropertyDataWithID(DPPMWare.PropID_CodeValueOfMaxDRL, out maxDRL);
                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return maxDRL;
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                uint maxDRL = (uint)value;
                uint ret = this.SetPropertyDataWithID(DPPMWare.PropID_CodeValueOfMaxDRL, maxDRL);
                DPPMWare.IsError(ret);
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="DSFImageObject" /> class from being created. 
        /// </summary>
        protected DSFImageObject() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DSFImageObject" /> class.
        /// </summary>
        /// <param name="handle">the current context handle</param>
        public DSFImageObject(IntPtr handle)
            : base(handle, 0)
        { }

        /// <summary>
        /// Copy Initializes the image by using another image
        /// </summary>
        /// <param name="image">another image as data source</param>
        public DSFImageObject(DSFImageObject image)
            : base(image.procHandle, 0)
        {
            this.IsConvertedToSDR = image.IsConvertedToSDR;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="DSFImageObject" /> class.
        /// </summary>
        /// <param name="imageType">Specifies the image format</param>
        /// <param name="imageStream">Specifies the stream containing the image data</param>
        /// <param name="imageSize">Specifies the image size</param>
        /// <param name="bytesPerLine">Specifies bytes per line of the destination bitmap</param>
        /// <returns>A newly created instance of the <see cref="DSFImageObject" />. null if failed.</returns>
        public static DSFImageObject Create(DPPMWare.DppTargetImageType imageType, DSFStream imageStream, Size imageSize, uint bytesPerLine)
        {
            if (imageStream == null)
            {
                return null;
            }
            DPPMWare.DppSize convertedImageSize = imageSize.ConvertToDppSize();
            IntPtr imageHandle = System.IntPtr.Zero;
            uint initImageRet = DPPMWare.DppMWCreateImage(imageType, imageStream.StreamHandle, convertedImageSize, bytesPerLine, out imageHandle);
            if (DPPMWare.IsError(initImageRet))
            {
                // invalid data
                return null;
            }

            // The SDK reference is released right after wrapping, so the wrapper's own hold on the
            // handle is what keeps the image alive.
            DSFImageObject dsfImage = new DSFImageObject(imageHandle);

            DPPMWare.DppMWRelease(imageHandle);

            return dsfImage;
        }

        /// <summary>
        /// The actual dispose operation.
        /// </summary>
        /// <param name="disposing">When true, dispose all managed and unmanaged resources,
        /// otherwise only dispose unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (this.disposed)
                {
                    return;
                }

                this.disposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Increases the reference count of the object by 1
        /// </summary>
        /// <returns>execution result</returns>
        public uint Retain()
        {
            return DPPMWare.DppMWRetain(this.procHandle);
        }

        /// <summary>
        /// Decreases the reference count of the object by 1
        /// </summary>
        /// <returns>execution result</returns>
        public uint Release()
        {
            return DPPMWare.DppMWRelease(this.procHandle);
        }

        /// <summary>
        /// Converts the HDR image data to SDR image data
        /// </summary>
        /// <returns>execution result</returns>
        public uint ConvertImageHDRToSDR()
        {
            // Cleared first, so the flag is true only when the conversion call has just succeeded.
            this.IsConvertedToSDR = false;

            uint result = DPPMWare.kDppMWError_NoError;
            uint? hdrMode = this.HDRProcessMode;
            if (hdrMode != null)
            {
                // Only mode 1 is converted; a null mode or any other mode returns success without
                // changing the image.
                if (hdrMode == 1u)
                {
                    result = DPPMWare.DppMWConvertImageHDRProcessMode(this.procHandle, DPPMWare.DppHDRProcessMode.SDR);
                    if (result == DPPMWare.kDppMWError_NoError)
                    {
                        this.IsConvertedToSDR = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Resize the image
        /// </summary>
        /// <param name="imageSize">the image size</param>
        /// <param name="method">the scaling method</param>
        /// <returns>resized <see cref="DSFImageObject"/></returns>
        public DSFImageObject Resize(Size imageSize, DPPMWare.DppScalingMethod method)
        {
            DPPMWare.DppSize convertedImageSize = imageSize.ConvertToDppSize();
            IntPtr ptr = IntPtr.Zero;
            uint initImageRet = DPPMWare.DppMWResizeImage(this.procHandle, convertedImageSize, method, out ptr);
            if (DPPMWare.IsError(initImageRet))
            {
                return null;
            }

            // The wrapper is kept and the SDK reference is released, as in Create; returns null
            // when resizing fails.
            DSFImageObject image = new DSFImageObject(ptr);

            DPPMWare.DppMWRelease(ptr);

            return image;
        }

        /// <summary>
        /// Write the current image to stream
        /// </summary>
        /// <param name="imageType">the image format</param>
        /// <param name="bytesPerLine">the byte length per line of image</param>
        /// <param name="stream">the stream used to store image data</param>
        /// <returns>execution result</returns>
        public uint WriteToStream(DPPMWare.DppTargetImageType imageType, uint bytesPerLine, DSFStream stream)
        {
            // A null stream throws here before the SDK is called.
            return DPPMWare.DppMWWriteImageToStream(this.procHandle, imageType, bytesPerLine, stream.StreamHandle);
        }
    }
}
