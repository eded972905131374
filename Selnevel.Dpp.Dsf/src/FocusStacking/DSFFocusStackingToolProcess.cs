using Selnevel.Dpp.Dsf.Utility;
using System;
using System.Runtime.InteropServices;

namespace Selnevel.Dpp.Dsf.FocusStacking {
    /// <summary>
    /// Preview process of the focus stacking tool. It is made by DSFImage.CreateFocusStackingToolProcess
    /// without a progress callback, develops through the tool's own engine call, and keeps
    /// property edits on the tool handle instead of passing them to the parent image.
    /// </summary>
    public class DSFFocusStackingToolProcess : Selnevel.Dpp.Dsf.Image.Preview.DSFPreviewProcess {
        /// <summary>
        /// constractor
        /// </summary>
        public DSFFocusStackingToolProcess(Selnevel.Dpp.Dsf.Image.DSFImage image)
            : base(image) {
        }

        /// <summary>
        /// Generate preview.
        /// </summary>
        /// <returns>
        /// DPPMWare.DppErrorCode.DPP_OK - No error
        /// DPPMWare.DppErrorCode.DPP_ERROR_NOT_INITIALIZED - The process handle or the develop parameter is not set
        /// Otherwise the error of the engine call.
        /// </returns>
        public new uint CreatePreviewImage() {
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
                    previewSize.width = Convert.ToInt32(this.imageFullSize.width * this.DevelopmentParameter.PreviewImageRatio);
                    previewSize.height = Convert.ToInt32(this.imageFullSize.height * this.DevelopmentParameter.PreviewImageRatio);
                }

                errorCode = this.CreateSnapshot(out snapshotHandle);
                if (DPPMWare.IsError(errorCode))
                    return errorCode;

                DPPMWare.DppRect displayDppRect = this.DevelopmentParameter.PreviewDisplayRect.ConvertToDppRect();

                int createID = 0;
                lock (LatestCreateIDLock) {
                    LatestCreateID++;
                    createID = LatestCreateID;
                    if (this.DevelopmentParameter.PreviewAction != DSFPreviewActionType.ScrollEnd)
                        this.isPropertyChanging = true;
                }

                errorCode = DPPMWare.DppMWProcessFocusStackingToolImage(this.procHandle, (DPPMWare.DppPreviewRatio)this.GetDevelopParameterPreviewRatio(), previewSize, displayDppRect,
                                                        (DPPMWare.DppPreviewProcessAction)this.DevelopmentParameter.PreviewAction,
                                                        0u, new IntPtr(createID), snapshotHandle, out outImageHandle);

                if (DPPMWare.IsError(errorCode))
                    return errorCode;

                if (outImageHandle != IntPtr.Zero) {
                    this.isPropertyChanging = false;
                    this.PreviewCreateImage(outImageHandle);
                    DSFDevelopQuality quality = this.GetImageDevelopQuality(outImageHandle);

                    this.EventPreviewReadyImage.Request(quality, false);
                }
                else {
                    this.PreviewCacheInvalidImage(0, 0);

                    this.EventPreviewReadyImage.Request(DSFDevelopQuality.High, true);
                }
            }
            finally {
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

        protected override uint SetPropertyDataWithID(uint propertyID, int setPropFlags, object propertyData, bool isPropertyChanging) {
            // As in the RAW burst mode tool, the data is set on this tool's handle with flag 0.
            int propertyDataSize = Marshal.SizeOf(propertyData);
            return DPPMWare.DppMWSetPropertyDataWithIDValue(this.procHandle, thumbnailID, propertyID, 0, propertyDataSize, propertyData);
        } // SetPropertyDataWithID

        protected override uint RevertRecipeItemsToCaptured(uint[] propertyIDs, int setPropFlags) {
            return DPPMWare.DppMWRevertRecipeItemsToCapturedEx(this.procHandle, thumbnailID, propertyIDs, 0);
        } // RevertRecipeItemsToCaptured
    }
}
