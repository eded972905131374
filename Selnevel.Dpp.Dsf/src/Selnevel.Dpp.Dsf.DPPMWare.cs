namespace Selnevel.Dpp.Dsf
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;
	using System.Security;

	/// <summary>Represents an object displaying basic API of Midleware [DPPMWare.dll].</summary>
	public partial class DPPMWare
	{
		/// <summary>Represents a definition to determine Value List of the Crop frame ratio.</summary>
		public enum DppImageCropRatioList : uint
		{
			/// <summary>
			/// Free = 0 and Custom = 1, then ratios run 2 through 16 in declaration order.
			/// Inserting a ratio renumbers all later ones. CircularMask is fixed at 0xff.
			/// </summary>
			Free,
			Custom,
			Ratio_1_1,
			Ratio_3_2,
			Ratio_2_3,
			Ratio_4_3,
			Ratio_3_4,
			Ratio_5_4,
			Ratio_4_5,
			Ratio_16_9,
			Ratio_9_16,
			Ratio_5_6,
			Ratio_6_5,
			Ratio_6_7,
			Ratio_7_6,
			Ratio_5_7,
			Ratio_7_5,
			CircularMask = 0x000000ff
		}

		/// <summary>Represents a structure of image information.</summary>
		public struct DppImageInfo
		{
			public uint width; //Width
			public uint height; //Height
			public uint numOfComponents; //Number of components
			public uint componentDepth; //Bit depth
		}

		/// <summary>Represents a definition to determine pixel type.</summary>
		public enum DppImagePixelType
		{
			Invalid, //Invalid value
			Bayer, //Bayer
			RGB, //RGB
			BGR, //BGR(unused)
			YUV, //YUV(unused)
			RGBY, //RGBY
			Color_R, //R only
			Color_G, //G only
			Color_B, //B only
			Color_Y, //Y only
			Color_U, //U only (unused)
			Color_V //V only (unused)
		}

		/// <summary>Represents a definition to determine Planar or Chunky.</summary>
		public enum DppImagePlanarChunky
		{
			Invalid, //Invalid value
			Planar, //Planar (unused)
			Chunky //Chunky
		}

		/// <summary>Represents a definition to determine the image processing pipeline to obtain image information.</summary>
		public enum DppImageProcessLevel
		{
			LV_All, //Complete processing
			LV_1st, //Step1
			LV_2nd, //Step2
			LV_3rd //Step3
		}

		/// <summary>Represents a definition to determine the image size of process.</summary>
		public enum DppImageSizeType
		{
			Recipe,
			/// <summary>
			/// Recipe is 0 and the variants are negative. The base type stays int (signed) so these
			/// values are valid.
			/// </summary>
			NoOrientationNoArbitrary = -1,
			NoArbitrary = -2,
			NoOrientationNoArbitraryNoDistortion = -3,
			NoOrientation = -4
		}

		/// <summary>Represents a definition to determine source type of image.</summary>
		public enum DppImageSource : uint
		{
			/// <summary>
			/// FullView is 0, so a zero-initialized value means FullView rather than Unknown.
			/// </summary>
			Unknown = 0xffffffff,
			FullView = 0x00000000, //FullView
			Thumbnail = 0x00000001, //Thumbnail
			Preview = 0x00000002, //Preview
			DCFThumbnail = 0x00000003 //DCF Thumbnail
		}

		/// <summary>Represents a definition to determine type of image.</summary>
		public enum DppImageType : uint
		{
			/// <summary>
			/// These are codes, not bit flags. ORing them collides: RAW (4) | CRW (2) gives 6,
			/// which is CR2. Output-file types occupy 0x10 to 0x13.
			/// </summary>
			Unknown = 0x00000000, //Unknown
			Jpeg = 0x00000001, //JPEG
			CRW = 0x00000002, //CRW
			RAW = 0x00000004, //RAW
			CR2 = 0x00000006, //CR2
			CR3 = 0x00000007, //CR3
			CRM = 0x00000008, //CRM
			Tiff8 = 0x00000010, //TIFF8bit - output file
			Tiff16 = 0x00000011, //TIFF16bit - output file
			HEIF = 0x00000012, //HEIF - output file
			DPX = 0x00000013, //DPX - output file
			CRN = 0x00000060 //CRN
		}

		/// <summary>Represents a structure of parameter of lens Subject distance.</summary>
		public struct DppLensDistanceInfo
		{
			public DppLensDistanceType type; //Specifies from which part distance is measured.
			/// <summary>
			/// A bool field in a marshaled struct defaults to the 4-byte Win32 BOOL, which keeps
			/// the later int fields aligned as the native side expects.
			/// </summary>
			public bool hasDistance; //true if distance acquisition is success
			public int nearDistance; //Distance to a closer object
			public int farDistance; //Distance to a farther object
		}

		/// <summary>Represents a definition to determine from which distance of lens is measured.</summary>
		public enum DppLensDistanceType
		{
			Normal, //Distance from the position of the focal plane mark
			Diameter //Distance from the position of the lens lause diametrical outside surface
		}

		/// <summary>Represents a definition to determine Lighting Assist.</summary>
		public enum DppLightingAssistMode
		{
			OFF,
			AutoLightingOptimizer,
			LightingAssist
		}

		/// <summary>[DPPMWare.dll]</summary>
		public delegate uint DppListViewCallback([MarshalAs(UnmanagedType.LPWStr)] string inSrcFilepath, [MarshalAs(UnmanagedType.LPWStr)] string inDstFilepath);

		/// <summary>Represents a definition to determine luminance type.</summary>
		public enum DppLuminanceType
		{
			Shadow,
			Gray,
			Hilight
		}

		/// <summary>Represents a definition to determine direction of Same inmage Recipe.</summary>
		public enum DppMWApplySameImageRecipeDirection
		{
			FromBeforeToAfter,
			FromAfterToBefore
		}

		/// <summary>Represents a definition to determine wrapper name of baseclass for Batch.</summary>
		public enum DppMWBatchWrapperType : uint
		{
			Unknown = 0x00000000, //Unknow
			CutRawMovieCurrent = 0x00000001, //Raw MOVIE CUT
			CutRawMovieInOut = 0x00000002 //Raw MOVIE IN/OUT CUT
		}

		/// <summary>Represents a definition to determine Param of CALLIMAGECHANGED_CALLBACK.</summary>
		public enum DppMWCallImageChangedCallbackParam
		{
			None,
			Thumbnail,
			Preview,
			AllRequestedImages //Thumbnail and Preview
		}

		/// <summary>Represents a definition to determine type of collection.</summary>
		public enum DppMWCollectionType : uint
		{
			Default,
			CloudBox
		}

		/// <summary>Represents a definition to determine state of undo/redo.</summary>
		public enum DppMWUndoRedoType
		{
			Undo,
			Redo
		}

		/// <summary>Represents a structure of RAW conversion parameter of White Balance.</summary>
		public struct DppOBCoefs
		{
			public int R; //White Balance red color (R) component
			public int G1; //White Balance green color (G1) component
			public int G2; //White Balance green color (G2) component
			public int B; //White Balance blue color (B) component
		}

		/// <summary>[DPPMWare.dll]</summary>
		public delegate uint DppObjectEventHandler(uint inEvent, nint inProcessHandle, nint inRef, nint inSnapshot, ulong inParam1, ulong inParam2, nint inProcessContext, nint inTaskContext);

		/// <summary>Represents a structure of Part Adjustment.</summary>
		public struct DppPartAdjustmentDataInfo
		{
			/// <summary>
			/// Both arrays must be allocated with 6 elements before the struct is marshaled.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
			public int[] Modify; //Modification value
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
			public int[] State; //Adjustment enabled/disabled
		}

		/// <summary>Represents a definition to determine kind of path.</summary>
		public enum DppPathAttribute : uint
		{
			Folder, //Folder
			Collection, //Collection
			ExpCompositeScript, //Exposure Compositing script  type
			RBMToolScript, //Rating Based Management script type
			FocusStackingBatchScript, //Focus Stacking/Batch script type
			FocusStackingToolScript, //Focus Stacking/Tool script type
			RawMovieToolScript, //Raw MOVIE CUT script type
			ExtensionDLToolScript,
			UPSToolScript //AI Upscaling script type
		}

		/// <summary>Represents a definition to determine kind of path.</summary>
		public struct DppPathList
		{
			public int count; //Core number of element(s)
			[MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.LPWStr, SizeConst = 32)]
			public string[] path;
			[MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.LPWStr, SizeConst = 32)]
			public string[] recipe;
		}

		/// <summary>Represents a definition to determine Picture Style.</summary>
		public enum DppPictureStyle : uint
		{
			/// <summary>
			/// No member is 0, so default(DppPictureStyle) is an unnamed value. Presets are 0x81 to
			/// 0x88, user styles 0x21 to 0x23 and PC sets 0x41 to 0x43. Auto and FineDetail (0x87,
			/// 0x88) come after Monochrome numerically.
			/// </summary>
			Unknown = 0xffffffff,
			AtCapture = 0x000000f0,
			Auto = 0x00000087,
			Standard = 0x00000081,
			Portrait = 0x00000082,
			Landscape = 0x00000083,
			FineDetail = 0x00000088,
			Neutral = 0x00000084,
			Faithful = 0x00000085,
			Monochrome = 0x00000086,
			User1 = 0x00000021,
			User2 = 0x00000022,
			User3 = 0x00000023,
			PCSet1 = 0x00000041,
			PCSet2 = 0x00000042,
			PCSet3 = 0x00000043,
			PSFile = 0x000000ff
		}

		/// <summary>Represents a structure of Picture Style.</summary>
		public struct DppPictureStyleDesc
		{
			public DppPictureStyle pictureStyle; //Picture Style
			/// <summary>
			/// Marshaled as a 4-byte BOOL, which affects the offsets of the following fields.
			/// </summary>
			public bool linear; //Determine protect Gamma value
			public DppTonigEffect toningEffect; //Toning Effect
			public DppFilterEffect filterEffect; //Filter Effect
			public double contrast; //Contrast
			public double colorTone; //Color tone
			public double colorSaturation; //Color saturation
			public double sharpnessLevel; //Sharpness level
			public double sharpnessFrequency; //Sharpness frequency
			public double sharpnessThreshold; //Sharpness strength
			public double sharpness; //Sharpness obsolete
			public double shadowCorrect; //Shadow correction
			public double hilightCorrect; //Highlight correction
			public double bitCount; //Bit count of histgram in this calculation.
			public DppFRange inputRange; //Shadow input level and Highlight clipping level
			public double midPoint; //midpoint
			public DppFRange outputRange; //Black output level and White output level
		}

		/// <summary>Represents a definition to determine Mode of Preview.</summary>
		public enum DppPreviewMode
		{
			Unknown,
			Normal,
			QCT,
			Tether
		}

		/// <summary>Represents a definition to determine Preview Process action.</summary>
		public enum DppPreviewProcessAction
		{
			Default,
			Scroll,
			ScrollEnd,
			PropertyChange,
			RGBInfo
		}

		/// <summary>Represents a definition to determine details of Preview Process type.</summary>
		public enum DppPreviewProcessType
		{
			Normal,
			Multi,
			SecondWindow,
			SmallWindow,
			CropRotate,
			CopyStamp,
			Lens,
			Navigator,
			Brush
		}

		/// <summary>Represents a definition to determine preview ratio.</summary>
		public enum DppPreviewRatio
		{
			Unknown,
			Thumbnail,
			WindowFit,
			Ratio_12_5,
			Ratio_25,
			Ratio_50,
			Ratio_100,
			Ratio_200,
			Ratio_300,
			Ratio_400
		}

		public enum DppPreviewScaleSwitchingType : uint
		{
			/// <summary>
			/// Numbering starts at 1, so default(DppPreviewScaleSwitchingType) (0) is not a named
			/// member.
			/// </summary>
			kDppPreviewScaleSwitchingType_SingleClick = 1,
			kDppPreviewScaleSwitchingType_DoubleClick = 2
		}

		/// <summary>Represents a definition to determine print mode.</summary>
		public enum DppPrintMode : uint
		{
			NormalPrint,
			DetailedSettingPrint,
			ContactSheetsPrint,
			EPP_EX,
			EPP_Pro,
			PSP,
			PSP_PatternPrint,
			PPL,
			/// <summary>
			/// High bit that is combined with one of the modes above. Example: PSP (5) |
			/// LPrinter_Mask = 0x80000005. Mask it off before comparing against a mode.
			/// </summary>
			LPrinter_Mask = 0x80000000
		}

		/// <summary>Represents a definition to determine print proof mode.</summary>
		public enum DppPrintProofMode : uint
		{
			None,
			PrinterProfile,
			CMYKProfile
		}

		/// <summary>Represents a definition to determine Output ratio of image.</summary>
		public enum DppProcessRatio
		{
			/// <summary>
			/// Unknown takes 0, so Full is 1, Half 2, Quarter 3 and Eighth 4. The divisor is
			/// 2^(value - 1).
			/// </summary>
			Unknown,
			Full, //Full size
			Half, //1/2 size
			Quarter, //1/4 size
			Eighth //1/8 size
		}

		/// <summary>Represents a definition to determine Process type.</summary>
		public enum DppProcessSequenceType
		{
			Normal,
			Decode,
			DLO,
			FastPreview,
			LensPreview,
			CopyStamp,
			RGBHistogram,
			RAWHistogram,
			RGBClick,
			PrepareHilightShadowParameter,
			FastPreviewForPrint,
			FastHalfPreviewForPrint,
			FastHalfPreview,
			ExpComposite,
			HDRComposite
		}

		/// <summary>Represents a definition to determine information the Snapshot object has.</summary>
		public enum DppProcessSnapshotCompareType : uint
		{
			Unknown = 0x00000000, //invalid value
			EnumThumbnail = 0x00000001, //Thumbnail to enumerate
			ProcessThumbnail = 0x00000002, //Developed Thumbnail
			ProcessImage = 0x00000003 //Developed Image
		}

		/// <summary>Represents a definition to determine Proces type.</summary>
		public enum DppProcessType : uint
		{
			Unknown = 0x00000000, //Unknown
			Thumbnail = 0x00000001, //Thumbnail
			Preview = 0x00000002, //Preview
			Batch = 0x00000003, //Batch
			HDRComposite = 0x00000004, //HDR composite
			ExpComposite = 0x00000005, //Exposure composite
			BatchTask = 0x00000006 //Batch Task
		}

		/// <summary>Represents a definition to determine progress state.</summary>
		public enum DppProgressOption : uint
		{
			NoReport, //Do not progress
			Done, //Only end
			Periodically //Periodical progress
		}

		/// <summary>Represents a structure of data type property.</summary>
		public struct DppPropertyDesc
		{
			public int Form; //Format of data type(refer to spec sheet)
			public uint Access; //Access method (exclusive)
			public int NumElements; //Number of element(s)
			/// <summary>
			/// ByValArray: allocate exactly 128 ints (512 bytes) before the struct is marshaled, or
			/// marshaling fails.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
			public int[] PropDesc;  // element ex. Dimentions
		}

		/// <summary>Represents a structure of an quadrilateral.</summary>
		public struct DppQuadPoint
		{
			public DppPoint point1; //Vertex 1
			public DppPoint point2; //Vertex 2
			public DppPoint point3; //Vertex 3
			public DppPoint point4; //Vertex 4
		}

		/// <summary>Represents a structure of an array for component.</summary>
		public struct DppRG1G2B
		{
			public uint bitsPerSample; //Bit count of pixel
			public uint R; //Red color(R)
			public uint G1; //Green color(G1)
			public uint G2; //Green color(G2)
			public uint B; //Blue color(B)
		}

		/// <summary>Represents a structure of an array for component.</summary>
		public struct DppRGB
		{
			public uint bitsPerSample; //Bit count of pixel
			public uint R; //Red color(R)
			public uint G; //Green color(G)
			public uint B; //Blue color(B)
		}

		/// <summary>Represents a structure of an array of parameters for pRGB Gamma Curve.</summary>
		public struct DppRGBGammaInfo
		{
			/// <summary>
			/// Marshaled as a 4-byte BOOL by default, like other bool fields in these structs.
			/// </summary>
			public bool isY; //Determine whether it is Y curve
			public DppToneCurveLineType lineType; //Tone Curve line type
			public DppGammaPoint gammaYorRGB; //Y or RGB Gamma Point
			public DppGammaPoint gammaR; //R Gamma Point
			public DppGammaPoint gammaG; //G Gamma Point
			public DppGammaPoint gammaB; //B Gamma Point
		}

		/// <summary>Represents a structure of range.</summary>
		public struct DppRange
		{
			private int minValue;
			private int maxValue;
		}

		/// <summary>Represents a structure of fraction.</summary>
		public struct DppRational
		{
			public int Numerator; //Molecule
			/// <summary>
			/// The denominator is unsigned, so the sign of the fraction is carried only by
			/// Numerator.
			/// </summary>
			public uint Denominator; //Denominator
		}

		/// <summary>Represents a structure of RAW Burst Mode image information.</summary>
		public struct DppRawBurstModeInfo
		{
			public uint frameCount; //Frame count
			public uint startIndex; //Selected IN position
			public uint endIndex; //Selected OUT position
			public uint currentIndex; //Current position
		}

		/// <summary>Represents a structure of Gradation curve.</summary>
		public struct DppRawGammaInfo
		{
			public double bitCount; //Bit count of histgram in this calculation.
			public double inputRangeMin; //Shadow input level
			public double inputRangeMax; //Highlight clipping level
			public double midPoint; //midpoint
			public double outputRangeMin; //Black output level
			public double outputRangeMax; //White output level
			public double pointNum; //point number of gamma curve
			/// <summary>
			/// Allocate all 16 points even when pointNum is smaller. pointNum tells how many are
			/// meaningful.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public DppFPoint[] point; //curve position (max maximum, min minimum, cmb composite) up to 16 points
		}

		/// <summary>Represents a definition to determine Gradation curve parameter type.</summary>
		public enum DppRawGammaParam : uint
		{
			InputRangeMin, //Shadow input level
			InputRangeMax, //Highlight clipping level
			MidPoint, //midpoint
			OutputRangeMin, //Black output level
			OutputRangeMax, //White output level
			InputRangeMinEV, //Shadow input level for EV
			InputRangeMaxEV, //Highlight clipping level for EV
			MidPointEV //midpoint for EV
		}

		/// <summary>Represents a definition to determine kind of RAW image size.</summary>
		public enum DppRawImageSize : uint
		{
			/// <summary>
			/// Unknown is all bits set, while kinds use separate high bits (0x10000000, 0x20000000,
			/// 0x40000000, 0x80000000, 0x01000000). The uint base type is required so that
			/// 0x80000000 fits.
			/// </summary>
			kDppRawImageSize_Unknown = 0xffffffff, //Unknown
			kDppRawImageSize_LRAW = 0x00000000, //LRAW
			kDppRawImageSize_MRAW = 0x00000001, //MRAW
			kDppRawImageSize_SRAW = 0x00000002, //SRAW
			/// <summary>
			/// The 0x10000000 bit marks the APS-C variants. The low part repeats the MRAW and SRAW
			/// numbers (1 and 2).
			/// </summary>
			kDppRawImageSize_SRAW1 = 0x10000001, //SRAW1 (APS-C)
			kDppRawImageSize_SRAW2 = 0x10000002, //SRAW2 (APS-C)
			kDppRawImageSize_DPRAW = 0x20000000, //DPRAW
			kDppRawImageSize_CompactRAW = 0x40000000, //Compact RAW
			kDppRawImageSize_RawBurstMode = 0x80000000, //RawBurstMode
			kDppRawImageSize_CRM = 0x01000000 //Cine RAW Movie
		}

		/// <summary>Represents a structure of Raw Movie Image information.</summary>
		public struct DppRawMovieInfo
		{
			public uint frameCount; //Frame count
			public uint pointIN; //IN position
			public uint pointOUT; //OUT position
			public uint currentIndex; //Current frame position
			/// <summary>
			/// Array must be allocated with exactly 252 elements before marshaling. Together with
			/// the four uints above, the struct is 256 uints, which is 1024 bytes.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 252)]
			public uint[] reserved;//Reserved: Set 0
		}

		/// <summary>Represents a definition to determine target for Recipe comparison.</summary>
		public enum DppRecipeCompareMode : uint
		{
			kDppRecipeCompareMode_FromCaptured,
			kDppRecipeCompareMode_FromLastSaved
		}

		public enum DppRefreshMode
		{
			/// <summary>
			/// All is -1, so Display is 0 and ResourceData is 1 by implicit numbering.
			/// </summary>
			kDppRefreshMode_All = -1,
			kDppRefreshMode_Display,
			kDppRefreshMode_ResourceData
		}

		/// <summary>Represents a definition to determine way to turn Portrait image into Landscape.</summary>
		public enum DppRelativeOrientation : uint
		{
			Left90,
			Right90
		}

		/// <summary>Represents a definition to determine kind of cache to discard.</summary>
		public enum DppReleaseCacheType : uint
		{
			/// <summary>
			/// Values are single bits and can be ORed to release several caches at once. Example:
			/// CacheDataFiles | PreviewCache = 0x5. The enum has no [Flags] attribute, so ToString
			/// on a combination prints the number.
			/// </summary>
			kDppMWReleaseCacheFlag_None = 0x00000000, //Release Dummy
			kDppMWReleaseCacheFlag_CacheDataFiles = 0x00000001, //Discard HDD cache
			kDppMWReleaseCacheFlag_SortInfo = 0x00000002, //Discard sort info
			kDppMWReleaseCacheFlag_PreviewCache = 0x00000004, //Discard Preview nformation
			kDppMWReleaseCacheFlag_ThumbnailCache = 0x00000008, //Discard Thumbnail information
			kDppMWReleaseCacheFlag_DPRAWCache = 0x00000010 //Discard DPRAW Image
		}

		/// <summary>Represents a definition to determine method of color matching which manages colors in profile in which color cannot be reproduced by color matching.</summary>
		public enum DppRenderingIntent : uint
		{
			DontCare, //DontCare
			Perceptual, //perceptual conversion method
			Colorimetric //evaluation default method
		}

		/// <summary>Represents a definition to determine details of Exif info level.</summary>
		public enum DppSaveExifInfoLevel : uint
		{
			All, //all the Exif
			ExceptGPSInfo, //without GPS data
			ExceptShootingInfo //without Shooting information
		}

		public enum DppSaveImageSizeUnit : uint
		{
			cm, //Centimeter
			inch, //Inch
			pixel //Pixel
		}

		/// <summary>Represents a definition to determine output type of image.</summary>
		public enum DppSaveOutputType : uint
		{
			Jpeg, //JPEG
			Tiff8, //TIFF(8bit)
			Tiff16, //TIFF(16bit)
			Tiff8Jpeg, //TIFF(8bit) + JPEG
			Tiff16Jpeg, //TIFF(16bit) + JPEG
			Heif, //HEIF
			Dpx //DPX
		}

		/// <summary>Represents a definition to determine the parameter ID of DppMWSetSaveParameter function.</summary>
		public enum DppSaveParameterID : uint
		{
			/// <summary>
			/// The only member, with value 0.
			/// </summary>
			SaveFolder, //Folder for output
		}

		/// <summary>Represents a definition to determine the scaling method.</summary>
		public enum DppScalingMethod : uint
		{
			/// <summary>
			/// default(DppScalingMethod) is Auto (0), not Unknown. A field that is never assigned
			/// therefore reads as Auto.
			/// </summary>
			Unknown = 0xffffffff, //Invalid value (default)
			Auto = 0x00000000, //Auto detect (Interface save)
			/// <summary>
			/// Methods are distinct bits (1, 2, 4, 8, 0x10, 0x20). Note that 3 is not a named
			/// member.
			/// </summary>
			NearestNeighbor = 0x00000001, //Nearest neighbor
			BiLinear = 0x00000002, //BiLinear
			BiCubic = 0x00000004, //BiCubic
			SuperSampling = 0x00000008, //Super Sampling
			Lanczos = 0x00000010, //Lanczos
			ForCopyStamp = 0x00000020 //For Copy Stamp (only used for Copy Stamp)
		}

		/// <summary>Represents a definition to determine start position of movement.</summary>
		public enum DppSeekOrigin : uint
		{
			Cur, //Current position
			Begin, //start position
			End//end  position
		}

		/// <summary>
		/// Values are None = 0, NotStoreUndoBuffer = 1 and CombineRawAndJpeg = 2, by implicit
		/// numbering.
		/// </summary>
		internal enum DppSetPropParam
		{
			None,
			NotStoreUndoBuffer,
			CombineRawAndJpeg,
		}

		/// <summary>Represents a definition to determine Sharpness mode.</summary>
		public enum DppSharpnessMode
		{
			Sharpness, //Sharpness
			UnsharpMask //Unsharp mask
		}

		/// <summary>Represents a definition to determine Pen Shape.</summary>
		public enum DppStampPenType
		{
			Brush, //Brush
			Solid //Solid
		}

		/// <summary>Represents a definition to determine ON/OFF.</summary>
		public enum DppState : uint
		{
			Off, //OFF
			On //ON
		}

		/// <summary>Represents a definition to determine system property ID.</summary>
		public enum DppSystemPropertyID : uint
		{
			/// <summary>
			/// Ids fall into prefix groups (0x2000xxxx, 0x0002xxxx, 0x0001xxxx, 0x000Fxxxx).
			/// Declaration order is not numeric order, so never rely on ordinal position or sort
			/// order.
			/// </summary>
			DppExMainMode = 0x20000100, //DPP Ex Base module handle [HandleType]
			DevelopEngine = 0x20000102, //Development Engine resource type [UINT]
			ColorSpace = 0x20000103, //ColorSpaceType type [UINT]
			JpegNoiseReduction = 0x20000104, //DppProgressitOption type [UINT]
			OutputImageResolution = 0x20000105, //Resolution type [Dimention(12bytes; INT32 and UINT32)]
			SettingsPerPictureStyle = 0x20000106, //SettingsPerPictureStyle type [UINT]
			ApplyCopyStampToPreview = 0x20000107, //ApplyCopyStampToPreview type [UINT]
			ToolPaletteTabType = 0x20000108, //Tool Palette tab type [UINT]
			ExtenderType = 0x20000109,
			YNoiseReduction = 0x00020600, //Noise reduction for luminance component  [RANGE]
			CNoiseReduction = 0x00020601, //Noise reduction of color difference component  [RANGE]
			SharpnessMode = 0x00020310, //Sharpness mode  [SHARPNESS MODE]
			Sharpness = 0x00020311, //Ultra-fine Sharpness process parameter  [RANGE]
			/// <summary>
			/// SharpnessLevel through SharpnessThreshold (0x308 to 0x30A) sort before SharpnessMode
			/// (0x310) despite being declared after it.
			/// </summary>
			SharpnessLevel = 0x00020308, //Sharpness mask Sharpness level  [RANGE]
			SharpnessFrequency = 0x00020309, //Sharpness mask Sharpness frequency  [RANGE]
			SharpnessThreshold = 0x0002030A, //Sharpness mask Sharpening threshold  [RANGE]
			GPUAccelerationState = 0x2000010A, //GPU Acceleration State  [UINT]
			IsSupportedGPU = 0x2000010B, //Support for GPU acceleration  [BOOL]
			QuickSelectImageMode = 0x2000010C, //Quick select image mode  [QuickSelectImageMode]
			MaxFileSizeForCache = 0x2000010D, //Maximum file size to cache  [UINT]
			FolderPathForCache = 0x2000010E, //Folder path to hold cache  [WSTRING]
			/// <summary>
			/// This is FolderPathForCache with the top bit added: 0x2000010E | 0x80000000 =
			/// 0xA000010E. Keep the two in step if either changes.
			/// </summary>
			DefaultFolderPathForCache = 0xA000010E, //Recommended folder path to hold cache  [WSTRING]
			IHLModuleHandle = 0x2000010F, //IHL module handle  [UINT64]
			RawImageResizeMode = 0x00010400, //Raw image resize mode  [UINT]
			QuickDevelopMode = 0x00010F08, //Set Quick Develop to TRUE [FALSE]
			CHHL_HasHEVCDecoder = 0x20000110, //HEVC decoder availability [HEVCModuleType]
			CHHL_HasHEVCEncoder = 0x20000111, //HEVC encoder availability [HEVCModuleType]
			Process_Standard_IO_Log_HDR = 0x20000112, //Standard input-output information output directory for HDR [WSTRING]
			HDRQuality = 0x20000113, //HDR correction quality level [UINT]
			IsHDRForced = 0x20000114, //Whether to forcibly perform adjustment of HDR image [BOOL]
			Process_Dump_Path_HDR = 0x20000115, //Process_Dump_Path_HDR [WSTRING]
			HDRCompatibleMode = 0x00010FF1, //HDR compatible mode setting [UINT]
			Process_Standard_IO_Log_CSP = 0x20000116, //Standard input-output information output directory for ColorSpace Processing Module [WSTRING]
			Is64bitMode = 0x000F0762, //Properties of whether 64 bit mode is specified [BOOL]
			Process_Standard_IO_Log_VPP = 0x20000117, //Standard input-output information output directory for GPU accelerated high-quality scaling [WSTRING]
			CanUseFaceDetectModule = 0x000F0767, //Whether face detection module can be used [BOOL]
			CanUseDeepLearningModule = 0x000F0768, //Whether deep learning module can be used [BOOL]
			DL_DataPath = 0x000F0769, //Folder path storing deep learning data [WSTRING]
			IngoreFileRecipe = 0x000F076A, //Whether to ignore the recipe of the image file [BOOL]
			CanUseUpsModule = 0x000F076B, //Whether to use AI upscaling module [BOOL]
			CanUseCrxEncModule = 0x000F076C //Whether HL-RAW output module can be used. [BOOL]
		}

		/// <summary>Represents a definition to determine Target type of image.</summary>
		public enum DppTargetImageType : uint
		{
			Unknown, //Unknown [Power PC bit order]
			Bayer, //Bayer [Power PC bit order]
			/// <summary>
			/// Explicit values leave gaps. RGB16 = 10, BGR16 = 11, DIB = 12, BGR8 = 13, then RGBY8
			/// restarts at 29 and RGBY16 = 30. Inserting a member would shift the implicit values
			/// after it.
			/// </summary>
			RGB8 = 9, //8bit RGB [Power PC bit order]
			RGB16, //16bit RGB [Power PC bit order]
			BGR16, //16bit BGR [Power PC bit order]
			DIB, //DIB [Power PC bit order]
			BGR8, //8bit BGR [Power PC bit order]
			/// <summary>
			/// Reset to 29, so RGBY16 becomes 30.
			/// </summary>
			RGBY8 = 29, //8bit RGBY
			RGBY16 //16bit RGBY
		}

		/// <summary>Represents a definition to determine Line type of gamma curve.</summary>
		public enum DppToneCurveLineType
		{
			CurveLine,
			StraightLine
		}

		/// <summary>Represents a definition to determine kind of Toning effect.</summary>
		public enum DppTonigEffect : uint
		{
			None, //None
			Sepia, //Sepia
			Blue, //Blue
			Purple, //Purple
			Green //Green
		}

		/// <summary>Represents a definition to determine type of tab of the ToolPallette.</summary>
		public enum DppToolPaletteTabID
		{
			Base,
			BasicAdjustment,
			DetailAdjustment,
			ToneAdjustment,
			ColorAdjustment,
			Settings,
			LensAdjustment,
			CropRotate,
			CopyStamp,
			PartAdjustment,
			RawMovie
		}

		/// <summary>Represents a definition to determine Undo/Redo state.</summary>
		public enum DppUndoRedoStatus : uint
		{
			None,
			CanOnlyUndo,
			CanOnlyRedo,
			/// <summary>
			/// Equals CanOnlyUndo | CanOnlyRedo (1 | 2 = 3), so each bit can be tested separately.
			/// </summary>
			CanUndoRedo
		}

		/// <summary>Represents a structure of user data.</summary>
		public struct DppUserData
		{
			public uint data0; //Image Size Process Flag
			public uint data1; //_dpp_3 _Sub Folder Flag_
			public uint data2; //_dpp_3 _Delete original file flag_
			public uint data3; //_dpp_3 _Directory operation instructions before output
			public uint data4; //Process Range Adjust
			public uint data5; //Original File Name Included Flag
			public uint data6; //Effective Edit flag
			public uint data7; //ExifInfo process level (bit array)
		}

		/// <summary>Represents a definition to determine kind of Assistance display.</summary>
		public enum DppViewAssistType : uint
		{
			Type_Unknown = 0x00000000, //Unknown
			Type_1 = 0x00000001, //Rule of thirds
			Type_2 = 0x00000002, //Diagonal 
			/// <summary>
			/// Value 3, named Type_1_8, lies between the single-bit values 1 and 2 and is ORed from
			/// them numerically.
			/// </summary>
			Type_1_8 = 0x00000003 //Golden section
		}

		/// <summary>Represents a structure of RAW conversion parameter of WhiteBalance.</summary>
		public struct DppWBCoefs
		{
			public int R; //White Balance red color (R) component
			public int G1; //White Balance green color (G1) component
			public int G2; //White Balance green color (G2) component
			public int B; //White Balance blue color (B) component
		}

		/// <summary>Represents a definition to determine White Balance.</summary>
		public enum DppWhiteBalance : uint
		{
			/// <summary>
			/// Declaration order is not numeric order. Auto is 0, so a zeroed field means Auto.
			/// Values 7, 0x0d, 0x0e, 0x11 and 0x16 are unused.
			/// </summary>
			AtCapture = 0x000000ff,
			Auto = 0x00000000,
			AutoWhite = 0x00000017,
			Daylight = 0x00000001,
			Cloudy = 0x00000002,
			Tangsten = 0x00000003,
			Fluorescent = 0x00000004,
			Strobe = 0x00000005,
			WhitePaper = 0x00000006,
			Shade = 0x00000008,
			ColorTemp = 0x00000009,
			PCSet1 = 0x0000000a,
			PCSet2 = 0x0000000b,
			PCSet3 = 0x0000000c,
			WhitePaper2 = 0x0000000f,
			WhitePaper3 = 0x00000010,
			WhitePaper4 = 0x00000012,
			WhitePaper5 = 0x00000013,
			PCSet4 = 0x00000014,
			PCSet5 = 0x00000015,
			/// <summary>
			/// Click and Pasted sit at the top of the uint range (0xffffffff, 0xfffffffe), so they
			/// cannot be confused with ordinary numbered settings.
			/// </summary>
			Click = 0xffffffff,
			Pasted = 0xfffffffe
		}

		/// <summary>Represents a definition to determine category of XMP IPTC info ID of Metadata structure.</summary>
		public enum DppXMPIPTCCategoryID : uint
		{
			XMP_Description, //Description
			XMP_IPTC_Address, //IPTC Address
			XMP_IPTC_Image, //IPTC Image
			XMP_IPTC_Contents, //IPTC Contents
			XMP_IPTC_Status //IPTC Status
		}

		/// <summary>Represents a definition to determine property ID of XMP IPTC info ID depending on category.</summary>
		public enum DppXMPIPTCPropertyID : uint
		{
			/// <summary>
			/// Values in this enum are not unique. Each pair of names with the same value is
			/// interchangeable, and Enum.ToString may return either name. Aliased pairs: 2, 4,
			/// 0x103, 0x200, 0x201, 0x301 and 0x401.
			/// </summary>
			XMP_Title = 0, //Title
			XMP_Creator = 1, //Creator
			XMP_Photoshop_AuthorsPosition = 2, //AuthorsPosition
			XMP_Description = 3, //Description
			XMP_Photoshop_CaptionWriter = 4, //CaptionWriter
			XMP_Subject = 5, //Subject
			XMP_RightsMarked = 6, //RightsMarked
			XMP_Rights = 7, //Rights
			XMP_RightsWebStatement = 8, //RightsWebStatement
			/// <summary>
			/// Same value as XMP_Photoshop_AuthorsPosition, so the two cannot be told apart after
			/// conversion.
			/// </summary>
			XMP_AuthorsPosition = 2, //AuthorsPosition
			XMP_CaptionWriter = 4, //CaptionWriter
			XMP_IPTC_AdrExtAdr = 0x100, //AdrExtAdr
			XMP_IPTC_AdrCity = 0x101, //AdrCity
			XMP_IPTC_AdrRegion = 0x102, //AdrRegion
			XMP_IPTC_AdrPcode = 0x103, //AdrPcode
			XMP_IPTC_AdrCtry = 0x104, //AdrCtry
			XMP_IPTC_TelWork = 0x105, //TelWork 
			XMP_IPTC_EmailWork = 0x106, //EmailWork
			XMP_IPTC_URLWork = 0x107, //URLWork
			/// <summary>
			/// Same value as XMP_IPTC_AdrPcode, so it belongs to the address category.
			/// </summary>
			XMP_IPTC_Pcode = 0x103, //Pcode
			XMP_Photoshop_DateCreated = 0x200, //DateCreated
			XMP_IPTC_IntellectualGenre = 0x201, //IntellectualGenre
			XMP_IPTC_Scene = 0x202, //Scene
			XMP_IPTC_Location = 0x203, //XMP_IPTC_Location
			XMP_Photoshop_City = 0x204, //XMP_Photoshop_City
			XMP_Photoshop_State = 0x205, //XMP_Photoshop_State
			XMP_Photoshop_Country = 0x206, //XMP_Photoshop_Country
			XMP_IPTC_CountryCode = 0x207, //XMP_IPTC_CountryCode
			/// <summary>
			/// Same values as XMP_Photoshop_DateCreated and XMP_IPTC_IntellectualGenre.
			/// </summary>
			XMP_Photoshop_DataCreated = 0x200, //DateCreated
			XMP_IPTC_IntelectualGenre = 0x201, //IntellectualGenre
			XMP_Photoshop_Headline = 0x300, //XMP_Photoshop_Headline
			XMP_IPTC_SubjectCode = 0x301, //XMP_IPTC_SubjectCode
			/// <summary>
			/// Same value as XMP_IPTC_SubjectCode.
			/// </summary>
			XMP_SubjectCode = 0x301, //XMP_SubjectCode
			XMP_Photoshop_TransmissionRef = 0x400, //XMP_Photoshop_TransmissionRef
			XMP_Photoshop_Instructions = 0x401, //XMP_Photoshop_Instructions
			XMP_Photoshop_Credit = 0x402, //XMP_Photoshop_Credit
			XMP_Photoshop_Source = 0x403, //XMP_Photoshop_Source
			XMP_RightsUsageTerms = 0x404, //XMP_RightsUsageTerms
			/// <summary>
			/// Same value as XMP_Photoshop_Instructions.
			/// </summary>
			XMP_Photoshop_Instruction = 0x401 //XMP_Photoshop_Instruction
		}
	}
}
