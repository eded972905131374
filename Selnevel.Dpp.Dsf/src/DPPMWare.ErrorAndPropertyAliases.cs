/*
 * Gives the engine's result codes, property ids and object event codes more names, either as uint
 * constants or as uint-based enums inside the partial DPPMWare class. Each alias is a compile-time
 * constant equal to one DPP_ERR_*, PropID_* or kDppObjectEvent_* constant, so the old and new
 * names compare equal. Enum members must be cast to uint before DPPMWare.IsError or a uint
 * parameter takes them, as DSFFocusStackingToolProcess does when it returns DppErrorCode values.
 * Constants are copied into the code that uses them, so a changed base value reaches other
 * assemblies only after they are rebuilt.
 */
namespace Selnevel.Dpp.Dsf
{
    /// <summary>
    /// Other names under which the callers use the DPP_ERR_* codes, the PropID_* ids and the
    /// object event codes of DPPMWare.cs. Each name takes the value of the constant it stands for.
    /// </summary>
    public partial class DPPMWare
    {
        //
        // Success code (DPP_ERR_OK)
        //
        public const uint DPP_CORE_S_OK                         = DPP_ERR_OK;
        /// <summary>
        /// DPP_CORE_S_OK, DPP_ERROR_NONE, kDppMWError_NoError and kDsfSuccess are four names for
        /// one value, so a result compared against any of them means the same test.
        /// </summary>
        public const uint DPP_ERROR_NONE                        = DPP_ERR_OK;
        public const uint kDppMWError_NoError                   = DPP_ERR_OK;
        /// <summary>
        /// DSF declares its own kDsfSuccess from the same DPP_ERR_OK, so DSF.kDsfSuccess and
        /// DPPMWare.kDsfSuccess are interchangeable; DSF.ApplyMonitorProfile returns it when no
        /// profile path is set.
        /// </summary>
        public const uint kDsfSuccess                           = DPP_ERR_OK;

        //
        // Error codes
        //
        public const uint DPP_CORE_E_OUTOFMEMORY                = DPP_ERR_MEM_ALLOC_FAILED;
        public const uint DPP_CORE_E_UNEXPECTED                 = DPP_ERR_UNEXPECTED_EXCEPTION;
        /// <summary>
        /// Returned for a script whose handle was never created or has been released, as the
        /// other scripts return 97 (DPP_ERR_INVALID_HANDLE).
        /// </summary>
        public const uint DPP_CORE_D_RELEASED_OBJECT            = DPP_ERR_INVALID_HANDLE;

        /// <summary>
        /// ErrorID, DPPMWareErrors, DppErrorCode and RetCode each have a member equal to
        /// DPP_ERR_OK, but as separate enum types they can be compared with each other only after a
        /// cast to uint.
        /// </summary>
        public enum ErrorID : uint
        {
            OK                          = DPP_ERR_OK,
        }

        public enum DPPMWareErrors : uint
        {
            EDS_ERR_OK                  = DPP_ERR_OK,
        }

        public enum DppErrorCode : uint
        {
            /// <summary>
            /// The focus stacking tool's CreatePreviewImage ends with (uint)DPP_OK; because the
            /// enum is uint-based, the cast yields DPP_ERR_OK unchanged.
            /// </summary>
            DPP_OK                      = DPP_ERR_OK,
            /// <summary>
            /// CreatePreviewImage of the focus stacking tool starts its error code at this value,
            /// and CreateSnapshot then overwrites it.
            /// </summary>
            DPP_ERROR_INVALID_PARAMETER = DPP_ERR_INVALID_PARAMETER,
            /// <summary>
            /// Returned when the handle is missing, as the scripts return 97.
            /// </summary>
            DPP_ERROR_NOT_INITIALIZED   = DPP_ERR_INVALID_HANDLE,
        }

        public enum RetCode : uint
        {
            OK                          = DPP_ERR_OK,
            /// <summary>
            /// NG, DppResult.DPP_RESULT_ERROR and DppMW.DppMWErrorDefine.DPP_MW_INTERNAL_ERROR all
            /// stand for DPP_ERR_INTERNAL_ERROR, so each of them gives the same uint after a cast.
            /// </summary>
            NG                          = DPP_ERR_INTERNAL_ERROR,
            ErrBadParam                 = DPP_ERR_INVALID_PARAMETER,
        }

        public enum DppResult : uint
        {
            DPP_RESULT_ERROR            = DPP_ERR_INTERNAL_ERROR,
            DPP_EXP_INVALIDPARAM        = DPP_ERR_INVALID_PARAMETER,
        }

