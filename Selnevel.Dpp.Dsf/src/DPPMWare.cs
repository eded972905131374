/*
 * Compile-time numeric codes shared by the parts of the DPPMWare partial class: integer true/false
 * values, thumbnail ID and index sentinels, object-event codes, file filter masks and sort keys,
 * property IDs, property-group item IDs, size limits and error codes. Nothing here holds state or
 * runs, and every value is a const, so C# copies it into any assembly that references it; changing
 * one means rebuilding those callers. Several families are built from other constants: filter
 * masks and sort keys add a parse-requirement flag to a low ordinal or bit, property IDs keep
 * their group in the upper 16 bits, and error codes pack a specific bit, a component ID and a
 * 16-bit error number into one uint. Declaration order often differs from value order, so code
 * must compare values, never positions.
 */
using System;

namespace Selnevel.Dpp.Dsf
{
    /// <summary>
    /// DPPMWare constants
    /// </summary>
    public partial class DPPMWare
    {
        /// <summary>
        /// DppFalse and DppTrue are int rather than bool, so flags exchanged through this class are
        /// compared as integers. A value such as 2 equals neither constant, so a test written as
        /// "== DppTrue" treats it as not true while a test written as "!= DppFalse" treats it as
        /// true; pick one form and use it consistently.
        /// </summary>
        public const int DppFalse = 0;
        public const int DppTrue = 1;

        // Thumbnail Image ID
        public const ulong kInvalidThumbnailID = 0;

        /// <summary>
        /// The invalid index is uint.MaxValue (4294967295), the opposite end from the invalid
        /// thumbnail ID, which is 0. Zero cannot mark an invalid index because it is the first
        /// position of any non-empty list, while the maximum lies beyond every index of a list
        /// shorter than uint.MaxValue.
        /// </summary>
        public const uint kInvalidThumbnailIndex = (uint)0xFFFFFFFF;

        //************* Object Event Message *************

        public const uint kDppObjectEvent_Unknown = 0xFFFFFFFF;
        /// <summary>
        /// Unknown is 0xFFFFFFFF, above every other event code. The codes are not declared in value
        /// order: ThumbnailListChanged is 0, ReadyImage 1, Deleted 2, Completed 3, ImageChanged 4,
        /// PropertyChanged 5, Added 6 and Renamed 7. No two event codes share a value, so a switch
        /// over them has no clashing cases, but dispatch must match on the value, never on where a
        /// name appears.
        /// </summary>
        public const uint kDppObjectEvent_ThumbnailListChanged = 0x00000000;
        public const uint kDppObjectEvent_ThumbnailListCompleted = 0x00000003;
        public const uint kDppObjectEvent_ThumbnailListDeleted = 0x00000002;
        public const uint kDppObjectEvent_ThumbnailListAdded = 0x00000006;
        public const uint kDppObjectEvent_ThumbnailListRenamed = 0x00000007;
        /// <summary>
        /// ReadyImage is 1, placed after the list events though its value falls between
        /// ThumbnailListChanged (0) and ThumbnailListDeleted (2).
        /// </summary>
        public const uint kDppObjectEvent_ReadyImage = 0x00000001;
        public const uint kDppObjectEvent_ImageChanged = 0x00000004;
        public const uint kDppObjectEvent_PropertyChanged = 0x00000005;
        /// <summary>
        /// The codes skip from 0x07 to 0x0A; 0x08 and 0x09 have no name here, so a switch built
        /// only from these constants sends them to its default branch, as it does Unknown.
        /// </summary>
        public const uint kDppObjectEvent_BatchProcessCurrentProgress = 0x0000000A;
        public const uint kDppObjectEvent_BatchProcessCompleted = 0x0000000B;
        public const uint kDppObjectEvent_ReadyProperty = 0x0000000C;
        public const uint kDppObjectEvent_PreviewSetupCompleted = 0x0000000D;
        /// <summary>
        /// The four HDRComposite codes are consecutive, 0x0E through 0x11, alternating progress and
        /// completion: batch progress 0x0E, batch completed 0x0F, preview progress 0x10, preview
        /// completed 0x11.
        /// </summary>
        public const uint kDppObjectEvent_HDRComposite_BatchProcessCurrentProgress = 0x0000000E;
        public const uint kDppObjectEvent_HDRComposite_BatchProcessCompleted = 0x0000000F;
        public const uint kDppObjectEvent_HDRComposite_PreviewProcessCurrentProgress = 0x00000010;
        public const uint kDppObjectEvent_HDRComposite_PreviewProcessCompleted = 0x00000011;
        public const uint kDppObjectEvent_DevelopProcessCurrentProgress = 0x00000012;
        /// <summary>
        /// The three Ready codes for histograms and gamma run 0x13, 0x14, 0x15, directly after
        /// DevelopProcessCurrentProgress at 0x12.
        /// </summary>
        public const uint kDppObjectEvent_ReadyYRGBHistogram = 0x00000013;
        public const uint kDppObjectEvent_ReadyRawGamma = 0x00000014;
        public const uint kDppObjectEvent_ReadyRawHistogram = 0x00000015;
        /// <summary>
        /// The batch-task codes start a new block at 0x20; the values 0x16 through 0x1F have no
        /// names here. ImageChangedForScroll at 0x22 continues the block, and is separate from
        /// ImageChanged at 0x04.
        /// </summary>
        public const uint kDppObjectEvent_BatchTaskCurrentProgress = 0x00000020;
        public const uint kDppObjectEvent_BatchTaskCompleted = 0x00000021;
        public const uint kDppObjectEvent_ImageChangedForScroll = 0x00000022;



        //*** FileOperationMask ***

        private const int kDppFileOperationMask_NeedParse = unchecked((int)0x80000000);

        // NeedParse
        private const int kDppFileOperationMask_NeedParseCore = (kDppFileOperationMask_NeedParse + 0x00010000);
        /// <summary>
        /// kDppFileOperationMask_NeedParse is the sign bit of an int; the unchecked cast is
        /// required because 0x80000000 is a uint literal larger than int.MaxValue, and a constant
        /// conversion is checked by default and would not compile. Adding 0x00010000 gives
        /// NeedParseCore, 0x80010000, and adding 0x00020000 gives this ExifXMP mask, 0x80020000
        /// (-2147352576). Every filter mask and sort key built on them is therefore a negative int.
        /// </summary>
        private const int kDppFileOperationMask_NeedParseExifXMP = (kDppFileOperationMask_NeedParse + 0x00020000);


        /// <summary>
        /// None and FileType carry no parse flag, so they stay small positive ints; among the
        /// filter masks and sort keys here, a negative value is exactly one that sets the parse
        /// bit. As a mask, None has no bits set, so AND-ing any value with it gives zero.
        /// </summary>
        public const int kDppFileOperationFilterMask_None = 0; // No filter select.
        public const int kDppFileOperationFilterMask_FileType = 1; // All File Type

        // ask NeedParse
        public const int kDppFileOperationFilterMask_Checkmark = (kDppFileOperationMask_NeedParseCore + 0x0002);
        /// <summary>
        /// Checkmark is 0x80010000 + 0x0002 = 0x80010002, while Rating is built on the ExifXMP flag
        /// and comes to 0x80020004. Every filter's low 16 bits is a distinct single bit, 0x0002
        /// through 0x1000, also distinct from FileType's 0x0001. OR-ing Checkmark and Rating gives
        /// 0x80030006, which keeps both parse flags and both low bits, so each filter can still be
        /// found by AND.
        /// </summary>
        public const int kDppFileOperationFilterMask_Rating = (kDppFileOperationMask_NeedParseExifXMP + 0x0004);
        /// <summary>
        /// DateTime on the Core flag: 0x80010000 + 0x0008 = 0x80010008, or -2147418104 as an int.
        /// </summary>
        public const int kDppFileOperationFilterMask_DateTime = (kDppFileOperationMask_NeedParseCore + 0x0008);
        public const int kDppFileOperationFilterMask_ModelName = (kDppFileOperationMask_NeedParseCore + 0x0010);
        public const int kDppFileOperationFilterMask_LensName = (kDppFileOperationMask_NeedParseCore + 0x0020);
        public const int kDppFileOperationFilterMask_ISOSpeedRatings = (kDppFileOperationMask_NeedParseCore + 0x0040);
        public const int kDppFileOperationFilterMask_ShutterSpeedValue = (kDppFileOperationMask_NeedParseCore + 0x0080);
        /// <summary>
        /// ApertureValue sets bit 8 of the low half: 0x80010000 + 0x0100 = 0x80010100.
        /// </summary>
        public const int kDppFileOperationFilterMask_ApertureValue = (kDppFileOperationMask_NeedParseCore + 0x0100);
        public const int kDppFileOperationFilterMask_FocalLength = (kDppFileOperationMask_NeedParseCore + 0x0200);
        public const int kDppFileOperationFilterMask_RawType = (kDppFileOperationMask_NeedParseCore + 0x0400);
        public const int kDppFileOperationFilterMask_HasRecipe = (kDppFileOperationMask_NeedParseCore + 0x0800);
        /// <summary>
        /// PSFScore holds the highest low bit in use, 0x1000, giving 0x80011000; the next free
        /// single bit in the low half is 0x2000.
        /// </summary>
        public const int kDppFileOperationFilterMask_PSFScore = (kDppFileOperationMask_NeedParseCore + 0x1000);


