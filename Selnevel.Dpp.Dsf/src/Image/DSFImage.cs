/*
 * Represents one image entry held by a thumbnail process, addressed everywhere by the pair
 * ProcessHandle and the inherited thumbnailID. Most of its metadata is read through DPPMWare on
 * every property access, and failures become 0, an empty value or a default enum instead of an
 * exception. A cached thumbnail Bitmap is kept under a ReaderWriterLock, and SetThumbnail uses
 * generation numbers from GetNewThumbnailGeneration to decide whether a delivered bitmap replaces
 * the current one. Recipe-changing overrides run the base operation on this entry and then the
 * same operation on Child, adding bit 2 to the flags whenever a Child is attached. The class also
 * creates preview and tool processes, collects Exif and XMP text, walks the NextMovie chain to
 * classify split movies, and provides static helpers for aspect-fit rectangles and shooting-value
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Selnevel.Dpp.Common.Utility;
using Selnevel.Dpp.Dsf.Composite;
using Selnevel.Dpp.Dsf.FocusStacking;
using Selnevel.Dpp.Dsf.Image.Preview;
using Selnevel.Dpp.Dsf.RawBurstMode;
using Selnevel.Dpp.Dsf.Utility;

namespace Selnevel.Dpp.Dsf.Image
{
    /// <summary>
    /// DSFImage
    /// </summary>
    public class DSFImage : DSFProcessObject
    {
        #region Field

        /// <summary>
        /// Cached pixel size of thumbnailBitmap, written only when SetThumbnail stores a non-null
        /// bitmap; ThumbnailSize returns it only while a bitmap is present, so a stale value left
        /// after DisposeThumbnail is never reported.
        /// </summary>
        Size thumbnailBitmapSize = Size.Empty;
        /// <summary>
        /// Bitmap owned by this instance: SetThumbnail disposes the previous one before storing a
        /// new one, so every read and draw takes thumbnailLock, and CopyThumbnail gives callers an
        /// independent copy rather than this object.
        /// </summary>
        Bitmap thumbnailBitmap = null;
        /// <summary>
        /// Lock for thumbnail
        /// </summary>
        ReaderWriterLock thumbnailLock = new ReaderWriterLock();
        /// <summary>
        /// Child image
        /// </summary>
        private DSFImage _Child = null;
        ///<summary>
        ///Movie File Chain
        ///</summary>
        private DSFImage _NextMovie = null;
        /// <summary>
        /// File break information
        /// </summary>
        private DPPMWare.DppFileBreakInfo _FileBreakInfo;

        /// <summary>
        /// Local pin flag; the Pin setter informs DPPMWare only when the flag becomes true, so
        /// setting it to false changes this field alone.
        /// </summary>
        private bool pin = false;
        /// <summary>
        /// Local candidate flag under the same rule as pin: only a true assignment is forwarded to
        /// DPPMWare.
        /// </summary>
        private bool candidate = false;

        /// <summary>
        /// generationを実装したサムネイル取得APIの引数に設定し、取得結果を判定するスレッドセーフな排他処理に適用しました。
        /// </summary>
        private ulong cachedThumbnailGeneration = 0;
        /// <summary>
        /// generationを実装したサムネイル取得APIの引数に設定し、取得結果を判定するスレッドセーフな排他処理に適用しました。
        /// </summary>
        private bool cachedThumbnailIsAsync = false;
        /// <summary>
        /// generationを実装したサムネイル取得APIの引数に設定し、取得結果を判定するスレッドセーフな排他処理に適用しました。
        /// </summary>
        private ulong thumbnailGeneration = 0;
        #endregion

        #region Property
        /// <summary>
        /// thumbnailID
        /// </summary>
        public ulong ThumbnailID
        {
            get
            {
                // Zero after Initialize until SetThumbnailID succeeds; every ID-based DPPMWare
                // call in this class sends this value together with ProcessHandle.
                return thumbnailID;
            }
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public string Name
        {
            // Built from FullName, so each read makes a DPPMWare path lookup; a failed lookup
            // gives an empty FullName and therefore an empty Name.
            get { return Path.GetFileName(FullName); }
        }

        /// <summary>
        /// ファイルフルパス
        /// </summary>
        public string FullName
        {
            get
            {
                string fileFullName = string.Empty;
                ulong type = 0;
                // The path is looked up on every access and is not cached; the extension type that
                // comes back is discarded.
                uint retDPP = DPPMWare.DppMWThumbnailProcessGetThumbnailPathAndExtensionTypeWithID(ProcessHandle, thumbnailID, 1024, out fileFullName, out type);
                if (DPPMWare.IsError(retDPP))
                {
                    // Any error code replaces whatever was written to the out argument with an
                    // empty string, so callers never receive a partial path.
                    fileFullName = string.Empty;
                }
                return fileFullName;
            }
        }

        /// <summary>
        /// サムネイルサイズ
        /// </summary>
        public Size ThumbnailSize
        {
            get
            {
                try
                {
                    // Reader lock so the size is read while SetThumbnail cannot swap the bitmap;
                    // -1 waits with no timeout.
                    thumbnailLock.AcquireReaderLock(-1);
                    if (thumbnailBitmap != null)
                    {
                        return thumbnailBitmapSize;
                    }
                }
                catch
                {
                }
                finally
                {
                    thumbnailLock.ReleaseReaderLock();
                }
                // Reached when no bitmap is stored or when an exception was swallowed, so callers
                // get Size.Empty in both cases.
                return Size.Empty;
            }
        }

        /// <summary>
        /// イメージフルサイズ
        /// </summary>
        public Size ImageFullSize { get; set; }

        /// <summary>
        /// 選択状態
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// フォーカス状態
        /// </summary>
        public bool Focused { get; set; }

        /// <summary>
        /// フィルタ状態
        /// </summary>
        public bool Filtered { get; internal set; }

        /// <summary>
        /// サムネイル情報を保持しているか
        /// </summary>
        public bool HasThumbnail
        {
            get
            {
                bool hasThumbnail = false;
                try
                {
                    // Same reader-lock pattern as ThumbnailSize; if an exception is swallowed,
                    // hasThumbnail stays false.
                    thumbnailLock.AcquireReaderLock(-1);
                    hasThumbnail = thumbnailBitmap != null;
                }
                catch
                {
                }
                finally
                {
                    thumbnailLock.ReleaseReaderLock();
                }
                return hasThumbnail;
            }
        }

        /// <summary>
        /// ThmFullName
        /// </summary>
        public string ThmFullName
        {
            get
            {
                // Only Crw and Mov entries get a companion path; FileType and FullName each
                // trigger their own DPPMWare lookup, so this getter makes up to three calls.
                if ((FileType == DSFFileType.Crw) ||
                    (FileType == DSFFileType.Mov))
                {
                    // Path.ChangeExtension swaps only the last extension of the full path and
                    // keeps the directory and base name.
                    return Path.ChangeExtension(FullName, DPPConst.ThmExtension);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// component
        /// </summary>
        public DSFImage Child
        {
            // Set only through SetChild; while a Child is present, recipe edits, undo and redo on
            // this image are repeated on it.
            get { return _Child; }
        }

        /// <summary>
        /// next movie
        /// </summary>
        public DSFImage NextMovie
        {
            // Forward link in a chain of split movie entries, set through SetNextMovie and walked
            // to its end by GetFileBreakType.
            get { return _NextMovie; }
        }

        /// <summary>
        /// DppFileBreakInfo
        /// </summary>
        public DPPMWare.DppFileBreakInfo FileBreakInfo
        {
            // Returns the value last stored by SetFileBreakInfo, not a fresh read;
            // GetFileBreakInfo is the method that queries DPPMWare.
            get { return _FileBreakInfo; }
        }

        /// <summary>
        /// 縦横情報を姿勢情報を用いて補正するかどうか
        /// falseのとき共通設定に従って補正する。
        /// </summary>
        public bool IsLoadOrientationFromAttributeKey { get; set; }

        /// <summary>
        /// 画像の Rating 取得
        /// </summary>
        public int Rating
        {
            get
            {
                int rating = 0;
                uint retDPP = GetPropertyDataWithID(DPPMWare.PropID_Rating, out rating);
                // A failed read yields 0; otherwise the stored value goes through Clamp with
                // bounds -1 and 5, so an error and a stored 0 look the same to callers.
                return (DPPMWare.IsError(retDPP)) ? 0 : rating.Clamp(-1, 5);
            }
        }

        /// <summary>
        /// 画像の Checkmark 取得
        /// </summary>
        public int Checkmark
        {
            get
            {
                int check = 0;
                uint retDPP = GetPropertyDataWithID(DPPMWare.PropID_Checkmark, out check);
                // Same pattern with bounds 0 and 5; an error also reads as 0.
                return (DPPMWare.IsError(retDPP)) ? 0 : check.Clamp(0, 5);
            }
        }

        /// <summary>
        /// 画像の PSFScore 取得
        /// </summary>
        public int PSFScore
        {
            get
            {
                int psfRating = 0;
                uint retDPP = GetPropertyDataWithID(DPPMWare.PropID_PSFScore, out psfRating);
                // Values above 4 are turned into 0 before Clamp runs, so a stored 5 reads as 0,
                // not 4; a failed read is also 0.
                psfRating = psfRating > 4 ? 0 : psfRating;
                return (DPPMWare.IsError(retDPP)) ? 0 : psfRating.Clamp(0, 4);
            }
        }

        /// <summary>
        /// 画像の pin セット/取得
        /// </summary>
        public bool Pin
        {
            get
            {
                return pin;
            }
            set
            {
                // The field is updated first, and DPPMWare is told only when the new value is
                // true.
                pin = value;
                if (pin == true)
                {
                    DPPMWare.DppMWThumbnailProcessSetPinnedImageID(ProcessHandle, ThumbnailID);
                }
            }
        }

        /// <summary>
        /// 画像の candidate セット/取得
        /// </summary>
        public bool Candidate
        {
            get
            {
                return candidate;
            }
            set
            {
                // Same order as Pin: the flag is set locally, and only a true value reaches
                // DPPMWare.
                candidate = value;
                if (candidate == true)
                {
                    DPPMWare.DppMWThumbnailProcessSetCandidateImageID(ProcessHandle, ThumbnailID);
                }
            }
        }

        /// <summary>
        /// ファイルタイプ
        /// </summary>
        public override DSFFileType FileType
        {
            get
            {
                // Starts as Invalid and ends as whatever GetFileType writes to its out argument;
                // nothing is cached, so every read repeats the lookup.
                var filetype = DSFFileType.Invalid;
                GetFileType(ProcessHandle, thumbnailID, out filetype);
                return filetype;
            }
        }

        /// <summary>
        /// サムネイル画像要求中か
        /// </summary>
        public bool ThumbnailImageRequested { get; internal set; }

        /// <summary>
        /// ヒストグラムY値
        /// </summary>
        public byte[] HistogramY { get; private set; }

        /// <summary>
        /// レンズアイコンの状態
        /// </summary>
        public DSFLensIconState Lens
        {
            get
            {
                bool iconDisp = false;
                bool dlo = false;
                // One call returns both icon flags; a failed call means no icon is shown.
                uint retDPP = DPPMWare.DppMWGetLensOrDloIconInfoWithID(ProcessHandle, thumbnailID, out iconDisp, out dlo);
                if (DPPMWare.IsError(retDPP))
                {
                    return DSFLensIconState.None;
                }
                // The DLO flag wins: when it is set, DLO is returned whatever iconDisp says, and
                // Lens needs iconDisp true with DLO false.
                if (dlo == false)
                {
                    if (iconDisp == false)
                    {
                        return DSFLensIconState.None;
                    }
                    return DSFLensIconState.Lens;
                }
                return DSFLensIconState.DLO;
            }
        }

        /// <summary>
        /// GPS情報の有無
        /// </summary>
        public bool Gps
        {
            get
            {
                bool iconDisp = false;
                // Errors map to false, so a failed query and an image without GPS look the same to
                // callers.
                uint retDPP = DPPMWare.DppMWGetGpsIconInfoWithID(ProcessHandle, thumbnailID, out iconDisp);
                if (DPPMWare.IsError(retDPP))
                {
                    return false;
                }
                return iconDisp;
            }
        }

        /// <summary>
        /// Exif情報::機種名
        /// </summary>
        public string ModelName
        {
            get
            {
                return GetModelName();
            }
        }

        /// <summary>
        /// Exifソート/フィルタ情報::撮影日時
        /// </summary>
        public ulong PhotoDate
        {
            get
            {
                // Like the other Exif sort and filter getters here, a failed read returns 0 and
                // does not throw, so 0 also stands for an unavailable value.
                ulong photoDate = 0;
                uint retDPP = GetPropertyDataWithID(DPPMWare.PropID_DateTimeInMillis, out photoDate);
                if (DPPMWare.IsError(retDPP))
                {
                    return 0;
                }
                return photoDate;
            }
        }

        /// <summary>
        /// Exifソート/フィルタ情報::サブ秒
        /// </summary>
        public int SubSecTime
        {
            get
            {
                int subSecTime = 0;
                // An error gives 0, which cannot be told apart from a stored sub-second value of
                // 0.
                uint retDPP = GetPropertyDataWithID(DPPMWare.PropID_SubSecTimeOriginal, out subSecTime);
                if (DPPMWare.IsError(retDPP))
                {
                    return 0;
                }
                return subSecTime;
            }
        }
        /// <summary>
        /// レンズ名
        /// </summary>
        public string LensName
        {
            get
            {
                string lensName = string.Empty;
                uint retDPP = GetPropertyStringDataWithID(DPPMWare.PropID_LensName, out lensName);
                if (DPPMWare.IsError(retDPP))
                {
                    // Failure returns string.Empty, not null.
                    return string.Empty;
                }
                return lensName;
            }
        }

        /// <summary>
        /// Exifソート/フィルタ情報::ISO感度
        /// </summary>
        public uint ISOSpeedRatings
        {
            get
            {
                uint isoSpeeds = 0;
                // An error maps to 0, the same as an unset ISO value.
                uint retDPP = GetPropertyDataWithID(DPPMWare.PropID_ISOSpeedRatings, out isoSpeeds);
                if (DPPMWare.IsError(retDPP))
                {
                    return 0;
                }
                return isoSpeeds;
            }
        }

        /// <summary>
        /// Exifソート/フィルタ情報::シャッタースピード
        /// </summary>
        internal double ShutterSpeedValue
        {
            get
            {
                DPPMWare.DppRational shutterSpeedVal = new DPPMWare.DppRational();
                uint retDPP = GetPropertyDataWithID(DPPMWare.PropID_ShutterSpeedValue, out shutterSpeedVal);
                // A denominator of 0 or less is treated as missing, which keeps the division from
                // producing infinity or NaN; for example 1/250 gives 0.004 and 30/1 gives 30.
                if (DPPMWare.IsError(retDPP) || (shutterSpeedVal.Denominator <= 0))
                {
                    return 0;
                }
                return ((double)(shutterSpeedVal.Numerator)) / ((double)(shutterSpeedVal.Denominator));
            }
        }

        /// <summary>
        /// Exifソート/フィルタ情報::シャッタースピード 文字列
        /// </summary>
        public string ShutterSpeedValueString
        {
            get
            {
                string tv = string.Empty;
                DPPMWare.DppRational shutterSpeedVal = new DPPMWare.DppRational();
                GetPropertyDataWithID(DPPMWare.PropID_ShutterSpeedValue, out shutterSpeedVal);
                // The pair is formatted as numerator/denominator, e.g. 1/250, which is the text
                // shape that CustomizeStringForTv splits at the slash.
                return shutterSpeedVal.Numerator.ToString() + "/" + shutterSpeedVal.Denominator.ToString();
            }
        }

        /// <summary>
        /// Exifソート/フィルタ情報::絞り値
        /// </summary>
        public double ApertureValue
        {
            get
            {
                DPPMWare.DppRational apertureVal = new DPPMWare.DppRational();
                uint retDPP = GetPropertyDataWithID(DPPMWare.PropID_ApertureValue, out apertureVal);
                // Same guard as ShutterSpeedValue; a stored 56/10 becomes 5.6.
                if (DPPMWare.IsError(retDPP) || (apertureVal.Denominator <= 0))
                {
                    return 0;
                }
                return ((double)(apertureVal.Numerator)) / ((double)(apertureVal.Denominator));
            }
        }

        /// <summary>
        /// Exifソート/フィルタ情報::焦点距離
        /// </summary>
        public double FocalLength
        {
            get
            {
                double focalLength = 0.0;
                // The property is read only when GetFocalLengthCaption returns a non-empty
                // caption; otherwise 0.0 is returned without a DPPMWare call for the value.
                var caption = GetFocalLengthCaption();
                if (!caption.IsNullOrEmpty())
                {
                    uint retDPP = GetPropertyDataWithID(DPPMWare.PropID_FocalLength, out focalLength);
                    if (DPPMWare.IsError(retDPP))
                    {
                        return 0;
                    }
                }
                return focalLength;
            }
        }

        /// <summary>
        /// Exifソート/フィルタ情報::画像トリミング位置
        /// </summary>
        public Rectangle ImageCropArea
        {
            get
            {
                DPPMWare.DppRect cropRect = new DPPMWare.DppRect();
                // A failed read returns Rectangle.Empty; on success the DppRect is converted by
                // ConvertToRectangle.
                uint retDPP = GetPropertyDataWithID(DPPMWare.PropID_ImageCropArea, out cropRect);
                if (DPPMWare.IsError(retDPP))
                {
                    return Rectangle.Empty;
                }
                return cropRect.ConvertToRectangle();
            }
        }

        /// <summary>
        /// Exifソート/フィルタ情報::表示アシストタイプ
        /// </summary>
        public DPPMWare.DppViewAssistType ViewAssistType
        {
            get
            {
                uint retAssist = 0;
                uint retDPP = GetPropertyDataWithID(DPPMWare.kDppPropID_Parse_ViewAssistType, out retAssist);
                if (DPPMWare.IsError(retDPP))
                {
                    return DPPMWare.DppViewAssistType.Type_Unknown;
                }
                else
                {
                    DPPMWare.DppViewAssistType tmpTypeVA = DPPMWare.DppViewAssistType.Type_Unknown;
                    // Only Type_1_8 is recognised; every other raw value, including other members
                    // of the enum, comes back as Type_Unknown, the same as an error.
                    if (retAssist == (uint)DPPMWare.DppViewAssistType.Type_1_8)
                    {
                        tmpTypeVA = DPPMWare.DppViewAssistType.Type_1_8;
                    }
                    return tmpTypeVA;
                }
            }
        }

        /// <summary>
        /// サムネイルプロセスハンドル取得
        /// </summary>
        internal IntPtr ThumbnailProcessHandle
        {
            get
            {
                // Same handle as ProcessHandle, so it is IntPtr.Zero for instances made by the
                // parameterless constructor or after ClearThumbnailProcessHandle.
                return ProcessHandle;
            }
        }

        /// <summary>
        /// クラウド処理中かどうかを保持する
        /// </summary>
        public bool IsCloudProcessing { get; set; }

        #endregion Property
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the DSFImage class.
        /// </summary>
        /// <param name="handle">DsfImageのポインタ</param>
        public DSFImage(IntPtr handle) : base(handle, 0)
        {
            // Initialize runs after the base constructor and sets thumbnailID to 0, so
            // SetThumbnailID has to succeed before ID-based calls address a real entry.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the DSFImage class.
        /// </summary>
        /// <remarks>
        /// 評価処理専用のDsfImageインスタンス
        /// </remarks>
        public DSFImage()
        {
            // Initialize runs first, then the handle is cleared: GetExifInfo with an ID list and
            // GetXmpInfo return DPP_ERR_INVALID_HANDLE for such an instance, while other methods
            // pass the zero handle on to DPPMWare.
            Initialize();
            ClearThumbnailProcessHandle();
        }
        #endregion Constructor

        #region method
        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize()
        {
            // Resets display state and the bitmap reference without disposing anything; as a
            // private method it is called only from the two constructors, where no bitmap exists
            // yet.
            ImageFullSize = Size.Empty;
            Filtered = false;
            thumbnailID = 0;
            Selected = false;
            Focused = false;
            thumbnailBitmap = null;
            IsConvertedToSDR = false;
        }

        /// <summary>
        /// サムネイルプロセスハンドルクリア
        /// </summary>
        internal void ClearThumbnailProcessHandle()
        {
            // Sets the inherited ProcessHandle to IntPtr.Zero; thumbnailID is left as it is.
            ProcessHandle = IntPtr.Zero;
        }

        /// <summary>プレビュープロセスを生成する</summary>
        /// <param name="previewProcess">プレビュープロセス</param>
        /// <returns>結果</returns>
        public uint CreatePreviewProcess(out DSFPreviewProcess previewProcess)
        {
            // The wrapper is created before the DPPMWare call because its PreviewEventHandler is
            // passed as an argument of the creation call.
            previewProcess = new DSFPreviewProcess(this);
            IntPtr newPreviewProcessHandle = IntPtr.Zero;
            uint retDPP = DPPMWare.DppMWCreatePreviewProcess(
                ProcessHandle,
                thumbnailID,
                previewProcess.PreviewEventHandler,
                IntPtr.Zero,
                out newPreviewProcessHandle);
            // On failure the half-built wrapper is disposed and the out argument set to null, so
            // callers only ever receive a wrapper whose handle was attached.
            if (DPPMWare.IsError(retDPP))
            {
                previewProcess.Dispose();
                previewProcess = null;
                return retDPP;
            }
            // The handle can be attached only after creation succeeds, which is why the wrapper
            // exists without a handle until this line.
            previewProcess.SetPreviewProcessHandle(newPreviewProcessHandle);
            return DPPMWare.DPP_ERROR_NONE;
        }

        /// <summary>RawBurstModeツールプロセスを生成する。
        /// DmsのremEvFocusBk用に本メソッドをつくる</summary>
        /// <param name="process">プロセスオブジェクト</param>
        /// <param name="isInvalidThumbnailID">thumbnailIDを0にする場合はtrue</param>
        /// <returns>結果</returns>
        public uint CreateRBMToolProcess(out DSFRBMToolProcess process, bool isInvalidThumbnailID = false)
        {
            // Same sequence as CreatePreviewProcess: create the wrapper, dispose it on failure,
            // attach the handle on success.
            process = new DSFRBMToolProcess(this);
            IntPtr newProcessHandle = IntPtr.Zero;
            // With isInvalidThumbnailID true, the process is created with ID 0 instead of this
            // entry's thumbnailID; the handle passed is still this entry's ProcessHandle.
            uint retDPP = DPPMWare.DppMWCreateRBMToolProcess(
                ProcessHandle,
                (isInvalidThumbnailID ? 0 : thumbnailID),
                process.PreviewEventHandler,
                IntPtr.Zero,
                out newProcessHandle);
            if (DPPMWare.IsError(retDPP))
            {
                process.Dispose();
                process = null;
                return retDPP;
            }
            process.SetPreviewProcessHandle(newProcessHandle);
            return DPPMWare.DPP_ERROR_NONE;
        }

        /// <summary>フォーカススタッキングツールプロセスを生成する
        /// DmsのremfocusStackingBk用に本メソッドをつくる</summary>
        /// <param name="process">プロセスオブジェクト</param>
        /// <param name="isInvalidThumbnailID">thumbnailIDを0にする場合はtrue</param>
        /// <returns>結果</returns>
        public uint CreateFocusStackingToolProcess(out DSFFocusStackingToolProcess process, bool isInvalidThumbnailID = false)
        {
            // Same create, dispose-on-failure and attach-on-success sequence again.
            process = new DSFFocusStackingToolProcess(this);
            IntPtr newProcessHandle = IntPtr.Zero;
            // Besides the event handler, two further arguments are passed as null and IntPtr.Zero;
            // the ID follows the same isInvalidThumbnailID rule as CreateRBMToolProcess.
            uint retDPP = DPPMWare.DppMWCreateFocusStackingToolProcess(
                ProcessHandle,
                (isInvalidThumbnailID ? 0 : thumbnailID),
                process.PreviewEventHandler,
                IntPtr.Zero,
                null,
                IntPtr.Zero,
                out newProcessHandle);
            if (DPPMWare.IsError(retDPP))
            {
                process.Dispose();
                process = null;
                return retDPP;
            }
            process.SetPreviewProcessHandle(newProcessHandle);
            return DPPMWare.DPP_ERROR_NONE;
        }


        #region PropertyOperation
        /// <summary>プロパティ状態の設定</summary>
        /// <param name="propertyID">プロパティID</param>
        /// <param name="setPropFlags">SetPropFlags</param>
        /// <param name="propertyState">状態 true/false</param>
        /// <returns>結果</returns>
        protected override uint SetPropertyStateWithID(uint propertyID, int setPropFlags, bool propertyState)
        {
            // The work is wrapped in a lambda so SetPropWithRawAndJpegParam can adjust the flags
            // once and hand the same value to both this entry and Child.
            Func<int, uint> func = (flags) =>
            {
                // This entry is set first; if that fails, Child is not touched and the error is
                // returned.
                uint retDPP = base.SetPropertyStateWithID(propertyID, flags, propertyState);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }
                // Child.SetPropertyStateWithID runs the Child's own override, which goes through
                // SetPropWithRawAndJpegParam again; a Child error is returned after this entry has
                // already been changed.
                if (Child != null)
                {
                    retDPP = Child.SetPropertyStateWithID(propertyID, flags, propertyState);
                    if (DPPMWare.IsError(retDPP))
                    {
                        return retDPP;
                    }
                }
                return DPPMWare.DPP_ERROR_NONE;
            };

            // For example, flags 1 become 3 when a Child is attached and stay 1 when none is.
            return SetPropWithRawAndJpegParam(func, setPropFlags);
        }

        /// <summary>プロパティデータの設定</summary>
        /// <param name="propertyID">プロパティID</param>
        /// <param name="setPropFlags">SetPropFlags</param>
        /// <param name="propertyData">設定データ</param>
        /// <param name="isPropertyChanging">毎フレーム設定フラグ</param>
        /// <returns>結果</returns>
        protected override uint SetPropertyDataWithID(uint propertyID, int setPropFlags, object propertyData, bool isPropertyChanging)
        {
            // Same parent-then-Child sequence as SetPropertyStateWithID, with isPropertyChanging
            // forwarded unchanged to both.
            Func<int, uint> func = (flags) =>
            {
                uint retDPP = base.SetPropertyDataWithID(propertyID, flags, propertyData, isPropertyChanging);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }
                if (Child != null)
                {
                    retDPP = Child.SetPropertyDataWithID(propertyID, flags, propertyData, isPropertyChanging);
                    if (DPPMWare.IsError(retDPP))
                    {
                        return retDPP;
                    }
                }
                return DPPMWare.DPP_ERROR_NONE;
            };

            return SetPropWithRawAndJpegParam(func, setPropFlags);
        }
        #endregion PropertyOperation

        /// <summary>
        /// Exif情報取得
        /// </summary>
        /// <param name="exifInfoList">Exif情報</param>
        /// <returns>結果</returns>
        public uint GetExifInfo(out List<KeyValuePair<string, string>> exifInfoList)
        {
            // Always a new list, so callers get an empty list and never null when a setup step
            // fails.
            exifInfoList = new List<KeyValuePair<string, string>>();

            uint retDPP = DPPMWare.DPP_ERR_INTERNAL_ERROR;
            IntPtr pExifIDArray = IntPtr.Zero;
            IntPtr pExifValueArray = IntPtr.Zero;

            try
            {
                // Two DPPMWare containers are created up front; the outer finally releases both on
                // every return path.
                retDPP = DSFUtility.CreateNumberArray(out pExifIDArray);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }

                retDPP = DSFUtility.CreateStringArray(out pExifValueArray);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }

                // DPPMWare fills the number array with the Exif IDs for this entry; the count is
                // then read from that array.
                retDPP = DPPMWare.DppMWGetExifIDArrayWithID(ProcessHandle, thumbnailID, pExifIDArray);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }

                int arrayCount = 0;
                retDPP = DSFUtility.GetArrayCount(pExifIDArray, out arrayCount);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }

                // Each ID is read on its own: a failure at any step skips only that ID, so the
                // result can hold fewer entries than arrayCount, and no placeholder is added.
                for (int i = 0; i < arrayCount; i++)
                {
                    uint exifID;
                    retDPP = DPPMWare.DppMWGetNumberArrayItem(pExifIDArray, (uint)i, out exifID);
                    if (DPPMWare.IsError(retDPP))
                    {
                        continue;
                    }

                    // A fresh string array per ID; continue inside the try still runs the finally,
                    // so each one is released.
                    IntPtr exifValueArray = IntPtr.Zero;
                    try
                    {
                        retDPP = DSFUtility.CreateStringArray(out exifValueArray);
                        if (DPPMWare.IsError(retDPP))
                        {
                            continue;
                        }

                        retDPP = DPPMWare.DppMWGetExifStringWithID(ProcessHandle, thumbnailID, exifID, exifValueArray);
                        if (DPPMWare.IsError(retDPP))
                        {
                            continue;
                        }

                        string name = string.Empty;
                        // Item 0 becomes the key and item 1 the value of the pair; both copies
                        // must succeed for the pair to be added.
                        retDPP = DSFUtility.CopyStringArrayItem(exifValueArray, 0, out name);
                        if (DPPMWare.IsError(retDPP))
                        {
                            continue;
                        }
                        string value = "-";
                        retDPP = DSFUtility.CopyStringArrayItem(exifValueArray, 1, out value);
                        if (DPPMWare.IsError(retDPP))
                        {
                            continue;
                        }
                        KeyValuePair<string, string> exifInfo = new KeyValuePair<string, string>(name, value);
                        exifInfoList.Add(exifInfo);
                    }
                    finally
                    {
                        if (exifValueArray != IntPtr.Zero)
                        {
                            DPPMWare.DppMWRelease(exifValueArray);
                            exifValueArray = IntPtr.Zero;
                        }
                    }
                }
            }
            finally
            {
                if (pExifIDArray != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(pExifIDArray);
                    pExifIDArray = IntPtr.Zero;
                }
                if (pExifValueArray != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(pExifValueArray);
                    pExifValueArray = IntPtr.Zero;
                }
            }
            // Failures for single IDs never reach this result; only errors in the setup steps
            // before the loop are returned.
            return DPPMWare.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Exif情報取得
        /// </summary>
        /// <param name="exifIdList">指定Exif情報</param>
        /// <param name="exifInfoList">Exif情報</param>
        /// <returns>結果</returns>
        public uint GetExifInfo(List<uint> exifIdList, out List<KeyValuePair<string, string>> exifInfoList)
        {
            // Same empty-list guarantee; exifIdList must not be null, because its Count is read
            // after the handle check.
            exifInfoList = new List<KeyValuePair<string, string>>();

            // Checked once before the loop, so an instance from the parameterless constructor gets
            // DPP_ERR_INVALID_HANDLE and an empty list.
            if (ProcessHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }
            // Results follow the order of exifIdList, one pair per ID as long as a placeholder
            // name can be found for failed reads.
            for (int i = 0; i < exifIdList.Count; i++)
            {
                uint retDPP = DPPMWare.DPP_ERR_INTERNAL_ERROR;
                IntPtr pExifValueArray = IntPtr.Zero;
                try
                {
                    // The value container here is created as a string array, like the other Exif
                    // reads.
                    retDPP = DSFUtility.CreateStringArray(out pExifValueArray);
                    if (DPPMWare.IsError(retDPP))
                    {
                        // Unlike a read failure, a failed container creation ends the whole method
                        // with that error; the finally below still runs and adds a placeholder for
                        // the current ID first.
                        return retDPP;
                    }

                    retDPP = DPPMWare.DppMWGetExifStringWithID(ProcessHandle, thumbnailID, exifIdList[i], pExifValueArray);
                    if (DPPMWare.IsError(retDPP))
                    {
                        // continue leaves retDPP holding the error, which the finally uses to
                        // decide on a placeholder entry.
                        continue;
                    }

                    string name = string.Empty;
                    retDPP = DSFUtility.CopyStringArrayItem(pExifValueArray, 0, out name);
                    if (DPPMWare.IsError(retDPP))
                    {
                        continue;
                    }
                    string value = string.Empty;
                    retDPP = DSFUtility.CopyStringArrayItem(pExifValueArray, 1, out value);
                    if (DPPMWare.IsError(retDPP))
                    {
                        continue;
                    }
                    KeyValuePair<string, string> exifInfo = new KeyValuePair<string, string>(name, value);
                    exifInfoList.Add(exifInfo);
                }
                finally
                {
                    if (pExifValueArray != IntPtr.Zero)
                    {
                        DPPMWare.DppMWRelease(pExifValueArray);
                        pExifValueArray = IntPtr.Zero;
                    }
                    // Because retDPP keeps the status of the last step, any failure for this ID
                    // adds a placeholder pair; e.g. IDs [a, b] where reading b fails give [(name
                    // a, value a), (name b, placeholder text)].
                    if (DPPMWare.IsError(retDPP))
                    {
                        SetExifInfoErrorValue(exifIdList[i], ref exifInfoList);
                    }
                }
            }
            return DPPMWare.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Exif情報取得
        /// </summary>
        /// <param name="inExifID">指定Exif情報</param>
        /// <returns>Exif情報</returns>
        public string GetExifInfoPersonal(uint inExifID)
        {
            // "-" is what callers get when the container can't be created or the read fails; only
            // item 1 of the result is returned, not item 0.
            string caption = "-";
            uint retDPP = DPPMWare.DPP_ERR_INTERNAL_ERROR;
            // 文字列
            IntPtr pValueArray = IntPtr.Zero;
            // Created before the try, so a failed creation returns with nothing to release; once
            // it exists, the finally releases it on every path.
            retDPP = DSFUtility.CreateStringArray(out pValueArray);
            if (DPPMWare.IsError(retDPP))
            {
                return caption;
            }
            try
            {
                // 情報取得
                retDPP = DPPMWare.DppMWGetExifStringWithID(ProcessHandle, thumbnailID, inExifID, pValueArray);
                if (DPPMWare.IsError(retDPP))
                {
                    return caption;
                }
                // 取得
                retDPP = DSFUtility.CopyStringArrayItem(pValueArray, 1, out caption);
                DPPMWare.IsError(retDPP);
                return caption;
            }
            finally
            {
                if (pValueArray != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(pValueArray);
                    pValueArray = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Exif情報エラー設定
        /// </summary>
        /// <param name="exifID">Exif情報Id</param>
        /// <param name="exifInfoList">Exif情報配列</param>
        /// <returns>結果</returns>
        private uint SetExifInfoErrorValue(uint exifID, ref List<KeyValuePair<string, string>> exifInfoList)
        {
            // Adds a pair made of the item name from GetExifItemName and the LOCAL0782 resource
            // text; if the name lookup fails, nothing is added and GetExifInfo carries on with the
            // next ID.
            string name = string.Empty;
            uint retDPP = DSFUtility.GetExifItemName(exifID, out name);
            if (DPPMWare.IsError(retDPP))
            {
                return retDPP;
            }
            KeyValuePair<string, string> exifInfo = new KeyValuePair<string, string>(name, DAPStrings.Properties.Resources.LOCAL0782);
            exifInfoList.Add(exifInfo);
            return DPPMWare.DPP_ERROR_NONE;
        }

        /// <summary>
        /// ヒストグラム情報取得
        /// </summary>
        /// <param name="histW">ヒストグラム横幅</param>
        /// <param name="histH">ヒストグラム高さ</param>
        /// <param name="histY">Y信号の値</param>
        /// <param name="histR">R信号の値</param>
        /// <param name="histG">G信号の値</param>
        /// <param name="histB">B信号の値</param>
        /// <param name="isModifiedHistogram">ヒストグラム補正</param>
        /// <returns>結果</returns>
        public uint GetHistogramData(uint histW, uint histH, byte[] histY, byte[] histR, byte[] histG, byte[] histB, bool isModifiedHistogram = true)
        {
            // The caller allocates the four arrays, which are filled in place; isModifiedHistogram
            // is sent as 1 or 0.
            uint retDPP = DPPMWare.DppMWCalculateYRGBHistogram(ProcessHandle, thumbnailID, histW, histH, (isModifiedHistogram ? 1u : 0), histY, histR, histG, histB);
            return retDPP;
        }

        /// <summary>
        /// ヒストグラムデータ保持
        /// </summary>
        /// <param name="size">サイズ</param>
        /// <returns>結果</returns>
        public uint SetHistogramDataY(System.Drawing.Size size)
        {
            // Each channel array holds one byte per horizontal pixel of size; a negative Width
            // makes the byte array allocation throw OverflowException.
            uint histW = (uint)size.Width;
            uint histH = (uint)size.Height;
            byte[] histY = new byte[size.Width];
            byte[] histR = new byte[size.Width];
            byte[] histG = new byte[size.Width];
            byte[] histB = new byte[size.Width];
            // Modified mode 1 is always used here; R, G and B are computed, but only Y is kept.
            uint retDPP = DPPMWare.DppMWCalculateYRGBHistogram(ProcessHandle, thumbnailID, histW, histH, 1, histY, histR, histG, histB);
            // HistogramY is replaced before retDPP is looked at, so it changes even when the call
            // reports an error; the returned code is what tells callers whether the calculation
            // succeeded.
            HistogramY = histY;
            return retDPP;
        }

        /// <summary>
        /// XMP情報取得
        /// </summary>
        /// <param name="categoryID">カテゴリ</param>
        /// <param name="numArray">プロパティID</param>
        /// <param name="xmpInfoList">XMP情報リスト</param>
        /// <returns>結果</returns>
        public uint GetXmpInfo(DPPMWare.DppXMPIPTCCategoryID categoryID, List<uint> numArray, out List<string> xmpInfoList)
        {
            xmpInfoList = new List<string>();
            // Same handle check as the ID-list GetExifInfo; the out list is already a new empty
            // list when this returns.
            if (ProcessHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            List<string> tmpXmpInfoList = new List<string>();
            // return inside this lambda ends only the current ID, so a failed creation or query
            // adds no entry and later positions stop lining up with numArray; a failed copy adds
            // string.Empty and keeps the positions aligned.
            numArray.ForEach((id) =>
            {
                IntPtr pValueArray = IntPtr.Zero;
                try
                {
                    uint retDPP = DPPMWare.DPP_ERR_INTERNAL_ERROR;
                    // 文字列
                    retDPP = DSFUtility.CreateStringArray(out pValueArray);
                    if (DPPMWare.IsError(retDPP))
                    {
                        return;
                    }
                    // 情報取得
                    retDPP = DPPMWare.DppMWGetXMPIPTCStringWithID(ProcessHandle, thumbnailID, categoryID, (DPPMWare.DppXMPIPTCPropertyID)id, pValueArray);
                    if (DPPMWare.IsError(retDPP))
                    {
                        return;
                    }
                    // 取得
                    string xmpInfo;
                    // Only item 0 is used here, while the Exif reads take their value from item 1.
                    retDPP = DSFUtility.CopyStringArrayItem(pValueArray, 0, out xmpInfo);
                    if (DPPMWare.IsOK(retDPP))
                    {
                        tmpXmpInfoList.Add(xmpInfo);
                    }
                    else
                    {
                        tmpXmpInfoList.Add(string.Empty);
                    }
                }
                finally
                {
                    if (pValueArray != IntPtr.Zero)
                    {
                        DPPMWare.DppMWRelease(pValueArray);
                        pValueArray = IntPtr.Zero;
                    }
                }
            });
            // Copied into a new list once every ID is processed, so the out list is filled only at
            // the end.
            xmpInfoList = new List<string>(tmpXmpInfoList);
            return DPPMWare.DPP_ERROR_NONE;
        }

        /// <summary>
        /// 画像のデータを保存する
        /// </summary>
        /// <param name="dstPath">タグ付きobjectの絶対パス</param>
        /// <returns>結果</returns>
        public uint SaveAs(string dstPath)
        {
            // Writes this entry's data to dstPath through DPPMWare and passes its status straight
            // back.
            return DPPMWare.DppMWSaveImageFileAs(ProcessHandle, thumbnailID, dstPath);
        }

        /// <summary>
        /// オブジェクトを指定したBatchWrapperへ追加する。
        /// </summary>
        /// <param name="batchWrapperProcess">バッチラッパープロシージャハンドル</param>
        /// <param name="dstPath">バッチ処理後の出力先ファイルフルパス</param>
        /// <returns>エラーコード DPP_ERROR_NONE:正常</returns>
        public uint AddDstPathToBatchWrapper(IntPtr batchWrapperProcess, string dstPath)
        {
            // Registers this entry with the given batch wrapper; the image type is fixed to
            // DppImageType.CRM for every call.
            return DPPMWare.DppMWAddDstPathToBatchWrapper(batchWrapperProcess, ProcessHandle, thumbnailID, DPPMWare.DppImageType.CRM, dstPath);
        }

        /// <summary>
        /// 画像の Rating 設定
        /// </summary>
        /// <param name="rating">Rating情報</param>
        /// <param name="isValueChanging">毎フレーム設定か</param>
        /// <returns>結果</returns>
        public uint SetRating(int rating, bool isValueChanging)
        {
            // No range check happens here; reading Rating later passes the stored value through
            // Clamp.
            return SetPropertyDataWithID(DPPMWare.PropID_Rating, rating, isValueChanging);
        }

        /// <summary>
        /// 画像の Checkmark 設定
        /// </summary>
        /// <param name="check">Check情報</param>
        /// <param name="isValueChanging">毎フレーム設定か</param>
        /// <returns>結果</returns>
        public uint SetCheckmark(int check, bool isValueChanging)
        {
            // Likewise unchecked here; the Checkmark getter applies Clamp with bounds 0 and 5 on
            // read.
            return SetPropertyDataWithID(DPPMWare.PropID_Checkmark, check, isValueChanging);
        }

        /// <summary>
        /// RawのThumbnail IDを取得
        /// </summary>
        /// <param name="outThumbnailRawID">Raw ThumbnailID</param>
        /// <returns>結果</returns>
        internal uint GetThumbnailRawID(out ulong outThumbnailRawID)
        {
            // This query and GetThumbnailJpegID are both keyed by this entry's handle and ID; the
            // paired ID and the status come back unchanged.
            uint retDPP = DPPMWare.DppMWJpegFileHasCR2File(ProcessHandle, thumbnailID, out outThumbnailRawID);
            return retDPP;
        }

        /// <summary>
        /// JpegのThumbnail IDを取得
        /// </summary>
        /// <param name="outThumbnailJpegID">Jpeg ThumbnailID</param>
        /// <returns>結果</returns>
        internal uint GetThumbnailJpegID(out ulong outThumbnailJpegID)
        {
            uint retDPP = DPPMWare.DppMWCR2FileHasJpegFile(ProcessHandle, thumbnailID, out outThumbnailJpegID);
            return retDPP;
        }

        /// <summary>
        /// ThumbnailID取得
        /// </summary>
        /// <param name="inArray">配列ポインタ</param>
        /// <param name="inIndex">配列Index</param>
        /// <returns>結果</returns>
        internal uint SetThumbnailID(IntPtr inArray, int inIndex)
        {
            ulong outThumbmailID = 0;
            // Reads the 64-bit item at inIndex from a DPPMWare number array.
            uint retDPP = DPPMWare.DppMWGetNumber64ArrayItem(inArray, inIndex, out outThumbmailID);
            if (DPPMWare.IsError(retDPP))
            {
                // On failure thumbnailID keeps its earlier value, so a failed call does not reset
                // the entry.
                return retDPP;
            }
            thumbnailID = outThumbmailID;
            return retDPP;
        }

        /// <summary>
        /// Set Child.
        /// </summary>
        /// <param name="image">DSFImage</param>
        internal void SetChild(DSFImage image)
        {
            // When a new Child is given, its own cached thumbnail is released before it is
            // attached; when null is given, the current Child's thumbnail is released and the link
            // is cleared.
            if (image != null)
            {
                image.DisposeThumbnail();
            }
            if (image == null)
            {
                if (Child != null)
                {
                    Child.DisposeThumbnail();
                }
            }
            _Child = image;
        }

        /// <summary>
        /// Set next movie.
        /// </summary>
        /// <param name="image">DSFImage</param>
        internal void SetNextMovie(DSFImage image)
        {
            // Same two cases as SetChild, applied to the NextMovie link.
            if (image != null)
            {
                image.DisposeThumbnail();
            }
            if (image == null)
            {
                if (NextMovie != null)
                {
                    NextMovie.DisposeThumbnail();
                }
            }
            _NextMovie = image;
        }

        /// <summary>
        /// Get NextMovie
        /// </summary>
        /// <returns>DSFImage</returns>
        internal DSFImage GetNextMovie()
        {
            // Returns the same value as the NextMovie property.
            return _NextMovie;
        }

        /// <summary>
        /// Set file break information.
        /// </summary>
        /// <param name="info">File break information</param>
        internal void SetFileBreakInfo(DPPMWare.DppFileBreakInfo info)
        {
            // Stores the struct for the FileBreakInfo property; nothing is read from DPPMWare
            // here.
            _FileBreakInfo = info;
        }

        /// <summary>
        /// Set thumbnail.
        /// </summary>
        /// <param name="bmp">DSFImage</param>
        /// <param name="generation">世代</param>
        /// <param name="isAsync">非同期か</param>
        internal void SetThumbnail(Bitmap bmp, ulong generation, bool isAsync)
        {
            try
            {
                // The writer lock keeps readers from seeing a disposed bitmap between the Dispose
                // and the new assignment; -1 waits with no timeout.
                thumbnailLock.AcquireWriterLock(-1);
                bool isSetBitmap = false;
                // Generation 0 is always accepted; DisposeThumbnail relies on this to clear the
                // cache whatever generation is stored.
                if (generation == 0)
                {
                    isSetBitmap = true;
                }
                else if (generation == cachedThumbnailGeneration)
                {
                    // A repeat of the stored generation is accepted only from an asynchronous
                    // delivery.
                    isSetBitmap = isAsync == true;
                }
                else if (isAsync == true)
                {
                    // Any asynchronous delivery of a different generation is accepted, even an
                    // older one.
                    isSetBitmap = true;
                }
                else
                {
                    // A synchronous delivery has to be newer: with 5 stored, generation 3 is
                    // dropped and 7 is stored; if an async generation 4 later replaces it, a
                    // synchronous 6 is accepted again.
                    isSetBitmap = cachedThumbnailGeneration < generation;
                }

                if (isSetBitmap == false)
                {
                    // A rejected bitmap is neither stored nor disposed here, and
                    // ThumbnailImageRequested stays as it was.
                    return;
                }
                cachedThumbnailGeneration = generation;
                cachedThumbnailIsAsync = isAsync;

                // The previous bitmap is disposed, and bmp itself is stored without copying, so
                // after acceptance this instance owns it and the caller must not dispose it.
                if (thumbnailBitmap != null)
                {
                    thumbnailBitmap.Dispose();
                    thumbnailBitmap = null;
                }
                thumbnailBitmap = bmp;
                if (bmp != null)
                {
                    // The size is refreshed only for a non-null bitmap; after clearing,
                    // ThumbnailSize reports Empty through its null check instead.
                    thumbnailBitmapSize = thumbnailBitmap.Size;
                }
                // Cleared only when a bitmap, or null, has been accepted.
                ThumbnailImageRequested = false;
            }
            catch
            {
            }
            finally
            {
                thumbnailLock.ReleaseWriterLock();
            }
        }

        /// <summary>世代を取得する
        /// 世代が0の場合は最新フラグも上書きできてしまう。
        /// このため 0 を世代 として返却しない</summary>
        /// <returns>世代</returns>
        public ulong GetNewThumbnailGeneration()
        {
            // Pre-increment, so the first value is 1; each instance counts on its own, and
            // SetThumbnail compares these numbers with cachedThumbnailGeneration.
            return ++thumbnailGeneration;
        }

        /// <summary>
        /// Copy thumbnail.
        /// </summary>
        /// <returns>DSFImage</returns>
        public Bitmap CopyThumbnail()
        {
            // The reader lock guards the copy against a concurrent SetThumbnail disposing the
            // source.
            thumbnailLock.AcquireReaderLock(-1);
            Bitmap copyBmp = null;
            if (thumbnailBitmap != null)
            {
                // new Bitmap(Image) makes a separate bitmap that the caller owns and disposes;
                // null is returned when nothing is cached.
                copyBmp = new Bitmap(thumbnailBitmap);
            }
            thumbnailLock.ReleaseReaderLock();
            return copyBmp;
        }

        /// <summary>
        /// サムネイル描画
        /// </summary>
        /// <param name="g">描画デバイス</param>
        /// <param name="rect">描画領域</param>
        /// <param name="dstRect">描画領域</param>
        public void DrawThumbnail(Graphics g, Rectangle rect, out Rectangle dstRect)
        {
            // A default ImageAttributes is created for the draw and disposed once it returns.
            using (ImageAttributes attr = new ImageAttributes())
            {
                DrawThumbnail(g, rect, attr, out dstRect);
            }
        }

        /// <summary>
        /// サムネイル情報を取得する。
        /// </summary>
        /// <param name="rect">描画領域</param>
        /// <returns>Return DSFImage.</returns>
        public Rectangle GetCalcInstcibeThumbnailRect(Rectangle rect)
        {
            // Reads thumbnailBitmap directly, so a thumbnail has to be cached: with none, the Size
            // access throws NullReferenceException.
            rect = CalcInstcibeThumbnailRect(thumbnailBitmap.Size, rect);
            return rect;
        }

        /// <summary>
        /// サムネイル描画
        /// </summary>
        /// <param name="g">描画デバイス</param>
        /// <param name="rect">描画領域</param>
        /// <param name="attr">描画属性</param>
        /// <param name="dstRect">描画領域</param>
        private void DrawThumbnail(Graphics g, Rectangle rect, ImageAttributes attr, out Rectangle dstRect)
        {
            // Stays Empty when no bitmap is cached or drawing throws, so callers can test it to
            // know whether anything was drawn.
            dstRect = Rectangle.Empty;
            try
            {
                // The reader lock is held across the draw so SetThumbnail cannot dispose the
                // bitmap while DrawImage is using it.
                thumbnailLock.AcquireReaderLock(-1);
                if (thumbnailBitmap != null)
                {
                    // The whole source bitmap is drawn, mapped into the aspect-fitted rectangle
                    // from CalcInstcibeThumbnailRect.
                    Size thumbnailSize = thumbnailBitmap.Size;
                    //アスペクト比維持
                    Rectangle thumbnailRect = CalcInstcibeThumbnailRect(thumbnailSize, rect);

                    //拡大縮小時の補完方法を設定
                    InterpolationMode mode = g.InterpolationMode;
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                    // The destination rectangle is scaled to 96 dpi, at which it stays as it is.
                    // NearestNeighbor is set only for this single call, and the caller's mode is
                    // restored on the next line.
                    g.DrawImage(thumbnailBitmap, thumbnailRect.Scale(96.0f), 0, 0, thumbnailSize.Width, thumbnailSize.Height, GraphicsUnit.Pixel, attr);
                    g.InterpolationMode = mode;
                    // dstRect is the fitted rectangle before Scale is applied.
                    dstRect = thumbnailRect;
                }
            }
            catch
            {
            }
            finally
            {
                thumbnailLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// 画像サムネイル解放
        /// </summary>
        public void DisposeThumbnail()
        {
            // Generation 0 is always accepted by SetThumbnail, so this disposes the cached bitmap,
            // stores null and resets cachedThumbnailGeneration to 0; any later synchronous
            // generation of 1 or more is then accepted.
            SetThumbnail(null, 0, false);
        }

        /// <summary>
        /// サムネイルアスペクト比維持描画領域の取得
        /// </summary>
        /// <param name="src">サムネイル画像サイズ</param>
        /// <param name="dst">描画領域</param>
        /// <returns>描画領域</returns>
        public static Rectangle CalcInstcibeThumbnailRect(Size src, Rectangle dst)
        {
            Rectangle rect = Rectangle.Empty;
            double zoomRatio = 0.0;

            // Landscape sources are fitted to the width first and fall back to the height if the
            // result is too tall; portrait and square sources start from the height.
            if (src.Width > src.Height)
            {
                zoomRatio = (double)dst.Width / src.Width;
                // e.g. a 160x120 source in a 100x100 area: the ratio is 100/160 = 0.625, the
                // height of 75 fits, so the ratio stays.
                if ((int)(src.Height * zoomRatio) > dst.Height)
                {
                    zoomRatio = (double)dst.Height / src.Height;
                }
            }
            else
            {
                zoomRatio = (double)dst.Height / src.Height;
                if ((int)(src.Width * zoomRatio) > dst.Width)
                {
                    zoomRatio = (double)dst.Width / src.Width;
                }
            }

            // Both sides are truncated toward zero; in the example 160x120 becomes 100x75.
            rect.Width = (int)(src.Width * zoomRatio + 0.0);
            rect.Height = (int)(src.Height * zoomRatio + 0.0);
            // Integer division centres the rectangle, leaving an odd leftover pixel on the right
            // or bottom: the 25-pixel gap in the example gives Y = 12, so the result is (0, 12,
            // 100, 75).
            rect.X = dst.X + (int)(((dst.Width - rect.Width) / 2) + 0.0);
            rect.Y = dst.Y + (int)(((dst.Height - rect.Height) / 2) + 0.0);
            return rect;
        }

        /// <summary>
        /// サムネイルアスペクト比維持描画領域の取得
        /// </summary>
        /// <param name="src">サムネイル画像サイズ</param>
        /// <param name="dst">描画領域</param>
        /// <returns>描画領域</returns>
        public static Rectangle CalcInstcibeRect(Size src, Rectangle dst)
        {
            Rectangle rect = Rectangle.Empty;
            // Same centring as CalcInstcibeThumbnailRect, but the size comes from
            // CalcInstcibeSize, which rounds up and clamps instead of truncating.
            rect.Size = CalcInstcibeSize(src, dst.Size);
            rect.X = dst.X + ((dst.Width - rect.Width) / 2);
            // A 160x120 source in (0, 0, 100, 100) again gives (0, 12, 100, 75).
            rect.Y = dst.Y + ((dst.Height - rect.Height) / 2);
            return rect;
        }

        #region PrivateMethod
        /// <summary>
        /// サムネイルアスペクト比維持サイズの取得
        /// </summary>
        /// <param name="src">src</param>
        /// <param name="dst">dst</param>
        /// <returns>Return Size</returns>
        private static Size CalcInstcibeSize(Size src, Size dst)
        {
            // A zero or negative source side returns Size.Empty.
            Size rect = Size.Empty;
            // 分母が0になる場合は描画領域算出不要
            if ((src.Width > 0) && (src.Height > 0))
            {
                float zoomRatio = 0;

                // The smaller of the two ratios makes both sides fit: 160x120 into 100x100 gives
                // min(0.625, 0.833) = 0.625.
                zoomRatio = Math.Min((float)dst.Width / (float)src.Width, (float)dst.Height / (float)src.Height);
                // Ceiling can push a side one pixel past dst when the float product lands just
                // above a whole number; the Min calls below cut it back.
                rect.Width = (int)(Math.Ceiling((float)src.Width * zoomRatio));
                rect.Height = (int)(Math.Ceiling((float)src.Height * zoomRatio));

                // 計算誤差対策
                rect.Width = Math.Min(rect.Width, dst.Width);
                rect.Height = Math.Min(rect.Height, dst.Height);
            }
            return rect;
        }
        #endregion

        /// <summary>
        /// 描画データ、画像処理レシピ等へのUndoが可能か判定
        /// </summary>
        /// <returns>true:Undo可能</returns>
        public bool CanUndo()
        {
            DPPMWare.DppUndoRedoStatus status = DPPMWare.DppUndoRedoStatus.None;
            // Only this entry's status is queried; Child is not checked, although Undo also acts
            // on Child.
            uint retDPP = DPPMWare.DppMWCanUndoRedoPropertyData(ProcessHandle, thumbnailID, out status);
            if (DPPMWare.IsError(retDPP))
            {
                return false;
            }

            // Errors give false; true is returned for CanOnlyUndo or CanUndoRedo.
            return (DPPMWare.DppUndoRedoStatus.CanOnlyUndo == status || DPPMWare.DppUndoRedoStatus.CanUndoRedo == status);
        }

        /// <summary>
        /// 描画データ、画像処理レシピ等へのRedoが可能か判定
        /// </summary>
        /// <returns>true:Redo可能</returns>
        public bool CanRedo()
        {
            DPPMWare.DppUndoRedoStatus status = DPPMWare.DppUndoRedoStatus.None;
            // Same query as CanUndo, true for CanOnlyRedo or CanUndoRedo; errors give false.
            uint retDPP = DPPMWare.DppMWCanUndoRedoPropertyData(ProcessHandle, thumbnailID, out status);
            if (DPPMWare.IsError(retDPP))
            {
                return false;
            }

            return (DPPMWare.DppUndoRedoStatus.CanOnlyRedo == status || DPPMWare.DppUndoRedoStatus.CanUndoRedo == status);
        }

        /// <summary>
        /// 前回の処理を取り消す。
        /// </summary>
        /// <returns>エラーコードを返す。DPP_ERROR_NONEの場合は正常にUndoを行ったことを示す。</returns>
        public uint Undo()
        {
            // This entry is undone first; a failure returns before Child is touched.
            uint retDPP = DPPMWare.DppMWUndoPropertyData(ProcessHandle, thumbnailID);
            if (DPPMWare.IsError(retDPP))
            {
                return retDPP;
            }
            if (Child != null)
            {
                // Child is addressed with its own handle and ID; if its undo fails, this entry's
                // undo has already happened and the Child error is returned.
                retDPP = DPPMWare.DppMWUndoPropertyData(Child.ProcessHandle, Child.ThumbnailID);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }
            }
            return DPPMWare.DPP_ERROR_NONE;
        }

        /// <summary>
        /// 前回の処理を取り消した処理をやり直す。
        /// </summary>
        /// <returns>エラーコードを返す。DPP_ERROR_NONEの場合は正常にRedoを行ったことを示す。</returns>
        public uint Redo()
        {
            // Same order and error handling as Undo, applied to redo.
            uint retDPP = DPPMWare.DppMWRedoPropertyData(ProcessHandle, thumbnailID);
            if (DPPMWare.IsError(retDPP))
            {
                return retDPP;
            }
            if (Child != null)
            {
                retDPP = DPPMWare.DppMWRedoPropertyData(Child.ProcessHandle, Child.ThumbnailID);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }
            }
            return DPPMWare.DPP_ERROR_NONE;
        }

        /// <summary>ピクチャースタイルファイルを画像処理レシピに設定する</summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="setPropFlags">SetPropFlags</param>
        /// <returns>結果、DPP_ERROR_NONE：正常</returns>
        protected override uint SetPictureStyleFile(string filePath, int setPropFlags)
        {
            // Same parent-then-Child pattern as SetPropertyStateWithID, passing the same file path
            // to both.
            Func<int, uint> func = (flags) =>
            {
                uint retDPP = base.SetPictureStyleFile(filePath, flags);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }
                if (Child != null)
                {
                    retDPP = Child.SetPictureStyleFile(filePath, flags);
                    if (DPPMWare.IsError(retDPP))
                    {
                        return retDPP;
                    }
                }
                return DPPMWare.DPP_ERROR_NONE;
            };

            return SetPropWithRawAndJpegParam(func, setPropFlags);
        }

        /// <summary>
        /// クロップとリサイズとリストレートの状態をリセットする。
        /// </summary>
		/// <param name="setPropFlags">SetPropFlags</param>
        /// <returns>エラーコードを返す。DPP_ERROR_NONEの場合は正常にリセットされたことを示す。</returns>
        protected override uint CropRotateClearCropInfo(int setPropFlags)
        {
            // Clears the crop state on this entry and then on Child, under the same flag rule.
            Func<int, uint> func = (flags) =>
            {
                uint retDPP = base.CropRotateClearCropInfo(flags);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }
                if (Child != null)
                {
                    retDPP = Child.CropRotateClearCropInfo(flags);
                    if (DPPMWare.IsError(retDPP))
                    {
                        return retDPP;
                    }
                }
                return DPPMWare.DPP_ERROR_NONE;
            };

            return SetPropWithRawAndJpegParam(func, setPropFlags);
        }

        /// <summary>
        /// すべての調整項目を設定直後の状態にもどす機能
        /// </summary>
        /// <param name="setPropFlags">SetPropFlags</param>
        /// <returns>処理結果</returns>
        protected override uint RevertRecipeToCaptured(int setPropFlags)
        {
            // Reverts this entry and then Child, both receiving the adjusted flags.
            Func<int, uint> func = (flags) =>
            {
                uint retDPP = base.RevertRecipeToCaptured(flags);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }
                if (Child != null)
                {
                    retDPP = Child.RevertRecipeToCaptured(flags);
                    if (DPPMWare.IsError(retDPP))
                    {
                        return retDPP;
                    }
                }
                return DPPMWare.DPP_ERROR_NONE;
            };

            return SetPropWithRawAndJpegParam(func, setPropFlags);
        }

        /// <summary>
        ///  指定項目を設定直後の状態に戻す
        /// </summary>
        /// <param name="propertyID">プロパティID</param>
        /// <param name="setPropFlags">SetPropFlags</param>
        /// <returns>処理結果</returns>
        protected override uint RevertRecipeItemToCaptured(uint propertyID, int setPropFlags)
        {
            // Reverts a single property, in the same order.
            Func<int, uint> func = (flags) =>
            {
                uint retDPP = base.RevertRecipeItemToCaptured(propertyID, flags);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }
                if (Child != null)
                {
                    retDPP = Child.RevertRecipeItemToCaptured(propertyID, flags);
                    if (DPPMWare.IsError(retDPP))
                    {
                        return retDPP;
                    }
                }
                return DPPMWare.DPP_ERROR_NONE;
            };

            return SetPropWithRawAndJpegParam(func, setPropFlags);
        }

        /// <summary>
        /// 指定項目を設定直後の状態に戻す
        /// </summary>
        /// <param name="propertyIDs">プロパティ配列</param>
        /// <param name="setPropFlags">SetPropFlags</param>
        /// <returns>処理結果</returns>
        protected override uint RevertRecipeItemsToCaptured(uint[] propertyIDs, int setPropFlags)
        {
            // The same propertyIDs array is passed to this entry and to Child.
            Func<int, uint> func = (flags) =>
            {
                uint retDPP = base.RevertRecipeItemsToCaptured(propertyIDs, flags);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }
                if (Child != null)
                {
                    retDPP = Child.RevertRecipeItemsToCaptured(propertyIDs, flags);
                    if (DPPMWare.IsError(retDPP))
                    {
                        return retDPP;
                    }
                }
                return DPPMWare.DPP_ERROR_NONE;
            };

            return SetPropWithRawAndJpegParam(func, setPropFlags);
        }

        /// <summary>
        /// すべての調整項目を保存時の状態にもどす機能
        /// </summary>
        /// <param name="setPropFlags">SetPropFlags</param>
        /// <returns>処理結果</returns>
        protected override uint RevertRecipeToLastSaved(int setPropFlags)
        {
            // Same pattern for reverting to the last saved state.
            Func<int, uint> func = (flags) =>
            {
                uint retDPP = base.RevertRecipeToLastSaved(flags);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }
                if (Child != null)
                {
                    retDPP = Child.RevertRecipeToLastSaved(flags);
                    if (DPPMWare.IsError(retDPP))
                    {
                        return retDPP;
                    }
                }
                return DPPMWare.DPP_ERROR_NONE;
            };

            return SetPropWithRawAndJpegParam(func, setPropFlags);
        }

        /// <summary>
        /// 画像処理レシピを設定する
        /// </summary>
        /// <param name="recipe">設定する画像処理レシピ格納先</param>
        /// <param name="setPropFlags">SetPropFlags</param>
        /// <param name="isPropertyChanging">毎フレーム設定フラグ</param>
        /// <returns>処理結果</returns>
        protected override uint SetRecipe(DSFRecipe recipe, int setPropFlags, bool isPropertyChanging)
        {
            // The same DSFRecipe object is applied to this entry and then to Child.
            Func<int, uint> func = (flags) =>
            {
                uint retDPP = base.SetRecipe(recipe, flags, isPropertyChanging);
                if (DPPMWare.IsError(retDPP))
                {
                    return retDPP;
                }
                if (Child != null)
                {
                    retDPP = Child.SetRecipe(recipe, flags, isPropertyChanging);
                    if (DPPMWare.IsError(retDPP))
                    {
                        return retDPP;
                    }
                }
                return DPPMWare.DPP_ERROR_NONE;
            };

            return SetPropWithRawAndJpegParam(func, setPropFlags);
        }

        /// <summary>
        /// Raw＆Jpegの引数付きプロパティ設定
        /// </summary>
        /// <param name="setPropFunc">プロパティ設定関数</param>
        /// <param name="setPropFlags">SetPropFlags</param>
        /// <returns>実行結果</returns>
        private uint SetPropWithRawAndJpegParam(Func<int, uint> setPropFunc, int setPropFlags)
        {
            //Raw＆Jpeg
            setPropFlags |= (Child != null) ? 2 : 0;

            // Bit 2 marks that a Child exists, e.g. 0 becomes 2 with a Child; overrides that then
            // run on the Child receive flags already carrying the bit.
            return setPropFunc(setPropFlags);
        }

        /// <summary>
        /// プロパティがデフォルト値かを判定する。
        /// </summary>
        /// <param name="propID">プロパティID</param>
        /// <param name="isDefault">
        /// TRUE:DefaultValue
        /// FALSE:-
        /// </param>
        /// <returns>処理結果</returns>
        public uint IsPropertyDefaultValue(uint propID, out bool isDefault)
        {
            isDefault = false;

            // Only this entry is queried; the Child's property is not consulted.
            return DPPMWare.DppMWIsPropertyDefaultValueWithID(ProcessHandle, this.thumbnailID, propID, out isDefault);
        }

        /// <summary>
        /// 「同一画像には同じレシピを適用する」の設定を、
        /// both→ref 変換した設定コンテキスト保持を、
        /// 同一画像は画像調整を同様にする。（＝レシピは両方にして）
        /// </summary>
        public uint ApplySameImageRecipeFromBeforeToAfter()
        {
            // Both ApplySameImageRecipe methods make the same call and differ only in the
            // direction value.
            return DPPMWare.DppMWApplySameImageRecipe(ProcessHandle, this.thumbnailID, DPPMWare.DppMWApplySameImageRecipeDirection.FromBeforeToAfter);
        }

        /// <summary>
        /// 「同一画像には同じレシピを適用する」の設定を、
        /// ref→both 変換した設定コンテキスト保持を、
        /// 同一画像は画像調整を同様にする。（＝レシピは両方にして）
        /// </summary>
        public uint ApplySameImageRecipeFromAfterToBefore()
        {
            return DPPMWare.DppMWApplySameImageRecipe(ProcessHandle, this.thumbnailID, DPPMWare.DppMWApplySameImageRecipeDirection.FromAfterToBefore);
        }

        /// <summary>
        /// ファイル名のトレース用
        /// </summary>
        /// <returns>ファイル名</returns>
        public override string ToString()
        {
            // Name performs a DPPMWare path lookup, so tracing this object calls into DPPMWare; ??
            // turns a null name into an empty string.
            return Name ?? string.Empty;
        }

        /// <summary>
        /// ISOの文字列に"ISO"を添付。
        /// 元の文字列が空の場合はそのまま、"0"の場合は設定不可として扱う。
        /// </summary>
        /// <param name="str">組み合わせ対象の文字列</param>
        /// <returns>結果</returns>
        public static string CustomizeStringForISO(string str)
        {
            // Empty and "0" are returned unchanged; anything else gets the prefix, so "100" gives
            // "ISO100", and a null input fails both tests and gives "ISO".
            if (string.Empty == str)
            {
                return str;
            }
            else if ("0" == str)
            {
                return str;
            }
            return "ISO" + str;
        }

        /// <summary>
        /// Avの文字列に"F"を添付。
        /// 元の文字列が空の場合はそのまま、"0"の場合は設定不可として扱う。
        /// </summary>
        /// <param name="str">組み合わせ対象の文字列</param>
        /// <returns>結果</returns>
        public static string CustomizeStringForAv(string str)
        {
            // Same rules with an F prefix: "5.6" gives "F5.6", and "0" stays "0".
            if (string.Empty == str)
            {
                return str;
            }
            else if ("0" == str)
            {
                return str;
            }
            return "F" + str;
        }

        /// <summary>
        /// 焦点距離の文字列に"mm"を添付する
        /// </summary>
        /// <param name="str">組み合わせ対象の文字列</param>
        /// <returns>結果</returns>
        public static string CustomizeStringForFocalLength(string str)
        {
            // Same pass-through for empty and "0"; otherwise the text is parsed as a number, e.g.
            // "50" gives "50.0mm".
            if (string.Empty == str)
            {
                return str;
            }
            else if ("0" == str)
            {
                return str;
            }
            // double.Parse and ToString use the current culture; text that isn't a number throws
            // FormatException, and null throws ArgumentNullException.
            string fl = double.Parse(str).ToString("#0.0");
            return fl + "mm";
        }

        /// <summary>
        /// Tv値の文字列をInch表示フォーマットに変換
        /// </summary>
        /// <param name="str">組み合わせ対象の文字列</param>
        /// <returns>結果</returns>
        public static string CustomizeStringForTv(string str)
        {
            // "" and "0/0" are passed through unchanged.
            if (string.Empty == str)
            {
                return str;
            }
            else if ("0/0" == str)
            {
                return str;
            }
            // The text must contain "/": without it IndexOf gives -1 and Substring throws
            // ArgumentOutOfRangeException.
            int index = str.IndexOf("/");
            double numerator = double.Parse(str.Substring(0, index));
            double denominator = double.Parse(str.Substring(index + 1));
            // Fractions below one stay as they are, e.g. "1/250"; "0/5" also comes back unchanged
            // because 0 < 5.
            if (numerator < denominator)
            {
                return str;
            }
            else
            {
                //"3/1"⇒"3"に一回変えて（Tv値はTv値が小数点表記になるのを防ぐ）、
                //そこからInch表記に変えている。
                double tmpTv = numerator / denominator;
                // e.g. "30/1" becomes 30 and then 30", while "13/10" becomes 1.3 and then 1"3; the
                // "." test depends on the current culture's decimal separator.
                string tmpTvStr = tmpTv.ToString();
                if (tmpTvStr.IndexOf(".") == -1)
                {
                    return tmpTvStr + "\"";
                }

                //"3.2"⇒"3"2"に変更
                return tmpTvStr.Replace(".", "\"");
            }
        }

        /// <summary>
        /// Movieの異常情報取得
        /// </summary>
        /// <param name="info">異常情報</param>
        /// <returns>Return DPPMWare.IsError(retDPP)</returns>
        public uint GetFileBreakInfo(out DPPMWare.DppFileBreakInfo info)
        {
            // Reads the break info from DPPMWare on each call, unlike the FileBreakInfo property;
            // the status is returned unchanged.
            uint retDPP = GetPropertyDataWithID(DPPMWare.PropID_FileBreakInfo, out info);
            DPPMWare.IsError(retDPP);
            return retDPP;
        }

        /// <summary>
        /// ムービー分割後の前後情報取得
        /// </summary>
        /// <returns>iTyoe</returns>
        public DSFFileBreakType GetFileBreakType()
        {
            // Both UIDs start at 0, which the classification below treats as no neighbour.
            uint nextUID = 0;
            uint previousUID = 0;

            DSFFileBreakType iType = DSFFileBreakType.Invalid;

            DSFImage loadImage = this;

            DPPMWare.DppFileBreakInfo info = new DPPMWare.DppFileBreakInfo();

            // The starting image supplies both UIDs, but only when both byte arrays are present;
            // BitConverter.ToUInt32 reads the first four bytes in machine byte order and throws if
            // an array is shorter than four.
            if (0 == loadImage.GetFileBreakInfo(out info))
            {
                if (null != info.fileBreakNextUID && null != info.fileBreakPreviousUID)
                {
                    nextUID = BitConverter.ToUInt32(info.fileBreakNextUID, 0);
                    previousUID = BitConverter.ToUInt32(info.fileBreakPreviousUID, 0);
                }
            }

            bool isMiddle = false;
            // Walking NextMovie to its end overwrites nextUID with each later image's next UID, so
            // it ends as the last image's value, while previousUID stays the first image's.
            while (null != loadImage.NextMovie)
            {
                isMiddle = true;
                loadImage = loadImage.NextMovie;
                info = new DPPMWare.DppFileBreakInfo();
                // A failed read or a missing array on a later image keeps the nextUID found
                // earlier.
                if (0 == loadImage.GetFileBreakInfo(out info))
                {
                    if (null != info.fileBreakNextUID && null != info.fileBreakPreviousUID)
                    {
                        nextUID = BitConverter.ToUInt32(info.fileBreakNextUID, 0);
                    }
                }
            }

            // Both UIDs set gives Middle, only next gives Start, only previous gives End.
            if (nextUID != 0 && previousUID != 0)
            {
                iType = iType = DSFFileBreakType.Middle;
            }
            else if (nextUID != 0 && previousUID == 0)
            {
                iType = DSFFileBreakType.Start;
            }
            else if (nextUID == 0 && previousUID != 0)
            {
                iType = DSFFileBreakType.End;
            }
            else if (nextUID == 0 && previousUID == 0)
            {
                // With neither UID, All is returned only if the chain had a NextMovie; e.g. A→B
                // with A previous 0 and B next 0 gives All, while a lone image with no UIDs stays
                // Invalid.
                if (true == isMiddle)
                {
                    iType = DSFFileBreakType.All;
                }
            }
            else
            {
                iType = DSFFileBreakType.Invalid;
            }
            return iType;
        }

        /// <summary>
        /// FocusStacking
        /// </summary>
        /// <returns>Return DPPMWare.DppMWCanFocusStacking.</returns>
        public uint CanFocusStacking()
        {
            // Checks this single entry, whose ID fills both ID arguments; the DPPMWare status is
            // the result.
            return DPPMWare.DppMWCanFocusStacking(ProcessHandle, ThumbnailID, ThumbnailID);
        }

        /// <summary>
        /// CreateRawMovieToolResultScript
        /// </summary>
        /// <param name="needsWriteRecipe">needsWriteRecipe</param>
        /// <param name="script">Output script</param>
        /// <returns>Return DSFRawMovieToolScript.Create</returns>
        public uint CreateRawMovieToolResultScript(bool needsWriteRecipe, out DSFRawMovieToolScript script)
        {
            // The script is created from the process handle alone; thumbnailID is not passed.
            return DSFRawMovieToolScript.Create(ProcessHandle, needsWriteRecipe, out script);
        }

        /// <summary>
        /// create raw movie param
        /// </summary>
        /// <param name="inMeta">out param</param>
        /// <param name="ioDevelopingParam">incallback param</param>
        /// <param name="inWParam">incallback wparam</param>
        /// <param name="inLParam">incallback lparam</param>
        /// <returns>Return DPPMWare.DppMWCreateRawMovieParam</returns>
        public uint CreateRawMovieParam(IntPtr inMeta, IntPtr ioDevelopingParam, uint inWParam, int inLParam)
        {
            // CreateRawMovieParam and ReleaseRawMovieParam take the same argument list, keyed by
            // this entry's handle and ID, and return DPPMWare's status unchanged.
            return DPPMWare.DppMWCreateRawMovieParam(
                ProcessHandle,
                ThumbnailID,
                inMeta,
                ioDevelopingParam,
                inWParam,
                inLParam);
        }

        /// <summary>
        /// release raw movie param
        /// </summary>
        /// <param name="inMeta">out param</param>
        /// <param name="ioDevelopingParam">incallback param</param>
        /// <param name="inWParam">incallback wparam</param>
        /// <param name="inLParam">incallback lparam</param>
        /// <returns>Return DPPMWare.DppMWReleaseRawMovieParam</returns>
        public uint ReleaseRawMovieParam(IntPtr inMeta, IntPtr ioDevelopingParam, uint inWParam, int inLParam)
        {
            return DPPMWare.DppMWReleaseRawMovieParam(
                ProcessHandle,
                ThumbnailID,
                inMeta,
                ioDevelopingParam,
                inWParam,
                inLParam);
        }

        /// <summary>
        /// DppMWCanDLResizeForImageServer
        /// </summary>
        /// <param name="outCanDLResize">outCanDLResize</param>
        /// <returns>Return DPPMWare.DppMWCanDLResizeForImageServer</returns>
        public uint CanDLResizeForImageServer(out bool outCanDLResize)
        {
            // outCanDLResize is whatever DPPMWare writes for this entry, and its status is
            // returned as is.
            return DPPMWare.DppMWCanDLResizeForImageServer(ProcessHandle, thumbnailID, out outCanDLResize);
        }
        #endregion method
    }
}