        /// <summary>
        /// The enum is nested in the static class DppMW, so callers write
        /// DPPMWare.DppMW.DppMWErrorDefine.
        /// </summary>
        public static class DppMW
        {
            public enum DppMWErrorDefine : uint
            {
                DPP_MW_NO_ERROR         = DPP_ERR_OK,
                DPP_MW_INTERNAL_ERROR   = DPP_ERR_INTERNAL_ERROR,
            }
        }

        /// <summary>
        /// Flag of the set-property parameter word. DppSetPropParam holds 1 (NotStoreUndoBuffer)
        /// and 2 (CombineRawAndJpeg), so the next bit is taken.
        /// </summary>
        public enum DppParam
        {
            /// <summary>
            /// The flags are ORed into one word with separate bits, so NotStoreUndoBuffer (1) plus
            /// this flag gives 5. The focus stacking tool's SetPropertyDataWithID ignores its
            /// setPropFlags and passes 0, so no flag reaches that tool's handle.
            /// </summary>
            eDdpPropertyChanging        = 0x00000004,
        }

        /// <summary>
        /// Events of the batch progress callback while the RBM tool saves: a save into one file
        /// reports the batch process events, a separate save the batch task events.
        /// </summary>
        public enum DppPreviewProgress : uint
        {
            /// <summary>
            /// The START members take the CurrentProgress event codes and the COMPLETE members take
            /// the Completed codes, so an event code from the progress callback matches one of them
            /// once it is cast to uint.
            /// </summary>
            DPP_PREVIEW_PROGRESS_BATCH_START                = kDppObjectEvent_BatchProcessCurrentProgress,
            DPP_PREVIEW_PROGRESS_BATCH_COMPLETE             = kDppObjectEvent_BatchProcessCompleted,
            DPP_PREVIEW_PROGRESS_SAVE_SEPARATELY_START      = kDppObjectEvent_BatchTaskCurrentProgress,
            DPP_PREVIEW_PROGRESS_SAVE_SEPARATELY_COMPLETE   = kDppObjectEvent_BatchTaskCompleted,
        }

        public enum DppPropID : uint
        {
            IMAGE_INFO_FULLVIEW_RECT_SIZE       = PropID_FullviewSize,
            IMAGE_INFO_THUMBNAIL_SIZE           = PropID_ThumbnailSize,
            DISPLAY_INFO_THUMBNAIL_FRAME        = PropID_ThumbnailDisplayArea,
            /// <summary>
            /// EDIT_INFO_CROP_RECT and PropID.basicTrimmingProperty are one id,
            /// PropID_ImageCropArea, so reading or setting either one touches the same crop
            /// property.
            /// </summary>
            EDIT_INFO_CROP_RECT                 = PropID_ImageCropArea,
            EDIT_INFO_CROP_EFFECTIVE_ATTRIBUTE  = PropID_IsImageCropped,
            DPP_PROPID_RAW_BURST_MODE_INFO      = PropID_RAWBurstModeInfo,
        }

        public enum DppPropertyID : uint
        {
            ePicStyleDetailedInfo               = PropID_PictureStyleDetail,
            /// <summary>
            /// No PropID_* stands for it; 0x000C0000 is a group no id uses.
            /// </summary>
            ePicStyleDetailedSetting            = 0x000C0001U,
        }

        /// <summary>
        /// Param of DppPropertyID.ePicStyleDetailedInfo: the picture style whose values are read.
        /// </summary>
        public enum DppParamPicStyle : uint
        {
            /// <summary>
            /// Only two styles have members here; because the enum is uint-based, any other
            /// PropID_PictureStyleDesc_* value can still be cast to it.
            /// </summary>
            ePicAutoPictureStyleValuesEx        = PropID_PictureStyleDesc_Auto,
            ePicFineDetailPictureStyleValuesEx  = PropID_PictureStyleDesc_FineDetail,
        }