        //*** FileOperationSortKey ***
        public const int kDppFileOperationSortKey_None = 0; // No filter select.
        /// <summary>
        /// Sort keys are ordinals, not bits, so two sort keys cannot be OR-ed into one meaningful
        /// value. Filename 1 and FileExtension 2 need no parse flag and stay positive.
        /// </summary>
        public const int kDppFileOperationSortKey_Filename = 1; // File name
        public const int kDppFileOperationSortKey_FileExtension = 2; // File extension

        // NeedParse
        public const int kDppFileOperationSortKey_DateTime = (kDppFileOperationMask_NeedParseCore + 0x0003);
        /// <summary>
        /// Checkmark is 0x80010000 + 4 = 0x80010004, following DateTime at 0x80010003. Sort keys
        /// and filter masks share a numeric space: the ISOSpeedRatings sort key, 0x80010000 +
        /// 0x0008, equals the DateTime filter mask, 0x80010008. The meaning of a value therefore
        /// depends on which parameter it is passed as, not on the value alone.
        /// </summary>
        public const int kDppFileOperationSortKey_Checkmark = (kDppFileOperationMask_NeedParseCore + 0x0004);
        /// <summary>
        /// Rating is the only sort key built on the ExifXMP flag: 0x80020000 + 5 = 0x80020005. Its
        /// low half, 5, still continues the shared ordinal sequence.
        /// </summary>
        public const int kDppFileOperationSortKey_Rating = (kDppFileOperationMask_NeedParseExifXMP + 0x0005);
        public const int kDppFileOperationSortKey_ModelName = (kDppFileOperationMask_NeedParseCore + 0x0006);
        public const int kDppFileOperationSortKey_LensName = (kDppFileOperationMask_NeedParseCore + 0x0007);
        public const int kDppFileOperationSortKey_ISOSpeedRatings = (kDppFileOperationMask_NeedParseCore + 0x0008);
        public const int kDppFileOperationSortKey_ShutterSpeedValue = (kDppFileOperationMask_NeedParseCore + 0x0009);
        public const int kDppFileOperationSortKey_ApertureValue = (kDppFileOperationMask_NeedParseCore + 0x000A);
        public const int kDppFileOperationSortKey_FocalLength = (kDppFileOperationMask_NeedParseCore + 0x000B);
        /// <summary>
        /// UserCustom is a plain 12 with no parse flag, yet it fills the ordinal slot 0x0C between
        /// FocalLength (low half 0x0B) and ImageSize (0x0D). Masking any sort key with 0xFFFF
        /// therefore gives the ordinals 1 through 16 with no gaps and no repeats. Only the flag
        /// bits above them differ.
        /// </summary>
        public const int kDppFileOperationSortKey_UserCustom = 12; // User Sort
        public const int kDppFileOperationSortKey_ImageSize = (kDppFileOperationMask_NeedParseCore + 0x000D);
        public const int kDppFileOperationSortKey_RawType = (kDppFileOperationMask_NeedParseCore + 0x000E);
        public const int kDppFileOperationSortKey_HasRecipe = (kDppFileOperationMask_NeedParseCore + 0x000F);
        /// <summary>
        /// PSFScore ends the sequence at 0x80010000 + 0x10 = 0x80010010, so the next unused ordinal
        /// is 0x11.
        /// </summary>
        public const int kDppFileOperationSortKey_PSFScore = (kDppFileOperationMask_NeedParseCore + 0x0010);

        // kDppMWGetRecipe Target
        public const int kDppMWGetRecipeTarget_Default = 0;
        /// <summary>
        /// The recipe targets are plain ordinals with no flags: Default 0, PriorityToNormal 1.
        /// </summary>
        public const int kDppMWGetRecipeTarget_PriorityToNormal = 1;

        //=============================================================================
        // Property
        //=============================================================================
        //
        // Property(group)ID
        //

        // Standard
        public const uint PropID_Standard                       = (0x00010000U);
        /// <summary>
        /// Property IDs keep their group in the upper 16 bits and the item in the lower 16.
        /// ModelID, 0x00010001, belongs to PropID_Standard because 0x00010001 &amp; 0xFFFF0000
        /// equals 0x00010000. Group sections below follow the same rule with their own base
        /// constants.
        /// </summary>
        public const uint PropID_ModelID                        = (0x00010001U);
        public const uint PropID_Orientation                    = (0x00010002U);
        /// <summary>
        /// OrientationAngle shares its low half, 0x0002, with Orientation (0x00010002), but its
        /// upper half is 0xFFFF. Masking it with 0xFFFF0000 gives 0xFFFF0000, not PropID_Standard,
        /// so it fails a group test against the standard group. WhiteBalanceEx, PictureStyleEx,
        /// YCNoiseReduction and the other 0xFFFF-prefixed IDs follow the same pattern.
        /// </summary>
        public const uint PropID_OrientationAngle               = (0xFFFF0002U);
        public const uint PropID_ArbitraryAngle                 = (0x00010003U);
        public const uint PropID_Name                           = (0x00010004U);
        public const uint PropID_DateTime                       = (0x00010005U);
        public const uint PropID_Attribute                      = (0x00010006U);
        public const uint PropID_DateTimeInMillis               = (0x00010007U);
        public const uint PropID_ModelName                      = (0x00010008U);
        public const uint PropID_LensName                       = (0x00010009U);
        /// <summary>
        /// ISOSpeedRatings through FocalLength take 0x26 to 0x29, yet they are declared before
        /// SubSecTimeOriginal at 0x0E. The list does not follow value order.
        /// </summary>
        public const uint PropID_ISOSpeedRatings                = (0x00010026U);
        public const uint PropID_ShutterSpeedValue              = (0x00010027U);
        public const uint PropID_ApertureValue                  = (0x00010028U);
        public const uint PropID_FocalLength                    = (0x00010029U);
        public const uint PropID_SubSecTimeOriginal             = (0x0001000EU);
        public const uint PropID_HilightTonePriority            = (0x00010010U);
        public const uint PropID_RelativeOrientation            = (0x00010015U);
        public const uint PropID_BasePictureStyle               = (0x00010016U);
        public const uint PropID_RelativeOrientationTotalValue  = (0x00010018U);
        public const uint PropID_PictureStyleUserCaption        = (0x00010020U);
        public const uint PropID_PictureStyleFileCaption        = (0x00010021U);
        public const uint PropID_PictureStyleCaption            = (0x00010022U);
        public const uint PropID_WhiteBalanceCaption            = (0x00010025U);
        public const uint PropID_MakerName                      = (0x00010030U);
        public const uint PropID_Software                       = (0x00010031U);
        public const uint PropID_0th_bitsPerSample              = (0x00010040U);
        public const uint PropID_0th_sampleFormat               = (0x00010041U);
        public const uint PropID_0th_photometricInterpretation  = (0x00010042U);
        public const uint PropID_LensDownloadID                 = (0x00010050U);
        public const uint PropID_DefaultExtenderType            = (0x00010060U);
        public const uint PropID_ExtenderType                   = (0x00010061U);
        public const uint PropID_ExtenderInfo                   = (0x00010062U);
        public const uint PropID_ExtenderMagnification          = (0x00010065U);
        /// <summary>
        /// Rating, Checkmark and PSFScore are consecutive, 0x0100 through 0x0102, within the
        /// standard group.
        /// </summary>
        public const uint PropID_Rating                         = (0x00010100U);
        public const uint PropID_Checkmark                      = (0x00010101U);
        public const uint PropID_PSFScore                       = (0x00010102U);


        // ColorSpaceProperties
        public const uint PropID_ColorSpace                     = (0x00010200U);
        /// <summary>
        /// The color-space IDs reuse the standard group with low halves starting at 0x0200.
        /// HDRProcessMode (0x0250) and IsDRPProcess (0x0255) sit later in the same 0x02xx block.
        /// </summary>
        public const uint PropID_DevelopEngine                  = (0x00010201U);
        public const uint PropID_ColorSpaceDefault              = (0x00010202U);
        public const uint PropID_HDRProcessMode                 = (0x00010250U);
        public const uint PropID_IsDRPProcess                   = (0x00010255U);

