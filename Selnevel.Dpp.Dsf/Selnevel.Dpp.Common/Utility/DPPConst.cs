using System;
using System.Drawing;
using Selnevel.Dpp.Dsf;

namespace Selnevel.Dpp.Common.Utility
{
	/// <summary>
	/// Folder and file names, registry keys, colours and timeouts shared by the library.
	/// </summary>
	public static class DPPConst
	{
		#region Error codes

		/// <summary>
		/// Success of an engine call (DPPMWare.DPP_ERR_OK).
		/// </summary>
		public const uint ErrorFreeCode = DPPMWare.DPP_ERR_OK;

		/// <summary>
		/// Returned by DSFTetherInterface.SendMessage when SendMessageTimeout fails or times out.
		/// It stands in place of the peer's reply.
		/// </summary>
		public const int EuTimeoutErrorCode = -1;

		#endregion

		#region Folders and files

		/// <summary>
		/// Folder under the data folder that holds the application's own data.
		/// </summary>
		public const string ApplicationDataFolder = "ApplicationData";

		/// <summary>
		/// Temporary folder under ApplicationDataFolder.
		/// </summary>
		public const string TempFolderName = "Temp";

		/// <summary>
		/// Folder under the temporary folder for the files handed to the external photo editor.
		/// </summary>
		public const string PhotoshopTempFolderName = "PhotoshopTemp";

		/// <summary>
		/// Folder under the temporary folder for batch scripts.
		/// </summary>
		public const string BatchScriptFolderName = "BatchScript";

		/// <summary>
		/// Folder under the temporary folder for focus stacking batch scripts.
		/// </summary>
		public const string FocusStackingBatchScriptFolderName = "FocusStackingBatchScript";

		/// <summary>
		/// Folder directly under the data folder for tethered shooting.
		/// </summary>
		public const string TetherTempFolderName = "TetherTemp";

		/// <summary>
		/// Folder under ApplicationDataFolder for the custom white balance files.
		/// </summary>
		public const string CustomWBDataFolder = "CustomWBData";

		/// <summary>
		/// File name of a custom white balance; {0} is the registration index.
		/// </summary>
		public const string CustomWBFilePathFormat = "CustomWB{0}.dat";

		/// <summary>
		/// Folder under ApplicationDataFolder for the sort data.
		/// </summary>
		public const string SortDataFolder = "SortData";

		/// <summary>
		/// Folder under ApplicationDataFolder for the collection data.
		/// </summary>
		public const string CollectionDataFolder = "CollectionData";

		/// <summary>
		/// Sort management file in SortDataFolder.
		/// </summary>
		public const string SortManageInfoFileName = "SortManageInfo.dat";

		/// <summary>
		/// Backup copy of the sort management file, made before it is rewritten.
		/// </summary>
		public const string SortManageInfoTempFileName = "SortManageInfo.tmp";

		/// <summary>
		/// Sort management file of the old format, converted once into SortManageInfoFileName.
		/// </summary>
		public const string OldSortManageInfoFileName = "OldSortManageInfo.dat";

		/// <summary>
		/// Extension of a custom-order data file (its name is the UUID and time of its record).
		/// </summary>
		public const string SortedDataFileExtension = ".dat";

		/// <summary>
		/// Extension of the thumbnail file that sits beside a CRW or MOV file.
		/// </summary>
		public const string ThmExtension = ".thm";

		#endregion

		#region Registry (HKEY_LOCAL_MACHINE, 32-bit view)

		/// <summary>
		/// Key of the companion utility; it holds EOSUtilityInstallVersionKey.
		/// </summary>
		public const string EOSUtilityInstallConfirmKey = @"SOFTWARE\Selnevel\EU";

		/// <summary>
		/// Value under EOSUtilityInstallConfirmKey: the installed version.
		/// </summary>
		public const string EOSUtilityInstallVersionKey = "InstallVersion";

		/// <summary>
		/// Key of the companion utility's install folder; it holds EOSUtilityInstallPathKey.
		/// </summary>
		public const string EOSUtilityInstallFolderKey = @"SOFTWARE\Selnevel\EU\InstallFolder";

		/// <summary>
		/// Value under EOSUtilityInstallFolderKey: the install folder.
		/// </summary>
		public const string EOSUtilityInstallPathKey = "InstallPath";

		/// <summary>
		/// Executable of the companion utility in its install folder.
		/// </summary>
		public const string EOSUtilityExeName = "EU.exe";

