/*
 * Names the property ids used to read and write image settings. Most ids are mapped onto the
 * engine's own DPPMWare constants, so converting a member to uint gives exactly the engine's id.
 * Members are grouped by shooting data, file facts, develop settings, sizes, PBR, captions and
 * display strings, parse results and process status. Ids with no engine constant are numbered by
 * hand from 0x000D0001. Two names that take the same engine id are the same enum value.
 */
using Selnevel.Dpp.Dsf;

namespace Selnevel.Dpp.Common.Model.Constants
{
	/// <summary>
	/// Property ids read and written by DSFProcessObject. An id with a counterpart in DPPMWare takes
	/// that constant; the ids with none are numbered in the group 0x000D0000, which no DPPMWare id
	/// uses.
	/// </summary>
	public enum DppMWPropID : uint
	{
		#region Standard

		/// <summary>
		/// A member's name need not match the engine's constant name: BIRTH_TIME takes
		/// PropID_DateTime, and CHECK_MARK takes PropID_Checkmark. Go by the constant on the right
		/// when matching ids.
		/// </summary>
		DPP_MWPROP_ORIENTATION = DPPMWare.PropID_Orientation,
		DPP_MWPROP_CROP_ROTATE_ARBITRARY = DPPMWare.PropID_ArbitraryAngle,
		DPP_MWPROP_BIRTH_TIME = DPPMWare.PropID_DateTime,
		DPP_MWPROP_MODEL_NAME = DPPMWare.PropID_ModelName,
		DPP_MWPROP_LENS_NAME = DPPMWare.PropID_LensName,
		DPP_MWPROP_ISO_SPEED_RATINGS = DPPMWare.PropID_ISOSpeedRatings,
		DPP_MWPROP_SHUTTER_SPEED_VALUE = DPPMWare.PropID_ShutterSpeedValue,
		DPP_MWPROP_APERTURE_VALUE = DPPMWare.PropID_ApertureValue,
		DPP_MWPROP_RATING = DPPMWare.PropID_Rating,
		DPP_MWPROP_CHECK_MARK = DPPMWare.PropID_Checkmark,
		DPP_MWPROP_PSF_SCORE = DPPMWare.PropID_PSFScore,
		DPP_MWPROP_COLOR_SPACE = DPPMWare.PropID_ColorSpace,
		DPP_MWPROP_HDR_PROCESS_MODE = DPPMWare.PropID_HDRProcessMode,
		/// <summary>
		/// Read as the raw image resize mode.
		/// </summary>
		DPP_MWPROP_RECMODE_MAGNIFICATION_RATIO = DPPMWare.PropID_RawImageResizeMode,

		#endregion

		#region Image properties

		/// <summary>
		/// These ids cover what the engine reports about the loaded file, such as whether it is
		/// supported or raw. The documented members read as a bool or as a raw-kind value.
		/// </summary>
		DPP_MWPROP_IS_SUPPORTED_FILE = DPPMWare.PropID_IsSupportedFile,
		DPP_MWPROP_IS_RAW_FILE = DPPMWare.PropID_IsRawFile,
		DPP_MWPROP_IS_DPRAW_FILE = DPPMWare.PropID_IsDPRAWFile,
		DPP_MWPROP_QUICK_DEVELOP_MODE = DPPMWare.PropID_QuickDevelopMode,
		DPP_MWPROP_FACE_RELIGHT_ENABLED = DPPMWare.PropID_FaceReLighting,
		/// <summary>
		/// Read as a bool: whether the image was shot in a creative zone mode.
		/// </summary>
		DPP_MWPROP_SHOOTING_MODE = DPPMWare.PropID_IsCreativeZoneMode,
		DPP_MWPROP_IS_DLO_STATUS_WARNING = DPPMWare.PropID_DLOApplyStatusWarning,
		/// <summary>
		/// The raw kind of the file, a DPPMWare.DppRawImageSize value.
		/// </summary>
		DPP_MWPROP_CMN_RAW_KIND = DPPMWare.PropID_RawImageSize,