        // File Paths
        public const uint PropID_FilePath               = (0x00010300U);
        /// <summary>
        /// FilePath is 0x0300 and SavePath 0x0301, a separate 0x03xx block in the standard group.
        /// </summary>
        public const uint PropID_SavePath               = (0x00010301U);

        // RawImageResizeMode
        public const uint PropID_RawImageResizeMode     = (0x00010400U);

        // Image Properties
        public const uint PropID_IsSupportedFile        = (0x00010F00U);
        /// <summary>
        /// The image-property IDs occupy low halves 0x0F00 through 0x0FF1 of the standard group.
        /// They skip values, for example 0x0F04, 0x0F06 and 0x0F07, so a range check must not
        /// assume every value in the block is named.
        /// </summary>
        public const uint PropID_IsRawFile              = (0x00010F01U);
        public const uint PropID_IsMultipleExposure     = (0x00010F02U);
        public const uint PropID_IsDPRAWFile            = (0x00010F03U);
        public const uint PropID_EncryptMode            = (0x00010F05U);
        public const uint PropID_QuickDevelopMode       = (0x00010F08U);
        public const uint PropID_FaceReLighting         = (0x00010F09U);
        public const uint PropID_IsCreativeZoneMode     = (0x00010F10U);
        public const uint PropID_ImageResolution        = (0x00010F20U);
        public const uint PropID_HasLensData            = (0x00010F50U);
        public const uint PropID_HasDLOLensData         = (0x00010F51U);
        public const uint PropID_DLOApplyStatusWarning  = (0x00010F52U);
        public const uint PropID_HasICCProfile          = (0x00010F55U);
        public const uint PropID_IsFishEyeLens          = (0x00010F60U);
        public const uint PropID_LensDistanceInfo       = (0x00010F70U);
        public const uint PropID_FirmwareVersion        = (0x00010F80U);
        public const uint PropID_RawImageSize           = (0x00010F90U);
        public const uint PropID_CodeValueOfMaxDRL      = (0x00010FF0U);
        /// <summary>
        /// HDRCompatibleMode, 0x00010FF1, has the largest low half of any standard-group ID here.
        /// </summary>
        public const uint PropID_HDRCompatibleMode      = (0x00010FF1U);

