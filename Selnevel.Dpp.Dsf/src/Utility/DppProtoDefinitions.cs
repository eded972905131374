using System;

namespace Selnevel.Dpp.Dsf.Utility
{
    #region [Enum Definitions Section]

    /// <summary>
    /// EU(Extension Unit) Command ID type
    /// </summary>
    public enum DppEuCommandID : int
    {
        /// <summary>
        /// A code cannot be found by position; cast to and from int only through these named
        /// values.
        /// </summary>
        non = -1,                       //The command which can not be defined.
        WakeUp = 0,                     //Request starting of DPP from EU to DPP.
        StartTether = 1,                //Request starting of tether mode from EU to DPP.
        RequestEndEU = 2,               //Request ending for EU of DPP to EU.
        NotifySavePath = 3,             //Request the transferred file's save folder path from EU to DPP.
        EndTether = 4,                  //Request ending of tether mode from EU to DPP.
        CameraConnected = 5,            //Request of startup notification of camera from DPP to EU.
        CameraDisconnected = 6,         //Request of disconnection notification of camera from DPP to EU.
        ReadyCapturedImage = 7,         //Request the process ready for the transferred file from DPP to EU.
        CameraInfoChanged = 8,          //Request notification about that camera information changed from DPP to EU.
        TakePicture = 9,                //Request still shooting from EU to DPP.
        LiveViewWindow = 10,            //Request displaying live view window from EU to DPP.
        CaptureWindow = 11,             //Request displaying camera button operation window from EU to DPP.
        Message = 12,                   //Notice message from DPP to EU.

        SetProtocolVersion = 13,        //Request setting protocol version from EU to DPP.
        FocusFrameInfo = 14,            //Focus frame information (received, not forwarded).
        FocusLevel = 15,                //Focus level (received, not forwarded).
        RequestFileNameRuleText = 16,   //Request of file name rule text transmitted from EU to DPP.
        SendFileNameRuleText = 17,      //Notification of file name rule text transmitted from DPP to EU.
        FileNameRuleSettingWindow = 18, //Request of displaying FileName Rule setting Window from EU to DPP.
        RequestManualWBList = 19,       //Request of ManualWBList (received, not forwarded).
        SendManualWBList = 20,          //ManualWBList send from EU to DPP.
        SetWBCoeffs = 21,               //Set WB Coeffs from EU to DPP.
        RequestWindowRect = 22,         //Request Window Rect from EU to DPP.
        SendWindowRect = 23,            //Send Window Rect from DPP to EU.
        SetWindowPos = 24,              //Set Window position and size.
    }

    /// <summary>
    /// Exif id type
    /// </summary>
    public enum ExifID : uint
    {
        /// <summary>
        /// Values in the 0x4000xxxx range and the 0xFFFFxxxx range are two separate groups; a new
        /// field must pick a number unused in both, since duplicate values would make two names
        /// compare equal.
        /// </summary>
        EXIFID_FILENAME = 0x40000001,  //Remark: It does not exist as Exif information
        EXIFID_MODELNAME = 0x40000002,  //Remark: Model name not only Exif
        EXIFID_RELEASEDATE = 0x40000004,
        EXIFID_OWNER = 0x40000005,
        EXIFID_RELEASEMODE = 0x40000006,
        EXIFID_TV = 0x40000009,
        EXIFID_AV = 0x4000000A,
        /// <summary>
        /// EXIFID_LIGHT and EXIFID_EXPOSURE are read as a pair, so changing how one is handled
        /// needs the matching change for the other.
        /// </summary>
        EXIFID_LIGHT = 0x4000000B, // Remark: It is 0 or 1 or 2.  You should use this value with EXIFID_EXPOSURE at the same time.
        EXIFID_EXPOSURE = 0x4000000C,
        EXIFID_ISO = 0x4000000D,
        EXIFID_LENS = 0x4000000F,
        EXIFID_FOCALLENGTH = 0x40000011,
        EXIFID_IMAGESIZE = 0x40000014, // Remark: Camera setting Image Size, Not actual size of file
        EXIFID_FILESIZE = 0x40000028,
        /// <summary>
        /// 0xFFFF0000 exceeds int.MaxValue, which is why the enum is based on uint; converting
        /// these values to int gives negative numbers.
        /// </summary>
        EXIFID_TVAVISO = 0xFFFF0000,
        EXIFID_CHECKMARK = 0xFFFF1000,
        EXIFID_RATING = 0xFFFF1001,
        EXIFID_EXTENSION = 0xFFFF1002, // Remark: It does not exist as Exif information, LPCWSTR (normally MakeString for DPPFramework) 
        EXIFID_RAWKIND = 0xFFFF1003,
        EXIFID_RECIPE = 0xFFFF1004,
        /// <summary>
        /// EXIFID_DUMMY sits numerically between EXIFID_TVAVISO and EXIFID_CHECKMARK although it is
        /// declared last; ordering by value differs from declaration order.
        /// </summary>
        EXIFID_DUMMY = 0xFFFF0001,
    }

    /// <summary>
    /// Preview layout type.
    /// </summary>
    public enum PreviewLayoutType : int
    {
        /// <summary>
        /// Each value is a fixed int, so renumbering changes the meaning of any layout stored or
        /// exchanged as a number.
        /// </summary>
        SingleBefore = 0,
        SingleAfter = 1,
        CompareSplitVertical = 2,
        CompareSplitHorizontal = 3,
        CompareVertical = 4,
        CompareHorizontal = 5,
        PinCandidateVertical = 6,
        PinCandidateHorizontal = 7,
        SelectPreviewSingle = 8,
        SelectPreviewMulti = 9
    }

    #endregion // [Enum Definitions Section]
}
