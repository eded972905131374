/*
 * Gives the uint ids of the EXIF display items. The first group casts ExifID values to uint, so
 * these ids are the same numbers as ExifID's and can be compared with them directly. The second
 * group has no ExifID item and takes fixed values from 0xFFFF2001 up, which are at or above
 * DSF_MWCMN_EXIF_MULTI_MASK. Since the class is partial, the constants are reached as members of
 * DSFUtility like its other helpers.
 */
namespace Selnevel.Dpp.Dsf.Utility
{
    public static partial class DSFUtility
    {
        /// <summary>
        /// Ids below this are single items whose string the engine gives for the id. The ids from
        /// here up (the 0xFFFFxxxx group of ExifID) are items made on this side.
        /// </summary>
        public const uint DSF_MWCMN_EXIF_MULTI_MASK = 0xFFFF0000;

        // The same items as ExifID.
        public const uint DSF_MWCMN_EXIF_FILE_NAME = (uint)ExifID.EXIFID_FILENAME;
        public const uint DSF_MWCMN_EXIF_MODEL_NAME = (uint)ExifID.EXIFID_MODELNAME;
        public const uint DSF_MWCMN_EXIF_PHOTOGRAPHING_DATE_TIME = (uint)ExifID.EXIFID_RELEASEDATE;
        public const uint DSF_MWCMN_EXIF_OWNER_NAME = (uint)ExifID.EXIFID_OWNER;
        public const uint DSF_MWCMN_EXIF_SHOOTING_MODE = (uint)ExifID.EXIFID_RELEASEMODE;
        /// <summary>
        /// SHUTTER_SPEED and EXPOSURE_TIME are both EXIFID_TV, so they are one value. A test
        /// against either matches both items, and a switch cannot have both as separate case
        /// labels.
        /// </summary>
        public const uint DSF_MWCMN_EXIF_SHUTTER_SPEED = (uint)ExifID.EXIFID_TV;
        public const uint DSF_MWCMN_EXIF_EXPOSURE_TIME = (uint)ExifID.EXIFID_TV;
        /// <summary>
        /// APERTURE_VALUE and F_NUMBERED are likewise one value, EXIFID_AV, so the same rule
        /// applies to them.
        /// </summary>
        public const uint DSF_MWCMN_EXIF_APERTURE_VALUE = (uint)ExifID.EXIFID_AV;
        public const uint DSF_MWCMN_EXIF_F_NUMBERED = (uint)ExifID.EXIFID_AV;
        public const uint DSF_MWCMN_EXIF_EXPOSURE_AND_BRACKETING = (uint)ExifID.EXIFID_EXPOSURE;
        public const uint DSF_MWCMN_EXIF_ISO_SPEED = (uint)ExifID.EXIFID_ISO;
        public const uint DSF_MWCMN_EXIF_LENS_NAME = (uint)ExifID.EXIFID_LENS;
        public const uint DSF_MWCMN_EXIF_FOCAL_LENGTH = (uint)ExifID.EXIFID_FOCALLENGTH;
        public const uint DSF_MWCMN_EXIF_FULLVIEW_SIZE_AT_CAPTURED = (uint)ExifID.EXIFID_IMAGESIZE;
        public const uint DSF_MWCMN_EXIF_FILE_SIZE = (uint)ExifID.EXIFID_FILESIZE;
        public const uint DSF_MWCMN_EXIF_MULTI_FMLINFO = (uint)ExifID.EXIFID_TVAVISO;
        public const uint DSF_MWCMN_EXIF_CHECKMARK = (uint)ExifID.EXIFID_CHECKMARK;
        public const uint DSF_MWCMN_EXIF_RATING = (uint)ExifID.EXIFID_RATING;
        public const uint DSF_MWCMN_EXIF_FILE_TYPE = (uint)ExifID.EXIFID_EXTENSION;
        public const uint DSF_MWCMN_EXIF_RAW_FILE_KIND_DISPLAY_CHAR = (uint)ExifID.EXIFID_RAWKIND;
        public const uint DSF_MWCMN_EXIF_RECIPE_EXISTS = (uint)ExifID.EXIFID_RECIPE;

        // Items that ExifID does not have; numbered in a range of their own in the 0xFFFFxxxx group.
        public const uint DSF_MWCMN_EXIF_MODEL_OWNER = 0xFFFF2001;
        /// <summary>
        /// The values run without a gap from 0xFFFF2001 (MODEL_OWNER) to 0xFFFF200E. A new item can
        /// take 0xFFFF200F and stay distinct from every id here.
        /// </summary>
        public const uint DSF_MWCMN_EXIF_CHECKMARK_RATING = 0xFFFF2002;
        public const uint DSF_MWCMN_EXIF_FML_INFO = 0xFFFF2003;
        public const uint DSF_MWCMN_EXIF_ISO_SPEED_RATINGS = 0xFFFF2004;
        public const uint DSF_MWCMN_EXIF_METERING_MODE = 0xFFFF2005;
        public const uint DSF_MWCMN_EXIF_SHOOTING_MODEL_METERING_MODE = 0xFFFF2006;
        public const uint DSF_MWCMN_EXIF_LENS_NAME_FOCAL_INFO = 0xFFFF2007;
        public const uint DSF_MWCMN_EXIF_FULLVIEW_SIZE_AT_CAPTURED_RAW_INFO = 0xFFFF2008;
        public const uint DSF_MWCMN_EXIF_FULLVIEW_SIZE_AT_CAPTURED_RAW_INFO_FILE_SIZE = 0xFFFF2009;
        public const uint DSF_MWCMN_EXIF_PSF_SCORE = 0xFFFF200A;
        public const uint DSF_MWCMN_EXIF_RAW_IMAGE_RESIZE_MODE = 0xFFFF200B;
        public const uint DSF_MWCMN_EXIF_PART_ADJUSTMENT = 0xFFFF200C;
        public const uint DSF_MWCMN_EXIF_CLARITY = 0xFFFF200D;
        /// <summary>
        /// This is the highest value in use, 0xFFFF200E.
        /// </summary>
        public const uint DSF_MWCMN_EXIF_QUICK_DEVELOP_MODE = 0xFFFF200E;
    }
}