        // Develop
        public const uint PropID_Develop                                = (0x00020000U);
        /// <summary>
        /// Develop IDs use group 0x0002. DigitalExposure is 0x00020001, and white-balance items
        /// begin at 0x0101.
        /// </summary>
        public const uint PropID_DigitalExposure                        = (0x00020001U);
        public const uint PropID_WhiteBalance                           = (0x00020101U);
        /// <summary>
        /// WhiteBalanceEx pairs by low half with WhiteBalance (0x0101) under the 0xFFFF prefix. It
        /// does not satisfy a mask test for the Develop group.
        /// </summary>
        public const uint PropID_WhiteBalanceEx                         = (0xFFFF0101U);
        public const uint PropID_ColorTemperature                       = (0x00020102U);
        public const uint PropID_ClickWBPoint                           = (0x00020103U);
        public const uint PropID_WBCoeffs                               = (0x00020104U);
        public const uint PropID_WhiteBalanceShiftGM                    = (0x00020105U);
        public const uint PropID_WhiteBalanceShiftAB                    = (0x00020106U);
        public const uint PropID_ClickWBCoeffs                          = (0x00020107U);
        public const uint PropID_WhiteBalanceShiftABGM                  = (0x00020108U);
        public const uint PropID_ThumbnailClickWBPoint                  = (0x00020120U);
        public const uint PropID_ClickWBRG1G2B                          = (0x00020125U);
        public const uint PropID_ClickWBPacket                          = (0x00020126U);  /*!< for HLL only. */
        public const uint PropID_Linear                                 = (0x00020200U);
        public const uint PropID_Linear14bit                            = (0x00020210U);
        public const uint PropID_AtCaptureUserGamma                     = (0x00020221U);
        public const uint PropID_PictureStyle                           = (0x00020301U);
        /// <summary>
        /// PictureStyleEx's low half, 0x0301, matches PictureStyle (0x00020301).
        /// PictureStyleDetail's 0x0300 matches no Develop ID declared here.
        /// </summary>
        public const uint PropID_PictureStyleDetail                     = (0xFFFF0300U);
        public const uint PropID_PictureStyleEx                         = (0xFFFF0301U);
        public const uint PropID_RawGammaInfo                           = (0x00020302U);
        public const uint PropID_Contrast                               = (0x00020303U);
        public const uint PropID_ColorTone                              = (0x00020304U);
        public const uint PropID_ColorSaturation                        = (0x00020305U);
        public const uint PropID_ToningEffect                           = (0x00020306U);
        public const uint PropID_FilterEffect                           = (0x00020307U);
        public const uint PropID_SharpnessLevel                         = (0x00020308U);
        public const uint PropID_SharpnessFrequency                     = (0x00020309U);
        public const uint PropID_SharpnessThreshold                     = (0x0002030AU);
        public const uint PropID_ShadowCorrect                          = (0x0002030BU);
        public const uint PropID_HilightCorrect                         = (0x0002030CU);
        public const uint PropID_SharpnessMode                          = (0x00020310U);
        public const uint PropID_SharpnessModeEx                        = (0xFFFF0310U);
        public const uint PropID_Sharpness                              = (0x00020311U);
        public const uint PropID_AutoRawGamma                           = (0x00020350U);
        public const uint PropID_RGBGammaInfo                           = (0x00020400U);
        /// <summary>
        /// RawGammaInfoDefault, 0xFFFF0302, pairs by low half with RawGammaInfo (0x00020302) but is
        /// declared much further down.
        /// </summary>
        public const uint PropID_RawGammaInfoDefault                    = (0xFFFF0302U);
        public const uint PropID_ClickShadowPoint                       = (0x00020401U);
        public const uint PropID_ClickGrayPoint                         = (0x00020402U);
        public const uint PropID_ClickHilightPoint                      = (0x00020403U);
        public const uint PropID_RGBGammaExposure                       = (0x00020410U);
        public const uint PropID_RGBGammaContrast                       = (0x00020411U);
        public const uint PropID_AutoLightingOptimizer                  = (0x00020500U);
        public const uint PropID_AutoLightingOptimizerEx                = (0xFFFF0500U);
        public const uint PropID_LightingAssistMode                     = (0x00020501U);
        public const uint PropID_DppLightingAssist                      = (0x00020502U);
        /// <summary>
        /// The noise-reduction items start at low half 0x0600. YCNoiseReduction, 0xFFFF0600, shares
        /// that low half with YNoiseReduction.
        /// </summary>
        public const uint PropID_YNoiseReduction                        = (0x00020600U);
        public const uint PropID_CNoiseReduction                        = (0x00020601U);
        public const uint PropID_PBRNoiseReduction                      = (0x00020610U);
        /// <summary>
        /// The DL items form a consecutive run of low halves, 0x0620 through 0x0628.
        /// </summary>
        public const uint PropID_DLNoiseReduction                       = (0x00020620U);
        public const uint PropID_DLDigitalLensOptimizer                 = (0x00020621U);
        public const uint PropID_DLResult                               = (0x00020622U);
        public const uint PropID_DLCheckerMode                          = (0x00020623U);
        public const uint PropID_DLCheckFilePath                        = (0x00020624U);
        public const uint PropID_DLOutputImageType                      = (0x00020625U);
        public const uint PropID_DLCompressorName                       = (0x00020626U);
        public const uint PropID_DLToolName                             = (0x00020627U);
        public const uint PropID_DLToolVersion                          = (0x00020628U);
        public const uint PropID_YCNoiseReduction                       = (0xFFFF0600U);
        public const uint PropID_JpegNoiseReduction                     = (0x00020650U);
        public const uint PropID_ColorMoireReduction_Strength           = (0x00020670U);
        /// <summary>
        /// The lens items start at 0x0701, but Diffraction (0x070B) is declared between
        /// DigitalLensOptimizer (0x0706) and ChromaticAberrationAdjustR (0x0707). 0x0701 through
        /// 0x070B are all named, and ColorBlurDefault follows at 0x0710.
        /// </summary>
        public const uint PropID_ShootingDistance                       = (0x00020701U);
        public const uint PropID_PeripheralIllumination                 = (0x00020702U);
        public const uint PropID_IlluminationDistortion                 = (0xFFFF0702U);
        public const uint PropID_ChromaticAberration                    = (0x00020703U);
        public const uint PropID_ColorAberrationBlur                    = (0xFFFF0703U);
        public const uint PropID_ColorBlur                              = (0x00020704U);
        public const uint PropID_Distortion                             = (0x00020705U);
        public const uint PropID_DigitalLensOptimizer                   = (0x00020706U);
        public const uint PropID_Diffraction                            = (0x0002070BU);
        public const uint PropID_ChromaticAberrationAdjustR             = (0x00020707U);
        public const uint PropID_ChromaticAberrationAdjustB             = (0x00020708U);
        public const uint PropID_DistortionEffect                       = (0x00020709U);
        public const uint PropID_DistortionEffectAdjust                 = (0x0002070AU);
        public const uint PropID_ColorBlurDefault                       = (0x00020710U);
        public const uint PropID_CopyStampData                          = (0x00020800U);
        public const uint PropID_DustDeleteData                         = (0x00020801U);
        public const uint PropID_DustDeleteDataEx                       = (0xFFFF0801U);
        public const uint PropID_PartAdjustmentData                     = (0x00020802U);
        public const uint PropID_TotalColorTone                         = (0x00020900U);
        public const uint PropID_TotalColorSaturation                   = (0x00020901U);
        /// <summary>
        /// The eight SpecificColor items are consecutive, 0x0910 through 0x0917, after
        /// TotalColorTone (0x0900) and TotalColorSaturation (0x0901).
        /// </summary>
        public const uint PropID_SpecificColor_Red                      = (0x00020910U);
        public const uint PropID_SpecificColor_Orange                   = (0x00020911U);
        public const uint PropID_SpecificColor_Yellow                   = (0x00020912U);
        public const uint PropID_SpecificColor_Green                    = (0x00020913U);
        public const uint PropID_SpecificColor_Aqua                     = (0x00020914U);
        public const uint PropID_SpecificColor_Blue                     = (0x00020915U);
        public const uint PropID_SpecificColor_Purple                   = (0x00020916U);
        public const uint PropID_SpecificColor_Magenda                  = (0x00020917U);
        /// <summary>
        /// PictureStyleDesc items run 0x0A00 through 0x0A09 without gaps; FineDetail then jumps to
        /// 0x0A20.
        /// </summary>
        public const uint PropID_PictureStyleDesc_AtCapture             = (0x00020A00U);
        public const uint PropID_PictureStyleDesc_Auto                  = (0x00020A01U);
        public const uint PropID_PictureStyleDesc_Standard              = (0x00020A02U);
        public const uint PropID_PictureStyleDesc_Portrait              = (0x00020A03U);
        public const uint PropID_PictureStyleDesc_Landscape             = (0x00020A04U);
        public const uint PropID_PictureStyleDesc_Neutral               = (0x00020A05U);
        public const uint PropID_PictureStyleDesc_Faithful              = (0x00020A06U);
        public const uint PropID_PictureStyleDesc_Monochrome            = (0x00020A07U);
        public const uint PropID_PictureStyleDesc_User                  = (0x00020A08U);
        public const uint PropID_PictureStyleDesc_PSFile                = (0x00020A09U);
        public const uint PropID_PictureStyleDesc_FineDetail            = (0x00020A20U);
        /// <summary>
        /// The DPRAW items use the 0x0B block: mode 0x0B01, and the Fo, Bo and Go sub-blocks at
        /// 0x0B10, 0x0B20 and 0x0B30.
        /// </summary>
        public const uint PropID_DPRAWMode                              = (0x00020B01U);
        public const uint PropID_DPFo_Shift                             = (0x00020B10U);
        public const uint PropID_DPFo_Strength                          = (0x00020B12U);
        public const uint PropID_DPBo_ViewPoint                         = (0x00020B20U);
        public const uint PropID_DPBo_ProcessRect                       = (0x00020B21U);
        public const uint PropID_DPGo_ProcessRect                       = (0x00020B30U);
        /// <summary>
        /// The PartAdjustment items use the 0x0C block in steps of two, 0x0C10, 0x0C12, 0x0C20 and
        /// 0x0C22, with ColorMoireReduction at 0x0C30.
        /// </summary>
        public const uint PropID_PartAdjustment_Exposuree               = (0x00020C10U);
        public const uint PropID_PartAdjustment_Contrast                = (0x00020C12U);
        public const uint PropID_PartAdjustment_ColorTone               = (0x00020C20U);
        public const uint PropID_PartAdjustment_ColorSaturation         = (0x00020C22U);
        public const uint PropID_PartAdjustment_ColorMoireReduction     = (0x00020C30U);
        /// <summary>
        /// From RAWBurstModeInfo onward the low halves run from 0x0C40 through 0x0C52. All of them
        /// are named, including HevcActivation_CameraTagName at 0x0C4F.
        /// </summary>
        public const uint PropID_RAWBurstModeInfo                       = (0x00020C40U);
        public const uint PropID_Clarity                                = (0x00020C41U);
        public const uint PropID_RAWMovieInfo                           = (0x00020C42U);
        public const uint PropID_RawMovie_SelnevelLogMatrixMode            = (0x00020C43U);
        public const uint PropID_RawMovie_SelnevelLogSharpnessLevel        = (0x00020C44U);
        public const uint PropID_RawMovie_SelnevelLogColorTone             = (0x00020C45U);
        public const uint PropID_RawMovie_SelnevelLogColorSaturation       = (0x00020C46U);
        public const uint PropID_RawMovie_Vignetting_ShootSetting       = (0x00020C47U);
        public const uint PropID_RawMovie_ColorAberration_ShootSetting  = (0x00020C48U);
        public const uint PropID_RawMovie_NR                            = (0x00020C49U);
        public const uint PropID_RawMovie_YNR_RelativeValue             = (0x00020C4AU);
        public const uint PropID_RawMovie_CNR_RelativeValue             = (0x00020C4BU);
        public const uint PropID_RawMovie_RecipeData                    = (0x00020C4CU);
        public const uint PropID_RawMovie_HasRecipeData                 = (0x00020C4DU);
        public const uint PropID_RawMovie_SelnevelLog                      = (0x00020C4EU);
        public const uint PropID_HevcActivation_CameraTagName           = (0x00020C4FU);
        public const uint PropID_RawMovie_RawMovieInfo                  = (0x00020C50U);
        /// <summary>
        /// FocusBreathing (0x0C52) is listed before SelnevelLogColorSpace (0x0C51), so the order
        /// here does not follow the values.
        /// </summary>
        public const uint PropID_RawMovie_FocusBreathing                = (0x00020C52U);
        /// <summary>
        /// With this entry the run 0x00020C40 through 0x00020C52 is fully used, so a value added to
        /// it would be 0x00020C53.
        /// </summary>
        public const uint PropID_RawMovie_SelnevelLogColorSpace            = (0x00020C51U);

        // Size
        public const uint PropID_Size       = (0x00030000U);
        /// <summary>
        /// Size IDs use group 0x0003. The view sizes are 0x0001 through 0x0004, crop items 0x0100
        /// through 0x0103, ThumbnailDisplayArea 0x0150, ratio and canvas items 0x0200 through
        /// 0x0203, and distortion items 0x0300 through 0x0302.
        /// </summary>
        public const uint PropID_ThumbnailSize = (0x00030001U);
        public const uint PropID_FullviewSize = (0x00030002U);
        public const uint PropID_PreviewSize = (0x00030003U);
        public const uint PropID_DCFSize = (0x00030004U);
        public const uint PropID_ImageCropArea = (0x00030100U);
        public const uint PropID_ImageCropRatioList = (0x00030101U);
        public const uint PropID_ImageCropRatioValue = (0x00030102U);
        public const uint PropID_CircularMaskInfo = (0x00030103U);
        public const uint PropID_ThumbnailDisplayArea = (0x00030150U);
        public const uint PropID_ImageRatio = (0x00030200U);
        public const uint PropID_CanvasSize = (0x00030201U);
        public const uint PropID_ImageRegion = (0x00030202U);
        public const uint PropID_ThumbnailFrameSize = (0x00030203U);
        /// <summary>
        /// The three distortion entries are consecutive: DistortionImageRatio 0x00030300, SliderMax
        /// 0x00030301, SliderMin 0x00030302.
        /// </summary>
        public const uint PropID_DistortionImageRatio = (0x00030300U);
        public const uint PropID_DistortionSliderMax = (0x00030301U);
        public const uint PropID_DistortionSliderMin = (0x00030302U);