        /// <summary>
        /// Recipe property ids under the names DSFRecipe uses.
        /// </summary>
        public static class PropID
        {
            /// <summary>
            /// These are constants, not enum members, so each id can be passed without a cast as
            /// the uint propertyID of SetPropertyDataWithID or inside the uint[] of
            /// RevertRecipeItemsToCaptured.
            /// </summary>
            public const uint ExpoppraiseDigital                    = PropID_DigitalExposure;
            public const uint BasicWB                               = PropID_WhiteBalance;
            public const uint BasicWBTemperature                    = PropID_ColorTemperature;
            public const uint BasicWBShiftGM                        = PropID_WhiteBalanceShiftGM;
            public const uint BasicWBShiftAB                        = PropID_WhiteBalanceShiftAB;
            public const uint BasicWbCoefs                          = PropID_WBCoeffs;
            public const uint BasicLinear                           = PropID_Linear;
            public const uint BasicAtCaptureUserGamma               = PropID_AtCaptureUserGamma;
            public const uint BasicPictureStyle                     = PropID_PictureStyle;
            public const uint BasicAdditionalFilePictureStyleString = PropID_PictureStyleFileCaption;
            public const uint BasicContrast                         = PropID_Contrast;
            public const uint BasicColorTone                        = PropID_ColorTone;
            public const uint BasicColorSaturation                  = PropID_ColorSaturation;
            public const uint BasicToningEffect                     = PropID_ToningEffect;
            public const uint BasicFilterEffect                     = PropID_FilterEffect;
            public const uint BasicHilightCorrect                   = PropID_HilightCorrect;
            public const uint BasicShadowCorrect                    = PropID_ShadowCorrect;
            public const uint BasicSharpnessMode                    = PropID_SharpnessMode;
            public const uint BasicSharpnessLevel                   = PropID_SharpnessLevel;
            public const uint BasicSharpnessStrength                = PropID_SharpnessFrequency;
            public const uint BasicSharpnessThreshold               = PropID_SharpnessThreshold;
            public const uint BasicSharpness                        = PropID_Sharpness;
            public const uint BasicToneCurveProperty                = PropID_RGBGammaInfo;
            public const uint BasicAutoLightingOptimizerMode        = PropID_AutoLightingOptimizer;
            public const uint BasicFaceRelightingEnable             = PropID_FaceReLighting;
            public const uint BasicLuminanceNR                      = PropID_YNoiseReduction;
            public const uint BasicColorNR                          = PropID_CNoiseReduction;
            public const uint BasicColorMoireReductionStrength      = PropID_ColorMoireReduction_Strength;
            public const uint BasicPeripheralIllumination           = PropID_PeripheralIllumination;
            public const uint BasicChromaticAberration              = PropID_ChromaticAberration;
            public const uint BasicColorBlur                        = PropID_ColorBlur;
            public const uint BasicDistortion                       = PropID_Distortion;
            public const uint BasicDigitalLensOptimizer             = PropID_DigitalLensOptimizer;
            public const uint BasicChromaticAberrationAdjustR       = PropID_ChromaticAberrationAdjustR;
            public const uint BasicChromaticAberrationAdjustB       = PropID_ChromaticAberrationAdjustB;
            public const uint BasicDistortionEffect                 = PropID_DistortionEffect;
            public const uint BasicDistortionEffectAdjustment       = PropID_DistortionEffectAdjust;
            public const uint BasicDiffraction                      = PropID_Diffraction;
            public const uint basicOrientationProperty              = PropID_Orientation;
            public const uint basicArbitraryAngProperty             = PropID_ArbitraryAngle;
            public const uint basicTrimmingProperty                 = PropID_ImageCropArea;
            public const uint BasicCopyStampData                    = PropID_CopyStampData;
            public const uint BasicDustDeleteData                   = PropID_DustDeleteData;
            public const uint BasicTotalColorTone                   = PropID_TotalColorTone;
            public const uint BasicTotalColorSaturation             = PropID_TotalColorSaturation;
            /// <summary>
            /// The eight specific-color names map one to one onto the PropID_SpecificColor_* ids,
            /// with ColorAdjustCyan taking the Aqua id.
            /// </summary>
            public const uint ColorAdjustRed                        = PropID_SpecificColor_Red;
            public const uint ColorAdjustOrange                     = PropID_SpecificColor_Orange;
            public const uint ColorAdjustYellow                     = PropID_SpecificColor_Yellow;
            public const uint ColorAdjustGreen                      = PropID_SpecificColor_Green;
            public const uint ColorAdjustCyan                       = PropID_SpecificColor_Aqua;
            public const uint ColorAdjustBlue                       = PropID_SpecificColor_Blue;
            public const uint ColorAdjustPurple                     = PropID_SpecificColor_Purple;
            public const uint ColorAdjustMagenta                    = PropID_SpecificColor_Magenda;
            public const uint OutputColorspace                      = PropID_ColorSpace;
        }
    }
}