		#endregion

		#region Develop

		/// <summary>
		/// Several develop names differ from their constants. DIST_CORR_ADJUST takes
		/// PropID_Distortion, DIFF_CORR_ADJUST takes PropID_Diffraction, and COLOR_MOIRE_REDUCTION
		/// takes PropID_ColorMoireReduction_Strength.
		/// </summary>
		DPP_MWPROP_DIGITAL_EXPOSURE = DPPMWare.PropID_DigitalExposure,
		DPP_MWPROP_WHITE_BALANCE = DPPMWare.PropID_WhiteBalance,
		DPP_MWPROP_COLOR_TEMPERATURE = DPPMWare.PropID_ColorTemperature,
		DPP_MWPROP_WHITE_BALANCE_SHIFT_G_M = DPPMWare.PropID_WhiteBalanceShiftGM,
		DPP_MWPROP_WHITE_BALANCE_SHIFT_A_B = DPPMWare.PropID_WhiteBalanceShiftAB,
		DPP_MWPROP_LINEAR = DPPMWare.PropID_Linear,
		DPP_MWPROP_USER_GAMMA = DPPMWare.PropID_AtCaptureUserGamma,
		DPP_MWPROP_PICTURE_STYLE = DPPMWare.PropID_PictureStyle,
		/// <summary>
		/// Read as the caption of the picture style file.
		/// </summary>
		DPP_MWPROP_EDIT_FILE_NAME = DPPMWare.PropID_PictureStyleFileCaption,
		/// <summary>
		/// The develop-side gamma info (DppRawGammaInfo).
		/// </summary>
		DPP_MWPROP_GAMMA_ADJUSTMENT_VALUE = DPPMWare.PropID_RawGammaInfo,
		DPP_MWPROP_CONTRAST = DPPMWare.PropID_Contrast,
		DPP_MWPROP_COLOR_TONE = DPPMWare.PropID_ColorTone,
		DPP_MWPROP_COLOR_SATURATION = DPPMWare.PropID_ColorSaturation,
		DPP_MWPROP_TONING_EFFECT = DPPMWare.PropID_ToningEffect,
		DPP_MWPROP_FILTER_EFFECT = DPPMWare.PropID_FilterEffect,
		DPP_MWPROP_SHARPNESS_LEVEL = DPPMWare.PropID_SharpnessLevel,
		DPP_MWPROP_SHARPNESS_FREQUENCY = DPPMWare.PropID_SharpnessFrequency,
		DPP_MWPROP_SHARPNESS_THRESHOLD = DPPMWare.PropID_SharpnessThreshold,
		DPP_MWPROP_SHADOW_CORRECTION = DPPMWare.PropID_ShadowCorrect,
		DPP_MWPROP_HI_LIGHT_CORRECTION = DPPMWare.PropID_HilightCorrect,
		/// <summary>
		/// Read as the sharpness mode (its value and its on/off state).
		/// </summary>
		DPP_MWPROP_SHARPNESS = DPPMWare.PropID_SharpnessMode,
		/// <summary>
		/// Read as the sharpness value.
		/// </summary>
		DPP_MWPROP_SHARPNESS_STRENGTH = DPPMWare.PropID_Sharpness,
		DPP_MWPROP_AUTO_LIGHTING_OPTIMIZER = DPPMWare.PropID_AutoLightingOptimizer,
		DPP_MWPROP_Y_NOISE_REDUCTION = DPPMWare.PropID_YNoiseReduction,
		DPP_MWPROP_C_NOISE_REDUCTION = DPPMWare.PropID_CNoiseReduction,
		DPP_MWPROP_DL_NOISE_REDUCTION = DPPMWare.PropID_DLNoiseReduction,
		DPP_MWPROP_DL_DIGITAL_LENS_OPTIMIZER = DPPMWare.PropID_DLDigitalLensOptimizer,
		DPP_MWPROP_COLOR_MOIRE_REDUCTION = DPPMWare.PropID_ColorMoireReduction_Strength,
		DPP_MWPROP_PERI_ILLUMI_CORRECTION = DPPMWare.PropID_PeripheralIllumination,
		DPP_MWPROP_CHROM_ABERRATION_CORR = DPPMWare.PropID_ChromaticAberration,
		DPP_MWPROP_COLOR_BLUR_CORRECTION = DPPMWare.PropID_ColorBlur,
		DPP_MWPROP_DIST_CORR_ADJUST = DPPMWare.PropID_Distortion,
		DPP_MWPROP_DIGITAL_LENS_OPTIMIZER = DPPMWare.PropID_DigitalLensOptimizer,
		DPP_MWPROP_DIFF_CORR_ADJUST = DPPMWare.PropID_Diffraction,
		DPP_MWPROP_CHROM_ABERRATION_CORR_R = DPPMWare.PropID_ChromaticAberrationAdjustR,
		/// <summary>
		/// Read as the blue chromatic aberration adjustment.
		/// </summary>
		DPP_MWPROP_CHROM_ABERRATION_CORR_RB = DPPMWare.PropID_ChromaticAberrationAdjustB,
		DPP_MWPROP_DISTORTION_EFFECT_LEVEL = DPPMWare.PropID_DistortionEffect,
		DPP_MWPROP_DISTORTION_EFFECT_ADJUST = DPPMWare.PropID_DistortionEffectAdjust,
		DPP_MWPROP_IMAGE_RETOUCH_COPY_STAMP = DPPMWare.PropID_CopyStampData,
		DPP_MWPROP_IMAGE_RETOUCH_DUST_DELETE = DPPMWare.PropID_DustDeleteData,
		DPP_MWPROP_PART_ADJUSTMENT_INFO = DPPMWare.PropID_PartAdjustmentData,
		/// <summary>
		/// Read as the total colour tone.
		/// </summary>
		DPP_MWPROP_SPECIFIC_COLOR_ADJUSTMENT_LEVEL = DPPMWare.PropID_TotalColorTone,
		/// <summary>
		/// Read as the total colour saturation.
		/// </summary>
		DPP_MWPROP_WHITE_BALANCE_CORRECTION_LEVEL = DPPMWare.PropID_TotalColorSaturation,
		/// <summary>
		/// The seven HSL hue members take the engine's SpecificColor ids, one each for red, orange,
		/// yellow, green, aqua, blue and purple.
		/// </summary>
		DPP_MWPROP_HSL_ADJUSTMENT_RED_HUE = DPPMWare.PropID_SpecificColor_Red,
		DPP_MWPROP_HSL_ADJUSTMENT_ORANGE_HUE = DPPMWare.PropID_SpecificColor_Orange,
		DPP_MWPROP_HSL_ADJUSTMENT_YELLOW_HUE = DPPMWare.PropID_SpecificColor_Yellow,
		DPP_MWPROP_HSL_ADJUSTMENT_GREEN_HUE = DPPMWare.PropID_SpecificColor_Green,
		DPP_MWPROP_HSL_ADJUSTMENT_AQUA_HUE = DPPMWare.PropID_SpecificColor_Aqua,
		DPP_MWPROP_HSL_ADJUSTMENT_BLUE_HUE = DPPMWare.PropID_SpecificColor_Blue,
		DPP_MWPROP_HSL_ADJUSTMENT_PURPLE_HUE = DPPMWare.PropID_SpecificColor_Purple,
		DPP_MWPROP_DP_RAW_OPTIMIZER = DPPMWare.PropID_DPRAWMode,
		DPP_MWPROP_CLARITY = DPPMWare.PropID_Clarity,
		DPP_MWPROP_RAW_MOVIE_SELNEVEL_LOG_INFO = DPPMWare.PropID_RawMovie_SelnevelLog,
		DPP_MWPROP_RAW_MOVIE_HAS_PROCESSING_INFO = DPPMWare.PropID_RawMovie_HasRecipeData,
		DPP_MWPROP_HEVC_ACTIVATION_CAMERA_TAGNAME = DPPMWare.PropID_HevcActivation_CameraTagName,
		DPP_MWPROP_SELNEVEL_LOG_COLOR_SPACE = DPPMWare.PropID_RawMovie_SelnevelLogColorSpace,