        // HDRComposite properties
        public const uint PropID_HDRComposite = (0x00040000U);
        /// <summary>
        /// The HDRComposite items keep group 0x0004 but start their low halves at 0x1000. There are
        /// nine consecutive values, 0x00041000 through 0x00041008.
        /// </summary>
        public const uint PropID_HDRCompositeAutoAlignStatus = (0x00041000U);
        public const uint PropID_HDRCompositePresetParameter = (0x00041001U);
        public const uint PropID_HDRCompositeExposure = (0x00041002U);
        public const uint PropID_HDRCompositeSaturation = (0x00041003U);
        public const uint PropID_HDRCompositeContrast = (0x00041004U);
        public const uint PropID_HDRCompositeDetailStrength = (0x00041005U);
        public const uint PropID_HDRCompositeDetailSmoothness = (0x00041006U);
        public const uint PropID_HDRCompositeDetailVividness = (0x00041007U);
        public const uint PropID_HDRCompositeAutoAlignResult = (0x00041008U);

        // ExpComposite properties
        public const uint PropID_ExpComposite = (0x00050000U);
        /// <summary>
        /// The ExpComposite items likewise start at low half 0x1000 in group 0x0005: five values,
        /// 0x00051000 through 0x00051004.
        /// </summary>
        public const uint PropID_ExpCompositeBackgroundFilePath = (0x00051000U);
        public const uint PropID_ExpCompositeMethod = (0x00051001U);
        public const uint PropID_ExpCompositeRAWExpComposit = (0x00051002U);
        public const uint PropID_ExpCompositeWeight = (0x00051003U);
        public const uint PropID_ExpCompositePosition = (0x00051004U);

        // Focus Stacking
        public const uint PropID_FocusStacking = (0x00060000U);
        /// <summary>
        /// These focus-stacking IDs use the kDppPropID_ prefix with no U suffix or parentheses. The
        /// literals are positive ints, so they convert to uint implicitly in a constant
        /// declaration. They still fall in group 0x0006, starting at 0x1000 like the composite
        /// groups.
        /// </summary>
        public const uint kDppPropID_FocusStackingComplex = 0x00061000;
        public const uint kDppPropID_FocusStackingBokeh = 0x00061001;
        public const uint kDppPropID_FocusStackingSmooth = 0x00061002;
        public const uint kDppPropID_FocusStackingIsAutoBright = 0x00061003;

        // CloudDevelop
        public const uint PropID_CloudDevelop = (0x00070000U);

        //PBR
        public const uint PropID_IsPBRModel = 0x00071000;
        /// <summary>
        /// IsPBRModel (0x00071000) and HasPBRCache (0x00071005) share group 0x0007 with
        /// PropID_CloudDevelop. Low halves 0x1001 through 0x1004 have no names here.
        /// </summary>
        public const uint PropID_HasPBRCache = 0x00071005;

        // Save
        public const uint PropID_SaveSetting = (0x000A0000U);
        /// <summary>
        /// The save-setting IDs use group 0x000A and are consecutive from 0x0001 through 0x000D,
        /// ending at DoUpscaling.
        /// </summary>
        public const uint PropID_SaveRecipePath = (0x000A0001U);
        public const uint PropID_SaveJpegQuality = (0x000A0002U);
        public const uint PropID_SaveImageResolution = (0x000A0003U);
        public const uint PropID_SaveWithICCProfile = (0x000A0004U);
        public const uint PropID_SaveOutputImageSize = (0x000A0005U);
        public const uint PropID_SaveWithFixedAspect = (0x000A0006U);
        public const uint PropID_SaveOnlyRAW = (0x000A0007U);
        public const uint PropID_SaveExifInfoLevel = (0x000A0008U);
        public const uint PropID_SaveOutputType = (0x000A0009U);
        public const uint PropID_SaveImageSizeUnit = (0x000A000AU);
        public const uint PropID_SaveTagNames = (0x000A000BU);
        public const uint PropID_SaveOutputFolder = (0x000A000CU);
        public const uint PropID_DoUpscaling = (0x000A000DU);
        /// <summary>
        /// The two flags are bit 31 and bit 30. The grouped IDs from 0x0001xxxx up to 0x0B00xxxx
        /// leave both bits clear, so OR-ing PropID_Rating with PropID_AtCapture_Flag gives
        /// 0x80010100. AND-ing that with ~(0x80000000 | 0x40000000) recovers 0x00010100.
        /// </summary>
        public const uint PropID_AtCapture_Flag = (0x80000000U);
        public const uint PropID_AtCaptureActualValue_Flag = (0x40000000U);

        // PrintSetting
        public const uint PropID_PrintSetting = (0x000B0000U);
        /// <summary>
        /// The print-setting IDs use group 0x000B and run consecutively from 0x0001 through 0x0007.
        /// </summary>
        public const uint PropID_PrintMode = (0x000B0001U);
        public const uint PropID_SelectedPrintProfilePath = (0x000B0002U);
        public const uint PropID_RenderingIntentOfPrintProfile = (0x000B0003U);
        public const uint PropID_SelectedCMYKProfilePath = (0x000B0004U);
        public const uint PropID_RenderingIntentOfCMYKProfile = (0x000B0005U);
        public const uint PropID_SelectedMonitorProfilePath = (0x000B0006U);
        public const uint PropID_PrintProofMode = (0x000B0007U);

        // Others
        public const uint PropID_Other = (0x000F0000U);
        /// <summary>
        /// Group 0x000F gathers miscellaneous IDs in sub-blocks by low half: 0x0001, 0x0100,
        /// 0x0300, 0x0400, 0x0500, 0x0600 and 0x0700. UserDefinedData sits far above them at
        /// 0xF000.
        /// </summary>
        public const uint PropID_ImageAngle = (0x000F0001U);
        public const uint PropID_UserSetImageCropInfo           = (0x000F0100U);
        public const uint PropID_IsImageCropped                 = (0x000F0101U);
        public const uint PropID_DevelopQuality                 = (0x000F0300U);
        public const uint PropID_CacheLevel                     = (0x000F0400U);
        public const uint PropID_ThorughColorMatcing            = (0x000F0410U);
        public const uint PropID_PictureStyleFileData           = (0x000F0500U);
        public const uint PropID_CopyStampDataBody              = (0x000F0510U);
        public const uint PropID_DustDeleteDataBody             = (0x000F0511U);
        public const uint PropID_DevelopFocalLength             = (0x000F0512U);
        public const uint PropID_DLOAbeLensDataBody             = (0x000F0520U);
        public const uint PropID_DLORecoveryLensDataBody        = (0x000F0521U);
        public const uint PropID_DLODebugMode                   = (0x000F0522U);
        public const uint PropID_FaceInfoArray                  = (0x000F0530U);
        public const uint PropID_UseLensCommunicationData       = (0x000F0550U);
        public const uint PropID_PartAdjustmentDataBody         = (0x000F0560U);
        /// <summary>
        /// The three JpegALO gamma tables are consecutive, Low 0x0600, Standard 0x0601 and Strong
        /// 0x0602.
        /// </summary>
        public const uint PropID_Process_JpegALO_GammaTable_Low = (0x000F0600U);
        public const uint PropID_Process_JpegALO_GammaTable_Standard = (0x000F0601U);
        public const uint PropID_Process_JpegALO_GammaTable_Strong = (0x000F0602U);
        /// <summary>
        /// The 0x0700 block runs without gaps from PreviewScaleSwitchingType at 0x0700 to
        /// AutoExposureBracketingCaption at 0x070F. The next named value is VPP_RGBData at 0x0740.
        /// </summary>
        public const uint PropID_PreviewScaleSwitchingType      = (0x000F0700U);
        public const uint PropID_IsTooltipEnabled               = (0x000F0701U);
        public const uint PropID_Owner                          = (0x000F0702U);
        public const uint PropID_ShootingModeString             = (0x000F0703U);
        public const uint PropID_MeteringModeString             = (0x000F0704U);
        public const uint PropID_FileSizeString                 = (0x000F0705U);
        public const uint PropID_DateTimeCaption                = (0x000F0706U);
        public const uint PropID_IsRecipeModifiedFromCaptured   = (0x000F0707U);
        public const uint PropID_FullviewSizeAtCaptured         = (0x000F0708U);
        public const uint PropID_ExposureCompensationCaption     = (0x000F0709U);
        public const uint PropID_ISOSpeedRatingsCaption         = (0x000F070AU);
        public const uint PropID_ShutterSpeedValueCaption       = (0x000F070BU);
        public const uint PropID_ApertureValueCaption           = (0x000F070CU);
        public const uint PropID_FocalLengthCaption             = (0x000F070DU);
        public const uint PropID_FullviewSizeAtCapturedCaption  = (0x000F070EU);
        public const uint PropID_AutoExposureBracketingCaption  = (0x000F070FU);
        /// <summary>
        /// The VPP and movie-playback items run 0x0740 through 0x074A without gaps.
        /// </summary>
        public const uint PropID_VPP_RGBData                    = (0x000F0740U);
        public const uint PropID_VPP_ExifData                   = (0x000F0741U);
        public const uint PropID_VPP_JPEGStream                 = (0x000F0742U);
        public const uint PropID_FileBreakInfo                  = (0x000F0743U);
        public const uint PropID_IsOriginalSelnevelMovieFile       = (0x000F0744U);
        public const uint PropID_IsSoundMuted                   = (0x000F0745U);
        public const uint PropID_SoundVolume                    = (0x000F0746U);
        public const uint PropID_ViewingLUTStatus               = (0x000F0747U);
        public const uint PropID_VPP_ViewAssistMode             = (0x000F0748U);
        public const uint PropID_VPP_IsHDRDisplayEnabled        = (0x000F0749U);
        public const uint PropID_VPP_IsHDRIconRequired          = (0x000F074AU);
        /// <summary>
        /// Is64bitMode starts a new run at 0x0762; low halves 0x074B through 0x0761 have no names
        /// here. The run continues without gaps to CanUseCrxEncModule at 0x076C.
        /// </summary>
        public const uint PropID_Is64bitMode                    = (0x000F0762U);
        public const uint PropID_CHHL_CanUseHEVCCodec           = (0x000F0763U);
        public const uint PropID_CHHL_CanActivateHEVCCodec      = (0x000F0764U);
        public const uint PropID_CHHL_IsHEVCMovie               = (0x000F0765U);
        public const uint PropID_CHHL_IsSupportedHEVCCodec      = (0x000F0766U);
        public const uint PropID_CanUseFaceDetectModule         = (0x000F0767U);
        public const uint PropID_CanUseDeepLearningModule       = (0x000F0768U);
        public const uint PropID_DL_DataPath                    = (0x000F0769U);
        public const uint PropID_IngoreFileRecipe               = (0x000F076AU);
        public const uint PropID_CanUseUpsModule                = (0x000F076BU);
        public const uint PropID_CanUseCrxEncModule             = (0x000F076CU);


