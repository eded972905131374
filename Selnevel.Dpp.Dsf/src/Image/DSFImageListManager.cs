/*
 * Mirrors a middleware thumbnail process as DSFImage lists for a browser view. A Create* method
 * starts a process for a folder, collection or script and asks it to enumerate. The middleware
 * then calls ThumbnailProcessEvent, which checks each callback's snapshot against the current
 * process state and, on the dispatcher or an event thread pool, grows or shrinks OriginalImageList
 * and raises the Notify* events. Filtering and sorting go through a DSFSortFilterEx into
 * sortFilteredImageList, while a separate working list serves selection-edit and quick-check
 * modes. Initialize must run before use and Terminate at the end.
 */
using Selnevel.Dpp.Common.Utility;
using Selnevel.Dpp.Dsf;
using Selnevel.Dpp.Dsf.Print;
using Selnevel.Dpp.Dsf.Rename;
using Selnevel.Dpp.Dsf.ToolUtils;
using Selnevel.Dpp.Dsf.Utility;
using DAPStrings.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using static Selnevel.Dpp.Common.Utility.DPPConst;
using static Selnevel.Dpp.Dsf.DPPMWare;

namespace Selnevel.Dpp.Dsf.Image
{
    /// <summary>
    /// Derives from DispatcherObject, so Dispatcher belongs to the thread that constructs the
    /// instance. The list-level middleware callbacks are marshalled onto that thread before they
    /// touch OriginalImageList.
    /// </summary>
    public class DSFImageListManager : DispatcherObject
    {
        /// <summary>
        /// Holds every image the current thumbnail process has reported, in arrival order. The
        /// filtered, sorted and file-break views are all built from it, and ReleaseThumbnailProcess
        /// empties it.
        /// </summary>
        public List<DSFImage> OriginalImageList { get; private set; }

        /// <summary>
        /// ファイルブレークした後のリストへのアクセサ
        /// </summary>
        public List<DSFImage> FileBreakImageList { get; private set; }
        

        /// <summary>
        /// Builds a new list on every get, so each caller receives its own snapshot.
        /// GetSortedOriginalImageList explains the order.
        /// </summary>
        public List<DSFImage> SortedOriginalImageList
        {
            get
            {
                return this.GetSortedOriginalImageList();
            }
        }

        /// <summary>
        /// Returns the live list, not a copy. Filters and sorts assign a new list object to the
        /// field, so a caller holding an older reference does not see later results.
        /// </summary>
        public List<DSFImage> SortFilteredImageList
        {
            get
            {
                return this.sortFilteredImageList;
            }
        }

        /// <summary>
        /// When true, added or deleted movie files go through the file-break steps in
        /// ThumbnailProcessEvent. ApplyFilterEx also forces a sort and a file parse when a movie is
        /// present.
        /// </summary>
        public bool IsFileBreakStack { get; set; }

        /// <summary>
        /// Delegate handed to the middleware when a process is created. It stays null until the
        /// action queued by the constructor attaches ThumbnailProcessEvent.
        /// </summary>
        private event DPPMWare.DppObjectEventHandler thumbnailEventHandler = null;

        /// <summary>
        /// Set by Terminate. The callback paths read it and stop their work once it is set, and
        /// snapshot validation reports every snapshot as invalid.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Handle of the current middleware thumbnail process; IntPtr.Zero means there is none, and
        /// CreateThumbnailImage then returns DPP_ERR_INVALID_HANDLE.
        /// </summary>
        private IntPtr thumbnailProcessHandle = IntPtr.Zero;
        internal IntPtr ThumbnailProcessHandle
        {
            get { return this.thumbnailProcessHandle; }
            private set
            {
                if (this.thumbnailProcessHandle != value)
                {
                    this.thumbnailProcessHandle = value;
                }
            }
        }

        /// <summary>
        /// Holds the thumbnail IDs in the display order last sent to the middleware.
        /// SetDisplayOrderThumbnailIDList compares against it to skip unchanged orders and to find
        /// thumbnails that left the view, and ApplyFilter's drag path keeps only images listed
        /// here.
        /// </summary>
        private List<ulong> beforeThumbnailIDList = new List<ulong>(); 

        /// <summary>
        /// Last focus index sent to the middleware. uint.MaxValue stands for "no focus" and is the
        /// starting value.
        /// </summary>
        private uint thumbnailProcessFocusIndex = uint.MaxValue;
        public uint ThumbnailProcessFocusIndex
        {
            get { return this.thumbnailProcessFocusIndex; }
            set
            {
                // Repeated values are normally dropped. When a multi-selection has just narrowed
                // to one image, or in quick mode, the value is sent again: with
                // beforeSelectedImageCount 3 and one image now selected, setting the same index
                // still reaches the middleware.
                int selectedImageCount = this.selectedImageListEx.Count;
                bool focusChangedWithMultiSelect = this.beforeSelectedImageCount >= 2 && selectedImageCount == 1;

                if (!focusChangedWithMultiSelect && !this.isQuickMode) 
                {
                    if (this.thumbnailProcessFocusIndex == value) { return; }
                }

                // The selection size is recorded before sending, so the next set compares against
                // this one.
                this.beforeSelectedImageCount = selectedImageCount;
                this.thumbnailProcessFocusIndex = value;
                DppMWThumbnailProcessSetFocusIndex(this.ThumbnailProcessHandle, this.thumbnailProcessFocusIndex);
            }
        }

        /// <summary>
        /// Region last passed to DppMWSetThumbnailRegionWithIndex. uint.MaxValue means no region
        /// has been set; cast to int it reads as -1.
        /// </summary>
        private uint thumbnailProcessStartIndex = uint.MaxValue;
        private uint thumbnailProcessEndIndex = uint.MaxValue;

        /// <summary>
        /// Path, collection name or script path of the current list. The Create* methods compare
        /// against it to skip rebuilding the same source, and ReleaseThumbnailProcess resets it to
        /// empty.
        /// </summary>
        private string thumbnailFolderPath = string.Empty;
        public string ThumbnailFolderPath
        {
            get { return this.thumbnailFolderPath; } 
        }

        // 並び替え・絞り込み済みのリスト
        private List<DSFImage> sortFilteredImageList = new List<DSFImage>();

        /// <summary>
        /// Monitor that guards sortFilteredImageList and selectedImageList against the background
        /// sort and filter workers and the dispatcher callbacks. It is taken separately from
        /// sortFilterLock.
        /// </summary>
        private object sortFilteredImageListLock = new object();
        /// <summary>
        /// Reader lock held around the get and set methods for the sort, filter, RJ and file-break
        /// info of sortFilterEx.
        /// </summary>
        private ReaderWriterLock sortFilterLock = new ReaderWriterLock();

        /// <summary>
        /// Working list for selection-edit and quick-check modes. While it has items, the region
        /// and reorder calls act on it instead of on sortFilteredImageList.
        /// </summary>
        private List<DSFImage> selectedImageList = new List<DSFImage>();
        /// <summary>
        /// Selection from the main list, set through SetSelectedImageList. ChangeSelectedImageList
        /// adopts this same list object as selectedImageList.
        /// </summary>
        private List<DSFImage> selectedImageListEx = new List<DSFImage>();
        /// <summary>
        /// Records whether the main list had a selection when a selection mode began.
        /// ChangeImageListToSortedImageList uses it to decide whether to restore that selection.
        /// </summary>
        private bool hasSelectedImageInMain;
        /// <summary>
        /// Source path captured on entering a selection mode. It is compared with
        /// thumbnailFolderPath on leaving to report whether the folder changed meanwhile.
        /// </summary>
        private string initThumbnailFolderPath = string.Empty;
        /// <summary>
        /// Selection size at the previous focus update. ThumbnailProcessFocusIndex uses it to
        /// detect a multi-selection that narrowed to a single image.
        /// </summary>
        private int beforeSelectedImageCount;

        /// <summary>
        /// ソートキー毎のファイルオペレーション指定値
        /// </summary>
        private readonly List<int> FilterOperationSortKeyList = new List<int>()
        {
            1,
            2,
            -2147418109,
            -2147418108,
            -2147352571,
            -2147418106,
            -2147418105,
            -2147418104,
            -2147418103,
            -2147418102,
            -2147418101,
            12,
            -2147418099,
            -2147418098,
            -2147418097,
            -2147418096,
        };

        /// <summary>
        /// Fallback sort key and direction for LoadSortedData. Both seed the ref arguments, so they
        /// stay in force when the saved file does not set them.
        /// </summary>
        public int defaultSortKey = (int)DSFSortKey.FileName;
        public bool defaultSortOrder = true;

        /// <summary>
        /// Filter keys last given to SetFilterKeyInfo. BackgroundDummyParse builds its filter mask
        /// from these three slots and treats 0 as an unset slot.
        /// </summary>
        private int filterKey0 = 1;
        private int filterKey1 = 4;
        private int filterKey2 = 5;

        // 選択されていたファイルフォルダの一時保存用Dictionary
        private Dictionary<string, string> pasteFileNameDict = new Dictionary<string, string>();

        /// <summary>
        /// Fixed en-US culture for parsing the ISO, focal length and shutter speed labels. A period
        /// is then read as the decimal separator whatever the system locale.
        /// </summary>
        public CultureInfo culture = new CultureInfo("en-US");

        #region Event

        /// <summary>
        /// Every event starts with an empty handler, so it can be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event Action<uint, uint, byte[], byte[], byte[], byte[]> NotifyGetHistogram = (a, b, c, d, e, f) => { };
        public event Action<ulong> NotifyPropertyChangedThumbnail = (a) => { };
        public event Action<ulong> NotifyReadyPropertyThumbnail = (a) => { };
        public event Action<ulong> NotifyImageChangedThumbnail = (a) => { };
        public event Action<DSFImage> NotifyReadyImageThumbnail = (a) => { };
        
        /// <summary>
        /// Receives the BackgroundWorker built by ApplyFilterEx and ApplySortEx. Those methods
        /// return the list their worker's DoWork writes, so their result depends on the handler
        /// having run the worker by the time it returns.
        /// </summary>
        public event Action<BackgroundWorker> NotifyProgressDialog = (a) => { };

        public event Action<DSFImage> NotifyReadyYRGBHistogram = (a) => { };
        public event Action<DSFImage> NotifyReadyRawGamma = (a) => { };
        public event Action<DSFImage> NotifyReadyRawHistogram = (a) => { };

        public event Action<List<DSFImage>> NotifyUpdateThumbnailList = (a) => { };
        public event Action<List<DSFImage>> NotifyCompleteThumbnailListBeforeSortFilter = (a) => { };
        public event Action<List<DSFImage>, bool, bool> NotifyCompleteThumbnailList = (a, b, c) => { };
        public event Action<List<Tuple<DSFImage, DSFImage>>, bool, bool> NotifyReplaceThumbnail = (a, b, c) => { };
        public event Action<List<Indexed<DSFImage>>> NotifyAddThumbnailList = (a) => { };
        public event Action<List<DSFImage>, bool, bool> NotifyDeleteThumbnailList = (a, b, c) => { };
        public event Action NotifyUpdateSortFilter = () => { };
        public event Action<List<DSFImage>> NotifySortFilterThumbnailList = (a) => { };
        public event Action NotifyClearThumnbnailList = () => { };
        public event Action<int, int, int> NotifySortFilterProcessCount = (a, b, c) => { };
        public event Action NotifySortFilterProcessShutCancel = () => { };
        public event Action<bool> NotifyTooManyThumbnails = (a) => { };
        public event Action NotifyRenameCompleted = () => { };

        #endregion

        #region Static Members

        /// <summary>
        /// サムネイル並び替え絞り込み管理用
        /// </summary>
        private static List<Tuple<string, List<ulong>>>[] infoListsTransfer;

        /// <summary>
        /// SortFilExBox.xamlで選択されているインデックスを保持
        /// </summary>
        private static int selectedFilterIndex;

        /// <summary>
        /// Setter only. The value goes into a static field, so it is shared by every instance and
        /// read by the static UpdateImageInfoEx.
        /// </summary>
        public List<Tuple<string, List<ulong>>>[] InfoListsTransfer
        {
            set { infoListsTransfer = value; }
        }

        /// <summary>
        /// Also static and shared. UpdateImageInfoEx uses it to pick one list out of
        /// infoListsTransfer, so it must be a valid index into that array whenever the array is
        /// set.
        /// </summary>
        public int SelectedFilterIndex
        {
            set { selectedFilterIndex = value; }
        }
        #endregion