		#endregion

		#region Size

		/// <summary>
		/// FULLVIEW_SIZE and CMN_FULL_SIZE both take PropID_FullviewSize, so they are one enum
		/// value. A switch can use only one of them as a case label, and ToString on that value may
		/// return either name.
		/// </summary>
		DPP_MWPROP_FULLVIEW_SIZE = DPPMWare.PropID_FullviewSize,
		/// <summary>
		/// Read as the full size of the image.
		/// </summary>
		DPP_MWPROP_CMN_FULL_SIZE = DPPMWare.PropID_FullviewSize,
		DPP_MWPROP_IMAGE_CROP_RECT = DPPMWare.PropID_ImageCropArea,

		#endregion

		#region PBR

		DPP_MWPROP_IS_PBR = DPPMWare.PropID_IsPBRModel,
		DPP_MWPROP_PBR_CACHE_EXIST = DPPMWare.PropID_HasPBRCache,

		#endregion

		#region Others

		/// <summary>
		/// Many of the ids in this group are engine Caption or String ids. For example,
		/// ISO_SPEED_RATINGS_DISPLAY takes PropID_ISOSpeedRatingsCaption, while ISO_SPEED_RATINGS
		/// in the standard group takes PropID_ISOSpeedRatings.
		/// </summary>
		DPP_MWPROP_OWNER_NAME = DPPMWare.PropID_Owner,
		DPP_MWPROP_SHOOTING_MODE_DISPLAY_STRING = DPPMWare.PropID_ShootingModeString,
		DPP_MWPROP_METERING_MODE_DISPLAY_STRING = DPPMWare.PropID_MeteringModeString,
		DPP_MWPROP_FILE_SIZE_DISPLAY_STRING = DPPMWare.PropID_FileSizeString,
		/// <summary>
		/// Whether the recipe differs from the one at capture.
		/// </summary>
		DPP_MWPROP_RECIPE_MODIFY_EX = DPPMWare.PropID_IsRecipeModifiedFromCaptured,
		DPP_MWPROP_EXPOSURE_COMPENSATION_STRING = DPPMWare.PropID_ExposureCompensationCaption,
		DPP_MWPROP_ISO_SPEED_RATINGS_DISPLAY = DPPMWare.PropID_ISOSpeedRatingsCaption,
		DPP_MWPROP_SHUTTER_SPEED_VALUE_DISPLAY_STRING = DPPMWare.PropID_ShutterSpeedValueCaption,
		DPP_MWPROP_APERTURE_VALUE_DISPLAY_STRING = DPPMWare.PropID_ApertureValueCaption,
		DPP_MWPROP_FOCAL_LENGTH_IN35MM_STRING = DPPMWare.PropID_FocalLengthCaption,
		DPP_MWPROP_FULLVIEW_SIZE_AT_CAPTURED_CAPTION = DPPMWare.PropID_FullviewSizeAtCapturedCaption,
		DPP_MWPROP_AUTO_EXPOSURE_BRACKET_ALL_STRING = DPPMWare.PropID_AutoExposureBracketingCaption,
		DPP_MWPROP_IS_ORIGINAL_MOVIE = DPPMWare.PropID_IsOriginalSelnevelMovieFile,
		/// <summary>
		/// The four HEVC members take the engine's PropID_CHHL_ constants.
		/// </summary>
		DPP_MWPROP_CAN_HEVC = DPPMWare.PropID_CHHL_CanUseHEVCCodec,
		DPP_MWPROP_CAN_ACTIVATE_HEVC = DPPMWare.PropID_CHHL_CanActivateHEVCCodec,
		DPP_MWPROP_IS_HEVC = DPPMWare.PropID_CHHL_IsHEVCMovie,
		DPP_MWPROP_IS_SUPPORTED_HEVC_CODEC = DPPMWare.PropID_CHHL_IsSupportedHEVCCodec,