        // UserDefinedData
        public const uint PropID_UserDefinedData                = (0x000FF000U);


        // ParseData
        public const uint PROPID_PARSEDATA = (0x001E0000U);
        /// <summary>
        /// IsDpp3EngineModel, 0x001E0031, carries the PROPID_PARSEDATA upper half 0x001E, so
        /// masking it with 0xFFFF0000 yields PROPID_PARSEDATA.
        /// </summary>
        public const uint PropID_Parse_IsDpp3EngineModel = 0x001E0031;
        public const uint PROPID_PARSEDATA_REF = (0x001F0000U);
        /// <summary>
        /// The IDs after PROPID_PARSEDATA_REF share its upper half 0x001F, with low halves in the
        /// 0xF5xx to 0xF6xx range. They are not in value order: LensDistortionRequired (0xF574)
        /// precedes IsFocusBracket (0xF56D) and CameraGroupID (0xF56E), followed by 0xF596, 0xF615
        /// and 0xF622.
        /// </summary>
        public const uint PropID_Parse_LensDistortionRequired = 0x001FF574;
        public const uint kDppPropID_Parse_IsFocusBracket = 0x001FF56D;
        public const uint kDppPropID_Parse_CameraGroupID = 0x001FF56E;
        public const uint kDppPropID_Parse_IsSelnevelLog3 = 0x001FF596;
        public const uint kDppPropID_Parse_ViewAssistType = 0x001FF615;
        public const uint kDppPropID_Parse_IsProcessedCR3 = 0x001FF622;



        // ProcessData
        public const uint PROPID_PROCESSDATA_REF = (0x002F0000U);
        /// <summary>
        /// DecodeStatus, 0x002F0099, carries the PROPID_PROCESSDATA_REF upper half 0x002F.
        /// </summary>
        public const uint PropID_DecodeStatus = (0x002F0099U);

        // Batch
        public const uint PropID_External       = (0x0B000000U);
        /// <summary>
        /// The batch IDs put 0x0B in the top byte, under PropID_External (0x0B000000). Items 1
        /// through 9 follow consecutively, so masking with 0xFFFF0000 gives 0x0B000000 for all of
        /// them.
        /// </summary>
        public const uint BatchPropID_DustDeleteData            = (0x0B000001U);
        public const uint BatchPropID_AutoLightingOptimizer     = (0x0B000002U);
        public const uint BatchPropID_DigitalLensOptimizer      = (0x0B000003U);
        public const uint BatchPropID_AutoRawGamma              = (0x0B000004U);
        public const uint BatchPropID_Rename                    = (0x0B000005U);
        public const uint BatchPropID_Print                     = (0x0B000006U);
        public const uint BatchPropID_LensDownload              = (0x0B000007U);
        public const uint BatchPropID_ExpComposite              = (0x0B000008U);
        public const uint BatchPropID_FaceReLighting            = (0x0B000009U);
        
        //
        // Property item ID
        //
        public const uint PropertyGroupID_DigitalExposure               = (0x00000001U);
        /// <summary>
        /// Property item IDs form their own small numeric space, separate from the PropID values
        /// above. DigitalExposure here is 1, while the property ID PropID_DigitalExposure is
        /// 0x00020001, so a value must be read according to the parameter it is passed to.
        /// </summary>
        public const uint PropertyGroupID_WhiteBalance                  = (0x00000002U);
        public const uint PropertyGroupID_PictureStyle                  = (0x00000003U);
        public const uint PropertyGroupID_Sharpness                     = (0x00000004U);
        public const uint PropertyGroupID_AutoLightingOptimizer         = (0x00000005U);
        public const uint PropertyGroupID_RGBGamma                      = (0x00000006U);
        public const uint PropertyGroupID_NoiseReduction                = (0x00000007U);
        public const uint PropertyGroupID_Orientation                   = (0x00000008U);
        public const uint PropertyGroupID_ColorSpace                    = (0x00000009U);
        public const uint PropertyGroupID_ColorAdjustment               = (0x0000000AU);
        public const uint PropertyGroupID_LensAdjustment                = (0x0000000BU);
        public const uint PropertyGroupID_CropRotate                    = (0x0000000CU);
        public const uint PropertyGroupID_CopyStamp                     = (0x0000000DU);
        public const uint PropertyGroupID_DPRAW                         = (0x0000000EU);
        public const uint PropertyGroupID_PictureStyleDetail            = (0x0000000FU);
        /// <summary>
        /// RawImageResizeModeForRecipe uses the low range at 0x10. RawImageResizeMode is 0x11D in
        /// the upper range.
        /// </summary>
        public const uint PropertyGroupID_RawImageResizeModeForRecipe   = (0x00000010U);
        /// <summary>
        /// PartAdjustment sits at 0x11F, in the file-information range, while
        /// PartAdjustmentForRecipe keeps the low byte 0x1F in the low range.
        /// </summary>
        public const uint PropertyGroupID_PartAdjustment                = (0x0000011FU);
        public const uint PropertyGroupID_PartAdjustmentForRecipe       = (0x0000001FU);
        /// <summary>
        /// HDRProcessMode at 0x11 is declared after the PartAdjustment pair, but in value it
        /// continues the low run straight after 0x10.
        /// </summary>
        public const uint PropertyGroupID_HDRProcessMode                = (0x00000011U);
        public const uint PropertyGroupID_Clarity                       = (0x00000012U);
        public const uint PropertyGroupID_RawMovie                      = (0x00000013U);
        /// <summary>
        /// The low range is consecutive from 0x01 through QuickDevelopMode at 0x14, with
        /// PartAdjustmentForRecipe apart at 0x1F; the next free low value is 0x15.
        /// </summary>
        public const uint PropertyGroupID_QuickDevelopMode              = (0x00000014U);