		/// <summary>
		/// Command line of the companion utility; {0} is the owner window handle as a decimal
		/// number.
		/// </summary>
		public const string EOSUtilityArgument = "{0}";

		/// <summary>
		/// Key of the companion movie utility, read by a 64-bit process.
		/// </summary>
		public const string EOSMovieUtilityInstallConfirmKey = @"SOFTWARE\Selnevel\MovieUtility";

		/// <summary>
		/// Key of the companion movie utility, read by a 32-bit process.
		/// </summary>
		public const string EOSMovieUtilityInstallConfirmKey32 = @"SOFTWARE\Selnevel\MovieUtility32";

		/// <summary>
		/// Value under the movie utility key: the path of its executable.
		/// </summary>
		public const string EOSMovieUtilityAssistantPathKey = "AssistantPath";

		/// <summary>
		/// Command line of the companion movie utility; {0} is the file path, quoted so that a
		/// path with spaces stays one argument.
		/// </summary>
		public const string EOSMovieUtilityArgument = "\"{0}\"";

		/// <summary>
		/// Key of the lens registration tool; it holds the version and path values.
		/// </summary>
		public const string EOSLensRegToolInstallConfirmKey = @"SOFTWARE\Selnevel\LensRegTool";

		/// <summary>
		/// Value under EOSLensRegToolInstallConfirmKey: the installed version.
		/// </summary>
		public const string EOSLensRegToolInstallVersionKey = "InstallVersion";

		/// <summary>
		/// Value under EOSLensRegToolInstallConfirmKey: the path of its executable.
		/// </summary>
		public const string EOSLensRegToolInstallPathKey = "InstallPath";

		/// <summary>
		/// Lowest version of the lens registration tool that counts as installed.
		/// </summary>
		public const string EOSLensRegToolVersion = "1.0.0.0";

		#endregion

		#region Folder tree

		/// <summary>
		/// Separator of a node path in the folder tree. It is the default TreeView.PathSeparator,
		/// so node paths compare equal to TreeNode.FullPath.
		/// </summary>
		public const string NodePathSeparator = "\\";

		#endregion

		#region Settings

		/// <summary>
		/// Separator of the Exif ids in a settings string ("aaa,bbb,ccc").
		/// </summary>
		public const char SettingsExifIdSplitChar = ',';

		#endregion

		#region Histogram

		/// <summary>
		/// Background of the luminance histogram (the histogram background colour of DSFUtility).
		/// </summary>
		public static readonly Color HistogramBackFillColor = Color.FromArgb(66, 66, 66);

		/// <summary>
		/// Vertical grid lines of the luminance histogram (the grid colour of DSFUtility).
		/// </summary>
		public static readonly Color HistogramBackLineColor = Color.FromArgb(128, 128, 128);

		/// <summary>
		/// Fill of the luminance histogram curve.
		/// </summary>
		public static readonly Color HistogramRGBFillColor = Color.FromArgb(192, 192, 192);

		/// <summary>
		/// Outline of the luminance histogram curve.
		/// </summary>
		public static readonly Color HistogramRGBLineColor = Color.FromArgb(255, 255, 255);

		#endregion

		#region Preview

		/// <summary>
		/// Margin in pixels taken off every side of the preview area when the image is fitted.
		/// </summary>
		public const int FitBoundsMargin = 10;

		/// <summary>
		/// Slice in which a worker waits for the snapshot validation on the dispatcher, so that it
		/// notices disposal between two slices.
		/// </summary>
		public static readonly TimeSpan PreviewSnapshotValidationTimeout = TimeSpan.FromMilliseconds(100);

		#endregion

		#region Filter and sort progress

		/// <summary>
		/// Total of the progress reported while filtering and sorting (a percentage).
		/// </summary>
		public const int FilterSortProgressTotal = 100;

		/// <summary>
		/// Progress when the parse pass is done. The parse pass has the whole range of its
		/// message (message index 0) and shares it evenly among the images.
		/// </summary>
		public const int FilterSortProgressCompleteDummyParse = 100;

		/// <summary>
		/// Progress when the filter is done; the sort takes the other half of the range of the
		/// filter and sort message (message index 1).
		/// </summary>
		public const int FilterSortProgressCompleteFilter = 50;

		/// <summary>
		/// Progress when everything is done.
		/// </summary>
		public const int FilterSortProgressComplete = 100;

		#endregion
	}
}
