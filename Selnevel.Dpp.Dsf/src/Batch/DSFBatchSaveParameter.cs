/*
 * Holds settings for saving images through a batch. It extends the common JPEG, resolution, ICC
 * and resize settings with output folder, naming, subfolder, image type and EXIF options, and the
 * constructor gives each of these a neutral default.
 */
using System;
using Selnevel.Dpp.Dsf.Common;
using Selnevel.Dpp.Dsf.Image;

namespace Selnevel.Dpp.Dsf.Batch
{
    public class DSFBatchSaveParameter : DSFSaveParameter
    {
        /// <summary>
        /// Pairs each source image with its save description; it defaults to an empty array rather
        /// than null.
        /// </summary>
        public Tuple<DSFImage, DSFSaveImage>[] SaveImageInfos { get; set; }

        public string OutputFolderPath { get; set; }

        public bool SelectOutputFolder { get; set; }

        public DPPMWare.DppImageType ImageType { get; set; }
        public DPPMWare.DppImageType ImageTypeSub { get; set; }

        public string RecipeName { get; set; }

        public string PrefixString { get; set; }

        public string AddtionalString { get; set; }

        public string SequenceNumberString { get; set; }

        public string ForwardSoftwareFilePath { get; set; }

        public bool SaveOnlyRAW { get; set; }

        public DPPMWare.DppSaveExifInfoLevel SaveExifInfoLevel { get; set; }

        public bool CreateSubFolder { get; set; }

        public string ExifJpegSubFolderName { get; set; }

        public string ExifTiffSubFolderName { get; set; }

        public string TiffSubFolderName { get; set; }

        public bool IsSaveConvert { get; set; }

        public string SaveConvertFileName { get; set; }

        public string HeifSubFolderName { get; set; }

        /// <summary>
        /// Callback that receives a batch script, this parameter set and a string, and returns a
        /// middleware status code; the constructor leaves it null.
        /// </summary>
        public Func<DSFBatchScript, DSFBatchSaveParameter, string, uint> AddFileToBatchScriptDelegate { get; set; }

        public bool IsUpscaling { get; set; }

        public DSFBatchSaveParameter()
            : base()
        {
            SaveImageInfos = new Tuple<DSFImage, DSFSaveImage>[0];

            AddtionalString = string.Empty;

            // Base members are reset here as well, to the same values the DSFSaveParameter
            // constructor already set.
            FixedAspect = false;

            ICCProfile = false;

            ImageResolution = 0;

            // Both the main and the sub image type start as Unknown.
            ImageType = DPPMWare.DppImageType.Unknown;

            ImageTypeSub = DPPMWare.DppImageType.Unknown;

            IsChangeImageSize = false;

            JPEGQuality = 0;

            OutputFolderPath = string.Empty;

            OutputImageSize = new System.Drawing.Size();

            PrefixString = string.Empty;

            RecipeName = string.Empty;

            SequenceNumberString = string.Empty;

            ForwardSoftwareFilePath = string.Empty;

            SaveOnlyRAW = false;

            CreateSubFolder = false;

            ExifJpegSubFolderName = string.Empty;

            ExifTiffSubFolderName = string.Empty;

            TiffSubFolderName = string.Empty;

            IsSaveConvert = false;

            SaveConvertFileName = string.Empty;

            // The EXIF level defaults to All, while the other options start off or empty;
            // SelectOutputFolder, HeifSubFolderName and the delegate are not assigned here and
            // keep false or null.
            SaveExifInfoLevel = DPPMWare.DppSaveExifInfoLevel.All;

            IsUpscaling = false;
        }
    }
}