        /// <summary>
        /// The upper range starts at 0x101. Combined items have their own values rather than OR-ed
        /// parts: CheckMark_Rating is 0x103 and happens to equal 0x101 | 0x102, but ModelName_Owner
        /// is 0x108 while 0x106 | 0x107 is 0x107.
        /// </summary>
        public const uint PropertyGroupID_CheckMark                     = (0x00000101U);
        public const uint PropertyGroupID_Rating                        = (0x00000102U);
        public const uint PropertyGroupID_CheckMark_Rating              = (0x00000103U);
        public const uint PropertyGroupID_FileName                      = (0x00000104U);
        public const uint PropertyGroupID_PhotoDate                     = (0x00000105U);
        public const uint PropertyGroupID_ModelName                     = (0x00000106U);
        public const uint PropertyGroupID_Owner                         = (0x00000107U);
        public const uint PropertyGroupID_ModelName_Owner               = (0x00000108U);
        /// <summary>
        /// Tv 0x109 and Av 0x10A are followed by the combined Tv_Av 0x10B, the same single, single,
        /// combined pattern used for ShootingMode and Measure (0x10D to 0x10F) and LensName and
        /// Focal (0x110 to 0x112).
        /// </summary>
        public const uint PropertyGroupID_Tv                            = (0x00000109U);
        public const uint PropertyGroupID_Av                            = (0x0000010AU);
        public const uint PropertyGroupID_Tv_Av                         = (0x0000010BU);
        public const uint PropertyGroupID_Iso                           = (0x0000010CU);
        public const uint PropertyGroupID_ShootingMode                  = (0x0000010DU);
        public const uint PropertyGroupID_Measure                       = (0x0000010EU);
        public const uint PropertyGroupID_ShootingMode_Measure          = (0x0000010FU);
        public const uint PropertyGroupID_LensName                      = (0x00000110U);
        public const uint PropertyGroupID_Focal                         = (0x00000111U);
        public const uint PropertyGroupID_LensName_Focal                = (0x00000112U);
        /// <summary>
        /// ImageSize (0x113), RawKind (0x114) and FileSize (0x115) precede the two combinations:
        /// ImageSize_RawKind (0x116) and ImageSize_RawKind_FileSize (0x117).
        /// </summary>
        public const uint PropertyGroupID_ImageSize                     = (0x00000113U);
        public const uint PropertyGroupID_RawKind                       = (0x00000114U);
        public const uint PropertyGroupID_FileSize                      = (0x00000115U);
        public const uint PropertyGroupID_ImageSize_RawKind             = (0x00000116U);
        public const uint PropertyGroupID_ImageSize_RawKind_FileSize    = (0x00000117U);
        public const uint PropertyGroupID_Extension                     = (0x00000118U);
        public const uint PropertyGroupID_RecipeExist                   = (0x00000119U);
        public const uint PropertyGroupID_LensAdjustmentEx              = (0x0000011AU);
        public const uint PropertyGroupID_ExposureComp                  = (0x0000011BU);
        public const uint PropertyGroupID_IsoThumnail                   = (0x0000011CU);
        public const uint PropertyGroupID_RawImageResizeMode            = (0x0000011DU);
        /// <summary>
        /// PSFScore at 0x11E, followed by PartAdjustment at 0x11F, completes the upper run 0x101
        /// through 0x11F with every value named.
        /// </summary>
        public const uint PropertyGroupID_PSFScore                      = (0x0000011EU);

        // Constants

        public const int DPP_MAX_NAME = 256;
        /// <summary>
        /// These limits are int, so they can size arrays or bound loops without a cast.
        /// DPP_MAX_PATH is 260, four more than DPP_MAX_NAME, and DPP_TRANSFER_BLOCK_SIZE, 512, is
        /// twice DPP_MAX_NAME.
        /// </summary>
        public const int DPP_MAX_PATH = 260;
        public const int DPP_TRANSFER_BLOCK_SIZE  = 512;

        // Parameter size definitions

        private const int DPP_MAX_GAMMAPOINTNUM = 16;       /* Maximum number of gamma points */

        //=============================================================================
        //
        // the constant of DPPMW   
        //

        //-----------------------------------------------
        // DPP_ERRORID
        //  31  30  29  28  27  26  25  24  23  22  21  20  19  18  17  16
        // +----+----+----+----+----+----+----+----+----+----+----+----+----+----+----+----+
        // |ISS |    COMPONENT ID   |           RESERVED                  |     ERROR ID      |
        // +----+----+----+----+----+----+----+----+----+----+----+----+----+----+----+----+
        // 15                                                                               0
        // +----+----+----+----+----+----+----+----+----+----+----+----+----+----+----+----+
        // |                                      ERROR ID                                   |
        // +----+----+----+----+----+----+----+----+----+----+----+----+----+----+----+----+
        //-----------------------------------------------
        //
        // DPP_ERRORID Define
        //
        public const uint DPP_ISSPECIFIC_MASK   = 0x80000000;       // "IS SPECIFIC?" Bit mask
        /// <summary>
        /// The four masks cover all 32 bits with no overlap: 0x80000000 | 0x7F000000 | 0x00FF0000 |
        /// 0x0000FFFF = 0xFFFFFFFF. For 0x03000022, AND with DPP_ISSPECIFIC_MASK gives 0 and
        /// DPP_COMPONENTID_MASK gives 0x03000000 (HL_SDK). DPP_RESERVED_MASK gives 0, and
        /// DPP_ERRORID_MASK gives 0x22, DPP_ERR_FILE_NOT_FOUND.
        /// </summary>
        public const uint DPP_COMPONENTID_MASK  = 0x7F000000;       // "COMPONENT ID" Bit mask
        public const uint DPP_RESERVED_MASK     = 0x00FF0000;       // "RESERVED" Bit mask
        public const uint DPP_ERRORID_MASK      = 0x0000FFFF;       // "ERROR ID" Bit mask

        //
        // "COMPONENT ID"(Generic error) Define
        //
        public const uint DPP_CMP_ID_CLIENT_COMPONENTID         = 0x01000000;       // Component ID:Client
        /// <summary>
        /// The component IDs are already shifted into bits 24 to 30, so they combine with an error
        /// ID by OR: DPP_CMP_ID_LLSDK_COMPONENTID | DPP_ERR_FILE_READ_ERROR gives 0x02000027. The
        /// seven-bit field allows components up to 0x7F000000.
        /// </summary>
        public const uint DPP_CMP_ID_LLSDK_COMPONENTID          = 0x02000000;       // Component ID:LL_SDK
        public const uint DPP_CMP_ID_HLSDK_COMPONENTID          = 0x03000000;       // Component ID:HL_SDK

        //
        // Generic error ID List
        //
        public const uint DPP_ERR_OK                            = 0x00000000U;
        /// <summary>
        /// DPP_ERR_OK is 0 across all 32 bits. A code such as 0x01000000 has a zero error-ID field
        /// but a component set, so it differs from DPP_ERR_OK. Code that may receive component bits
        /// must mask with DPP_ERRORID_MASK before comparing. The generic IDs run 0x01 through 0x0E
        /// without gaps.
        /// </summary>
        public const uint DPP_ERR_UNIMPLEMENTED                 = 0x00000001U; /*!< The function is unimplemented.  */
        public const uint DPP_ERR_INTERNAL_ERROR                = 0x00000002U; /*!< An internal error occurred.  */
        public const uint DPP_ERR_MEM_ALLOC_FAILED              = 0x00000003U; /*!< A failure occurred allocating memory.  */
        public const uint DPP_ERR_MEM_FREE_FAILED               = 0x00000004U; /*!< A failure occurred freeing memory. */
        public const uint DPP_ERR_OPERATION_CANCELLED           = 0x00000005U; /*!< An operation is destroyed suddenly. */
        public const uint DPP_ERR_INCOMPATIBLE_VERSION          = 0x00000006U; /*!< Incompatible version. */
        public const uint DPP_ERR_NOT_SUPPORTED                 = 0x00000007U; /*!< It is not supported. */
        public const uint DPP_ERR_UNEXPECTED_EXCEPTION          = 0x00000008U; /*!< An exception other than an expectation generated. */
        public const uint DPP_ERR_PROTECTION_VIOLATION          = 0x00000009U; /*!< An attempt was made to execute an operation to which there is no access right. */
        public const uint DPP_ERR_MISSING_SUBCOMPONENT          = 0x0000000AU; /*!< An attempt was made to execute and failed an operation to which a subordinate module needed. */
        public const uint DPP_ERR_SELECTION_UNAVAILABLE         = 0x0000000BU; /*!< Indicates that a selection required to build a value was unavailable. */
        public const uint DPP_ERR_INVALID_SEQUENCE              = 0x0000000CU; /*!< Indicates an operation was called at an improper time. */
        public const uint DPP_ERR_DATA_NOT_FOUND                = 0x0000000DU; /*!< Narrow-in data was not found. */
        /// <summary>
        /// NOT_READY at 0x0E ends the generic block; 0x0F through 0x1F have no names here.
        /// </summary>
        public const uint DPP_ERR_NOT_READY                     = 0x0000000EU; /*!< make prepare. But the state is "Not ready" is it. */
        // 
        // File IO error list
        //
        public const uint DPP_ERR_FILE_IO_ERROR                 = 0x00000020U; /*!< A unspecified error occurred during use of a FILE stream file. */
        /// <summary>
        /// The file I/O IDs are consecutive from 0x20 through 0x2E, so 0x20 &lt;= id &lt;= 0x2E
        /// covers all fifteen. FILE_IO_ERROR at 0x20 serves as the unspecified case.
        /// </summary>
        public const uint DPP_ERR_FILE_TOO_MANY_OPEN            = 0x00000021U; /*!< A specified file could not be opened because the maximum open-file */
        public const uint DPP_ERR_FILE_NOT_FOUND                = 0x00000022U; /*!< One could not open the specified file. */
        public const uint DPP_ERR_FILE_OPEN_ERROR               = 0x00000023U; /*!< Could not open the files of specification regardless of an unknown reason. */
        public const uint DPP_ERR_FILE_CLOSE_ERROR              = 0x00000024U; /*!< Could not close the files on which an error is. */
        public const uint DPP_ERR_FILE_SEEK_ERROR               = 0x00000025U; /*!< An error occurred in "DppFileSeek" that is File IO. */
        public const uint DPP_ERR_FILE_TELL_ERROR               = 0x00000026U; /*!< An error occurred in "DppFileTell" that is File IO. */
        public const uint DPP_ERR_FILE_READ_ERROR               = 0x00000027U; /*!< An error occurred while reading the files. */
        public const uint DPP_ERR_FILE_WRITE_ERROR              = 0x00000028U; /*!< An error occurred while writing the file. */
        public const uint DPP_ERR_FILE_PERMISSION_ERROR         = 0x00000029U; /*!< Not so that necessary access to the file may be got because of an access violation. */
        public const uint DPP_ERR_FILE_DISK_FULL_ERROR          = 0x0000002AU; /*!< The capacity of the external media is insufficient to the files to write. */
        public const uint DPP_ERR_FILE_ALREADY_EXISTS           = 0x0000002BU; /*!< A specified file already exists. */
        public const uint DPP_ERR_FILE_FORMAT_UNRECOGNIZED      = 0x0000002CU; /*!< An error occurred in analysis that is file data. */
        public const uint DPP_ERR_FILE_DATA_CORRUPT             = 0x0000002DU; /*!< An error occurred by the variation of the file data. */
        public const uint DPP_ERR_FILE_NAMING_NA                = 0x0000002EU; /*!< This file system does not cope with naming convention. */
        