		#endregion

		#region Parse data

		/// <summary>
		/// The first two parse ids come from PropID_Parse_ constants. The other four come from
		/// constants with a kDppPropID_Parse_ prefix, from the same DPPMWare class.
		/// </summary>
		DPP_MWPROP_DPP_VERSION_FLAG = DPPMWare.PropID_Parse_IsDpp3EngineModel,
		DPP_MWPROP_LENS_DISTORTION_REQUIRED = DPPMWare.PropID_Parse_LensDistortionRequired,
		DPP_MWPROP_FOCUS_BRACKETING_INFO = DPPMWare.kDppPropID_Parse_IsFocusBracket,
		DPP_MWPROP_CAMERA_GROUP_ID = DPPMWare.kDppPropID_Parse_CameraGroupID,
		DPP_MWPROP_SELNEVEL_LOG_TYPE = DPPMWare.kDppPropID_Parse_IsSelnevelLog3,
		DPP_MWPROP_IS_PROCESSED_CR3 = DPPMWare.kDppPropID_Parse_IsProcessedCR3,

		#endregion

		#region Process data

		/// <summary>
		/// This member uses the DPP_MCTRL_PRM_ID prefix rather than DPP_MWPROP, but like the others
		/// it is an id taken from a DPPMWare constant.
		/// </summary>
		DPP_MCTRL_PRM_ID_DLO_DECODE_STATUS = DPPMWare.PropID_DecodeStatus,

