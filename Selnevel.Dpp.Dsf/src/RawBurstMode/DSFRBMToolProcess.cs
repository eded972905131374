using Selnevel.Dpp.Dsf.Utility;
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Selnevel.Dpp.Dsf.RawBurstMode {
    public class DSFRBMToolProcess : Selnevel.Dpp.Dsf.Image.Preview.DSFPreviewProcess {
        protected DPPMWare.DppBatchProgressCallback batchProgressHandler;
        private bool cancelProcess;

        /// <summary>
        /// Working thread error code is acquired.
        /// </summary>
        public bool Succeeded { get; private set; }

        /// <summary>
        /// Immediately after requesting cancellation, it is set to true. Returns to false when discarding condition restoration processing is completed.
        /// </summary>
        public bool Canceled { get; private set; }

        /// <summary>
        /// Working thread error code being processed is acquired. 
        /// </summary>
        public uint Error { get; private set; }

        protected System.Action<string, string, uint, uint, uint, uint> BatchCurrentProgressAction;
        protected System.Action BatchCompletedAction;

        // Events.
        public event System.Action<uint> NotifyBatchCompleted;

        public event System.Action<string, string, uint, uint, uint, uint> NotifyBatchCurrentProgress 
            = delegate(string a, string b, uint c, uint d, uint e, uint f) { return; };

        /// <summary>
        /// RAW burst shooting information
        /// </summary>
        public DPPMWare.DppRawBurstModeInfo RawBurstModeInfo {
            get {
                DPPMWare.DppRawBurstModeInfo info = new DPPMWare.DppRawBurstModeInfo();
                this.GetPropertyDataWithID((uint)DPPMWare.DppPropID.DPP_PROPID_RAW_BURST_MODE_INFO, out info);
                return info;
            }
            set {
                this.SetPropertyDataWithID((uint)DPPMWare.DppPropID.DPP_PROPID_RAW_BURST_MODE_INFO, value);
            }
        }

        /// <summary>
        /// constractor
        /// </summary>
        public DSFRBMToolProcess(Selnevel.Dpp.Dsf.Image.DSFImage image)
            : base(image) {
            batchProgressHandler += new DPPMWare.DppBatchProgressCallback(BatchProgressCallback);
            SetCallbackAction();
        }

        /// <summary>
        /// Generate preview.
        /// </summary>
        /// <returns>
        /// DPPMWare.DppErrorCode.DPP_OK - No error
        /// DPPMWare.DppErrorCode.DPP_ERROR_NOT_INITIALIZED - In spite of that the mode has not begun
        /// DPPMWare.DppErrorCode.DPP_ERROR_MEMORY - Memory space securing failure
        /// DPPMWare.DppErrorCode.DPP_ERROR_PROPERTY - Property acquisition failure
        /// DPPMWare.DppErrorCode.DPP_ERROR_INVALID_PARAMETER - An inappropriate parameter is designated
        /// DPPMWare.DppErrorCode.DPP_ERROR_UNSUPPORTED - An inappropriate process
        /// DPPMWare.DppErrorCode.DPP_ERROR_IO - It failed in the communications sessions with an image processing framework.
        /// DPPMWare.DppErrorCode.DPP_ERROR_FAILED -It is an unknown error other than the above.
        /// </returns>
        public uint CreatePreviewImage() {
            if (procHandle == IntPtr.Zero || this.DevelopmentParameter == null)
                return (uint)DPPMWare.DppErrorCode.DPP_ERROR_NOT_INITIALIZED;

            IntPtr outImageHandle = IntPtr.Zero;
            IntPtr snapshotHandle = IntPtr.Zero;

            try {
                uint errorCode = (uint)DPPMWare.DppErrorCode.DPP_ERROR_INVALID_PARAMETER;
                DPPMWare.DppSize previewSize = new DPPMWare.DppSize();
                if (this.DevelopmentParameter.PreviewImageFit == true) {
                    System.Drawing.Rectangle displayRect = this.DevelopmentParameter.PreviewDisplayRect;
                    previewSize = displayRect.Size.ConvertToDppSize();
                }
                else {
                    // Ratio mode scales the full image size, e.g. 6000x4000 at 0.25 gives
                    // 1500x1000; Convert.ToInt32 rounds to nearest rather than truncating.
                    previewSize.width = Convert.ToInt32(this.imageFullSize.width * this.DevelopmentParameter.PreviewImageRatio);
                    previewSize.height = Convert.ToInt32(this.imageFullSize.height * this.DevelopmentParameter.PreviewImageRatio);
                }

                // Released in the finally block whether preview creation succeeds or not.
                errorCode = this.CreateSnapshot(out snapshotHandle);
                if (DPPMWare.IsError(errorCode))
                    return errorCode;

                DPPMWare.DppRect displayDppRect = this.DevelopmentParameter.PreviewDisplayRect.ConvertToDppRect();

                int createID = 0;
                // Increments the shared counter under the lock so each request gets a unique,
                // increasing ID, which is passed as the native context to tell later requests from
                // earlier ones.
                lock (LatestCreateIDLock) {
                    LatestCreateID++;
                    createID = LatestCreateID;
                    // During scrolling the property stays marked as changing; only ScrollEnd
                    // leaves the flag as it was.
                    if (this.DevelopmentParameter.PreviewAction != Utility.DSFPreviewActionType.ScrollEnd)
                        this.isPropertyChanging = true;
                }
                DPPMWare.DppRect displayDppRectSafe = displayDppRect;

                errorCode = DPPMWare.DppMWProcessRBMToolImage(this.procHandle, (DPPMWare.DppPreviewRatio)this.GetDevelopParameterPreviewRatio(), previewSize, displayDppRectSafe,
                                                        (DPPMWare.DppPreviewProcessAction)this.DevelopmentParameter.PreviewAction,
                                                        0, new IntPtr(createID), snapshotHandle, out outImageHandle);

                if (DPPMWare.IsError(errorCode))
                    return errorCode;

                if (outImageHandle != IntPtr.Zero) {
                    // A result image came back, so the pending property change is finished.
                    this.isPropertyChanging = false;
                    this.PreviewCreateImage(outImageHandle);
                    Utility.DSFDevelopQuality quality = this.GetImageDevelopQuality(outImageHandle);

                    this.EventPreviewReadyImage.Request(quality, false);
                }
                else {
                    // No image came back, so the cache is marked invalid and listeners are told at
                    // High quality with the invalid flag set.
                    this.PreviewCacheInvalidImage(0, 0);

                    this.EventPreviewReadyImage.Request(Utility.DSFDevelopQuality.High, true);
                }
            }
            finally {
                // The native image is released here after PreviewCreateImage, so that call must
                // not keep using the handle afterwards.
                if (outImageHandle != IntPtr.Zero) {
                    DPPMWare.DppMWRelease(outImageHandle);
                    outImageHandle = IntPtr.Zero;
                }
                if (snapshotHandle != IntPtr.Zero) {
                    DPPMWare.DppMWRelease(snapshotHandle);
                    snapshotHandle = IntPtr.Zero;
                }
  
            }
            return (uint)DPPMWare.DppErrorCode.DPP_OK;
        } // CreatePreviewImage()

        /// <summary>
        /// Draw the preview image to the designated Graphics.
        /// </summary>
        public void DrawToControl(Graphics g, Size size) {
            Rectangle rect = Rectangle.Empty;
            if (this.DevelopmentParameter.PreviewImageFit == true) {
                rect.Size = this.PreviewSize;
                // Centers the fitted preview in the control, e.g. a 400-wide image in a 600-wide
                // control is placed at X = 100.
                rect.Location = new Point((size.Width - rect.Width) / 2, (size.Height - rect.Height) / 2);
            }
            else {
                Rectangle displayRect = this.DevelopmentParameter.PreviewDisplayRect;
                Rectangle imageRect = this.DevelopmentParameter.ZoomImageRect;
                rect.Size = displayRect.Size;

                Point point = Point.Empty;
                // Only centers on an axis where the zoomed image is smaller than the control;
                // otherwise that axis stays at 0.
                if (imageRect.Width < size.Width) {
                    point.X = (size.Width - imageRect.Width) / 2;
                }
                if (imageRect.Height < size.Height) {
                    point.Y = (size.Height - imageRect.Height) / 2;
                }
                rect.Location = point;
            }
            this.Draw(g, rect);
        } // DrawToControl

        protected override uint SetPropertyDataWithID(uint propertyID, int setPropFlags, object propertyData, bool isPropertyChanging) {
            // Marshal.SizeOf needs a blittable struct or formatted class; setPropFlags and
            // isPropertyChanging are ignored and the flag passed on is always 0.
            int propertyDataSize = Marshal.SizeOf(propertyData);
            return DPPMWare.DppMWSetPropertyDataWithIDValue(this.procHandle, thumbnailID, propertyID, 0, propertyDataSize, propertyData);
        } // SetPropertyDataWithID

        protected override uint RevertRecipeItemsToCaptured(uint[] propertyIDs, int setPropFlags) {
            // setPropFlags is ignored; 0 is always passed.
            return DPPMWare.DppMWRevertRecipeItemsToCapturedEx(this.procHandle, thumbnailID, propertyIDs, 0);
        } // RevertRecipeItemsToCaptured

        /// <summary>
        /// A process result script is created. A previous script is released if it exists. Please Release outperformed outScript of processing.
        /// DppMWUIApplyProcessResultWithScript at the time of UI display in the object.
        /// Shooting information registry is executed if it is the mode which is not the capture mode, such as the RBM dialogue.
        /// </summary>
        /// <param name="script">represents a result script</param>
        /// <returns>
        /// DPPMWare.DppErrorCode.DPP_OK - No error
        /// DPPMWare.DppErrorCode.DPP_ERROR_INVALID_PARAMETER - An inappropriate parameter is designated
        /// DPPMWare.DppErrorCode.DPP_ERROR_FAILED -It is an unknown error other than the above.
        /// </returns>
        public uint CreateResultScript(out IntPtr script) {
            return DPPMWare.DppMWCreateRBMToolResultScript(procHandle, out script);
        }

        /// <summary>
        /// Save of dpr file.
        /// Please be more sure to call DppMWRelease for handle after this function. Handle is created inside a library of dpr path designated by this function.
        /// An image is not formed at the time of processing.
        /// </summary>
        /// <param name="dstFilePath">destination file path</param>
        /// <returns>
        /// DPPMWare.DppErrorCode.DPP_OK - No error
        /// DPPMWare.DppErrorCode.DPP_ERROR_BATCH - In spite of that it is batch processing
        /// DPPMWare.DppErrorCode.DPP_ERROR_INVALID_SIZE - The size of a setup is unusual
        /// DPPMWare.DppErrorCode.DPP_ERROR_FAILED - It is an unknown error other than the above.
        /// </returns>
        public uint SaveAsFile(string dstFilePath) {
            // Clears the cancel state so a cancel from an earlier save does not stop this one.
            this.Canceled = false;
            this.cancelProcess = false;

            // The delegate is held in a field so the garbage collector cannot collect it while the
            // native side still calls it back.
            return DPPMWare.DppMWSaveAsRBMFile(procHandle, batchProgressHandler, IntPtr.Zero, dstFilePath);
        }

        /// <summary>
        /// Individual file preservation. In here, handles of a destination stream are not created but are created inside a library.
        /// Preservation is performed based on the file name of a source file, output file name, and output destination set up eventually.
        /// An image is not formed at the time of processing.
        /// </summary>
        /// <returns> 
        /// DPPMWare.DppErrorCode.DPP_OK - No error
        /// DPPMWare.DppErrorCode.DPP_ERROR_BATCH - In spite of that it is not batch processing
        /// DPPMWare.DppErrorCode.DPP_ERROR_INVALID_SIZE - The size of a setup is unusual
        /// DPPMWare.DppErrorCode.DPP_ERROR_FAILED - It is an unknown error other than the above.
        /// </returns>
        public uint SaveSeparatelyAsFile() {
            this.Canceled = false;
            this.cancelProcess = false;

            return DPPMWare.DppMWSaveSeparatelyAsFile(procHandle, batchProgressHandler, IntPtr.Zero);
        }

        /// <summary>
        /// If it is in batch processing, batch processing is requested to rush.
        /// If it is at the time of a file presentation, a presentation may be interrupted.
        /// </summary>
        /// <returns>error code</returns>
        public uint Cancel() {
            // A second Cancel before the next save does nothing and reports success.
            if (Canceled)
                return (uint)DPPMWare.DppErrorCode.DPP_OK;

            // With no process handle, INVALID_PARAMETER is returned, but the cancel flags are
            // still set.
            uint errorCode = (uint)DPPMWare.DppErrorCode.DPP_ERROR_INVALID_PARAMETER;
            if (procHandle != IntPtr.Zero)
                errorCode = DPPMWare.DppMWCancelProcess(procHandle);
            cancelProcess = true;
            this.Canceled = true;
            return errorCode;
        } // Cancel()

        private uint BatchProgressCallback(uint inEvent, [MarshalAs(UnmanagedType.LPWStr)]string inSrcFilepath, [MarshalAs(UnmanagedType.LPWStr)] string inDstFilepath
            , uint inError, uint inCurrentProcessNum, uint inProcessNum, uint inPercent, IntPtr inProcess, out bool outCancel) {
            outCancel = false;
            // The request is used once: the first callback after Cancel tells the native side to
            // stop and clears the flag.
            if (cancelProcess) {
                cancelProcess = false;
                outCancel = true;
            }

            switch (inEvent) {
                case (int)DPPMWare.DppPreviewProgress.DPP_PREVIEW_PROGRESS_BATCH_START:
                case (int)DPPMWare.DppPreviewProgress.DPP_PREVIEW_PROGRESS_SAVE_SEPARATELY_START:
                    this.Error = inError;
                    if (this.BatchCurrentProgressAction != null) {
                        this.BatchCurrentProgressAction(inSrcFilepath, inDstFilepath, inError, inCurrentProcessNum, inProcessNum, inPercent);
                    }
                    this.NotifyBatchCurrentProgress(inSrcFilepath, inDstFilepath, inError, inCurrentProcessNum, inProcessNum, inPercent);
                    break;

                case (int)DPPMWare.DppPreviewProgress.DPP_PREVIEW_PROGRESS_BATCH_COMPLETE:
                case (int)DPPMWare.DppPreviewProgress.DPP_PREVIEW_PROGRESS_SAVE_SEPARATELY_COMPLETE:
                // Any event other than the two start events, even an unknown one, is treated as
                // completion.
                default:
                    this.Succeeded = DPPMWare.IsOK(inError);
                    if (this.BatchCompletedAction != null) {
                        this.BatchCompletedAction();
                    }
                    if (this.NotifyBatchCompleted != null) {
                        // The event can have no subscribers and be null, unlike
                        // NotifyBatchCurrentProgress, which has an empty default handler.
                        this.NotifyBatchCompleted(inError);
                    }
                    break;
            }
            return (uint)DPPMWare.DppErrorCode.DPP_OK;
        }

        /// <summary>
        /// Derived classes override this to supply progress and completion actions; it is called
        /// from the base constructor, so an override runs before derived constructor bodies.
        /// </summary>
        protected virtual void SetCallbackAction() {
            this.BatchCurrentProgressAction = null;
            this.BatchCompletedAction = null;
        }
    }
}