        // 
        // Directory error list
        //
        public const uint DPP_ERR_DIR_NOT_FOUND                 = 0x00000040U; /*!< The specified directory was not found. */
        /// <summary>
        /// The directory IDs run from 0x40 through 0x44 without gaps.
        /// </summary>
        public const uint DPP_ERR_DIR_IO_ERROR                  = 0x00000041U; /*!< A unspecified error occurred during use of a FILE stream directory. */
        public const uint DPP_ERR_DIR_ENTRY_NOT_FOUND           = 0x00000042U; /*!< The specified directory entry was not found. */
        public const uint DPP_ERR_DIR_ENTRY_EXISTS              = 0x00000043U; /*!< The specified directory entry already exists. */
        public const uint DPP_ERR_DIR_NOT_EMPTY                 = 0x00000044U; /*!< The specified directory entry is not empty. */
        
        // 
        // Property error list
        //
        public const uint DPP_ERR_PROPERTIES_UNAVAILABLE        = 0x00000050U; /*!< The property cannot be used. */
        /// <summary>
        /// The property IDs are 0x50, 0x51 and 0x53. 0x52 has no name, so a range test over 0x50 to
        /// 0x53 would accept an unnamed value.
        /// </summary>
        public const uint DPP_ERR_PROPERTIES_MISMATCH           = 0x00000051U; /*!< The property disagrees. */
        public const uint DPP_ERR_PROPERTIES_NOT_LOADED         = 0x00000053U; /*!< Property is not loaded. */
        
        // 
        // Function Argument error list
        //
        public const uint DPP_ERR_INVALID_PARAMETER             = 0x00000060U; /*!< The function parameter is incorrect. */
        /// <summary>
        /// The argument IDs run consecutively from 0x60 through 0x67, ending with
        /// INVALID_THUMBNAILID.
        /// </summary>
        public const uint DPP_ERR_INVALID_HANDLE                = 0x00000061U; /*!< The handle of the specified function parameter is incorrect. */
        public const uint DPP_ERR_INVALID_POINTER               = 0x00000062U; /*!< The points addresses of the specified function parameter is incorrect. */
        public const uint DPP_ERR_INVALID_INDEX                 = 0x00000063U; /*!< Index of the specified function parameter is unusual. */
        public const uint DPP_ERR_INVALID_LENGTH                = 0x00000064U; /*!< The size of the specified function parameter is incorrect. */
        public const uint DPP_ERR_INVALID_FN_POINTER            = 0x00000065U; /*!< The callback function address of the specified function parameter was incorrect. */
        public const uint DPP_ERR_INVALID_SORT_FN               = 0x00000066U; /*!< Sort function of the specified function parameter was incorrect. */
        public const uint DPP_ERR_INVALID_THUMBNAILID           = 0x00000067U; /*!< The thumbnail ID of the specified function parameter was incorrect. */
        
        // 
        // Data Stream error list
        //
        public const uint DPP_ERR_STREAM_IO_ERROR               = 0x000000A0U; /*!< A unspecified error occurred during use of a data stream. */
        /// <summary>
        /// The data-stream IDs run without gaps from 0xA0 through 0xAC, ending with END_OF_STREAM.
        /// </summary>
        public const uint DPP_ERR_STREAM_NOT_OPEN               = 0x000000A1U; /*!< The data stream has not been opened. */
        public const uint DPP_ERR_STREAM_ALREADY_OPEN           = 0x000000A2U; /*!< The data stream has already been opened. */
        public const uint DPP_ERR_STREAM_OPEN_ERROR             = 0x000000A3U; /*!< Could not open the data stream. */
        public const uint DPP_ERR_STREAM_CLOSE_ERROR            = 0x000000A4U; /*!< Could not close the data stream. */
        public const uint DPP_ERR_STREAM_SEEK_ERROR             = 0x000000A5U; /*!< An error occurred seeking the data stream. */
        public const uint DPP_ERR_STREAM_TELL_ERROR             = 0x000000A6U; /*!< An error occurred getting the position of the data stream. */
        public const uint DPP_ERR_STREAM_READ_ERROR             = 0x000000A7U; /*!< An error occurred during reading from the data stream. */
        public const uint DPP_ERR_STREAM_WRITE_ERROR            = 0x000000A8U; /*!< An error occurred during writing to the data stream. */
        public const uint DPP_ERR_STREAM_PERMISSION_ERROR       = 0x000000A9U; /*!< Its action is illegal because it is an operation requiring a privilege to the access to the data stream. */
        public const uint DPP_ERR_STREAM_COULDNT_BEGIN_THREAD   = 0x000000AAU; /*!< It was not possible to build a thread. */
        public const uint DPP_ERR_STREAM_BAD_OPTIONS            = 0x000000ABU; /*!< A bad option was passed to Dpp/StreamCreate. */
        public const uint DPP_ERR_STREAM_END_OF_STREAM          = 0x000000ACU;    /*!< End of Stream. */
       
        //
        // Others error list
        //
        public const uint DPP_ERR_INVALID_OBJECT                = 0x000000D0U; /*!< An operation is requested to invalid object. */
        /// <summary>
        /// The remaining generic IDs are sparse: INVALID_OBJECT is 0xD0, INVALID_PROCESS 0xE0 and
        /// NOT_REGISTERED 0xE1.
        /// </summary>
        public const uint DPP_ERR_INVALID_PROCESS               = 0x000000E0U; /*!< Invalid process. */
        public const uint DPP_ERR_NOT_REGISTERED                = 0x000000E1U; /*!< Not registered. */
        /// <summary>
        /// LAST_GENERIC_ERROR_PLUS_ONE, 0xF5, is above every named generic ID, the highest being
        /// 0xE1. DPP_ERR_NOT_SUPPORTED_DLDLO, 0x100, lies above it, so "id &lt; 0xF5" separates the
        /// generic list from the extra one. All of them fit in the 16-bit error-ID field.
        /// </summary>
        public const uint DPP_ERR_LAST_GENERIC_ERROR_PLUS_ONE   = 0x000000F5U; /*!< One generic error was last added. */

        //
        // Extra DPP-MW error list
        //
        public const uint DPP_ERR_NOT_SUPPORTED_DLDLO           = 0x00000100U; /*!< Not supported DL-DLO. */
    }
}