		#endregion

		#region Ids with no counterpart in DPPMWare

		/// <summary>
		/// These run from 0x000D0001 to 0x000D000F without a gap; for example, 0x000D000A, the
		/// tenth, is DL_BAYOPTIMIZER. A new id of this kind must not reuse any of these numbers, or
		/// two names would become one value.
		/// </summary>
		DPP_MWPROP_LENS_ABERRATION_CORRECTION = 0x000D0001,
		DPP_MWPROP_DLA_RAW_OPTIMIZER = 0x000D0002,
		DPP_MWPROP_NR_RAW_MODE = 0x000D0003,
		DPP_MWPROP_ALO_RAW_MODE = 0x000D0004,
		DPP_MWPROP_COLOR_MOIRE_REDUCTION_RAW_MODE = 0x000D0005,
		DPP_MWPROP_TONE_CURVE_R_EDGE_POINTS = 0x000D0006,
		DPP_MWPROP_TONE_CURVE_G_EDGE_POINTS = 0x000D0007,
		DPP_MWPROP_TONE_CURVE_B_EDGE_POINTS = 0x000D0008,
		DPP_MWPROP_GAMMA_ADJUSTMENT_LEVEL = 0x000D0009,
		DPP_MWPROP_DL_BAYOPTIMIZER = 0x000D000A,
		DPP_MWPROP_SCND_SHOOTING_MODEL_INFO = 0x000D000B,
		DPP_MWPROP_USER_SETTING_STYLE_NAME_ARRAYS = 0x000D000C,
		DPP_MWPROP_PC_SLOT_NAMES_ARRAYS = 0x000D000D,
		DPP_MWPROP_PANORAMIC_SIZE = 0x000D000E,
		DPP_MWPROP_GEOMETRY_PANORAMIC_RECT = 0x000D000F,

		#endregion
	}
}