        /// <summary>
        /// The reset and the handler hookup are queued on the dispatcher and run after the
        /// constructor returns. A Create* call that reaches DppMWCreateThumbnailProcess before the
        /// queued action has run passes a null event handler.
        /// </summary>
        public DSFImageListManager()
        {
            this.OriginalImageList = new List<DSFImage>();

            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.OriginalImageList.Clear();
                this.sortFilteredImageList.Clear();
                thumbnailFolderPath = string.Empty;
                this.ThumbnailProcessHandle = IntPtr.Zero;
                this.thumbnailEventHandler += this.ThumbnailProcessEvent;
            }));
        }

        #region Thumbnail

        /// <summary>
        /// Must run before any sort, filter or callback work, because sortFilterEx and the event
        /// thread pool are created only here.
        /// </summary>
        public uint Initialize()
        {
            this.sortFilterEx = new DSFSortFilterEx();

            // The pool is built with event codes 12, 4, 1, 19, 20 and 21. These are the same codes
            // that ThumbnailProcessEvent passes to QueueUserWorkItem; the other codes run on the
            // dispatcher or inline.
            this.thumbnailProcessEventExecuteThread = new DPPThreadPool(
                new uint[]
                {
                    12,
                    4,
                    1,
                    19,
                    20,
                    21,
                });

            this.thumbnailProcessEventExecuteThread.Start();

            return DSF.kDsfSuccess;
        }

        /// <summary>
        /// Releases the process first, then sets disposed so queued callback work stops, and only
        /// then ends and disposes the event pool. The release result is what the caller receives.
        /// </summary>
        public uint Terminate()
        {
            uint result = this.ReleaseThumbnailProcess();

            this.disposed = true;

            if (this.thumbnailProcessEventExecuteThread != null)
            {
                this.thumbnailProcessEventExecuteThread.End(true);
                this.thumbnailProcessEventExecuteThread.Dispose();
                this.thumbnailProcessEventExecuteThread = null;
            }

            return result;
        }

        /// <summary>
        /// This wrapper and the ones after it pass the current ThumbnailProcessHandle, so they act
        /// on whichever process the last Create* call set up.
        /// </summary>
        public uint Refresh(DppRefreshMode mode = DppRefreshMode.kDppRefreshMode_All)
        {
            return DppMWRefreshEx(this.ThumbnailProcessHandle, mode);
        }

        /// <summary>
        /// ファイルオペ開始
        /// </summary>
        /// <returns></returns>
        public uint StartFileOperation(DppFileOperation inFileOperation, int FilterMask, int SortKey)
        {
            // BackgroundDummyParse brackets its per-image property reads with this call and
            // EndFileOperation, passing the filter mask and sort key that it derives.
            return DppMWStartFileOperation(this.ThumbnailProcessHandle, inFileOperation, FilterMask, SortKey);
        }

        /// <summary>
        /// ファイルオペ終了
        /// </summary>
        /// <returns></returns>
        public uint EndFileOperation(DppFileOperation inFileOperation, bool inIsCanceled)
        {
            // The cancel flag tells the middleware whether the bracketed operation was abandoned;
            // BackgroundDummyParse passes worker.CancellationPending.
            return DppMWEndFileOperation(this.ThumbnailProcessHandle, inFileOperation, inIsCanceled);
        }

        /// <summary>
        /// キャッシュのクリア
        /// </summary>
        /// <param name="cacheType"></param>
        /// <returns></returns>
        public uint ReleaseCacheEx(uint cacheType)
        {
            return DppMWReleaseCacheEx(this.ThumbnailProcessHandle, cacheType);
        }

        /// <summary>
        /// キャッシュのファイルサイズを取得する
        /// </summary>
        /// <returns></returns>
        public uint GetCacheFileSize(out double outSize)
        {
            return DppMWGetCacheFileSize(this.ThumbnailProcessHandle, out outSize);
        }

        /// <summary>
        ///　キャッシュのファイルサイズを取得する
        /// </summary>
        /// <param name="cacheType"></param>
        /// <param name="outSize"></param>
        /// <returns></returns>
        public uint GetCacheFileSizeEx(uint cacheType, out double outSize)
        {
            return DppMWGetCachedFileSizeEx(this.ThumbnailProcessHandle, cacheType, out outSize);
        }

        /// <summary>
        /// プロセススナップショットからサムネイルファイル取得
        /// </summary>
        /// <param name="image">サムネイルを作りたいDSFImageクラス</param>
        /// <param name="thumbnailSize">サムネイルの最大辺</param>
        /// <returns>エラーコード</returns>
        public uint CreateThumbnailImage(DSFImage image, int thumbnailSize)
        {
            // A null image gets an internal-error code before any state is touched.
            if (image == null)
            {
                return DPPMWare.DPP_ERR_INTERNAL_ERROR;
            }

            // An outstanding request returns success at once. ThumbnailImageRequested is set below
            // when the middleware accepts a request and is cleared again by event code 4 in
            // ThumbnailProcessEvent.
            if (image.ThumbnailImageRequested)
            {
                // 生成済み/生成中
                return kDsfSuccess;
            }

            if (this.ThumbnailProcessHandle == IntPtr.Zero)
            {
                // 処理可能なハンドルがないので異常終了
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            // The snapshot created below is owned here and released in the outer finally on every
            // path. The worker thread gets its own reference through DppMWRetain.
            IntPtr snapshot = IntPtr.Zero;

            try
            {
                uint err = DPPMWare.DPP_ERR_INTERNAL_ERROR;

                // request Size
                image.RequestSize = new Size(thumbnailSize, thumbnailSize);

                // プロセススナップショット作成  サムネイル処理時にロックされているが
                // 複製処理をしているので、処理を抜ける前にロック解除したスナップショットを破棄する
                err = DppMWCreateProcessSnapshot(this.ThumbnailProcessHandle, image.ThumbnailID, out snapshot);

                if (IsError(err))
                {
                    return err;
                }

                // 処理の必要がある thumbenailID を指定してプロセススタートさせる
                DppSize requestThumbnailSize;
                requestThumbnailSize.width = thumbnailSize;
                requestThumbnailSize.height = thumbnailSize;

                IntPtr imageRef = IntPtr.Zero;

                // Each request takes a fresh generation number. It goes to the middleware as a
                // pointer-sized value and to SetThumbnail below, so the image can tell results of
                // this request from older ones.
                ulong generation = image.GetNewThumbnailGeneration();

                // imageRef receives a processed image when the call yields one. When it stays
                // IntPtr.Zero there is nothing to convert here, and err is returned.
                err = DppMWProcessThumbnailImage(this.ThumbnailProcessHandle, image.ThumbnailID, requestThumbnailSize, new IntPtr((long)generation), snapshot, out imageRef);

                // Only a success code marks the image as requested, so after a failed call the
                // next CreateThumbnailImage tries again.
                image.ThumbnailImageRequested = (err == kDsfSuccess);

                if (imageRef == IntPtr.Zero)
                {
                    return err;
                }

                try
                {
                    // 変換処理はスレッドにて行う
                    DppMWRetain(snapshot);

                    // Conversion runs on a ThreadPool thread with the retained snapshot as its
                    // state. The worker's finally releases that snapshot reference and imageRef,
                    // so both are released once on the worker path.
                    ThreadPool.QueueUserWorkItem((o) =>
                    {
                        IntPtr threadSnapshot = (IntPtr)o;

                        try
                        {
                            // AF情報はここで取る(失敗時はnewで初期化される)
                            List<DSFAFFrameInfo> AFList = new List<DSFAFFrameInfo>();
                            DSFUserSetImageCropInfo userCropInfo = new DSFUserSetImageCropInfo();
                            // AF frames and user crop info are read from the snapshot before the
                            // bitmap is built. If the read fails the image keeps its previous
                            // values.
                            if (DSFUtility.GetAFFrameInfoAndUserSetCropInfoFromSnapshot(threadSnapshot, true, out AFList, out userCropInfo) == kDsfSuccess)
                            {
                                image.SetAFFrameInfo(AFList);
                                image.SetUserSetImageCropInfo(userCropInfo);
                            }

                            Bitmap bitmap = null;

                            try
                            {
                                // 表示に使う前にSDRかHDRかの判別をする
                                using (DSFImageObject imageObj = new DSFImageObject(imageRef))
                                {
                                    // For HDR movie images the mode is forced to 1 and MaxDRL is
                                    // shifted left by six bits, so 1000 becomes 64000 and a null
                                    // MaxDRL gives 0.
                                    if (image.IsHDRMovie == true)
                                    {
                                        imageObj.HDRProcessMode = 1u;
                                        imageObj.MaxDRL = image.MaxDRL.GetValueOrDefault() << 6;
                                    }

                                    var mode = imageObj.HDRProcessMode;
                                    // Only mode 1 triggers the HDR-to-SDR conversion. The image
                                    // then records whether the conversion took effect.
                                    if (mode != null && mode is uint modeUint)
                                    {
                                        if (modeUint == 1u)
                                        {
                                            // SDR変換する
                                            imageObj.ConvertImageHDRToSDR();

                                            // 変換状態を反映
                                            image.IsConvertedToSDR = imageObj.IsConvertedToSDR;
                                        }
                                    }
                                }

                                // The colour profile is applied to imageRef before
                                // DSFUtility.CreateBitmapImage reads it.
                                DSF.SetColorProfileImage(imageRef);

                                // Bitmapで作ったサムネイルはキャッシュ有効にしない
                                bitmap = DSFUtility.CreateBitmapImage(imageRef);
                            }
                            catch
                            {
                                // Any failure drops a partly built bitmap and leaves the thumbnail
                                // unchanged. imageRef and the snapshot are still released by the
                                // finally below.
                                if (bitmap != null)
                                {
                                    bitmap.Dispose();
                                    bitmap = null;
                                }

                                return;
                            }

                            // The bitmap is stored under the generation captured before the
                            // request, with the cache flag false. Listeners are then told that the
                            // thumbnail is ready, on the worker thread.
                            image.SetThumbnail(bitmap, generation, false);

                            this.NotifyReadyImageThumbnail(image);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            if (threadSnapshot != IntPtr.Zero)
                            {
                                DppMWRelease(threadSnapshot);
                                threadSnapshot = IntPtr.Zero;
                            }

                            if (imageRef != IntPtr.Zero)
                            {
                                DppMWRelease(imageRef);
                                imageRef = IntPtr.Zero;
                            }
                        }
                    }, snapshot);
                }
                catch (OutOfMemoryException)
                {
                    // If queueing fails for lack of memory the worker never runs, so imageRef is
                    // released here. The outer finally still releases the owned snapshot.
                    if (imageRef != IntPtr.Zero)
                    {
                        DppMWRelease(imageRef);
                        imageRef = IntPtr.Zero;
                    }
                    return DPPMWare.DPP_ERR_INTERNAL_ERROR;
                }
            }
            catch
            {
                // Any other exception ends the call with the success code after the finally has
                // released the snapshot.
                return kDsfSuccess;
            }
            finally
            {
                if (snapshot != IntPtr.Zero)
                {
                    DppMWRelease(snapshot);
                    snapshot = IntPtr.Zero;
                }
            }

            return kDsfSuccess;
        }

        /// <summary>
        /// サムネイルリスト作成
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="createFromExpCompositeScript"></param>
        /// <param name="forceCreate"></param>
        /// <returns></returns>
        public uint CreateThumbnailList(string folderPath, bool createFromExpCompositeScript = false, bool forceCreate = false)
        {
            // err is written inside the dispatched delegate and read after it. The returned code
            // therefore relies on DSFDispatcher.Invoke running the delegate to completion before
            // it returns.
            uint err = DPPMWare.DPP_ERR_INTERNAL_ERROR;

            DSFDispatcher.Invoke(this.Dispatcher, DispatcherPriority.Send, (Action)(() =>
            {
                // A rebuild happens only for a non-empty path that differs from the current one,
                // or when forceCreate is set. Otherwise the list is kept, only thumbnailFolderPath
                // is rewritten, and err stays DPP_ERR_INTERNAL_ERROR.
                if ((!folderPath.IsNullOrEmpty() && folderPath != this.thumbnailFolderPath) || forceCreate)
                {
                    // The old process and all lists are dropped first, which raises
                    // NotifyClearThumnbnailList. The too-many warning is reset to false for the
                    // new source.
                    this.ReleaseThumbnailProcess();

                    this.EventTooManyThumbnails(false);

                    // A script source skips the directory check, because its path is not a folder.
                    // A missing folder reports an empty, completed list with the folder-changed
                    // flag set.
                    if (!DPPUtility.DirectoryExists(folderPath) && !createFromExpCompositeScript)
                    {
                        err = DPPMWare.DPP_ERR_DIR_NOT_FOUND;
                        this.NotifyCompleteThumbnailList(new List<DSFImage>(), false, true);
                    }
                    else
                    {
                        // The middleware receives the short form of the path.
                        string shortPath = DPPUtility.GetShortPath(folderPath);

                        IntPtr process = IntPtr.Zero;
                        {
                            // The process reports back through thumbnailEventHandler. Enumerated
                            // images arrive later as event codes 0 and 3, which
                            // ThumbnailProcessEvent appends to OriginalImageList.
                            err = DppMWCreateThumbnailProcess(
                                shortPath,
                                createFromExpCompositeScript ? DppPathAttribute.ExpCompositeScript : DppPathAttribute.Folder,
                                this.thumbnailEventHandler,
                                (IntPtr)0,
                                out process);
                        }
                        this.ThumbnailProcessHandle = process;

                        // The returned code is that of the enumeration start, which replaces the
                        // creation result.
                        err = DppMWEnumThumbnail(this.ThumbnailProcessHandle);
                    }
                }

                // The path is recorded even when nothing was rebuilt, so a later call with the
                // same path is treated as unchanged.
                this.thumbnailFolderPath = folderPath;
            }));

            return err;
        }
        
        /// <summary>
        /// コレクションからサムネイルリスト作成
        /// </summary>
        /// <param name="collectionName"></param>
        /// <returns></returns>
        public uint CreateThumbnailListOfCollection(string collectionName)
        {
            // Unlike the folder variant, this one always releases the current process, even for
            // the same collection name. An empty name leaves no process, an empty list and err at
            // DPP_ERR_INTERNAL_ERROR.
            uint err = DPPMWare.DPP_ERR_INTERNAL_ERROR;

            DSFDispatcher.Invoke(this.Dispatcher, DispatcherPriority.Send, (Action)(() =>
            {
                {
                    this.ReleaseThumbnailProcess();

                    this.EventTooManyThumbnails(false);

                    if (!collectionName.IsNullOrEmpty())
                    {
                        IntPtr process = IntPtr.Zero;
                        {
                            err = DppMWCreateThumbnailProcess(
                                collectionName,
                                DppPathAttribute.Collection,
                                this.thumbnailEventHandler,
                                (IntPtr)0,
                                out process);
                        }
                        this.ThumbnailProcessHandle = process;

                        err = DppMWEnumThumbnail(this.ThumbnailProcessHandle);
                    }                    
                }

                this.thumbnailFolderPath = collectionName;
            }));

            return err;
        }


        /// <summary>
        /// RAW連射動画ツールのサムネイルリストを作成
        /// </summary>
        /// <param name="scriptPath"></param>
        /// <returns></returns>
        public uint CreateThumbnailListForRBMTool(string scriptPath)
        {
            // Follows the same sequence as CreateThumbnailList for a script path, without the
            // force flag or the directory check. Passing the current path again keeps the existing
            // list.
            uint err = DPPMWare.DPP_ERR_INTERNAL_ERROR;

            DSFDispatcher.Invoke(this.Dispatcher, DispatcherPriority.Send, (Action)(() =>
            {
                if (!scriptPath.IsNullOrEmpty() && scriptPath != this.thumbnailFolderPath)
                {
                    this.ReleaseThumbnailProcess();

                    this.EventTooManyThumbnails(false);

                    string shortPath = DPPUtility.GetShortPath(scriptPath);

                    IntPtr process = IntPtr.Zero;
                    {
                        err = DppMWCreateThumbnailProcess(
                            shortPath,
                            DppPathAttribute.RBMToolScript,
                            this.thumbnailEventHandler,
                            (IntPtr)0,
                            out process);
                    }
                    this.ThumbnailProcessHandle = process;

                    err = DppMWEnumThumbnail(this.ThumbnailProcessHandle);
                }

                this.thumbnailFolderPath = scriptPath;
            }));

            return err;
        }

        /// <summary>
        /// Focus-stacking counterpart of CreateThumbnailListForRBMTool; only the path attribute
        /// differs.
        /// </summary>
        public uint CreateThumbnailListForFocusStackingTool(string scriptPath)
        {
            uint err = DPPMWare.DPP_ERR_INTERNAL_ERROR;

            DSFDispatcher.Invoke(Dispatcher, DispatcherPriority.Send, (Action)(() =>
            {
                if (!scriptPath.IsNullOrEmpty() && scriptPath != this.thumbnailFolderPath)
                {
                    this.ReleaseThumbnailProcess();

                    this.EventTooManyThumbnails(false);

                    string shortPath = DPPUtility.GetShortPath(scriptPath);

                    IntPtr process = IntPtr.Zero;
                    {
                        err = DppMWCreateThumbnailProcess(
                            shortPath,
                            DppPathAttribute.FocusStackingToolScript,
                            this.thumbnailEventHandler,
                            (IntPtr)0,
                            out process);
                    }
                    this.ThumbnailProcessHandle = process;

                    err = DppMWEnumThumbnail(this.ThumbnailProcessHandle);
                }

                this.thumbnailFolderPath = scriptPath;
            }));

            return err;
        }

        /// <summary>
        /// General form of the script-based creators, with the path attribute supplied by the
        /// caller.
        /// </summary>
        public uint CreateThumbnailListWithPathAttribute(string scriptPath, DppPathAttribute pathAttribute)
        {
            uint err = DPPMWare.DPP_ERR_INTERNAL_ERROR;

            DSFDispatcher.Invoke(this.Dispatcher, DispatcherPriority.Send, (Action)(() =>
            {
                if (!scriptPath.IsNullOrEmpty() && scriptPath != this.thumbnailFolderPath)
                {
                    this.ReleaseThumbnailProcess();

                    this.EventTooManyThumbnails(false);

                    string shortPath = DPPUtility.GetShortPath(scriptPath);

                    IntPtr process = IntPtr.Zero;
                    {
                        err = DppMWCreateThumbnailProcess(
                            shortPath,
                            pathAttribute,
                            this.thumbnailEventHandler,
                            (IntPtr)0,
                            out process);
                    }
                    this.ThumbnailProcessHandle = process;

                    err = DppMWEnumThumbnail(this.ThumbnailProcessHandle);
                }

                this.thumbnailFolderPath = scriptPath;
            }));

            return err;
        }

        /// <summary>
        /// サムネイルリスト作成(同期処理)
        /// </summary>
        /// <param name="scriptPath"></param>
        /// <param name="pathAttribute"></param>
        /// <returns></returns>
        public uint CreateThumbnailListWithPathAttributeSync(string scriptPath, DppPathAttribute pathAttribute)
        {
            // Creates the process with no event handler and reads the ID list directly, so
            // OriginalImageList is filled before this method returns instead of through
            // ThumbnailProcessEvent. Each step runs only while every earlier step has succeeded.
            uint err = DPPMWare.DPP_ERR_INTERNAL_ERROR;

            if (!scriptPath.IsNullOrEmpty() && scriptPath != this.thumbnailFolderPath)
            {
                this.ReleaseThumbnailProcess();

                this.EventTooManyThumbnails(false);

                string shortPath = DPPUtility.GetShortPath(scriptPath);

                IntPtr process = IntPtr.Zero;
                err = DppMWCreateThumbnailProcess(shortPath, pathAttribute, null, (IntPtr)0, out process);
                this.ThumbnailProcessHandle = process;

                if (IsOK(err))
                {
                    err = DppMWEnumThumbnail(this.ThumbnailProcessHandle);
                }

                IntPtr data = IntPtr.Zero;
                if (IsOK(err))
                {
                    // A 64-bit number array receives the IDs. It is released after the copy
                    // whatever the outcome.
                    err = DppMWCreateNumber64Array(out data);
                }

                if (IsOK(err))
                {
                    err = DppMWGetThumbnailIDList(process, data);
                }

                if(IsOK(err))
                {
                    // Each array entry becomes one DSFImage bound to the new process. An array of
                    // three IDs appends three images, in array order.
                    int count = 0;
                    DSFUtility.GetArrayCount(data, out count);

                    var tempList = new List<DSFImage>();
                    for (int i = 0; i < count; i++)
                    {
                        var image = new DSFImage(this.ThumbnailProcessHandle);
                        image.SetThumbnailID(data, i);
                        tempList.Add(image);
                    }
                    this.OriginalImageList.AddRange(tempList);
                }

                DppMWRelease(data);
            }

            // As in the asynchronous variants, the path is recorded even when it matched and
            // nothing was rebuilt.
            this.thumbnailFolderPath = scriptPath;

            return err;
        }

        /// <summary>
        /// ドラッグ操作で選択された複数画像のリストをサムネイルリストに設定します
        /// </summary>
        /// <param name="dropFiles"></param>
        public void ChangeSelectedImageListForSelectEdit(List<string> dropFiles)
        {
            // Selection-edit is not quick mode, so the focus index setter goes back to dropping
            // repeated values.
            isQuickMode = false;

            ChangeSelectedImageList(dropFiles);

            // After the switch, images of the filtered list flagged as having no thumbnail get
            // their thumbnail data disposed.
            this.sortFilteredImageList.ForEach(img =>
            {
                if (img.HasThumbnail == false)
                {
                    img.DisposeThumbnail();
                }
            });
        }

        /// <summary>
        /// クイックチェック操作でサムネイルリストを設定します
        /// </summary>
        public void ChangeSelectedImageListForQuickCheck()
        {
            // Quick mode makes ChangeSelectedImageList drop images for which IsMoveFile returns
            // true, and it makes the focus index setter always resend.
            isQuickMode = true;
            ChangeSelectedImageList();

            // Thumbnail data of every image in the quick-check list is disposed once the list has
            // been sent.
            selectedImageList.ForEach(img =>
            {
                img.DisposeThumbnail();                
            });
        }

        private void ChangeSelectedImageList(List<string> dropFiles = null)
        {
            // Dropped files are matched by full name against the filtered list and marked
            // selected. Paths that are not in the list are ignored.
            if (dropFiles != null)
            {
                if (sortFilteredImageList.Count > 0)
                {
                    this.sortFilteredImageList.ForEach(item =>
                    {
                        if (dropFiles.Contains(item.FullName)) item.Selected = true;
                    });
                }
            }

            // From here selectedImageList and selectedImageListEx are one list object, so the
            // AddRange below also changes the list passed to SetSelectedImageList.
            this.selectedImageList = this.selectedImageListEx;
            this.hasSelectedImageInMain = this.selectedImageList.Count > 0;

            // With no selection in the main list, every filtered image joins the working list.
            if (!this.hasSelectedImageInMain)
            {
                this.selectedImageList.AddRange(this.sortFilteredImageList);
            }

            if (this.isQuickMode)
            {
                // Quick mode builds a new list, which also ends the sharing with
                // selectedImageListEx.
                List<DSFImage> newSelectedImageList = new List<DSFImage>();

                this.selectedImageList.ForEach(image =>
                {
                    if (!image.IsMoveFile())
                    {
                        newSelectedImageList.Add(image);
                    }
                });

                this.selectedImageList = newSelectedImageList;
            }

            // All selection and focus flags are cleared, then the first image is focused and
            // selected. An empty list leaves nothing focused.
            this.selectedImageList.ForEach(img =>
            {
                img.Focused = false;
                img.Selected = false;
            });

            if (this.selectedImageList.Count > 0)
            {
                this.selectedImageList[0].Focused = true;
                this.selectedImageList[0].Selected = true;
            }

            // The current source is remembered so that ChangeImageListToSortedImageList can report
            // whether it changed meanwhile.
            this.initThumbnailFolderPath = this.thumbnailFolderPath;

            this.RequestSelectedThumbnailList();
        }

        public void ReleaseSelectedThumbnailList(DSFImage[] releaseImages)
        {
            // The next focus is the image after the focused one, otherwise the one before it. With
            // [A, B, C] and B focused, C is chosen; with C focused, B; with one image, none. If
            // nothing is focused, FindIndex gives -1 and index 0 is chosen when the list has
            // items.
            int selectedIndex = this.selectedImageList.FindIndex(img => img.Focused);
            int nextIndex = selectedIndex + 1 < this.selectedImageList.Count() ? selectedIndex + 1 :
                selectedIndex - 1 >= 0 ? selectedIndex - 1 : -1;
            DSFImage nextSelectedImage = nextIndex >= 0 ? this.selectedImageList[nextIndex] : null;

            this.selectedImageList.ForEach(img =>
            {
                if (img != null)
                {
                    img.Focused = false;
                    img.Selected = false;
                }
            });

            {
                // Released images are removed by reference; images that are not in the list are
                // ignored.
                Array.ForEach<DSFImage>(releaseImages, releaseImage =>
                {
                    this.selectedImageList.Remove(releaseImage);
                });
            }

            if (nextSelectedImage != null)
            {
                nextSelectedImage.Focused = true;
                nextSelectedImage.Selected = true;
            }

            // Listeners receive the shortened list at once.
            this.RequestSelectedThumbnailList();
        }

        /// <summary>
        /// Passes the working selection list itself, not a copy, with the custom-sort flag and no
        /// folder change.
        /// </summary>
        public void RequestSelectedThumbnailList()
        {
            NotifyCompleteThumbnailList(this.selectedImageList, this.sortFilterEx.EnableCustomSort, false);
        }

        /// <summary>
        /// Passes the live filtered list with custom sort off and no folder change.
        /// </summary>
        public void RequestSortedThumbnailList()
        {
            NotifyCompleteThumbnailList(this.sortFilteredImageList, false, false);
        }

        public void ChangeImageListToSortedImageList(bool fromQuickCheck)
        {
            isQuickMode = false;

            this.sortFilteredImageList.ForEach(img => 
            {
                if (img.HasThumbnail == false)
                {
                    img.DisposeThumbnail();
                }
            });

            // Selections made in the filtered list during the selection mode are cleared. Focus is
            // cleared too, unless the main list had a selection to return to.
            this.sortFilteredImageList.ForEach(img => { img.Selected = false; });

            if (!this.hasSelectedImageInMain)
            {
                this.sortFilteredImageList.ForEach(img => { img.Focused = false; });
            }

            // When the main list had a selection, the images of the working list are marked
            // selected again before it is cleared. Clearing it also empties selectedImageListEx
            // while the two are still one object.
            if (this.selectedImageList.Count > 0)
            {
                if (this.hasSelectedImageInMain)
                {
                    this.selectedImageList.ForEach(img => { img.Selected = true; });
                }
                this.selectedImageList.Clear();
            }

            // changedFolder is true when a Create* call replaced the source while the selection
            // mode was open.
            bool changedFolder = initThumbnailFolderPath != this.thumbnailFolderPath;
            NotifyCompleteThumbnailList(this.sortFilteredImageList, this.sortFilterEx.EnableCustomSort, changedFolder);

            // After a quick check, thumbnail data of every filtered image is disposed once
            // listeners have the list.
            if (fromQuickCheck)
            {
                this.sortFilteredImageList.ForEach(img =>
                {
                    img.DisposeThumbnail();
                });
            }
        }
        
        public void SetDisplayOrderThumbnailIDList(List<DSFImage> list, int startIndex, int endIndex, bool isForce = false)
        {
            // Null entries are skipped when building idList, so idList can be shorter than list.
            if (list == null)
            {
                // nullptr
                return;
            }

            // 引数のリストの順番指定
            ulong[] idList = list
                .Where(item => item != null)
                .Select(item => item.ThumbnailID)
                .ToArray();

            // 作成する画像指定
            List<ulong> idListToBeVisible = new List<ulong>();

            // The visible range is taken only when both indices are set, in order and inside the
            // list. startIndex 3 and endIndex 7 give 5 IDs and need a list of at least 8 entries;
            // -1 in either index leaves the visible set empty.
            int visibleStartIndex = startIndex;
            int visibleEndIndex = endIndex;
            int visibleCount = visibleEndIndex - visibleStartIndex + 1;
            if (startIndex != -1 &&
                endIndex != -1 &&
                startIndex <= endIndex &&
                (visibleStartIndex + visibleCount) <= list.Count())
            {
                idListToBeVisible = list.GetRange(visibleStartIndex, visibleCount).Select(item => item.ThumbnailID).ToList();
            }            

            // 画像破棄指定
            List<ulong> idListToBeInvisible = new List<ulong>();

            // The previous region is read from the stored uint indices cast to int. uint.MaxValue
            // casts to -1, which the checks below reject.
            int processListStartIndex = (int)this.thumbnailProcessStartIndex;
            int processListEndIndex = (int)this.thumbnailProcessEndIndex;
            int count = processListEndIndex - processListStartIndex + 1;
            // IDs that were in the previous region of the previous order but are not visible now
            // lose their thumbnail data. Nothing is disposed when the new visible set is empty or
            // no region has been set.
            if (idListToBeVisible.Count != 0 &&
                this.thumbnailProcessStartIndex != uint.MaxValue &&
                this.thumbnailProcessEndIndex != uint.MaxValue &&
                this.thumbnailProcessStartIndex <= this.thumbnailProcessEndIndex &&
                this.beforeThumbnailIDList != null &&
                (processListStartIndex + count) <= this.beforeThumbnailIDList.Count())
            {
                idListToBeInvisible = this.beforeThumbnailIDList.GetRange(processListStartIndex, count).Where(id => !idListToBeVisible.Contains(id)).ToList();
            }

            idListToBeInvisible.ForEach(id =>
            {
                // The lookup uses the new list, so an ID that is no longer in it is skipped.
                DSFImage image = list.Find(item => item.ThumbnailID == id);
                if (image != null)
                {
                    image.DisposeThumbnail();
                }
            });

            // 表示順序指定
            this.ReorderSrotFilterImageList(idList);

            // The middleware is updated only when forced or when the order differs: a different
            // length, or any position whose ID changed. The region is then resent with force, and
            // the focus index is reset so that it is sent again.
            if(isForce == true
                || this.beforeThumbnailIDList.Count() != idList.Count()
                || this.beforeThumbnailIDList.Where((item, index) => item != idList[index]).Count() > 0)
            {
                this.beforeThumbnailIDList = new List<ulong>(idList);
                DppMWSetDisplayOrderThumbnailIDList(this.ThumbnailProcessHandle, idList);
                this.SetThumbnailRegionIndex(startIndex, endIndex, true);
                this.UpdateThumbnailProcessFocusIndex(list, true);
            }
        }

        public uint SetThumbnailRegionIndex(int startIndex, int endIndex, bool isForce = false)
        {
            // Negative or reversed indices return DPP_ERR_INVALID_INDEX without touching the
            // stored state.
            if (startIndex > endIndex || startIndex < 0 || endIndex < 0)
            {
                return DPPMWare.DPP_ERR_INVALID_INDEX;
            }
            // The stored uint values are compared as int. uint.MaxValue becomes -1, so before the
            // first region any valid range counts as different.
            if (!isForce && (int)this.thumbnailProcessStartIndex == startIndex
                && (int)this.thumbnailProcessEndIndex == endIndex)
            {
                // 同じ値なのでスキップ
                return kDsfSuccess;
            }

            int imageCount = 0;

            // The bound comes from the working selection list when it has items, otherwise from
            // the filtered list.
            lock (this.sortFilteredImageListLock)
            {
                if (this.selectedImageList.Count > 0)
                {
                    imageCount = this.selectedImageList.Count;
                }
                else
                {
                    if (this.sortFilteredImageList != null)
                    {
                        imageCount = this.sortFilteredImageList.Count;
                    }
                    else if (this.OriginalImageList != null)
                    {
                        imageCount = this.OriginalImageList.Count;
                    }
                }
            }           

            uint result = kDsfSuccess;
            // A range reaching past the list is neither stored nor sent, yet the call still
            // returns success. With 10 images, 8..12 is skipped while 8..9 is sent.
            if (startIndex < imageCount && endIndex < imageCount)
            {
                this.thumbnailProcessStartIndex = (uint)startIndex;
                this.thumbnailProcessEndIndex = (uint)endIndex;
                result = DppMWSetThumbnailRegionWithIndex(this.ThumbnailProcessHandle, this.thumbnailProcessStartIndex, this.thumbnailProcessEndIndex);
            }
            return result;
        }

        public void UpdateThumbnailProcessFocusIndex(List<DSFImage> list, bool needReset = false)
        {
            // Resetting the cached index to uint.MaxValue makes any real index differ from it, so
            // the setter sends the new index even outside its usual resend cases.
            if (needReset)
            {
                this.thumbnailProcessFocusIndex = uint.MaxValue;
            }

            if (list == null)
            {
                // nullptr
                return;
            }
            
            // The first focused non-null entry wins. With none, uint.MaxValue is assigned as "no
            // focus"; after a reset that value equals the cache and is normally not resent.
            int focusedIndex = list.FindIndex(img => (img != null && img.Focused));
            this.ThumbnailProcessFocusIndex = focusedIndex < 0 ? uint.MaxValue : (uint)focusedIndex;
        }

        #endregion

        #region Histogram

        public uint GetHistogramData(DSFImage image, uint histoW, uint histoH)
        {
            uint err = DPPMWare.DPP_ERR_INTERNAL_ERROR;

            if (image == null)
            {
                return err;
            }

            // The histogram is read on a ThreadPool thread into four 256-entry byte arrays. Only
            // on success do listeners get them through NotifyGetHistogram, on that worker thread.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                byte[] histoR = new byte[256];
                byte[] histoG = new byte[256];
                byte[] histoB = new byte[256];
                byte[] histoY = new byte[256];

                err = image.GetHistogramData(histoW, histoH, histoR, histoG, histoB, histoY, true);
                if (err == kDsfSuccess)
                {
                    this.NotifyGetHistogram(histoW, histoH, histoR, histoG, histoB, histoY);
                }
            });

            // Returns the value err holds at this point; the worker's later assignment does not
            // reach the caller.
            return err;
        }

        #endregion

        #region SortFilter

        /// <summary>
        /// Replaces the sort settings with a fresh DSFSortInfo.
        /// </summary>
        public void ClearSortedData()
        {
            this.sortFilterEx.SetSortInfo(new DSFSortInfo());
        }

        public void DeleteAllSortedDataFile()
        {
            this.sortFilterEx.DeleteAllSortedDataFile();
        }
        
        public void LoadSortedData(string path)
        {
            // The defaults seed the ref arguments, so they remain in effect when the loaded file
            // does not change them.
            int sortKey = this.defaultSortKey;
            bool sortOrder = this.defaultSortOrder;
            List<string> fileOrder = new List<string>();

            this.sortFilterEx.LoadSortedDataFile(path, ref fileOrder, ref sortKey, ref sortOrder);

            // A custom sort keeps the saved file order and leaves SortOrderAscend at its
            // DSFSortInfo default. Any other key takes the loaded direction and no file order.
            // Both branches copy the new key and direction into the last-key fields.
            if (sortKey == (int)DSFSortKey.Custom)
            {
                var info = new DSFSortInfo();
                info.SortKeyIndex = sortKey;
                info.FileOrder = fileOrder;
                info.lastSortKeyIndex = info.SortKeyIndex;
                info.lastSortOrderAscend = info.SortOrderAscend;
                this.sortFilterEx.SetSortInfo(info);
            }
            else
            {
                var info = new DSFSortInfo();
                info.SortKeyIndex = sortKey;
                info.SortOrderAscend = sortOrder;
                info.lastSortKeyIndex = info.SortKeyIndex;
                info.lastSortOrderAscend = info.SortOrderAscend;
                this.sortFilterEx.SetSortInfo(info);
            }                        
        }

        public void SaveSortedData(string path, List<DSFImage> list, bool saveSortedDataFile)
        {
            if (saveSortedDataFile)
            {
                List<string> order = new List<string>();
                if (list != null)
                {
                    // Each non-null image is written by full name and followed by its child's, so
                    // a parent with a child adds two entries in a row.
                    list.ForEach(image =>
                    {
                        if (image != null)
                        {
                            order.Add(image.FullName);

                            DSFImage childImage = image.Child;
                            if (childImage != null)
                            {
                                order.Add(childImage.FullName);
                            }
                        }
                    });
                }

                // Key and direction come from the current sort info, not from the list.
                this.sortFilterEx.SaveSortedDataFile(path, order, this.sortFilterEx.SortInfo.SortKeyIndex,
                    this.sortFilterEx.SortInfo.SortOrderAscend);
            }
            else
            {
                // Clearing the flag deletes the saved file instead of writing one.
                this.sortFilterEx.DeleteSortedDataFile();                
            }
        }
        
        #endregion

        #region Download

        /// <summary>
        /// レンズダウンロード用にユニークな候補IDを返す
        /// </summary>
        /// <param name="thumbnailIDList">リストにない thumbnailIDList を指定したら何も返さない</param>
        /// <param name="lensDownloadIDs"></param>
        public void GetLensDownloadID(List<ulong> thumbnailIDList, out string lensDownloadIDs)
        {
            lensDownloadIDs = string.Empty;
            string resultStr = string.Empty;

            // The HashSet keeps only the first occurrence of each lens ID, so IDs 5, 7, 5 yield "5
            // 7 " with a trailing space. An empty ID list yields an empty string.
            HashSet<uint> lensIDList = new HashSet<uint>();

            thumbnailIDList.ForEach(id =>
            {
                try
                {
                    // Each ID is read in sync mode. A failed sync-mode entry or a failed read
                    // skips that ID, and LeaveSyncMode runs in the finally either way.
                    if (IsOK(this.EnterSyncMode(id)))
                    {
                        uint value = 0;
                        uint err = DppMWGetPropertyDataWithID<uint>(this.ThumbnailProcessHandle, id, DPPMWare.PropID_LensDownloadID, 0, out value);

                        // レンズIDの取得に失敗したときは何もおこなわない
                        if (IsError(err))
                        {
                            return;
                        }

                        if (lensIDList.Add(value))
                        {
                            resultStr += value.ToString("D") + " ";
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    this.LeaveSyncMode(id);
                }
            });

            lensDownloadIDs = resultStr;
        }
        
        #endregion

        #region Rename

        /// <summary>
        /// Script creation is delegated to DSFRenameScript with the current process handle.
        /// </summary>
        public uint CreateRenameScript(List<ulong> selectThumbnailList, bool isRJ, out DSFRenameScript script)
        {
            return DSFRenameScript.Create(this.ThumbnailProcessHandle, selectThumbnailList, isRJ, out script);
        }

        /// <summary>
        /// Hands the middleware a result script for the current process. The DPRAW, RBM and RAW
        /// movie tool setters below follow the same pattern.
        /// </summary>
        public uint SetRenameResult(string scriptFilePath)
        {
            return DppMWSetRenameResultScript(this.ThumbnailProcessHandle, scriptFilePath);
        }
        #endregion

        #region RAWDevelopTool
        public uint SetDPRAWToolResult(string scriptFilePath)
        {
            return DppMWSetDPRAWToolResultScript(this.ThumbnailProcessHandle, scriptFilePath);
        }
        #endregion

        #region RBMTool
        public uint SetRAWBurstModeToolResult(string scriptFilePath)
        {
            return DppMWSetRBMToolResultScript(this.ThumbnailProcessHandle, scriptFilePath);
        }
        #endregion

        #region Focus Stacking Tool

        public DSFImage[] GetImagesForFocusStacking(List<DSFImage> selectedImages, out int complex, out int bokeh, out int smooth, out bool isAutoBrightEnabled)
        {
            uint result = kDsfSuccess;

            // The out values start at zero and false, and the caller receives them unchanged if
            // any step before the parameter query fails.
            complex = 0;
            bokeh = 0;
            smooth = 0;
            isAutoBrightEnabled = false;

            IntPtr inThumbnailIDList = IntPtr.Zero;
            result = DppMWCreateNumber64Array(out inThumbnailIDList);
            if (IsOK(result))
            {
                // After the first failed append, the remaining IDs are skipped, although the loop
                // keeps running.
                foreach (var image in selectedImages)
                {
                    if (IsOK(result))
                    {
                        result = DppMWAddNumber64ArrayItem(inThumbnailIDList, image.ThumbnailID);
                    }
                }
            }

            IntPtr outThumbnailIDList = IntPtr.Zero;
            if (IsOK(result))
            {
                result = DppMWCreateNumber64Array(out outThumbnailIDList);
            }

            if (IsOK(result))
            {
                // The middleware fills outThumbnailIDList with the IDs it picks and reports the
                // stacking parameters through the out arguments.
                result = DppMWGetFocusStakingParam(this.ThumbnailProcessHandle, inThumbnailIDList, outThumbnailIDList, out complex, out bokeh, out smooth, out isAutoBrightEnabled);
            }

            // The input array is no longer needed once the query has run.
            DppMWRelease(inThumbnailIDList);

            int count = 0;
            if (IsOK(result))
            {
                result = DppMWGetArrayCount(outThumbnailIDList, out count);
            }

            List<DSFImage> resultList = new List<DSFImage>();
            if (IsOK(result))
            {
                // The result keeps the middleware's order. An ID not found among selectedImages is
                // dropped, and a failed item read stops further additions, so a failure yields an
                // empty or partial array.
                for (int i = 0; i < count; ++i)
                {
                    ulong thumbnailID = 0;
                    if (IsOK(result))
                    {
                        result = DppMWGetNumber64ArrayItem(outThumbnailIDList, i, out thumbnailID);
                    }

                    if (IsOK(result))
                    {
                        DSFImage outImage = selectedImages.Find(image => (image.ThumbnailID == thumbnailID));

                        if (outImage != null)
                        {
                            resultList.Add(outImage);
                        }
                    }
                }
            }
            DppMWRelease(outThumbnailIDList);

            return resultList.ToArray();
        }

        public uint GetFocusStackingMaterialInfo(ulong thumbnailID, string materialFolderPath, out bool isSameFilename, out bool isSameImageSize)
        {
            return DppMWGetFocusStackingMaterialInfo(this.ThumbnailProcessHandle, thumbnailID, materialFolderPath, out isSameFilename, out isSameImageSize);
        }

        #endregion

        #region RAWMovieTool

        public uint SetRawMovieToolResult(string scriptFilePath)
        {
            return DppMWSetRawMovieToolResultScript(this.ThumbnailProcessHandle, scriptFilePath);
        }
        #endregion

        #region Print
        public uint CreatePrintScript(ulong[] selectThumbnailList, uint focusThumbnailIndex, DppPrintMode printMode, out DSFPrintScript script)
        {
            script = null;

            return DSFPrintScript.Create(this.ThumbnailProcessHandle, selectThumbnailList, focusThumbnailIndex, printMode, out script);
        }
        #endregion

        #region MWCommon

        /// <summary>
        /// Pauses and resumes the enumeration of the current process.
        /// </summary>
        public uint StopEnumThumbnail()
        {
            return DppMWStopEnumThumbnail(this.ThumbnailProcessHandle);
        }

        public uint ResumeEnumThumbnai()
        {
            return DppMWResumeEnumThumbnail(this.ThumbnailProcessHandle);
        }

        /// <summary>
        /// オペレーションキャンセル
        /// </summary>
        /// <param name="thumbnailIDList">キャンセルするThumbnailIDのリスト</param>
        /// <returns></returns>
        public uint StopThumbnailProcessing(List<ulong> thumbnailIDList)
        {
            // A null or empty list is rejected before any middleware array is created.
            if(thumbnailIDList == null || thumbnailIDList.Count == 0)
            {
                return DPPMWare.DPP_ERR_INVALID_PARAMETER;                
            }

            uint result = DPPMWare.DPP_ERR_INTERNAL_ERROR;

            IntPtr dataRef = IntPtr.Zero;

            // Each failure returns its code at once. The finally releases the ID array on every
            // path, including these early returns.
            try
            {
                result = DppMWCreateNumber64Array(out dataRef);
                if(IsError(result))
                {
                    return result;
                }

                foreach(ulong id in thumbnailIDList)
                {
                    result = DppMWAddNumber64ArrayItem(dataRef, id);
                    if (IsError(result))
                    {
                        return result;
                    }
                }
                result = DppMWStopProcessing(this.ThumbnailProcessHandle, dataRef);
                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (dataRef != IntPtr.Zero)
                {
                    DppMWRelease(dataRef);
                    dataRef = IntPtr.Zero;
                }
            }
            return kDsfSuccess;
        }

        /// <summary>
        /// リネーム
        /// </summary>
        /// <param name="selectThumbnailIDList">リネームするThumbnailIDのリスト</param>
        /// <param name="newPathList">リネーム後のパスのリスト</param>
        /// <returns></returns>
        public uint Rename(List<ulong> selectThumbnailIDList, List<string> newPathList)
        {
            uint result = kDsfSuccess;

            IntPtr renameThumbnailIDList = IntPtr.Zero;
            IntPtr renameResult = IntPtr.Zero;

            // ID and path arrays are built in the order given and passed together. A null list
            // throws after the arrays exist, and the finally still releases whichever ones were
            // created.
            try
            {
                result = DppMWCreateNumber64Array(out renameThumbnailIDList);
                if (IsError(result))
                {
                    return result;
                }

                result = DppMWCreatePathArray(out renameResult);
                if (IsError(result))
                {
                    return result;
                }

                foreach (ulong id in selectThumbnailIDList)
                {
                    result = DppMWAddNumber64ArrayItem(renameThumbnailIDList, id);
                    if (IsError(result))
                    {
                        return result;
                    }
                }

                foreach (string path in newPathList)
                {
                    result = DppMWAddPathArrayItem(renameResult, path);
                    if (IsError(result))
                    {
                        return result;
                    }
                }

                result = DppMWSetRenameResultThumbnailProcess(this.ThumbnailProcessHandle, renameThumbnailIDList, renameResult);
                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (renameThumbnailIDList != IntPtr.Zero)
                {
                    DppMWRelease(renameThumbnailIDList);
                    renameThumbnailIDList = IntPtr.Zero;
                }
                if (renameResult != IntPtr.Zero)
                {
                    DppMWRelease(renameResult);
                    renameResult = IntPtr.Zero;
                }
            }
            // On success, result holds the code of the last middleware call.
            return result;
        }

        /// <summary>
        /// 変更を反映する必要があるthumbnailIDに対してコールバックを呼ぶ
        /// </summary>
        /// <returns></returns>
        public uint CallImageChanged(List<ulong> selectThumbnailIDList)
        {
            // Same array-building sequence as StopThumbnailProcessing. The middleware callback is
            // requested for the listed IDs with the AllRequestedImages option.
            if (selectThumbnailIDList == null || selectThumbnailIDList.Count == 0)
            {
                return DPPMWare.DPP_ERR_INVALID_PARAMETER;
            }

            uint result = DPPMWare.DPP_ERR_INTERNAL_ERROR;

            IntPtr dataRef = IntPtr.Zero;

            try
            {
                result = DppMWCreateNumber64Array(out dataRef);
                if (IsError(result))
                {
                    return result;
                }

                foreach (ulong id in selectThumbnailIDList)
                {
                    result = DppMWAddNumber64ArrayItem(dataRef, id);
                    if (IsError(result))
                    {
                        return result;
                    }
                }
                result = DppMWCallImageChangedCallback(this.ThumbnailProcessHandle, dataRef, DppMWCallImageChangedCallbackParam.AllRequestedImages);
            }
            finally
            {
                if (dataRef != IntPtr.Zero)
                {
                    DppMWRelease(dataRef);
                    dataRef = IntPtr.Zero;
                }
            }
            return result;
        }

        public uint ReleaseThumbnailProcess()
        {
            if (this.ThumbnailProcessHandle != IntPtr.Zero)
            {
                // Images are detached from the handle before it is released, so none of them keeps
                // a handle that is about to become invalid.
                this.OriginalImageList.ForEach(img =>
                {
                    img.ClearThumbnailProcessHandle();
                });

                this.selectedImageList.ForEach(img =>
                {
                    img.ClearThumbnailProcessHandle();
                });

                // Progress and event callbacks are cleared before the release so the process no
                // longer calls into this object.
                DppMWClearProcessProgressCallback(ThumbnailProcessHandle);
                DppMWClearProcessEventHandler(ThumbnailProcessHandle);
                DppMWRelease(this.ThumbnailProcessHandle);
                this.ThumbnailProcessHandle = IntPtr.Zero;
            }

            // The lists and the paste map are cleared even when there was no process, and
            // listeners are always told the list is empty. The method always returns success.
            this.pasteFileNameDict.Clear();

            this.OriginalImageList.Clear();
            this.selectedImageList.Clear();

            // Only the filtered list is cleared under the lock that the background workers use.
            lock (this.sortFilteredImageListLock)
            {
                this.sortFilteredImageList.Clear();
            }

            thumbnailFolderPath = string.Empty;

            NotifyClearThumnbnailList();

            return kDsfSuccess;
        }
        #endregion

        #region Filter
        /// <summary>
        /// The change is made under the reader lock. The getters below return clones, so callers
        /// cannot alter sortFilterEx's info through the returned objects.
        /// </summary>
        public void SetFilterInfoEx(DSFFilterInfo info)
        {
            this.sortFilterLock.AcquireReaderLock(Timeout.Infinite);

            try
            {
                this.sortFilterEx.SetFilterInfo(info);
            }
            finally
            {
                this.sortFilterLock.ReleaseReaderLock();
            }
        }

        public DSFFilterInfo GetFilterInfoEx()
        {
            this.sortFilterLock.AcquireReaderLock(Timeout.Infinite);

            try
            {
                return (DSFFilterInfo)this.sortFilterEx.FilterInfo.Clone();
            }
            finally
            {
                this.sortFilterLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Toggles filtering in place without replacing the filter info.
        /// </summary>
        public void EnableFilter(bool enable)
        {
            this.sortFilterLock.AcquireReaderLock(Timeout.Infinite);

            try
            {
                this.sortFilterEx.FilterInfo.Enable = enable;
            }
            finally
            {
                this.sortFilterLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// CreateThumbnailListExで作成したリストを絞り込む
        /// </summary>
        public void ApplyFilter()
        {
            // There are three paths. After a thumbnail drag, the current filtered list is
            // narrowed. With no ID list, or with filtering off, all originals are filtered and
            // sorted. Otherwise the images named by filteredThumbnailIDList are filtered in that
            // ID order.
            if (filteredThumbnailIDList == null || sortFilterEx.FilterInfo.Enable == false || isThumbnailDragFlag)
            {
                // 検索モードから戻ってきた場合
                if(isThumbnailDragFlag)
                {

                    List<DSFImage> newSortFilteredImageList = new List<DSFImage>();

                    // Keeps the filtered images whose ID appears in beforeThumbnailIDList, in the
                    // current filtered order. An ID listed twice adds its image twice.
                    sortFilteredImageList.ForEach(image =>
                    {
                        for(int i = 0; i < beforeThumbnailIDList.Count(); i++)
                        {
                            if (image.ThumbnailID == beforeThumbnailIDList[i])
                            {
                                newSortFilteredImageList.Add(image);
                            }
                        }
                    });

                    sortFilteredImageList = newSortFilteredImageList;
                }
                else
                {
                    this.sortFilteredImageList = this.ApplyFilterEx(this.OriginalImageList);
                }
            }
            else
            {
                List<DSFImage> lastSortedImageList = new List<DSFImage>();

                // IDs without a matching original image are skipped.
                foreach (ulong thumbnailID in filteredThumbnailIDList)
                {
                    DSFImage image = this.OriginalImageList.Find(i => i.ThumbnailID == thumbnailID);

                    if (image != null)
                    {
                        lastSortedImageList.Add(image);
                    }
                }

                // Before parsing completes, filtering runs through the progress worker. After
                // SetParseState(true) it runs directly under the lock through
                // ApplyFilterFolderChange.
                if (!isParseComplete)
                {
                    this.sortFilteredImageList = this.ApplyFilterEx(lastSortedImageList);
                }
                else
                {
                    this.sortFilteredImageList = this.ApplyFilterFolderChange(lastSortedImageList);
                }
            }

            // Listeners receive the live list while the lock is held.
            lock (this.sortFilteredImageListLock)
            {
                NotifySortFilterThumbnailList(this.sortFilteredImageList);
            }
        }

        public void ApplyNoFilter()
        {
            // After this both fields refer to the same list object, so changes made through either
            // are seen by the other until a filter or sort assigns a new list.
            this.sortFilteredImageList = this.OriginalImageList;

            lock (this.sortFilteredImageListLock)
            {
                NotifySortFilterThumbnailList(this.sortFilteredImageList);
            }
        }

        
        #endregion

        #region RJFilter
        /// <summary>
        /// RJ filter settings are stored under the list lock; ApplyRJFilter applies them to the
        /// current filtered list.
        /// </summary>
        public void SetRJFilterInfoEx(DSFRJFilterInfo info)
        {
            lock (this.sortFilteredImageListLock)
            {
                this.sortFilterEx.SetRJFilterInfo(info);
            }
        }

        public DSFRJFilterInfo GetRJFilterInfoEx()
        {
            this.sortFilterLock.AcquireReaderLock(Timeout.Infinite);

            try
            {
                return (DSFRJFilterInfo)this.sortFilterEx.RJFilterInfo.Clone();
            }
            finally
            {
                this.sortFilterLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Bulk Filter用
        /// </summary>
        public void ApplyRJFilter()
        {
            // The RJ filter runs on the list that is already filtered and sorted, so the earlier
            // steps stay in force. Progress is reported complete and listeners get the new list,
            // all under the lock.
            lock (this.sortFilteredImageListLock)
            {
                this.sortFilteredImageList = this.ApplyRJFilterEx(this.sortFilteredImageList);

                NotifySortFilterThumbnailList(this.sortFilteredImageList);
            }
        }
        #endregion


        #region FileBreakFilter

        /// <summary>
        /// File-break settings are stored under the list lock; the two methods below apply them.
        /// </summary>
        public void SetFileBreakFilterInfo(DSFFileBreakFilterInfo info)
        {
            lock (this.sortFilteredImageListLock)
            {
                this.sortFilterEx.SetFileBreakFilterInfo(info);
            }
        }

        public DSFFileBreakFilterInfo GetFileBreakFilterInfo()
        {
            this.sortFilterLock.AcquireReaderLock(Timeout.Infinite);

            try
            {
                return (DSFFileBreakFilterInfo)this.sortFilterEx.FileBreakFilterInfo.Clone();
            }
            finally
            {
                this.sortFilterLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Bulk Filter用
        /// </summary>
        public void ApplyFileBreakFilter()
        {
            // The file-break filter runs on the current filtered list, not on the originals, and
            // listeners get the result under the lock.
            lock (this.sortFilteredImageListLock)
            {
                this.sortFilteredImageList = this.ApplyFileBreakFilter(this.sortFilteredImageList);

                NotifySortFilterThumbnailList(this.sortFilteredImageList);
            }
        }

        /// <summary>
        /// ファイルブレークのみを先に適用する
        /// </summary>
        public void ApplyFileBreakFilterUpdate()
        {
            // Runs the update variant of the file-break step on the current filtered list, without
            // rerunning the other filters or the sort.
            lock (this.sortFilteredImageListLock)
            {
                this.sortFilteredImageList = this.ApplyFileBreakFilterUpdate(this.sortFilteredImageList);

                NotifySortFilterThumbnailList(this.sortFilteredImageList);
            }
        }

        #endregion



        #region Sort
        public void SetSortInfoEx(DSFSortInfo info)
        {
            this.sortFilterLock.AcquireReaderLock(Timeout.Infinite);

            try
            {
                // The previous key and direction are saved into info before it is stored, so a
                // cancelled parse in BackgroundDummyParse can restore them.
                info.lastSortKeyIndex = this.sortFilterEx.SortInfo.SortKeyIndex;
                info.lastSortOrderAscend = this.sortFilterEx.SortInfo.SortOrderAscend;

                // A custom sort keeps its own file order and falls back to the current one when
                // null. Any other key always inherits the current file order, so a custom order
                // survives switching to another key and back.
                if (info.SortKeyIndex == (int)DSFSortKey.Custom)
                {
                    if (info.FileOrder == null)
                    {
                        info.FileOrder = this.sortFilterEx.SortInfo.FileOrder;
                    }
                }
                else
                {
                    info.FileOrder = this.sortFilterEx.SortInfo.FileOrder;
                }
                this.sortFilterEx.SetSortInfo(info);
            }
            finally
            {
                this.sortFilterLock.ReleaseReaderLock();
            }
        }

        public DSFSortInfo GetSortInfoEx()
        {
            this.sortFilterLock.AcquireReaderLock(Timeout.Infinite);

            try
            {
                return (DSFSortInfo)this.sortFilterEx.SortInfo.Clone();
            }
            finally
            {
                this.sortFilterLock.ReleaseReaderLock();
            }
        }

        #region for GetImageInfoForSortFilter

        /// <summary>
        /// 並び替え絞り込みEx UpdateImageInfo
        /// </summary>
        /// <param name="sortKey">ソートキー</param>
        /// <param name="imageInfos">画像情報</param>
        private static void UpdateImageInfoEx(DSFSortKey sortKey,List<Tuple<string, List<ulong>>> imageInfos)
        {
            // ファイル情報取得
            List<Tuple<string, List<ulong>>> transferImageInfos = null;

            // Reads the static transfer lists; selectedFilterIndex must index infoListsTransfer.
            if (infoListsTransfer != null)
            {
                transferImageInfos = infoListsTransfer[selectedFilterIndex];
            }

            switch (sortKey)
            {
                // Keys with fixed category labels are seeded by UpdateImageInfo itself, so they
                // skip this step.
                case DSFSortKey.FileType:
                case DSFSortKey.Checkmark:
                case DSFSortKey.Rating:
                case DSFSortKey.RecipeModified:
                case DSFSortKey.PSFScore:
                    break;
                default:
                    // For other keys, an empty result list is seeded once with the transferred
                    // labels, each with no IDs, except the label used for the leading "all" entry.
                    // Values listed before therefore remain even when no image now matches them.
                    if (imageInfos.Count == 0 && transferImageInfos != null)
                    {
                        foreach (var transferImageInfo in transferImageInfos)
                        {
                            if (transferImageInfo.Item1 != Resources.LOCAL1341)
                            {
                                List<ulong> temp = new List<ulong> { };
                                var list = Tuple.Create(transferImageInfo.Item1, temp);
                                imageInfos.Add(list);
                            }
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// 並び替え絞り込みEx UpdateImageInfo
        /// </summary>
        /// <param name="sortKey">ソートキー</param>
        /// <param name="imageInfos">画像情報</param>
        /// <param name="image">画像管理クラス</param>
        /// <param name="thumbnailIDList">サムネイルID配列</param>
        /// <param name="fileBreakImageList">ファイルブレークされたdsfimageのリストアドレス</param>
        private static void UpdateImageInfo(DSFSortKey sortKey,List<Tuple<string, List<ulong>>> imageInfos, DSFImage image,List<ulong> thumbnailIDList, List<DSFImage> fileBreakImageList)
        {
            string str = "";

            //取得した情報を保持するリストを取得する
            UpdateImageInfoEx(sortKey, imageInfos);

            // UpdateThumbnailProcessStateが呼ばれたタイミングでthumbnailIDList.Count() = 0になることがある
            if (thumbnailIDList != null && thumbnailIDList.Count() == 0)
            {
                // GetImageInfoForSortFilter passes its own argument here, so when it is given an
                // empty list every call returns at this point after seeding and no image is
                // counted. A null list continues.
                return;
            }

            // ファイル名
            if ((int)sortKey == (int)DSFSortKey.FileName)
            {
                // str becomes the category label of this image. An unlisted key leaves str empty,
                // and such images are grouped under the empty label.
                str = image.Name;
            }
            // ファイルの種別
            else if (DSFSortKey.FileType == sortKey)
            {
                // ファイル種類
                string[] strs = new string[]
                {
                    Resources.LOCAL0789,
                    Resources.LOCAL1403,
                    Resources.LOCAL0790,
                    Resources.LOCAL0791,
                    Resources.LOCAL0793,
                    Resources.LOCAL1451,
                    Resources.LOCAL1525,
                    Resources.LOCAL0792,
                    Resources.LOCAL0794
                };

                // Fixed-category keys seed all their labels in order on the first image, so every
                // category appears even with no images. The label index is the image's FileType
                // value, which must be below nine.
                if (imageInfos.Count == 0)
                {
                    foreach (string s in strs)
                    {
                        List<ulong> st = new List<ulong>() { };
                        var strData = Tuple.Create(s, st);
                        imageInfos.Add(strData);
                    }
                }

                str = strs[(int)image.FileType];
            }
            // 撮影日にち
            else if (DSFSortKey.PhotoDate == sortKey)
            {
                // The date part is the text before the first space of the photo date string.
                // Without a space, the 1970-01-01 base date in short date format stands in, and
                // the PhotoDate sort places it last.
                DateTime baseDateTime = new DateTime(1970, 1, 1);
                string gotDateTime = image.GetPhotoDateString();
                int index = gotDateTime.IndexOf(" ");
                if (index > -1)
                {
                    str = gotDateTime.Substring(0, index);
                }
                else
                {
                    // 年月日がなければ基準日に置き換える
                    str = baseDateTime.ToShortDateString();
                }
            }
            // チェックマーク
            else if (DSFSortKey.Checkmark == sortKey)
            {
                string[] strs = new string[]
                {
                    Resources.LOCAL0547,
                    Resources.LOCAL0548,
                    Resources.LOCAL0549,
                    Resources.LOCAL0550,
                    Resources.LOCAL0551,
                    Resources.LOCAL0552
                };

                // Checkmark values 0 to 5 index the six labels, which are all seeded on the first
                // image.
                if (imageInfos.Count == 0)
                {
                    foreach (string s in strs)
                    {
                        List<ulong> st = new List<ulong>() { };
                        var strData = Tuple.Create(s, st);
                        imageInfos.Add(strData);
                    }
                }
                str = strs[image.Checkmark];
            }
            // 評価ポイント
            else if (DSFSortKey.Rating == sortKey)
            {
                // 0 は星無し、-1 はなし
                string[] strs = new string[]
            {
                Resources.LOCAL0967,
                Resources.LOCAL0554,
                Resources.LOCAL0555,
                Resources.LOCAL0556,
                Resources.LOCAL0557,
                Resources.LOCAL0558
            };

                // Ratings 0 to 5 index the six labels, and -1 maps to an extra label seeded after
                // them, so seven labels appear in that order.
                if (imageInfos.Count == 0)
                {
                    foreach (string s in strs)
                    {
                        List<ulong> st = new List<ulong>() { };
                        var strData = Tuple.Create(s, st);
                        imageInfos.Add(strData);
                    }

                    List<ulong> st2 = new List<ulong>() { };
                    var strData2 = Tuple.Create(Resources.LOCAL0966, st2);
                    imageInfos.Add(strData2);
                }

                if (-1 == image.Rating)
                {
                    str = Resources.LOCAL0966;
                }
                else
                {
                    str = strs[image.Rating];
                }
            }
            // 機種名
            else if (DSFSortKey.ModelName == sortKey)
            {
                // 機種名
                str = image.ModelName;
            }
            // レンズ名
            else if (DSFSortKey.LensName == sortKey)
            {
                // レンズ名
                str = image.LensName;
            }
            // ISO感度
            else if (DSFSortKey.ISO == sortKey)
            {
                // ISO感度
                str = image.ISOSpeedRatings.ToString();
            }
            // シャッタスピード
            else if (DSFSortKey.ShutterSpeed == sortKey)
            {
                // シャッタスピード
                str = image.GetShutterSpeedValueCaption();
            }
            // 絞り値
            else if (DSFSortKey.ApertureValue == sortKey)
            {
                // 絞り値
                str = image.GetApertureValueCaption();
            }
            // 焦点距離
            else if (DSFSortKey.FocalLength == sortKey)
            {
                // 焦点距離
                str = image.GetFocalLengthCaption();
            }
            // RAW種類
            else if (DSFSortKey.RAWType == sortKey)
            {
                // The RAWType sort later converts this text with Convert.ToUInt32.
                str = image.GetRawKind().ToString();
            }
            // レシピ変更されているか
            else if (DSFSortKey.RecipeModified == sortKey)
            {
                // 0 :変更あり,1 :変更なし
                string[] strs = new string[]
                {
                    Resources.LOCAL1342,
                    Resources.LOCAL1343,
                };

                if (imageInfos.Count() == 0)
                {
                    foreach (string s in strs)
                    {
                        List<ulong> st = new List<ulong>() { };
                        var strData = Tuple.Create(s, st);
                        imageInfos.Add(strData);
                    }
                }

                // IsRecipeModifiedEx true selects the first label and false the second.
                str = image.IsRecipeModifiedEx ? strs[0] : strs[1]; 
            }
            // ピント合わせスコア
            else if (DSFSortKey.PSFScore == sortKey)
            {
                string[] strs = new string[]
                {
                    Resources.LOCAL1739,
                    Resources.LOCAL1740,
                    Resources.LOCAL0555,
                    Resources.LOCAL0556,
                    Resources.LOCAL1741,
                };

                // Labels 1 to 4 are seeded first and label 0 last, so the list order differs from
                // the index order. image.PSFScore indexes the array directly and must be below
                // five.
                if (imageInfos.Count() == 0)
                {
                    foreach (string s in strs)
                    {
                        if (s != strs[0])
                        {
                            List<ulong> st = new List<ulong>() { };
                            var strData = Tuple.Create(s, st);
                            imageInfos.Add(strData);
                        }
                    }
                    List<ulong> st2 = new List<ulong>() { };
                    var strData2 = Tuple.Create(strs[0], st2);
                    imageInfos.Add(strData2);
                }

                str = strs[image.PSFScore];
            }

            // 今回取得したimageInfoに存在しない場合は新規追加する
            // そもそも同じimageInfoのnameは登録されないようにする
            var v = imageInfos.Find(i => i.Item1.Equals(str));

            // A label not present yet is added with this image's ID; an existing label gains the
            // ID. In both cases only images that survived the file-break filter are counted.
            if (v == null)
            {
                if(fileBreakImageList.Find(i => i.ThumbnailID == image.ThumbnailID) != null)
                {
                    // ファイルブレーク表示下に置いて対象画像なら追加する
                    List<ulong> st = new List<ulong> { image.ThumbnailID };
                    var strData = Tuple.Create(str, st);
                    imageInfos.Add(strData);
                }
            }
            else
            {
                if (fileBreakImageList.Find(i => i.ThumbnailID == image.ThumbnailID) != null)
                {
                    v.Item2.Add(image.ThumbnailID);
                }
            }          
        }


        /// <summary>
        /// 　並び替え絞り込みExにて条件を指定した場合。
        /// 情報を格納する
        /// </summary>
        /// <param name="sortKey"></param>
        /// <param name="thumbnailIDList"></param>
        /// <returns></returns>
        public List<Tuple<string, List<ulong>>> GetImageInfoForSortFilter(DSFSortKey sortKey, List<ulong> thumbnailIDList)
        {
            List<Tuple<string, List<ulong>>> imageInfos = new List<Tuple<string, List<ulong>>>();

            // With a null original list the result is an empty list, without the leading "all"
            // entry.
            if (this.OriginalImageList != null)
            {
                // 次回動画情報保持
                this.sortFilterEx.InitSettingNextMovie(this.OriginalImageList);

                // The file-break view is recomputed from all originals and stored in
                // FileBreakImageList before counting, so the counts follow that view.
                this.FileBreakImageList = this.sortFilterEx.ApplyFileBreakFilter(this.OriginalImageList);

                // 選択されてるものを取得する
                if (thumbnailIDList == null || thumbnailIDList.Count() == 0)
                {
                    // 全部取得する
                    this.OriginalImageList.ForEach(
                        image => { UpdateImageInfo(sortKey, imageInfos, image, thumbnailIDList, FileBreakImageList); }
                    );
                }
                else
                {
                    // Only listed IDs found among the originals are counted, in the order of the
                    // ID list.
                    foreach (var thumbnailID in thumbnailIDList)
                    {
                        DSFImage image = this.OriginalImageList.Find(i => i.ThumbnailID == thumbnailID);

                        if (image != null)
                        {
                            UpdateImageInfo(sortKey, imageInfos, image, thumbnailIDList, FileBreakImageList);
                        }
                    }
                }

                // Fixed-category keys keep their seeded order; every other key sorts its labels
                // below.
                if (DSFSortKey.FileType != sortKey &&
                    DSFSortKey.Checkmark != sortKey &&
                    DSFSortKey.Rating != sortKey &&
                    DSFSortKey.RecipeModified != sortKey &&
                    DSFSortKey.PSFScore != sortKey)
                {
                    if (DSFSortKey.ISO == sortKey || DSFSortKey.FocalLength == sortKey)
                    {
                        // Empty and "0" labels sort after real values. Other labels compare as
                        // numbers after the Latin and Cyrillic millimetre suffixes are removed, so
                        // "50mm" compares as 50 and comes before "200mm".
                        imageInfos.Sort((a, b) =>
                        {
                            if (a.Item1 == string.Empty || a.Item1 == "0")
                            {
                                return 1;
                            }
                            else if (b.Item1 == string.Empty || b.Item1 == "0")
                            {
                                return -1;
                            }
                            else
                            {
                                return double.Parse(a.Item1.Replace("mm", string.Empty).Replace("мм", string.Empty), this.culture).CompareTo(
                                    double.Parse(b.Item1.Replace("mm", string.Empty).Replace("мм", string.Empty), this.culture));
                            }
                        });
                    }
                    else if (DSFSortKey.ApertureValue == sortKey)
                    {
                        // Only the first space-separated token is compared, parsed with the
                        // current culture rather than the en-US field.
                        imageInfos.Sort((a, b) =>
                        {
                            int result = 0;

                            if ((string.Empty == a.Item1) || ("0" == a.Item1))
                            {
                                result = 1;
                            }
                            else if ((string.Empty == b.Item1) || ("0" == b.Item1))
                            {
                                result = -1;
                            }
                            else
                            {
                                string[] splitA = a.Item1.Split(new char[] { ' ' });
                                string[] splitB = b.Item1.Split(new char[] { ' ' });

                                var strA = splitA[0];
                                var strB = splitB[0];

                                double valA = Double.Parse(strA);
                                double valB = Double.Parse(strB);
                                result = valA.CompareTo(valB);
                            }
                            return result;
                        });
                    }
                    else if (DSFSortKey.ShutterSpeed == sortKey)
                    {
                        // 分数を割り戻した値で並び替える
                        var resultInfos = new List<Tuple<string, List<ulong>, double>>();
                        // Each label becomes a number: "1/250" gives 0.004, "30" gives 30 with
                        // denominator 1, and an empty label gets denominator "0" and
                        // double.MinValue. The sort is descending, so longer exposures come first
                        // and empty labels last.
                        for (int i = 0; i < imageInfos.Count(); i++)
                        {
                            double div;
                            int index = imageInfos[i].Item1.IndexOf("/");
                            string numerator = imageInfos[i].Item1;
                            string denominator = (imageInfos[i].Item1 == string.Empty) ? "0" : "1";
                            if (index != -1)
                            {
                                numerator = imageInfos[i].Item1.Substring(0, index);
                                denominator = imageInfos[i].Item1.Substring(index + 1);
                            }

                            if (denominator != "0")
                            {
                                div = double.Parse(numerator, this.culture) / double.Parse(denominator, this.culture);
                            }
                            else
                            {
                                div = double.MinValue;
                            }

                            resultInfos.Add(Tuple.Create(imageInfos[i].Item1, imageInfos[i].Item2, div));
                        }

                        resultInfos.Sort((a, b) =>
                        {
                            // 降順になるように
                            return (b.Item3.CompareTo(a.Item3));
                        });

                        // resultInfos has as many entries as imageInfos, so the sorted tuples
                        // overwrite the list position by position.
                        for (int i = 0; i < imageInfos.Count(); i++)
                        {
                            imageInfos[i] = Tuple.Create(resultInfos[i].Item1, resultInfos[i].Item2);
                        }
                    }
                    else if (DSFSortKey.PhotoDate == sortKey)
                    {
                        DateTime baseDateTime = new DateTime(1970, 1, 1);
                        // Labels equal to the 1970 base date go last, and the others compare as
                        // dates. DateTime.Parse reads them with the current culture, the same
                        // culture ToShortDateString used to write them.
                        imageInfos.Sort((a, b) =>
                        {
                            if (DateTime.Parse(a.Item1) == baseDateTime)
                            {
                                return 1;
                            }
                            else if (DateTime.Parse(b.Item1) == baseDateTime)
                            {
                                return -1;
                            }
                            else
                            {
                                return DateTime.Parse(a.Item1).CompareTo(DateTime.Parse(b.Item1));
                            }
                        });
                    }
                    else if (DSFSortKey.RAWType == sortKey)
                    {
                        // RAW labels are converted to numbers and ranked by
                        // DSFUtility.RawImageSizeToRAWKindForSort.
                        imageInfos.Sort((a, b) =>
                        {

                            return DSFUtility.RawImageSizeToRAWKindForSort(
                                Convert.ToUInt32(a.Item1)).CompareTo(
                                DSFUtility.RawImageSizeToRAWKindForSort(
                                    Convert.ToUInt32(b.Item1)));
                        });

                    }
                    else
                    {
                        // The remaining keys compare labels with culture-sensitive string
                        // ordering, empty labels last.
                        imageInfos.Sort((a, b) =>
                        {
                            if (a.Item1 == string.Empty)
                            {
                                return 1;
                            }
                            else if (b.Item1 == string.Empty)
                            {
                                return -1;
                            }
                            else
                            {
                                return a.Item1.CompareTo(b.Item1);
                            }
                        });
                    }

                }

                // 「すべて」は先頭に追加
                List<ulong> list = new List<ulong>();
                // Every key gets the "all" entry at the head, with an empty ID list.
                var info = Tuple.Create(Resources.LOCAL1341, list);
                imageInfos.Insert(0, info);

            }

            return imageInfos;
        }
        #endregion

        /// <summary>
        /// Bulk Filter用
        /// Image管理クラスにフィルター用Thumbnail配列を保持させます
        /// </summary>
        public void SetFilteredThumbnailIDList(ulong[] thumbnailIDList)
        {
            // A non-null array switches ApplyFilter to the ID-list path; null sends it back to
            // filtering all originals.
            filteredThumbnailIDList = thumbnailIDList;
        }

        /// <summary>
        /// Bulk Filter用
        /// </summary>
        public void ApplySort()
        {
            // Sorts the current filtered list. OriginalImageList is used only if the worker sees a
            // cancellation.
            this.sortFilteredImageList = this.ApplySortEx(this.sortFilteredImageList, this.OriginalImageList);

            lock (this.sortFilteredImageListLock)
            {
                NotifySortFilterThumbnailList(this.sortFilteredImageList);
            }
        }
        #endregion

        public void SetPinnedImage(DSFImage image)
        {
            image.Pin = true;
        }

        public void SetCandidateImage(DSFImage image)
        {
            image.Candidate = true;
        }

        #region Exture-Explorer

        /// <summary>
        /// コピーして貼り付けたファイル名を登録
        /// </summary>
        /// <param name="srcPath">コピー操作にて選択されていた画像フルパス</param>
        /// <param name="dstPath">ペーストした操作にて選択したフォルダ内に作成されたファイルフルパス</param>
        public void AddPasteFilePath(string srcPath, string dstPath)
        {
            // The key is the lower-case destination file name and the value is the source file
            // name as given. A repeated destination replaces the older entry. Event code 6 reads
            // the map to place pasted files next to their sources.
            string destName = Path.GetFileName(dstPath).ToLower();

            if (this.pasteFileNameDict.ContainsKey(destName))
            {
                this.pasteFileNameDict.Remove(destName);
            }

            this.pasteFileNameDict.Add(destName, Path.GetFileName(srcPath));
        }

        #endregion

        /// <summary>
        /// イメージサイズをセット
        /// </summary>
        /// <param name="thumbnailID"></param>
        /// <returns></returns>
        private uint SetImageSize(ulong thumbnailID)
        {
            // Matches only an image with this ID whose ImageFullSize already has positive width
            // and height. Otherwise DPP_ERR_DATA_NOT_FOUND is returned and nothing changes.
            DSFImage image = this.OriginalImageList.FirstOrDefault(
                img =>
                    img.ThumbnailID == thumbnailID && img.ImageFullSize.Width > 0 && img.ImageFullSize.Height > 0);
            if (image == null)
            {
                return DPPMWare.DPP_ERR_DATA_NOT_FOUND;
            }

            DppRect imageSize = new DppRect();
            // On success, the full size is replaced by the size read from the rectangle property.
            uint result = image.GetPropertyDataWithID(196864u, out imageSize);

            if (IsError(result))
            {
                return result;
            }
            image.ImageFullSize = imageSize.size.ConvertToSize();

            return kDsfSuccess;
        }

        private bool IsProcessSnapshotValidAndRelease(IntPtr inSnapshot, uint inEvent, ulong inParam1)
        {
            bool uResult = false;

            // After Terminate every snapshot counts as invalid. A zero snapshot counts as valid,
            // so callbacks without one always proceed.
            if (this.disposed == true)
            {
                return uResult;
            }

            if (inSnapshot == IntPtr.Zero)
            {
                // 判別処理なし、常時有効
                return true;
            }

            DppProcessSnapshotCompareType compareType = DppProcessSnapshotCompareType.Unknown;
            ulong compareConditionThumbnailID = 0;

            // List-level codes 0, 2, 3, 6 and 7 compare whole-process snapshots with ID 0. Codes 1
            // and 4 compare the snapshot of the thumbnail given in inParam1. Other codes keep type
            // Unknown with ID 0.
            switch (inEvent)
            {
                case 0:
                case 2:
                case 3:
                case 6:
                case 7:
                    {
                        // all compare
                        compareType = DppProcessSnapshotCompareType.EnumThumbnail;
                        compareConditionThumbnailID = 0;
                    }
                    break;

                case 1:
                case 4:
                    {
                        compareType = DppProcessSnapshotCompareType.ProcessThumbnail;
                        compareConditionThumbnailID = inParam1;
                    }
                    break;

                default:
                    break;
            }

            IntPtr currentSnapShot = IntPtr.Zero;

            try
            {
                // A fresh snapshot of the current state is taken and compared with the callback's
                // snapshot. uResult is true only when both calls succeed and the compare reports a
                // match, so callbacks from an older state are dropped.
                uint err = DPPMWare.DPP_ERR_INTERNAL_ERROR;

                // プロセススナップショット作成
                err = DppMWCreateProcessSnapshot(this.ThumbnailProcessHandle, compareConditionThumbnailID, out currentSnapShot);

                if (IsError(err))
                {
                    return false;
                }

                // 渡されてきたスナップショットと比較して同じものならば uResult は true を返してくる。
                err = DppMWProcessSnapshotCompare(currentSnapShot, inSnapshot, compareType, ref uResult);

                if (IsError(err))
                {
                    return false;
                }
            }
            finally
            {
                // Only the snapshot made here is released; inSnapshot stays owned by the caller.
                if (currentSnapShot != IntPtr.Zero)
                {
                    DppMWRelease(currentSnapShot);
                    currentSnapShot = IntPtr.Zero;
                }
            }

            return uResult;
        }


        /// <summary>
        /// リストの順序を指定の順番に並び替える
        /// </summary>
        private void ReorderSrotFilterImageList(ulong[] tidList)
        {
            // Reorders the working selection list when it has items, otherwise the filtered list,
            // matching items to IDs by ThumbnailID.
            lock (this.sortFilteredImageListLock)
            {
                if (this.selectedImageList.Count > 0)
                {
                    this.selectedImageList = DPPUtility.UpdateListOrder<DSFImage, ulong>(this.selectedImageList, tidList, (i, id) => i.ThumbnailID == id);
                }
                else
                {
                    this.sortFilteredImageList = DPPUtility.UpdateListOrder<DSFImage, ulong>(this.sortFilteredImageList, tidList, (i, id) => i.ThumbnailID == id);
                }
            }
        }

        private List<DSFImage> GetSortedOriginalImageList()
        {
            var sortedOriginalImageList = new List<DSFImage>();

            // Each filtered image is followed by its child. Originals not yet present are then
            // appended in original order through Except, which compares DSFImage objects by
            // default equality.
            lock (this.sortFilteredImageListLock)
            {
                // ソート状態の元リスト順序と同一順序になるように設定したリストを作成して利用する
                this.sortFilteredImageList.ForEach(img =>
                {
                    if (img != null)
                    {
                        sortedOriginalImageList.Add(img);

                        DSFImage child = img.Child;
                        if (child != null)
                        {
                            sortedOriginalImageList.Add(child);
                        }
                    }
                });

                sortedOriginalImageList.AddRange(this.OriginalImageList.Except(sortedOriginalImageList));
            }

            return sortedOriginalImageList;
        }

        /// <summary>
        /// Puts one thumbnail's property reads into synchronous mode. Each call is paired with
        /// LeaveSyncMode for the same ID, as the list helpers and GetLensDownloadID do.
        /// </summary>
        private uint EnterSyncMode(ulong id)
        {
            return DppMWEnterGetPropertySyncMode(this.ThumbnailProcessHandle, id);
        }

        /// <summary>
        /// Null entries are skipped and the per-ID results are ignored.
        /// </summary>
        private void EnterSyncModeList(List<DSFImage> list)
        {
            list.ForEach(img =>
            {
                if (img != null)
                {
                    this.EnterSyncMode(img.ThumbnailID);
                }
            });
        }

        private uint LeaveSyncMode(ulong id)
        {
            return DppMWLeaveGetPropertySyncMode(this.ThumbnailProcessHandle, id);
        }

        private void LeaveSyncModeList(List<DSFImage> list)
        {
            list.ForEach(img =>
            {
                if (img != null)
                {
                    this.LeaveSyncMode(img.ThumbnailID);
                }
            });
        }

        /// <summary>
        /// Public pair that covers every original image; a caller that enters must call
        /// LeaveSyncMode afterwards.
        /// </summary>
        public void EnterSyncMode()
        {
            this.EnterSyncModeList(this.OriginalImageList);
        }

        public void LeaveSyncMode()
        {
            this.LeaveSyncModeList(this.OriginalImageList);
        }

        /// <summary>
        /// Raises the change event only for images that currently have a thumbnail.
        /// </summary>
        internal void EventThumbnailImageChanged()
        {
            this.OriginalImageList.ForEach(img =>
            {
                if (img.HasThumbnail)
                {
                    this.NotifyImageChangedThumbnail(img.ThumbnailID);
                }
            });
        }

        /// <summary>
        /// Only 32-bit processes raise the warning. A null argument asks the current process
        /// whether it holds too many thumbnails; false resets the warning before a new source.
        /// </summary>
        private void EventTooManyThumbnails(bool? isTooManyThumbnail)
        {
            if (DPPUtility.Is32BitProcess())
            {
                this.NotifyTooManyThumbnails(isTooManyThumbnail ?? DppMWThumbnailProcessHasTooManyThumbnails(this.ThumbnailProcessHandle));
            }            
        }

        private List<DSFImage> ApplyFilterEx(List<DSFImage> list)
        {
            // With file-break stacking on, any movie in the list forces a sort and requests a file
            // parse before the worker runs.
            foreach (var ite in list)
            {
                if (ite.IsMovieFile && IsFileBreakStack)
                {
                    // 動画が含まれていたらソートを強制する
                    sortFilterEx.SetNeedSort(true);
                    ite.RequestParseFile();
                }
            }

            var filteredList = new List<DSFImage>();

            var worker = new BackgroundWorker();
            worker.DoWork += (s, e) =>
            {
                // The per-image parse runs only when the list has items and either filtering is on
                // and needs parsing, or the sort needs parsing. Otherwise progress jumps straight
                // to the dummy-parse mark.
                bool doSynMode = list != null && list.Count > 0
                    && (this.sortFilterEx.NeedParseFilter && this.sortFilterEx.FilterInfo.Enable
                        || this.sortFilterEx.NeedParseSort);

                if (doSynMode)
                {
                    e.Result = this.BackgroundDummyParse(list, worker);
                }
                else
                {
                    this.EventNotifySortFilterProcessCount(0, FilterSortProgressCompleteDummyParse);

                    e.Result = true;
                }

                // Listeners are told that the cancellable part is over before the list lock is
                // taken.
                this.NotifySortFilterProcessShutCancel();

                lock (this.sortFilteredImageListLock)
                {
                    // Without cancellation, the file-break, user and RJ filters run in that order,
                    // then the sort. Progress is reported after filtering and after sorting, and
                    // sync mode wraps these steps when a parse ran.
                    if (!worker.CancellationPending)
                    {
                        if (doSynMode)
                        {
                            this.EnterSyncModeList(list);
                        }

                        // Next-movie settings are rebuilt only when the list covers all originals;
                        // a partial list from the ID path leaves them as they are.
                        if (this.OriginalImageList.Count == list.Count)
                        {
                            this.sortFilterEx.InitSettingNextMovie(list);
                        }


                        filteredList = this.sortFilterEx.ApplyFileBreakFilter(list);
                        filteredList = this.sortFilterEx.ApplyFilter(filteredList);
                        filteredList = this.sortFilterEx.ApplyRJFilter(filteredList);
                        this.EventNotifySortFilterProcessCount(1, FilterSortProgressCompleteFilter);

                        filteredList = this.sortFilterEx.ApplySort(filteredList);
                        this.EventNotifySortFilterProcessCount(1, FilterSortProgressComplete);

                        if (doSynMode)
                        {
                            this.LeaveSyncModeList(list);
                        }
                    }
                    else
                    {
                        // On cancellation only the file-break and RJ filters are applied, so the
                        // result ignores the user filter and is not sorted.
                        this.sortFilterEx.InitSettingNextMovie(list);
                        filteredList = this.sortFilterEx.ApplyFileBreakFilter(list);
                        filteredList = this.sortFilterEx.ApplyRJFilter(filteredList);
                    }
                }
            };

            // filteredList is reassigned inside DoWork. The method returns whatever the closure
            // holds once NotifyProgressDialog returns, which is the empty list if DoWork has not
            // run by then.
            this.NotifyProgressDialog(worker);

            return filteredList;
        }

        /// <summary>
        /// ApplyFilter reads this flag to choose between the progress-worker path and the direct
        /// ApplyFilterFolderChange path.
        /// </summary>
        private bool isParseComplete = false;
        public void SetParseState(bool isParseComplete)
        {
            this.isParseComplete = isParseComplete;
        }

        private List<DSFImage> ApplyFilterFolderChange(List<DSFImage> list)
        {
            // Runs the same chain as ApplyFilterEx, all under the list lock, but with no worker,
            // parse, progress or cancellation.
            var filteredList = new List<DSFImage>();

            lock (this.sortFilteredImageListLock)
            {
                if (this.OriginalImageList.Count == list.Count)
                {
                    this.sortFilterEx.InitSettingNextMovie(list);
                }

                filteredList = this.sortFilterEx.ApplyFileBreakFilter(list);
                filteredList = this.sortFilterEx.ApplyFilter(filteredList);
                filteredList = this.sortFilterEx.ApplyRJFilter(filteredList);
                filteredList = this.sortFilterEx.ApplySort(filteredList);
            }

            return filteredList;
        }
        /// <summary>
        /// Runs only the RJ filter and reports progress as complete under message index 0.
        /// </summary>
        private List<DSFImage> ApplyRJFilterEx(List<DSFImage> list)
        {
            lock (this.sortFilteredImageListLock)
            {
                var filteredList = new List<DSFImage>();

                filteredList = this.sortFilterEx.ApplyRJFilter(list);
                this.EventNotifySortFilterProcessCount(0, FilterSortProgressComplete);

                return filteredList;
            }
        }

        /// <summary>
        /// Bulk Filter用
        /// </summary>
        private List<DSFImage> ApplyFileBreakFilter(List<DSFImage> list)
        {
            lock (this.sortFilteredImageListLock)
            {
                var filteredList = new List<DSFImage>();

                filteredList = this.sortFilterEx.ApplyFileBreakFilter(list);
                this.EventNotifySortFilterProcessCount(0, FilterSortProgressComplete);

                return filteredList;
            }
        }

        /// <summary>
        /// 引数のfilterBreakをへんこうした場合に使用する
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private List<DSFImage> ApplyFileBreakFilterUpdate(List<DSFImage> list)
        {
            lock (this.sortFilteredImageListLock)
            {
                var filteredList = new List<DSFImage>();

                filteredList = this.sortFilterEx.ApplyFileBreakFilterUpdate(list);
                this.EventNotifySortFilterProcessCount(0, FilterSortProgressComplete);

                return filteredList;
            }
        }


        /// <summary>
        /// ファイル追加時にファイルブレークを適用する
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private List<DSFImage> ApplyFileBreakFilterAdd(List<DSFImage> list, List<DSFImage> sortImageList, List<DSFImage> addImageList, out List<DSFImage> addImageListEx)
        {
            // Called from event code 6 with the original list, the current filtered list and the
            // new images. The out list becomes the images passed on to AddFiles.
            lock (this.sortFilteredImageListLock)
            {
                // ファイル追加時に呼び出される
                return this.sortFilterEx.ApplyFileBreakFilterAdd(list, sortImageList, addImageList, out addImageListEx);
            }
        }

        /// <summary>
        /// ファイル削除時にファイルブレークを適用する
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private List<DSFImage> ApplyFileBreakFilterDelete(List<DSFImage> list, ulong thumbnailID)
        {
            // Called from event code 2 once per deleted ID, before the images are removed from
            // OriginalImageList.
            lock (this.sortFilteredImageListLock)
            {
                // ファイル削除時に呼び出される
                return this.sortFilterEx.ApplyFileBreakFilterDelete(list, thumbnailID);
            }
        }

        private List<DSFImage> ApplySortEx(List<DSFImage> list, List<DSFImage> originalList)
        {
            var sortedList = new List<DSFImage>();

            var worker = new BackgroundWorker();
            worker.DoWork += (s, e) =>
            {
                // Here parsing depends only on the sort, unlike ApplyFilterEx, which also
                // considers the filter.
                bool doSynMode = list != null && list.Count > 0 && this.sortFilterEx.NeedParseSort;

                if (doSynMode)
                {
                    e.Result = this.BackgroundDummyParse(list, worker);
                }
                else
                {
                    this.EventNotifySortFilterProcessCount(0, FilterSortProgressCompleteDummyParse);
                    e.Result = true;
                }

                this.NotifySortFilterProcessShutCancel();

                lock (this.sortFilteredImageListLock)
                {
                    if (!worker.CancellationPending)
                    {
                        if (doSynMode)
                        {
                            this.EnterSyncModeList(list);
                        }

                        sortedList = this.sortFilterEx.ApplySort(list);
                        this.EventNotifySortFilterProcessCount(0, FilterSortProgressComplete);

                        if (doSynMode)
                        {
                            this.LeaveSyncModeList(list);
                        }
                    }
                    else
                    {
                        // On cancellation the result is rebuilt from originalList with only the
                        // file-break and RJ filters, so the current filtered order is discarded.
                        this.sortFilterEx.InitSettingNextMovie(originalList);

                        sortedList = this.sortFilterEx.ApplyFileBreakFilter(originalList);
                        sortedList = this.sortFilterEx.ApplyRJFilter(sortedList);
                    }
                }
            };

            this.NotifyProgressDialog(worker);

            // The last-key fields are updated after the dialog returns, so a later cancelled parse
            // falls back to this key and direction.
            this.sortFilterEx.SortInfo.lastSortKeyIndex = this.sortFilterEx.SortInfo.SortKeyIndex;

            this.sortFilterEx.SortInfo.lastSortOrderAscend = this.sortFilterEx.SortInfo.SortOrderAscend;
            return sortedList;
        }

        private bool BackgroundDummyParse(List<DSFImage> list, BackgroundWorker worker)
        {
            bool result = true;

            try
            {
                lock (this.sortFilteredImageListLock)
                {
                    // The sort key index must fall within the 16 entries of
                    // FilterOperationSortKeyList. An index outside that range throws, and the
                    // catch below turns that into a false result.
                    int sortKey = this.FilterOperationSortKeyList[this.sortFilterEx.SortInfo.SortKeyIndex];
                    int filterMask = 0;

                    if (this.sortFilterEx.FilterInfo.Enable)
                    {
                        // The mask stays 0 when filtering is off. Otherwise an unset key slot adds
                        // bit 1, and each key value from 1 to 12 found in one of the three slots
                        // ORs in its own constant, so the default keys 1, 4 and 5 add three
                        // constants.
                        Func<int, bool> isFilterKeyUsed = key => filterKey0 == key || filterKey1 == key || filterKey2 == key;

                        // 未指定のフィルタキーがある場合
                        if (filterKey0 == 0 || filterKey1 == 0 || filterKey2 == 0)
                        {
                            filterMask |= 1;
                        }
                        filterMask |=
                            (isFilterKeyUsed(2) ? -2147418110 : 0)
                            | (isFilterKeyUsed(3) ? -2147352572 : 0)
                            | (isFilterKeyUsed(1) ? -2147418104 : 0)
                            | (isFilterKeyUsed(4) ? -2147418096 : 0)
                            | (isFilterKeyUsed(5) ? -2147418080 : 0)
                            | (isFilterKeyUsed(6) ? -2147418048 : 0)
                            | (isFilterKeyUsed(7) ? -2147417984 : 0)
                            | (isFilterKeyUsed(8) ? -2147417856 : 0)
                            | (isFilterKeyUsed(9) ? -2147417600 : 0)
                            | (isFilterKeyUsed(10) ? -2147417088 : 0)
                            | (isFilterKeyUsed(11) ? -2147416064 : 0)
                            | (isFilterKeyUsed(12) ? -2147414016 : 0);
                    }

                    // The file operation brackets the whole loop and is ended with the cancel
                    // state, also when the loop breaks early.
                    this.StartFileOperation(DppFileOperation.kDppFileOperation_FilterSort, filterMask, sortKey);

                    // Progress grows in equal steps up to FilterSortProgressCompleteDummyParse.
                    // With 4 images each image adds a quarter of it, rounded away from zero when
                    // reported.
                    float progressProp = (float)FilterSortProgressCompleteDummyParse / (float)list.Count;
                    float progressCount = progressProp;

                    foreach (DSFImage image in list)
                    {
                        // Cancellation is checked before each image, so an image that has started
                        // is always finished.
                        if (worker.CancellationPending)
                        {
                            break;
                        }

                        if (image != null)
                        {
                            try
                            {
                                // Three properties are read in sync mode for each image, and
                                // LeaveSyncMode runs even if a read throws. The values read are
                                // not kept here.
                                this.EnterSyncMode(image.ThumbnailID);
                                int fileSize;
                                image.GetPropertyDataWithID<int>(65792u, out fileSize);
                                DppRational sharpness = new DppRational();
                                image.GetPropertyDataWithID<DppRational>(65575u, out sharpness);
                                bool isRecipeModified = false;
                                image.GetPropertyDataWithID<bool>(69376u, out isRecipeModified);
                            }
                            finally
                            {
                                this.LeaveSyncMode(image.ThumbnailID);
                            }
                        }

                        this.EventNotifySortFilterProcessCount(0, (int)Math.Round(progressCount, MidpointRounding.AwayFromZero));

                        progressCount += progressProp;
                    }

                    this.EndFileOperation(DppFileOperation.kDppFileOperation_FilterSort, worker.CancellationPending);

                    // A cancelled parse turns filtering off, restores the last sort key and
                    // direction, and stores the sort info again.
                    if (worker.CancellationPending)
                    {
                        this.sortFilterEx.FilterInfo.Enable = false;
                        this.sortFilterEx.SortInfo.SortKeyIndex = this.sortFilterEx.SortInfo.lastSortKeyIndex;
                        this.sortFilterEx.SortInfo.SortOrderAscend = this.sortFilterEx.SortInfo.lastSortOrderAscend;

                        this.sortFilterEx.SetSortInfo(this.sortFilterEx.SortInfo);
                    }
                }
            }
            catch
            {
                // Any exception, including one from the key lookup or StartFileOperation, yields
                // false.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Adds the fixed total FilterSortProgressTotal to each report, so listeners receive the
        /// message index, the total and the current count.
        /// </summary>
        private void EventNotifySortFilterProcessCount(int messageIndex, int processCount)
        {
            this.NotifySortFilterProcessCount(messageIndex, FilterSortProgressTotal, processCount);
        }

        /// <summary>
        ///     使用されるフィルタキーをSortFilter層に通知する
        /// </summary>
        /// <param name="filter0"></param>
        /// <param name="filter1"></param>
        /// <param name="filter2"></param>
        public void SetFilterKeyInfo(int filter0, int filter1, int filter2)
        {

            // The local copy feeds BackgroundDummyParse's mask; sortFilterEx receives the same
            // keys for its own filtering.
            filterKey0 = filter0;
            filterKey1 = filter1;
            filterKey2 = filter2;


            this.sortFilterEx.SetFilterKeyInfo(filter0, filter1, filter2);

        }



        #region Thumbnail Process Event

        /// <summary>
        /// Pairs a thumbnail ID with a snapshot handle.
        /// </summary>
        private struct PreviewSnapshotData
        {
            public ulong thumbnailId;
            public IntPtr snapshot;

            public PreviewSnapshotData(ulong id, IntPtr snp)
            {
                thumbnailId = id;
                snapshot = snp;
            }
        };

        /// <summary>
        /// Entry point for middleware callbacks, on whatever thread the middleware uses. It retains
        /// the handles it needs and defers the work to the dispatcher or the event pool. It returns
        /// success except on the out-of-memory and event-code-5 failure paths.
        /// </summary>
        protected uint ThumbnailProcessEvent(
                    uint inEvent,
                    IntPtr inProcessHandle,
                    IntPtr inDataRef,
                    IntPtr inSnapshot,
                    ulong inParam1,
                    ulong inParam2,
                    IntPtr inProcessContext,
                    IntPtr inTaskContext)
        {
            // Runs on the dispatcher for event codes 4, 1, 12, 19, 20 and 21. It consumes one
            // extra reference to the snapshot and to the process handle, released in its finally
            // whether or not the check runs.
            Func<bool> snapshotValidation = () =>
                {
                    try
                    {
                        // 破棄後に呼ばれた場合は即返す
                        if (this.disposed == true)
                        {
                            return false;
                        }

                        return this.IsProcessSnapshotValidAndRelease(inSnapshot, inEvent, inParam1);
                    }
                    finally
                    {
                        DppMWRelease(inSnapshot);
                        DppMWRelease(inProcessHandle);
                    }
                };

            // サムネイルリストの更新・追加・削除・リネーム
            if (inEvent == 0 || inEvent == 3 || inEvent == 6 || inEvent == 2 || inEvent == 7)
            {
                // One reference to each handle is taken here and released in the dispatched
                // action's finally, so the handles stay valid until the queued work has finished.
                DppMWRetain(inProcessHandle);
                DppMWRetain(inDataRef);
                DppMWRetain(inSnapshot);

                // 要求されたスナップショットと比較して妥当性チェックする
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        try
                        {
                            // Callbacks whose snapshot no longer matches the current process state
                            // are dropped before any list changes.
                            if (this.IsProcessSnapshotValidAndRelease(inSnapshot, inEvent, inParam1) == false)
                            {
                                return;
                            }

                            int nSize = 0;

                            switch (inEvent)
                            {
                                case 0:
                                case 3:
                                    {
                                        // A positive inParam1 appends one DSFImage per ID in the
                                        // array, and code 0 also reports the batch as an update. A
                                        // zero inParam1 clears the list instead.
                                        if (inParam1 > 0)
                                        {
                                            DSFUtility.GetArrayCount(inDataRef, out nSize);
                                            var tempList = new List<DSFImage>();
                                            for (int i = 0; i < nSize; ++i)
                                            {
                                                var image = new DSFImage(this.ThumbnailProcessHandle);
                                                image.SetThumbnailID(inDataRef, i);
                                                tempList.Add(image);
                                            }

                                            if (inEvent == 0)
                                            {
                                                this.NotifyUpdateThumbnailList(tempList);
                                            }

                                            this.OriginalImageList.AddRange(tempList);
                                        }
                                        else
                                        {
                                            this.OriginalImageList.Clear();
                                            this.NotifyClearThumnbnailList();
                                        }

                                        // Code 3 ends an enumeration. Listeners get the full
                                        // original list, then a sort/filter refresh request, then
                                        // the filtered list flagged as a new folder, and the
                                        // too-many check runs again.
                                        if (inEvent == 3)
                                        {
                                            this.NotifyCompleteThumbnailListBeforeSortFilter(this.OriginalImageList);

                                            this.NotifyUpdateSortFilter();
                                            this.NotifyCompleteThumbnailList(this.sortFilteredImageList, this.sortFilterEx.EnableCustomSort, true);

                                            this.EventTooManyThumbnails(null);
                                        }
                                    }
                                    break;
                                case 6:
                                    {
                                        if (inParam1 > 0)
                                        {
                                            List<DSFImage> imagesCanceled;
                                            List<Tuple<DSFImage, DSFImage>> toBeMerged;
                                            List<DSFImage> merged;
                                            // A copy of the filtered list as it was before the
                                            // addition is kept, because the insert positions below
                                            // are indices into that older order.
                                            var oldSortFilteredImageList = new List<DSFImage>(this.sortFilteredImageList);
                                            var addedImages = new List<DSFImage>();

                                            DSFUtility.GetArrayCount(inDataRef, out nSize);
                                            for (int i = 0; i < nSize; ++i)
                                            {
                                                var image = new DSFImage(this.ThumbnailProcessHandle);
                                                image.SetThumbnailID(inDataRef, i);
                                                addedImages.Add(image);
                                            }

                                            this.OriginalImageList.AddRange(addedImages);

                                            // With file-break stacking on and a movie as the first
                                            // new image, the new images go through the file-break
                                            // add step in sync mode, and its out list replaces
                                            // them.
                                            if (this.IsFileBreakStack && addedImages.Count > 0 && addedImages[0].IsMovieFile)
                                            {
                                                // ファイルブレーク関連の処理
                                                this.EnterSyncModeList(addedImages);
                                                List<DSFImage> addImageListEx;

                                                this.sortFilteredImageList
                                                    = this.ApplyFileBreakFilterAdd(
                                                        this.OriginalImageList, this.sortFilteredImageList, addedImages, out addImageListEx);

                                                this.LeaveSyncModeList(addedImages);
                                                addedImages = addImageListEx;
                                            }

                                            lock (this.sortFilteredImageListLock)
                                            {
                                                // AddFiles updates the filtered list in place and
                                                // splits the outcome into canceled images, pairs to
                                                // merge, and images to add.
                                                this.sortFilterEx.AddFiles(ref this.sortFilteredImageList, addedImages, out imagesCanceled, out toBeMerged, out merged);
                                            }

                                            this.OriginalImageList.TrimExcess();

                                            bool isInSelectedImageList = false;
                                            // The flag becomes true when the first image of any
                                            // merge pair is in the working selection list; the
                                            // loop stops after a hit.
                                            foreach (var tuple in toBeMerged)
                                            {
                                                if (isInSelectedImageList) { break; }
                                                isInSelectedImageList = this.selectedImageList.Exists(i => tuple.Item1 != null && i == tuple.Item1);
                                            }

                                            this.NotifyReplaceThumbnail(toBeMerged, toBeMerged.Count > 0 && merged.Count == 0, isInSelectedImageList);

                                            var images = new List<Indexed<DSFImage>>();

                                            if (this.pasteFileNameDict.Count > 0)
                                            {
                                                // Lower-case names map to their old filtered index.
                                                // Two images whose names differ only in case make
                                                // ToDictionary throw, and the outer catch then logs
                                                // the error and abandons the rest of the event.
                                                Dictionary<string, int> imageIndexes = oldSortFilteredImageList
                                                    .Select((img, index) => new { img, index })
                                                    .ToDictionary(item => item.img.Name.ToLower(), item => item.index);

                                                merged.ForEach(appendImage =>
                                                {
                                                    // A merged image whose name has a paste entry is
                                                    // placed at its source's old index, otherwise at the
                                                    // last old index. Its entry is removed either way.
                                                    string appendName = appendImage.Name.ToLower();

                                                    // do not use minus number. minus number is error.
                                                    int insertIndex = oldSortFilteredImageList.Count - 1;

                                                    string sourceName = this.pasteFileNameDict.GetValueOrDefault(appendName);
                                                    if (!sourceName.IsNullOrEmpty())
                                                    {
                                                        string sourceLowerName = sourceName.ToLower();

                                                        // zero start index.
                                                        if (imageIndexes.ContainsKey(sourceLowerName))
                                                        {
                                                            insertIndex = imageIndexes[sourceLowerName];
                                                        }
                                                    }
                                                    images.Add(new Indexed<DSFImage>(appendImage, insertIndex));
                                                    this.pasteFileNameDict.Remove(appendName);
                                                });

                                                // Entries for the children of canceled images are
                                                // removed from the paste map.
                                                imagesCanceled.ForEach(img =>
                                                {
                                                    DSFImage child = img.Child;
                                                    if (child != null)
                                                    {
                                                        this.pasteFileNameDict.Remove(child.Name.ToLower());
                                                    }
                                                });

                                                // 正しいインデックスで表示することを保証する
                                                images.Sort((o1, o2) => o1.Index.CompareTo(o2.Index));
                                                // After sorting by index, each entry is shifted by
                                                // its position plus one, so it lands after its
                                                // source and after earlier insertions: sources at 2
                                                // and 5 become 3 and 7.
                                                for (int index = 0; index < images.Count; index++)
                                                {
                                                    images[index].Index += index + 1;
                                                }
                                            }
                                            else
                                            {
                                                // Without paste entries, new images go after the old
                                                // list: with 10 old images, two merged ones get 10
                                                // and 11.
                                                for (int i = 0; i < merged.Count; i++)
                                                {
                                                    images.Add(new Indexed<DSFImage>(merged[i], oldSortFilteredImageList.Count + i));
                                                }
                                            }

                                            this.NotifyAddThumbnailList(images);

                                            this.EventTooManyThumbnails(null);
                                        }
                                    }
                                    break;
                                case 2:
                                    {
                                        var deletedImages = new List<DSFImage>();
                                        var deleteFocus = false;
                                        var needUpdateSelectedImageList = false;

                                        List<DSFImage> canceledImages;
                                        List<Tuple<DSFImage, DSFImage>> replacedData;
                                        List<DSFImage> removedImages;

                                        DSFUtility.GetArrayCount(inDataRef, out nSize);
                                        for (int i = 0; i < nSize; ++i)
                                        {
                                            // Each deleted ID is looked up among the originals;
                                            // unknown IDs are skipped.
                                            DppMWGetNumber64ArrayItem(inDataRef, i, out ulong id);

                                            DSFImage image = this.OriginalImageList.FirstOrDefault(img => { return img.ThumbnailID == id; });
                                            if (image != null)
                                            {
                                                // With file-break stacking on, the filtered list is
                                                // updated per deleted ID before the image is
                                                // detached from the process handle.
                                                if (this.IsFileBreakStack)
                                                {
                                                    // ファイルブレーク関連の処理
                                                    this.sortFilteredImageList
                                                        = this.ApplyFileBreakFilterDelete(this.sortFilteredImageList, id);
                                                }
                                                image.ClearThumbnailProcessHandle();

                                                if (image.Focused)
                                                {
                                                    deleteFocus = true;
                                                }

                                                deletedImages.Add(image);
                                            }
                                        }

                                        // Removal from the originals, the filtered list and the
                                        // working selection happens together under the list lock.
                                        // RemoveFile reports whether the selection changed, so
                                        // listeners know to refresh it.
                                        lock (this.sortFilteredImageListLock)
                                        {
                                            deletedImages.ForEach(img =>
                                            {
                                                this.OriginalImageList.Remove(img);
                                            });

                                            this.sortFilterEx.RemoveFile(ref this.sortFilteredImageList, deletedImages, out canceledImages, out replacedData, out removedImages);

                                            if (this.sortFilterEx.RemoveFile(ref this.selectedImageList, deletedImages))
                                            {
                                                needUpdateSelectedImageList = true;
                                            }
                                        }

                                        this.OriginalImageList.TrimExcess();

                                        // Replacements are reported before deletions. The third
                                        // flag asks for a refresh whenever anything was replaced
                                        // or removed.
                                        this.NotifyReplaceThumbnail(replacedData, replacedData.Count > 0 && removedImages.Count == 0, replacedData.Count > 0 || removedImages.Count > 0);

                                        this.NotifyDeleteThumbnailList(removedImages, deleteFocus, needUpdateSelectedImageList);

                                        this.EventTooManyThumbnails(null);
                                    }
                                    break;

                                case 7:
                                    {
                                        // Code 7 only signals that a rename finished; the snapshot
                                        // check above still applies to it.
                                        this.NotifyRenameCompleted();
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            // Exceptions are logged and swallowed, so the finally still releases
                            // the three references.
                            DSFTrace.App(e.Message);
                            DSFTrace.App(e.StackTrace);
                        }
                        finally
                        {
                            DppMWRelease(inSnapshot);
                            DppMWRelease(inDataRef);
                            DppMWRelease(inProcessHandle);
                        }
                    }));
            }
            // サムネイル・プロパティ処理の完了
            else if (inEvent == 4 || inEvent == 1 || inEvent == 12)
            {
                try
                {
                    // One reference to each handle belongs to the worker and is released in its
                    // finally, or by executeAction when the pool refuses the item. The second pair
                    // belongs to snapshotValidation.
                    DppMWRetain(inProcessHandle);
                    DppMWRetain(inDataRef);
                    DppMWRetain(inSnapshot);

                    DppMWRetain(inProcessHandle);
                    DppMWRetain(inSnapshot);
                    // The validation is queued on the dispatcher before the work is queued, so the
                    // worker can wait for its result.
                    var validationResult = this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, snapshotValidation);

                    // Fallback used when the pool does not take the item: it waits for the
                    // validation, then releases the worker's references on the calling thread.
                    Action executeAction = () =>
                    {
                        DSFDispatcher.Wait(validationResult);

                        DppMWRelease(inSnapshot);
                        DppMWRelease(inDataRef);
                        DppMWRelease(inProcessHandle);
                    };

                    // The item is queued under its event code, one of the codes the pool was built
                    // with in Initialize.
                    if (this.thumbnailProcessEventExecuteThread.QueueUserWorkItem(inEvent, (o) =>
                    {
                        try
                        {
                            var status = DispatcherOperationStatus.Pending;
                            // Waits in steps of PreviewSnapshotValidationTimeout so that Terminate
                            // is noticed. If disposal happens while the validation is still
                            // pending, the validation is aborted and its references are released
                            // here, since its own finally will not run.
                            do
                            {
                                // リソース解放以外残されたタスクがないようにする
                                if (this.disposed == true)
                                {
                                    if (status == DispatcherOperationStatus.Pending)
                                    {
                                        validationResult.Abort();
                                        DppMWRelease(inSnapshot);
                                        DppMWRelease(inProcessHandle);
                                    }
                                    else
                                    {
                                        status = DSFDispatcher.Wait(validationResult);
                                    }
                                    return;
                                }
                                else
                                {
                                    status = DSFDispatcher.Wait(validationResult, PreviewSnapshotValidationTimeout);
                                }
                            }
                            while (status != DispatcherOperationStatus.Completed);

                            // A failed validation ends the item; the finally still releases the
                            // worker's references.
                            if ((bool)validationResult.Result == false) { return; }

                            switch (inEvent)
                            {
                                case 4:
                                    {
                                        // Code 4 clears the requested flag so that
                                        // CreateThumbnailImage can ask again, then reports the
                                        // change even when the ID is unknown.
                                        var image = this.OriginalImageList.FirstOrDefault(img => img.ThumbnailID == inParam1);

                                        if (image != null)
                                        {
                                            image.ThumbnailImageRequested = false;
                                        }

                                        this.NotifyImageChangedThumbnail(inParam1);
                                    }
                                    break;

                                case 1:
                                    {
                                        var image = this.OriginalImageList.FirstOrDefault(img => img.ThumbnailID == inParam1);
                                        if (image == null) { return; }

                                        // A missing image buffer, or a movie marked unsupported,
                                        // makes the image invalid. It then gets a placeholder
                                        // built from its RequestSize instead of a bitmap.
                                        image.IsInvalidImage = inDataRef == IntPtr.Zero || (image.IsMovieFile && !image.IsSupportedFile);

                                        if (!image.IsInvalidImage)
                                        {
                                            Bitmap bitmap = null;
                                            try
                                            {
                                                // 表示に使う前にSDRかHDRかの判別をする
                                                using (DSFImageObject imageObj = new DSFImageObject(inDataRef))
                                                {
                                                    // Same HDR handling as in CreateThumbnailImage: HDR
                                                    // movies get mode 1 and MaxDRL times 64, and the
                                                    // conversion runs only for mode 1.
                                                    if (image.IsHDRMovie == true)
                                                    {
                                                        imageObj.HDRProcessMode = 1u;
                                                        imageObj.MaxDRL = image.MaxDRL.GetValueOrDefault() << 6;
                                                    }

                                                    var mode = imageObj.HDRProcessMode;
                                                    if (mode != null && mode is uint modeUint)
                                                    {
                                                        if (modeUint == 1u)
                                                        {
                                                            // SDR変換する
                                                            imageObj.ConvertImageHDRToSDR();

                                                            // 変換状態を反映
                                                            image.IsConvertedToSDR = imageObj.IsConvertedToSDR;
                                                        }
                                                    }
                                                }

                                                DSF.SetColorProfileImage(inDataRef);

                                                // Bitmapで作ったサムネイルはキャッシュ有効にしない
                                                bitmap = DSFUtility.CreateBitmapImage(inDataRef);
                                            }
                                            catch
                                            {
                                                // もしサムネイルにできなかったら、破棄する
                                                if (bitmap != null)
                                                {
                                                    bitmap.Dispose();
                                                    bitmap = null;
                                                }

                                                return;
                                            }

                                            // AF情報はここで取る
                                            var AFList = new List<DSFAFFrameInfo>();
                                            var userSetImageCropInfo = new DSFUserSetImageCropInfo();
                                            if (DSFUtility.GetAFFrameInfoAndUserSetCropInfoFromSnapshot(inSnapshot, true, out AFList, out userSetImageCropInfo) == kDsfSuccess)
                                            {
                                                image.SetAFFrameInfo(AFList);
                                                image.SetUserSetImageCropInfo(userSetImageCropInfo);
                                            }

                                            // inTaskContext is read back as a generation number,
                                            // the same pointer-sized form in which
                                            // CreateThumbnailImage passes its generation. The
                                            // cache flag is true on this path.
                                            var generation = (ulong)((IntPtr)inTaskContext).ToInt64();
                                            image.SetThumbnail(bitmap, generation, true);

                                            // Get reference to snapshot from the UI thread and compare it to current one.
                                            DSFDispatcher.Wait(validationResult);

                                            // The result is checked again after the thumbnail has
                                            // been set; a failed check skips the ready
                                            // notification.
                                            if ((bool)validationResult.Result == false) { return; }
                                        }
                                        else
                                        {
                                            var invalidImage = DSFUtility.GetInvalidImageEx(image.RequestSize, image, false, false);

                                            ulong generation = (ulong)((IntPtr)inTaskContext).ToInt64();
                                            image.SetThumbnail(invalidImage, generation, true);
                                        }

                                        // Ready is reported for valid and invalid images alike.
                                        this.NotifyReadyImageThumbnail(image);
                                    }
                                    break;
                                case 12:
                                    {
                                        // Code 12 refreshes the stored full size first, so
                                        // listeners of the property-ready event see the new size.
                                        this.SetImageSize(inParam1);
                                        this.NotifyReadyPropertyThumbnail(inParam1);
                                    }
                                    break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            DppMWRelease(inSnapshot);
                            DppMWRelease(inDataRef);
                            DppMWRelease(inProcessHandle);
                        }
                    }, null, executeAction) == false)
                    {
                        executeAction();
                    }
                }
                catch (OutOfMemoryException)
                {
                    // On out-of-memory, the worker's references are released and an internal error
                    // is returned to the middleware.
                    DppMWRelease(inSnapshot);
                    DppMWRelease(inDataRef);
                    DppMWRelease(inProcessHandle);
                    return DPPMWare.DPP_ERR_INTERNAL_ERROR;
                }
            }
            // RAWヒストグラム・ガンマデータ取得完了
            else if (inEvent == 19 || inEvent == 20 || inEvent == 21)
            {
                try
                {
                    DppMWRetain(inProcessHandle);
                    DppMWRetain(inDataRef);
                    DppMWRetain(inSnapshot);

                    DppMWRetain(inProcessHandle);
                    DppMWRetain(inSnapshot);
                    var validationResult = this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, snapshotValidation);

                    Action executeAction = () =>
                    {
                        DSFDispatcher.Wait(validationResult);

                        DppMWRelease(inSnapshot);
                        DppMWRelease(inDataRef);
                        DppMWRelease(inProcessHandle);
                    };
                    if (this.thumbnailProcessEventExecuteThread.QueueUserWorkItem(inEvent, (o) =>
                    {
                        try
                        {
                            var status = DispatcherOperationStatus.Pending;
                            do
                            {
                                // リソース解放以外残されたタスクがないようにする
                                if (this.disposed == true)
                                {
                                    if (status == DispatcherOperationStatus.Pending)
                                    {
                                        validationResult.Abort();
                                        DppMWRelease(inSnapshot);
                                        DppMWRelease(inProcessHandle);
                                    }
                                    else
                                    {
                                        status = DSFDispatcher.Wait(validationResult);
                                    }
                                    return;
                                }
                                else
                                {
                                    status = DSFDispatcher.Wait(validationResult, PreviewSnapshotValidationTimeout);
                                }
                            }
                            while (status != DispatcherOperationStatus.Completed);

                            if ((bool)validationResult.Result == false) { return; }

                            // Codes 19, 20 and 21 each raise their own ready event. An ID that is
                            // not among the originals passes null to the listener.
                            DSFImage image = this.OriginalImageList.FirstOrDefault(img => img.ThumbnailID == inParam1);

                            switch (inEvent)
                            {
                                case 19:
                                    this.NotifyReadyYRGBHistogram(image);
                                    break;
                                case 20:
                                    this.NotifyReadyRawGamma(image);
                                    break;
                                case 21:
                                    this.NotifyReadyRawHistogram(image);
                                    break;
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            DppMWRelease(inSnapshot);
                            DppMWRelease(inDataRef);
                            DppMWRelease(inProcessHandle);
                        }
                    }, null, executeAction) == false)
                    {
                        executeAction();
                    }
                }
                catch (OutOfMemoryException)
                {
                    DppMWRelease(inSnapshot);
                    DppMWRelease(inDataRef);
                    DppMWRelease(inProcessHandle);
                    return DPPMWare.DPP_ERR_INTERNAL_ERROR;
                }
            }
            // サムネイルプロパティ変更
            else if (inEvent == 5)
            {
                // Code 5 is handled inline on the callback thread. The retain and the release in
                // the finally balance each other, and an exception from a listener returns an
                // internal error.
                try
                {
                    DppMWRetain(inProcessHandle);
                    DppMWRetain(inDataRef);
                    DppMWRetain(inSnapshot);

                    this.NotifyPropertyChangedThumbnail(inParam1);
                }
                catch
                {
                    return DPPMWare.DPP_ERR_INTERNAL_ERROR;
                }
                finally
                {
                    DppMWRelease(inSnapshot);
                    DppMWRelease(inDataRef);
                    DppMWRelease(inProcessHandle);
                }
            }

            // Codes that none of the branches handle fall through to success without touching the
            // handles.
            return kDsfSuccess;
        }

        #endregion

        #region Field

        /// <summary>
        /// サムネイルプロセスイベントの処理用スレッドプール
        /// </summary>
        private DPPThreadPool thumbnailProcessEventExecuteThread = null;

        /// <summary>
        /// Null means ApplyFilter filters all originals; SetFilteredThumbnailIDList sets it.
        /// </summary>
        private ulong[] filteredThumbnailIDList = null; // フィルターされてるかの判定用。

        /// <summary>
        /// Created in Initialize; every sort and filter step delegates to it.
        /// </summary>
        private DSFSortFilterEx sortFilterEx;

        #endregion        

        // ドラッグ中かどうかの判定 サムネイル
        private bool isThumbnailDragFlag = false;
        /// <summary>
        /// While set, ApplyFilter narrows the current filtered list to beforeThumbnailIDList
        /// instead of filtering again.
        /// </summary>
        public void IsThumbnailDragFlag(bool flag) { this.isThumbnailDragFlag = flag; }

        // クイックチェック判定
        private bool isQuickMode = false;

        /// <summary>
        /// Stores the caller's list object itself; ChangeSelectedImageList later adopts that same
        /// object as the working list.
        /// </summary>
        public void SetSelectedImageList(List<DSFImage> selectList)
        {
            this.selectedImageListEx = selectList;
        }
    }
}
