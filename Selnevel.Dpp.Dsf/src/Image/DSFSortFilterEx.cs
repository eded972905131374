/*
 * Holds the current filter, RAW+JPEG pairing, clip-group and sort settings for a list of DSFImage,
 * and applies them to that list. It also stores per-folder sort settings in a binary file on disk.
 * SetFilterInfo and SetSortInfo rebuild the private filters and sorts delegate lists, and
 * ApplyFilter and ApplySort only run those prebuilt lists, so the setter has to come first. The
 * pairing and clip methods read their info objects at call time. They link a RAW to its JPEG
 * through SetChild and one movie to the next through SetNextMovie; grouping drops the linked
 * follower from the returned list and ungrouping puts it back beside its parent. The file methods
 * share the manage-file and temp-file paths built in the constructor. LoadSortedDataFile reads the
 * manage file and SaveSortedDataFile rewrites it record by record. For the custom sort key, each
 * folder also gets a data file holding its file-name order.
 */
using Selnevel.Dpp.Common.Utility;
using Selnevel.Dpp.Common.Win32;
using Selnevel.Dpp.Dsf.Utility;
using Selnevel.Dpp.DWCommon.Image;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Selnevel.Dpp.Dsf.Image
{
    /// <summary>
    /// ソート、フィルタ情報を保持するクラス
    /// </summary>
    public class DSFSortFilterEx
    {
        /// <summary>
        /// ファイル名、時刻データと連結させるためのサイズ
        /// </summary>
        private const int HashDataSize = 16;

        /// <summary>
        /// Number of ASCII bytes a manage record's time stamp takes. SaveSortedDataFile builds it
        /// as six 2-digit fields plus a 3-digit millisecond field, 6*2+3 = 15 characters, so
        /// readers and the writer stay aligned.
        /// </summary>
        private const int DateTimeSize = 15;
        /// <summary>
        /// UUIDのサイズ
        /// </summary>
        private const int UuidSize = 16;

        /// <summary>
        /// データファイルバージョン
        /// </summary>
        private const int SortedDataFileVersion = 0x00010000;

        /// <summary>
        /// フィルタ情報を取得する
        /// </summary>
        public DSFFilterInfo FilterInfo { get; private set; }

        /// <summary>
        /// RAW+JPEGフィルタ情報を取得する
        /// </summary>
        public DSFRJFilterInfo RJFilterInfo { get; private set; }

        /// <summary>
        /// 連続データ群フィルタ情報を取得する
        /// </summary>
        public DSFFileBreakFilterInfo FileBreakFilterInfo { get; private set; }

        /// <summary>
        /// ソート情報を取得する
        /// </summary>
        public DSFSortInfo SortInfo { get; private set; }

        /// <summary>
        /// カスタムソートの有効性を取得する
        /// </summary>
        public bool EnableCustomSort { get; private set; }

        /// <summary>
        /// フィルタの適用が必要であるかを取得する
        /// </summary>
        public bool NeedParseFilter { get; private set; }

        /// <summary>
        /// ソートの適用が必要であるかを取得する
        /// </summary>
        public bool NeedParseSort { get; private set; }

        /// <summary>
        /// アプリケーションデータのパスを格納する変数
        /// </summary>
        private readonly string AppDataFolderPath = string.Empty;

        /// <summary>
        /// ソートデータのフォルダのパスを格納する変数
        /// </summary>
        private readonly string AppDataFolderPathSortedData = string.Empty;

        /// <summary>
        /// コレクションデータのパスを格納する変数
        /// </summary>
        private readonly string AppDataFolderPathCollectionData = string.Empty;

        /// <summary>
        /// ソートデータのマネージデータファイルのフルパスを格納する変数
        /// </summary>
        private readonly string ManageInfoFileName = string.Empty;

        /// <summary>
        /// ソートデータのマネージデータファイルの退避用のフルパスを格納する変数
        /// </summary>
        private readonly string ManageInfoTempName = string.Empty;

        /// <summary>
        /// Filter keys passed through SetFilterKeyInfo. SetFilterInfo sets NeedParseFilter whenever
        /// any of the three is nonzero. Their starting values are nonzero, so the constructor's own
        /// SetFilterInfo call leaves NeedParseFilter true until all three are set to zero and
        /// SetFilterInfo runs again.
        /// </summary>
        private int filterKey0 = 1;
        private int filterKey1 = 4;
        private int filterKey2 = 5;

        /// <summary>
        /// フィルタのためのデリゲートリスト
        /// </summary>
        private List<Predicate<DSFImage>> filters = new List<Predicate<DSFImage>>();

        /// <summary>
        /// ソートのためのデリゲートリスト
        /// </summary>
        private List<Comparison<DSFImage>> sorts = new List<Comparison<DSFImage>>();

        /// <summary>
        /// カスタムソートのためのデリゲート
        /// </summary>
        private Func<List<DSFImage>, List<DSFImage>> customSort;

        /// <summary>
        /// DSFSortFilterInfoクラスの新しいインスタンスを初期化します。
        /// </summary>
        public DSFSortFilterEx()
        {
            // SortInfo is assigned directly instead of through SetSortInfo, so the sorts list
            // stays empty and ApplySort returns a plain copy of its input until SetSortInfo is
            // called.
            this.SortInfo = new DSFSortInfo();

            // The fresh filter info goes through SetFilterInfo so its Need* flags are turned into
            // predicates. The RAW+JPEG and clip setters only store their objects.
            this.SetFilterInfo(new DSFFilterInfo());
            this.SetRJFilterInfo(new DSFRJFilterInfo());
            this.SetFileBreakFilterInfo(new DSFFileBreakFilterInfo());

            // Every path below is derived from one data folder root. The manage file, its temp
            // copy and the per-folder data files written by SaveSortedDataFileToPath all live in
            // the sorted-data folder.
            this.AppDataFolderPath = Path.Combine(DSFUtility.GetDPP4DataFolderPath(), DPPConst.ApplicationDataFolder);
            this.AppDataFolderPathSortedData = Path.Combine(this.AppDataFolderPath, DPPConst.SortDataFolder);
            this.AppDataFolderPathCollectionData = Path.Combine(this.AppDataFolderPath, DPPConst.CollectionDataFolder);
            // Full path of the manage file that lists one record per folder with its sort key and
            // order.
            this.ManageInfoFileName = Path.Combine(this.AppDataFolderPathSortedData, DPPConst.SortManageInfoFileName);
            // Temp copy of the manage file. SaveSortedDataFile reads old records from it while
            // recreating the manage file, and copies it back if the rewrite fails.
            this.ManageInfoTempName = Path.Combine(this.AppDataFolderPathSortedData, DPPConst.SortManageInfoTempFileName);
        }

        #region 外部向け表示処理
        /// <summary>
        /// ファイルリストを追加し、ペアを組める場合は必要に応じて格納する
        /// </summary>
        /// <param name="list">全体ファイルリスト</param>
        /// <param name="addedImages">追加するリスト</param>
        /// <param name="rToRJImages">ペアが組めた場合にRAWから結果を格納する先</param>
        /// <param name="jToRJImages">ペアが組めた場合にJpegから結果を格納する先</param>
        /// <param name="appendImages">ペアが組めなかった場合に全体ファイルリストに追加するリストを格納する先</param>
        public void AddFiles(ref List<DSFImage> list, List<DSFImage> addedImages, out List<DSFImage> rToRJImages, out List<Tuple<DSFImage, DSFImage>> jToRJImages, out List<DSFImage> appendImages)
        {
            // The three outputs are created fresh on every call, so callers get empty lists rather
            // than null when nothing was paired or appended.
            rToRJImages = new List<DSFImage>();
            jToRJImages = new List<Tuple<DSFImage, DSFImage>>();
            appendImages = new List<DSFImage>();

            // With pairing turned off, every added image is appended as it is and also reported in
            // appendImages. No pairing lookup happens.
            if (null != list && !this.RJFilterInfo.Enable)
            {
                list.AddRange(addedImages);
                appendImages.AddRange(addedImages);
                return;
            }

            for (int i = 0; i < addedImages.Count; ++i)
            {
                DSFImage image = addedImages[i];
                if (null != image)
                {
                    ulong rawThumbnailID = 0;
                    DSFImage listItem = null;
                    int find = -1;
                    // A JPEG whose GetThumbnailRawID returns 0 gives the thumbnail ID of its RAW,
                    // and the list is searched for an item with that ThumbnailID.
                    if (DSFFileType.Jpeg == image.FileType && 0 == image.GetThumbnailRawID(out rawThumbnailID))
                    {
                        find = list.FindIndex(img => { return (null != img && img.ThumbnailID == rawThumbnailID); });
                        // The JPEG becomes the found RAW's child only when that RAW has no child
                        // yet, so a RAW that is already paired keeps its first JPEG. The JPEG is
                        // hidden behind the RAW, so its Focused, Selected, Pin and Candidate flags
                        // are cleared, and the RAW is reported in rToRJImages so the caller can
                        // redraw it as a pair.
                        if (-1 != find && null != list[find] && null == list[find].Child)
                        {
                            listItem = list[find];
                            image.Focused = false;
                            image.Selected = false;
                            image.Pin = false;
                            image.Candidate = false;
                            listItem.SetChild(image);

                            rToRJImages.Add(listItem);
                        }
                        else
                        {
                            // No RAW found, or that RAW is already paired: the JPEG is shown on
                            // its own at the end of the list.
                            list.Add(image);
                            appendImages.Add(image);
                        }
                    }
                    else if (DSFFileType.Cr2 == image.FileType || DSFFileType.Cr3 == image.FileType)
                    {
                        // For CR2 and CR3 the lookup runs the other way, using the JPEG ID the RAW
                        // reports. If GetThumbnailJpegID does not return 0, the RAW is appended
                        // alone.
                        if (0 == image.GetThumbnailJpegID(out rawThumbnailID))
                        {
                            //thumbnailIDが同じ場合がないため、Jpegから取得したものを使用する
                            find = list.FindIndex(img => { return (null != img && img.ThumbnailID == rawThumbnailID); });
                            // On a match the RAW takes over the JPEG's slot in the list, keeping
                            // its position, and the JPEG becomes its child with its flags cleared.
                            // The pair is reported as (JPEG, RAW) so the caller can swap the
                            // displayed item in place.
                            if (-1 != find && null != list[find])
                            {
                                listItem = list[find];
                                listItem.Focused = false;
                                listItem.Selected = false;
                                listItem.Pin = false;
                                listItem.Candidate = false;
                                image.SetChild(listItem);
                                list[find] = image;

                                jToRJImages.Add(Tuple.Create(image.Child, image));
                            }
                            else
                            {
                                list.Add(image);
                                appendImages.Add(image);
                            }
                        }
                        else
                        {
                            list.Add(image);
                            appendImages.Add(image);
                        }
                    }
                    else
                    {
                        // Any other file type, such as a movie, is appended without pairing.
                        list.Add(image);
                        appendImages.Add(image);
                    }
                }
            }
        }

        /// <summary>
        /// ファイルリストを削除し、ペアの状態である場合は必要に応じて格納する
        /// </summary>
        /// <param name="list">全体ファイルリスト</param>
        /// <param name="removedImages">削除するリスト</param>
        /// <param name="rjToRImages">RAW+JPEGからRAWへの切り替え先</param>
        /// <param name="rjToJImages">RAW+JPEGからJpegへの切り替え先</param>
        /// <param name="jOrRRemovedImages">削除したRAWもしくはJpegのリスト</param>
        public void RemoveFile(ref List<DSFImage> list, List<DSFImage> removedImages, out List<DSFImage> rjToRImages, out List<Tuple<DSFImage, DSFImage>> rjToJImages, out List<DSFImage> jOrRRemovedImages)
        {
            // The walk below fixes up pairs index by index, and only after it finishes are the
            // removed images taken out of the list. Removing them inside the index loop would
            // shift later entries and make the loop skip some.
            rjToRImages = new List<DSFImage>();
            rjToJImages = new List<Tuple<DSFImage, DSFImage>>();
            jOrRRemovedImages = new List<DSFImage>();

            for (int i = 0; i < list.Count; ++i)
            {
                DSFImage image = list[i];
                if (null != image)
                {
                    // Contains compares each list entry against the whole removal list. An entry
                    // counts as removed when it, its child or both are in removedImages.
                    bool removeCurrentImage = removedImages.Contains(image);
                    bool removeChild = image.Child != null && removedImages.Contains(image.Child);

                    // 自身が削除対象かつ自身の子画像も削除対象である場合、自身の子画像への参照を解除する
                    if (removeCurrentImage && removeChild)
                    {
                        jOrRRemovedImages.Add(image);
                        jOrRRemovedImages.Add(image.Child);
                        image.SetChild(null);
                    }
                    // 片方が子画像の場合によって要素を置き換える
                    else if (removeCurrentImage)
                    {
                        // Only the parent is removed but it has a child: the child is promoted
                        // into the parent's slot at index i, so the position in the list is kept.
                        // The pair is reported as (removed parent, promoted child). Because
                        // list[i] now holds the child, the final Remove loop finds nothing to
                        // remove for the parent.
                        if (image.Child != null)
                        {
                            list[i] = image.Child;
                            image.SetChild(null);
                            rjToJImages.Add(Tuple.Create(image, list[i]));
                        }
                        else
                        {
                            // An unpaired removed image is reported as a plain removal.
                            jOrRRemovedImages.Add(image);
                        }
                    }
                    else if (removeChild)
                    {
                        // Only the child is removed: the parent stays in place as an unpaired item
                        // and is reported in rjToRImages.
                        image.SetChild(null);
                        rjToRImages.Add(image);
                    }
                }
            }

            // list.Remove takes out the first occurrence of each removed image. Images that were
            // never in the list, or whose slot was given to a promoted child, are ignored.
            foreach (DSFImage image in removedImages)
            {
                list.Remove(image);
            }
        }

        /// <summary>
        /// ファイルリストを削除する
        /// </summary>
        /// <param name="list">全体ファイルリスト</param>
        /// <param name="removedImages">削除するリスト</param>
        /// <returns>リストの切り替えが必要であればtrue</returns>
        public bool RemoveFile(ref List<DSFImage> list, List<DSFImage> removedImages)
        {
            // Collects the same three outputs as the full overload only so their sizes can be
            // checked. Their contents are discarded.
            List<DSFImage> rjToRImages = new List<DSFImage>();
            List<Tuple<DSFImage, DSFImage>> rjToJImages = new List<Tuple<DSFImage, DSFImage>>();
            List<DSFImage> jOrRRemovedImages = new List<DSFImage>();

            this.RemoveFile(ref list, removedImages, out rjToRImages, out rjToJImages, out jOrRRemovedImages);

            // Returns true when anything in the list changed shape: a pair was split, a parent was
            // replaced, or a plain item was removed. If none of removedImages was in the list, the
            // result is false.
            return ((rjToRImages.Count != 0) || (rjToJImages.Count != 0) || (jOrRRemovedImages.Count != 0));
        }
        #endregion //外部向け表示処理

        #region フィルタ処理
        /// <summary>
        /// フィルタ情報を設定する
        /// </summary>
        /// <param name="info">適用するフィルタ情報</param>
        public void SetFilterInfo(DSFFilterInfo info)
        {
            // The delegate list is always cleared first, so predicates from an earlier filter info
            // never stay active alongside the new one.
            this.FilterInfo = info;
            this.filters.Clear();
            this.NeedParseFilter = false;

            //フィルタ情報がnullの場合はフィルタを掛けない
            if (info == null)
            {
                // A null info leaves the filters list empty, and ApplyFilter then treats filtering
                // as off.
                return;
            }

            if (0 != this.filterKey0 || 0 != this.filterKey1 || 0 != this.filterKey2)
            {
                // NeedParseFilter follows only the three filter keys, not the flags of the info
                // being set.
                this.NeedParseFilter = true;
            }

            // Each enabled part adds one predicate, and ApplyFilter requires an item to pass every
            // predicate. For example, with the checkmark and rating parts enabled, an item must
            // match both.
            if (info.NeedCheckmarkFilter)
            {
                this.filters.Add(this.CreateCheckmarkFilter(info));
            }
            if (info.NeedRatingFilter)
            {
                this.filters.Add(this.CreateRatingFilter(info));
            }
            if (info.NeedFileTypeFilter)
            {
                this.filters.Add(this.CreateFileTypeFilter(info));
            }
        }

        /// <summary>
        /// フィルタ情報を適用する
        /// </summary>
        /// <param name="baseList">現在のリスト</param>
        /// <returns>フィルタされた追加後のリスト</returns>
        public List<DSFImage> ApplyFilter(List<DSFImage> baseList)
        {
            // A null input gives a new empty list rather than null.
            if (baseList == null)
            {
                return new List<DSFImage>();
            }

            //フィルタが適用できない場合は新規に抽出を適用した状態のリストを生成
            if (this.FilterInfo == null || !this.FilterInfo.Enable || this.filters.Count <= 0)
            {
                //フィルタ解除前に表示していたリストのフィルタの状態を表すプロパティを解除する
                baseList.ForEach(i => { i.Filtered = false; });
                // With filtering off, every item's Filtered flag is cleared so nothing stays
                // marked from a previous filter, and a copy is returned so the caller can change
                // it without touching baseList.
                return new List<DSFImage>(baseList);
            }

            // Null entries are dropped first. Each remaining item then runs the predicates in the
            // order SetFilterInfo added them, and the first failure stops the check: the item is
            // marked Filtered, its selection-related flags are cleared and it is left out. For
            // example, with [checkmark, rating], an item whose checkmark fails is never tested
            // against the rating.
            return baseList.FindAll(i => { return (i != null); })
                           .FindAll(i =>
                               {
                                   foreach (var filter in this.filters)
                                   {
                                       if (!filter(i))
                                       {
                                           i.Filtered = true;
                                           i.Focused = false;
                                           i.Selected = false;
                                           i.Pin = false;
                                           i.Candidate = false;
                                           return false;
                                       }
                                   }

                                   // An item that passes now but was filtered out last time comes
                                   // back with its selection-related flags cleared, so it does not
                                   // reappear focused or selected.
                                   if (i.Filtered)
                                   {
                                       i.Focused = false;
                                       i.Selected = false;
                                       i.Pin = false;
                                       i.Candidate = false;
                                   }

                                   // Filtered is cleared for every item that passed all
                                   // predicates.
                                   i.Filtered = false;
                                   return true;
                               });
        }

        /// <summary>
        /// RAW+JPEGフィルタ情報を設定する
        /// </summary>
        /// <param name="info">適用するフィルタ情報</param>
        public void SetRJFilterInfo(DSFRJFilterInfo info)
        {
            // Only stores the info. ApplyRJFilter reads its Enable flag each time it runs, so
            // there is nothing to rebuild here.
            this.RJFilterInfo = info;
        }

        /// <summary>
        /// フィルタ情報を適用する
        /// </summary>
        /// <param name="baseList">現在のリスト</param>
        /// <returns>フィルタされた追加後のリスト</returns>
        public List<DSFImage> ApplyRJFilter(List<DSFImage> baseList)
        {
            // A null info returns the same list instance, not a copy.
            if (this.RJFilterInfo == null)
            {
                return baseList;
            }

            // A disabled pairing filter splits any existing pairs, and an enabled one rebuilds
            // them from scratch.
            if (!this.RJFilterInfo.Enable)
            {
                return this.UngroupRJ(baseList);
            }
            return this.GroupRJ(baseList);
        }

        /// <summary>
        /// Rebuilds RAW+JPEG pairs for the whole list. Every child link is cleared first. Then each
        /// JPEG with a RAW ID is attached as the child of the RAW in baseList with that
        /// ThumbnailID, and the RAW is added in the JPEG's place. Duplicates by ThumbnailID are
        /// skipped, so a pair appears once, at whichever of its two items comes first. Example:
        /// [R1, J1, X] where J1 names R1 gives [R1 (child J1), X]. [J1, R1] gives [R1 (child J1)],
        /// with R1 placed at J1's position.
        /// </summary>
        private List<DSFImage> GroupRJ(List<DSFImage> baseList)
        {                                   
            // The result is only presized from baseList's capacity. Its count depends on how many
            // pairs form.
            List<DSFImage> result = new List<DSFImage>(baseList.Capacity);

            ulong rawThumbnailID = 0;
            for (int i = 0; i < baseList.Count; ++i)
            {
                // Clearing every link first means no pair from an earlier grouping survives unless
                // the IDs still match.
                baseList[i].SetChild(null);
            }

            foreach (var info in baseList.Select((image, index) => new { image = image, index = index }))
            {
                if (null != info.image)
                {
                    rawThumbnailID = 0;
                    DSFImage addImage = info.image;
                    if (DSFFileType.Jpeg == addImage.FileType && 0 == addImage.GetThumbnailRawID(out rawThumbnailID))
                    {
                        DSFImage child = info.image;
                        DSFImage listItem = baseList.Find(img =>
                            {
                                return (null != img && img.ThumbnailID == rawThumbnailID);
                            });
                        // When no item in baseList carries the JPEG's RAW ID, the JPEG stays a
                        // standalone entry.
                        if (null != listItem)
                        {
                            child.Focused = false;
                            child.Selected = false;
                            child.Pin = false;
                            child.Candidate = false;
                            addImage = listItem;
                            addImage.SetChild(child);
                        }
                    }
                    else if (DSFFileType.Cr2 == addImage.FileType && DSFFileType.Cr3 == addImage.FileType && 34 == addImage.GetThumbnailJpegID(out rawThumbnailID))
                    {
                        addImage.SetChild(null);
                    }

                    // The ThumbnailID check keeps each image at most once. A RAW reached through
                    // its JPEG and again as its own entry is added only the first time.
                    if (null != addImage && false == result.Exists(listItem => { return (0 == listItem.ThumbnailID.CompareTo(addImage.ThumbnailID)); }))
                    {
                        result.Add(addImage);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reverses pairing: each paired item is emitted as the parent followed directly by its
        /// child, and both links are cut. Example: [R1 (child J1), X] gives [R1, J1, X]. The
        /// capacity is doubled because each entry can yield two items.
        /// </summary>
        private List<DSFImage> UngroupRJ(List<DSFImage> baseList)
        {
            List<DSFImage> result = new List<DSFImage>(baseList.Capacity * 2);

            foreach (var info in baseList.Select((image, index) => new { image = image, index = index }))
            {
                if (null != info.image)
                {
                    DSFImage addImage = info.image;
                    DSFImage child = addImage.Child;
                    if (null == child)
                    {
                        if (false == result.Exists(listItem => { return (0 == listItem.ThumbnailID.CompareTo(addImage.ThumbnailID)); }))
                        {
                            result.Add(info.image);
                        }
                    }
                    else
                    {
                        // Links are cleared on both sides so neither image keeps a reference to
                        // the other. The child becomes a visible item with its selection-related
                        // flags cleared.
                        addImage.SetChild(null);
                        child.SetChild(null);
                        child.Focused = false;
                        child.Selected = false;
                        child.Pin = false;
                        child.Candidate = false;
                        // Parent and child are each skipped if an item with the same ThumbnailID
                        // is already in the result.
                        if (false == result.Exists(listItem => { return (0 == listItem.ThumbnailID.CompareTo(addImage.ThumbnailID)); }))
                        {
                            result.Add(addImage);
                        }
                        if (false == result.Exists(listItem => { return (0 == listItem.ThumbnailID.CompareTo(child.ThumbnailID)); }))
                        {
                            result.Add(child);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// フィルタ情報を設定する
        /// </summary>
        /// <param name="info">適用するフィルタ情報</param>
        public void SetFileBreakFilterInfo(DSFFileBreakFilterInfo info)
        {
            // Only stores the info. The Apply methods read Enable at call time.
            this.FileBreakFilterInfo = info;
        }

        /// <summary>
        /// フィルタ情報を適用する
        /// </summary>
        /// <param name="baseList">現在のリスト</param>
        /// <returns>フィルタされた追加後のリスト</returns>
        public List<DSFImage> ApplyFileBreakFilter(List<DSFImage> baseList)
        {
            // A null info returns the same list instance, not a copy.
            if (this.FileBreakFilterInfo == null)
            {
                return baseList;
            }

            // FilePathが空のものを削除する
            baseList = baseList.Except(baseList.Where(t => t.ToString() == "")).ToList();

            // The Except call above also returns distinct elements only, so besides dropping
            // entries whose ToString is empty it collapses repeated entries before grouping or
            // ungrouping.
            if (!this.FileBreakFilterInfo.Enable)
            {
                return this.UngroupFileBreak(baseList);
            }
            return this.GroupFileBreak(baseList);
        }

        /// <summary>
        /// フィルタ情報を適用する
        /// </summary>
        /// <param name="baseList">現在のリスト</param>
        /// <returns>フィルタされた追加後のリスト</returns>
        public List<DSFImage> ApplyFileBreakFilterUpdate(List<DSFImage> baseList)
        {
            // A null info returns the same list instance.
            if (this.FileBreakFilterInfo == null)
            {
                return baseList;
            }

            // FilePathが空のものを削除する
            baseList = baseList.Except(baseList.Where(t => t.ToString() == "")).ToList();

            // Unlike ApplyFileBreakFilter, the Enable flag is not consulted: existing chains are
            // always checked against the disk.
            return this.UpdateFileBreak(baseList);
        }

        /// <summary>
        /// フィルタ情報を適用する（追加時）
        /// </summary>
        /// <param name="imageList">すべてのリスト</param>
        /// <param name="sortImageList">すべてのリスト</param>
        /// <param name="addImageList">現在のリスト</param>
        /// <param name="addImageListEx">フィルタされた追加後のリスト</param>
        /// <returns>すべてのリスト</returns>
        public List<DSFImage> ApplyFileBreakFilterAdd(List<DSFImage> imageList, List<DSFImage> sortImageList, List<DSFImage> addImageList, out List<DSFImage> addImageListEx)
        {
            // With no clip-group info, the added images are passed back unchanged and the return
            // value is a new empty list, not sortImageList.
            if (this.FileBreakFilterInfo == null)
            {
                addImageListEx = addImageList;
                var result = new List<DSFImage>();
                return result;
            }

            // Links added movies onto existing chains in imageList and reports which added images
            // still need to be shown.
            return this.AddFileBreak(imageList, sortImageList, addImageList, out addImageListEx);
        }

        /// <summary>
        /// フィルタ情報を適用する（削除時）
        /// </summary>
        /// <param name="baseList">現在のリスト</param>
        /// <param name="thumbnailID">削除対象のサムネイルID</param>
        /// <returns>フィルタされた追加後のリスト</returns>
        public List<DSFImage> ApplyFileBreakFilterDelete(List<DSFImage> baseList, ulong thumbnailID)
        {
            // A null info returns the same list instance unchanged.
            if (this.FileBreakFilterInfo == null)
            {
                return baseList;
            }

            return this.DeleteFileBreak(baseList, thumbnailID);
        }

        /// <summary>
        /// 連続する静止画動画群の後の動画のフィルタを解除する
        /// </summary>
        /// <param name="baseList">全体ファイルリスト</param>
        public void InitSettingNextMovie(List<DSFImage> baseList)
        {
            // Only movie items have their NextMovie link cleared. Other items keep theirs.
            foreach (var info in baseList)
            {
                if (info.IsMovieFile)
                {
                    info.SetNextMovie(null);
                }
            }
        }

        /// <summary>
        /// グルーピングされた静止画動画群
        /// </summary>
        /// <param name="baseList">対象リスト</param>
        /// <returns>結果リスト</returns>
        private List<DSFImage> GroupFileBreak(List<DSFImage> baseList)
        {
            // Runs two passes. The first loads clip-group info into every image. The second links
            // each movie to a predecessor in baseList and leaves linked movies out of the result.
            // Chains form because a movie that is already linked can itself be found as the
            // predecessor of a later movie. Example: still image P with next UID U, followed by
            // movie M whose UID is U and whose previous UID is P's UID, both at version 1:
            // P.NextMovie becomes M and the result is [P].
            List<DSFImage> result = new List<DSFImage>(baseList.Capacity);

            foreach (var info in baseList.Select((image, index) => new { image = image, index = index }))
            {
                DPPMWare.DppFileBreakInfo fileBreakInfo = new DPPMWare.DppFileBreakInfo();

                // 継続ファイル群情報を取得する
                uint ret = baseList[info.index].GetFileBreakInfo(out fileBreakInfo);

                // Info is stored only when GetFileBreakInfo returns 0. Otherwise the image keeps
                // whatever FileBreakInfo it had before.
                DSFImage addImage = info.image;
                if (ret == 0)
                {
                    addImage.SetFileBreakInfo(fileBreakInfo);
                }
            }

            // Second pass: the info loaded above is now available on every image, so any image can
            // be tested as a predecessor.
            foreach (var info in baseList.Select((image, index) => new { image = image, index = index }))
            {
                bool addFlg = false;

                if (null != info.image)
                {
                    DSFImage nextImage = info.image;

                    // 移動の場合は比較処理を行う
                    if (nextImage.FileType == DSFFileType.Mov || nextImage.FileType == DSFFileType.Mp4)
                    {
                        // Reset for each movie, so one movie's predecessor never carries over to
                        // the next.
                        DSFImage setbaseImage = null;

                        // The scan covers the whole baseList in order. A predecessor qualifies
                        // when its next UID equals the movie's UID, and either its own UID equals
                        // the movie's previous UID or the movie's previous UID reads as Int64 -1
                        // in its first 8 bytes. Both versions must also equal 1.
                        for (int baseListCnt = 0; baseListCnt < baseList.Count; baseListCnt++)
                        {
                            // 次フォルダUIDの比較
                            if (true == this.IsDiffFileBreakData(baseList[baseListCnt].FileBreakInfo.fileBreakNextUID, nextImage.FileBreakInfo.fileBreakUID))
                            {
                                // フォルダUIDの比較
                                if (true == this.IsDiffFileBreakData(baseList[baseListCnt].FileBreakInfo.fileBreakUID, nextImage.FileBreakInfo.fileBreakPreviousUID) ||
                                    ((-1) == System.BitConverter.ToInt64(nextImage.FileBreakInfo.fileBreakPreviousUID, 0)))
                                {
                                    // バージョンの比較
                                    if (baseList[baseListCnt].FileBreakInfo.fileBreakVersion == nextImage.FileBreakInfo.fileBreakVersion &&
                                        baseList[baseListCnt].FileBreakInfo.fileBreakVersion == 1)
                                    {
                                        // その他12バイトが0かどうか比較
                                        if (this.IsZeroFileBreakData(nextImage.FileBreakInfo.fileBreakUID))
                                        {
                                            // When IsZeroFileBreakData reports the movie's UID as
                                            // all zero bytes, the whole scan ends with no
                                            // predecessor and the movie stays a standalone entry.
                                            break;
                                        }

                                        //次の動画が無かった場合は紐付ける
                                        if (baseList[baseListCnt].GetNextMovie() == null)
                                        {
                                            // The first qualifying image without a NextMovie wins.
                                            // One that already has a follower is skipped and the
                                            // scan goes on.
                                            setbaseImage = baseList[baseListCnt];
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // add処理
                        if (setbaseImage != null)
                        {
                            // 移動を先に追加する
                            nextImage.Focused = false;
                            nextImage.Selected = false;
                            nextImage.Pin = false;
                            nextImage.Candidate = false;

                            // Checked again just before linking. Once linked, addFlg keeps the
                            // movie out of the result because it is now reached through its
                            // predecessor's chain.
                            if (setbaseImage.GetNextMovie() == null)
                            {
                                setbaseImage.SetNextMovie(nextImage);
                                addFlg = true;
                            }
                        }
                    }

                    // Every image not linked in this pass (non-movies, and movies with no
                    // predecessor) is added once per ThumbnailID, in baseList order.
                    if (addFlg == false)
                    {
                        if (!result.Exists(listItem => { return (0 == listItem.ThumbnailID.CompareTo(nextImage.ThumbnailID)); }))
                        {
                            result.Add(nextImage);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// InnerHashKeyからブール値を返す（比較のみの場合）
        /// </summary>
        /// <param name="ary1">比較配列1</param>
        /// <param name="ary2">比較配列2</param>
        /// <returns>true：同じ、false:違う</returns>
        private bool IsDiffFileBreakData(byte[] ary1, byte[] ary2)
        {
            // Returns true only when both arrays are non-null, have the same length and match byte
            // for byte. Example: {1,2} against {1,2} gives true, and {1,2} against {1,3} gives
            // false at index 1. Two empty arrays give true.
            var result = true;
            if (ary1 == null || ary2 == null || ary1.Length != ary2.Length)
            {
                result = false;
            }
            else
            {
                for (int i = 0; i < ary1.Length; i++)
                {
                    if (!ary1[i].Equals(ary2[i]))
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// アンソーティングされた静止画動画群
        /// </summary>
        /// <param name="baseList">対象リスト</param>
        /// <returns>結果リスト</returns>
        private List<DSFImage> UngroupFileBreak(List<DSFImage> baseList)
        {
            // Each entry is added, then its NextMovie chain is followed with every link cut as it
            // goes, so followers appear right after their head. Example: P→M1→M2 gives [P, M1,
            // M2]. Cutting the links means a later entry for M1 has no chain left to walk. Items
            // already present by ThumbnailID are skipped.
            List<DSFImage> result = new List<DSFImage>(baseList.Capacity * 2);

            foreach (var info in baseList.Select((image, index) => new { image = image, index = index }))
            {
                if (null != info.image)
                {
                    DSFImage baseImage = info.image;
                    if (!result.Exists(listItem => { return (0 == listItem.ThumbnailID.CompareTo(baseImage.ThumbnailID)); }))
                    {
                        result.Add(baseImage);
                    }

                    // The loop ends at the end of the chain. nextImage is read before the link is
                    // cut, so the walk can still advance.
                    while (baseImage != null)
                    {
                        DSFImage nextImage = baseImage.NextMovie;

                        if (nextImage != null)
                        {
                            // Followers come back as visible items, so their selection-related
                            // flags are cleared.
                            baseImage.SetNextMovie(null);
                            nextImage.Focused = false;
                            nextImage.Selected = false;
                            nextImage.Pin = false;
                            nextImage.Candidate = false;

                            if (!result.Exists(listItem => { return (0 == listItem.ThumbnailID.CompareTo(nextImage.ThumbnailID)); }))
                            {
                                result.Add(nextImage);
                            }
                        }

                        baseImage = nextImage;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// グルーピングされた静止画動画群の更新処理
        /// </summary>
        /// <param name="baseList">対象リスト</param>
        /// <returns>結果リスト</returns>
        private List<DSFImage> UpdateFileBreak(List<DSFImage> baseList)
        {
            // Walks every chain without dismantling it, and cuts a link only where the follower's
            // file is gone from disk.
            List<DSFImage> result = new List<DSFImage>(baseList.Capacity * 2);

            foreach (var info in baseList.Select((image, index) => new { image = image, index = index }))
            {
                if (null != info.image)
                {
                    DSFImage baseImage = info.image;
                    if (!result.Exists(listItem => { return (0 == listItem.ThumbnailID.CompareTo(baseImage.ThumbnailID)); }))
                    {
                        result.Add(baseImage);
                    }

                    while (baseImage != null)
                    {
                        DSFImage nextImage = baseImage.NextMovie;

                        if (nextImage != null)
                        {
                            // File.Exists is checked against FullName for every linked follower on
                            // each call. A missing follower is unlinked from the item before it.
                            if (!File.Exists(nextImage.FullName))
                            {
                                baseImage.SetNextMovie(null);

                                // 自分が消えていた場合は子供を挿げ替える
                                DSFImage childImage = nextImage.NextMovie;
                                if (childImage != null)
                                {
                                    if (File.Exists(childImage.FullName))
                                    {
                                        if (!result.Exists(listItem => { return (0 == listItem.ThumbnailID.CompareTo(nextImage.ThumbnailID)); }))
                                        {
                                            result.Add(childImage);
                                        }
                                    }
                                }
                            }
                        }

                        // After a cut the walk still moves on to the missing item and continues
                        // down its own chain.
                        baseImage = nextImage;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// グルーピングされた静止画動画群の追加時処理
        /// </summary>
        /// <param name="baseList">現在のリスト</param>
        /// <param name="sortImageList">すべてのリスト</param>
        /// <param name="addImageList">追加するリスト</param>
        /// <param name="addImageListEx">結果リスト</param>
        /// <returns>すべてのリスト</returns>
        private List<DSFImage> AddFileBreak(List<DSFImage> baseList, List<DSFImage> sortImageList, List<DSFImage> addImageList, out List<DSFImage> addImageListEx)
        {
            // Clip-group info is loaded only into the added images. The existing images in
            // baseList are expected to have theirs already from an earlier grouping.
            foreach (var info in addImageList.Select((image, index) => new { image = image, index = index }))
            {
                DPPMWare.DppFileBreakInfo fileBreakInfo = new DPPMWare.DppFileBreakInfo();

                // 継続ファイル群情報を取得する
                uint ret = addImageList[info.index].GetFileBreakInfo(out fileBreakInfo);

                DSFImage addImage = info.image;
                if (ret == 0)
                {
                    addImage.SetFileBreakInfo(fileBreakInfo);
                }
            }

            // At first this collects the added movies that get linked. Below, it is replaced by
            // the added images that were not linked.
            addImageListEx = new List<DSFImage>();

            DSFImage setbaseImage = null;

            foreach (DSFImage addImage in addImageList)
            {
                DSFImage nextImage = addImage;

                // 移動の場合は比較処理を行う
                if (nextImage.FileType == DSFFileType.Mov || nextImage.FileType == DSFFileType.Mp4)
                {
                    // Only images in baseList are considered as predecessors, never other images
                    // from the same add batch. The rules match GroupFileBreak: matching UIDs,
                    // version 1 on both sides, and a predecessor without a NextMovie.
                    for (int i = 0; i < baseList.Count; i++)
                    {
                        // 次フォルダUIDの比較
                        if (true == this.IsDiffFileBreakData(baseList[i].FileBreakInfo.fileBreakNextUID, nextImage.FileBreakInfo.fileBreakUID))
                        {
                            // フォルダUIDの比較
                            if (true == this.IsDiffFileBreakData(baseList[i].FileBreakInfo.fileBreakUID, nextImage.FileBreakInfo.fileBreakPreviousUID) ||
                                ((-1) == System.BitConverter.ToInt64(nextImage.FileBreakInfo.fileBreakPreviousUID, 0)))
                            {
                                // バージョンの比較
                                if (baseList[i].FileBreakInfo.fileBreakVersion == nextImage.FileBreakInfo.fileBreakVersion &&
                                    baseList[i].FileBreakInfo.fileBreakVersion == 1)
                                {
                                    // その他12バイトが0かどうか比較
                                    if (this.IsZeroFileBreakData(nextImage.FileBreakInfo.fileBreakUID))
                                    {
                                        break;
                                    }

                                    //次の動画が無かった場合は紐付ける
                                    if (baseList[i].GetNextMovie() == null)
                                    {
                                        setbaseImage = baseList[i];
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // add処理
                    if (setbaseImage != null)
                    {
                        // 移動を先に追加する
                        nextImage.Focused = false;
                        nextImage.Selected = false;
                        nextImage.Pin = false;
                        nextImage.Candidate = false;

                        // The movie joins the predecessor's chain and is recorded so it can be
                        // excluded from the images returned for display.
                        if (setbaseImage.GetNextMovie() == null)
                        {
                            // 次の動画が無かった場合は紐付ける
                            setbaseImage.SetNextMovie(nextImage);

                            // addImageListから対象の情報を取り出し、新しいリストを作る
                            addImageListEx.Add(addImage);
                        }
                    }
                }
            }

            // 新しいリストで削除する

            // 新しく作ったリストからリストを作る
            List<DSFImage> keepImageList = new List<DSFImage>();

            // Keeps each added image whose ThumbnailID matches none of the linked ones. Example:
            // add [S, M] where M gets linked: addImageListEx ends up [S].
            foreach (DSFImage info in addImageList)
            {
                bool keepFlg = true;
                foreach (DSFImage info2 in addImageListEx)
                {
                    if (info.ThumbnailID == info2.ThumbnailID)
                    {
                        keepFlg = false; // 対象は今回追加する連続ファイルグループで使用するID
                    }
                }

                if (keepFlg)
                {
                    keepImageList.Add(info); // これはDSFImageをそのまま登録
                }
            }

            // このリストで置き換える
            addImageListEx = keepImageList;

            // sortImageList is returned as the same instance. Only the links on the images and
            // addImageListEx have changed.
            return sortImageList;
        }

        /// <summary>
        /// デリート時、次の動画を持っていたらリストに残すことでで情報を飛ばさないようにする
        /// </summary>
        /// <param name="baseList">元リスト(サムネイルIDがnullでないこと</param>
        /// <param name="thumbnailID">削除判定のためのサムネイルID</param>
        /// <returns>すべてのリスト</returns>
        private List<DSFImage> DeleteFileBreak(List<DSFImage> baseList, ulong thumbnailID)
        {
            // Starts from a copy of baseList in its original order. The clip after a deleted one
            // is appended to this copy so it shows up again once its chain is cut.
            List<DSFImage> addImageListEx = new List<DSFImage>();

            int i = 0;
            // The index i runs alongside the foreach, so each entry is copied in order.
            foreach (DSFImage addImage in baseList)
            {
                // 保持用リストに登録
                addImageListEx.Add(baseList[i]);
                i++;
            }

            foreach (DSFImage info in baseList)
            {
                // Walks every chain to find the clip being deleted. The cut happens at the clip
                // just before it, through prevImage.SetNextMovie.
                for (DSFImage prevImage = info, nextImage = info.NextMovie; nextImage != null; prevImage = nextImage, nextImage = nextImage.NextMovie)
                {
                    // Only followers inside chains are compared. An entry of baseList that carries
                    // the ID is not matched here.
                    if (nextImage.ThumbnailID == thumbnailID)
                    {
                        // 子供を保持用リストに登録したうえでリストから自分を削除する
                        prevImage.SetNextMovie(null);

                        // The link into the deleted clip is cut, and the clip after it, if any, is
                        // appended to the result. Example: P→M1→M2 with M1 deleted gives
                        // P.NextMovie = null and M2 added at the end. M1's own link to M2 is left
                        // in place.
                        nextImage = nextImage.NextMovie;
                        if (nextImage == null)
                        {
                            break;
                        }

                        addImageListEx.Add(nextImage);
                        break;
                    }
                }
            }
            return addImageListEx;
        }

        /// <summary>
        /// InnerHashKeyからブール値を返す（比較のみの場合）
        /// </summary>
        /// <param name="ary">比較配列</param>
        /// <returns>true：全部0、false：他で判断</returns>
        private bool IsZeroFileBreakData(byte[] ary)
        {
            // Returns true when the array is non-null and every byte is zero. An empty array gives
            // true, and null gives false.
            var result = true;
            if (ary == null)
            {
                result = false;
            }
            else
            {
                for (int i = 0; i < ary.Length; i++)
                {
                    if (ary[i] != 0)
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }
        #endregion //フィルタ処理

        #region ソート処理
        /// <summary>
        /// ソートが必要かの情報設定（finfo）
        /// </summary>
        /// <param name="needFilter">ソートが必要であるか</param>
        public void SetNeedSort(bool needFilter)
        {
            // Sets the flag directly. The next SetSortInfo call resets it.
            this.NeedParseSort = needFilter;
        }

        /// <summary>
        /// ソート情報を設定する
        /// </summary>
        /// <param name="info">適用するフィルタ情報</param>
        public void SetSortInfo(DSFSortInfo info)
        {
            // info is read without a null check, so a null argument throws. The delegate list and
            // both flags are reset before the new chain is built.
            this.SortInfo = info;
            this.sorts.Clear();
            this.NeedParseSort = false;
            this.EnableCustomSort = false;

            // Each key builds a comparer chain that ApplySort runs in order, where the first
            // nonzero result decides. File name comes last as a tie-breaker. Keys 2 to 10 and 12
            // to 15 put the supported-file comparer first and set NeedParseSort. Any key not
            // listed falls to the default case.
            switch (info.SortKeyIndex)
            {
                // ファイル名
                case 0:
                    {
                        // Key 0 compares names only.
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        break;
                    }

                // ファイルタイプ
                case 1: // DPPConst.SortKeyIndex.FileType
                    {
                        // Key 1 compares file type, then name. NeedParseSort stays false.
                        this.sorts.Add(this.CreateFileTypeSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        break;
                    }

                // 撮影日時
                case 2: // DPPConst.SortKeyIndex.PhotoDate:
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        // Key 2 compares photo date, with name as the tie-breaker.
                        this.sorts.Add(this.CreatePhotoDateSort(SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // チェックマーク
                case 3: // DPPConst.SortKeyIndex.Checkmark:
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        this.sorts.Add(this.CreateCheckmarkSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // レート
                case 4: // DPPConst.SortKeyIndex.Rating:
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        this.sorts.Add(this.CreateRatingSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // カメラ名
                case 5: // DPPConst.SortKeyIndex.ModelName:
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        this.sorts.Add(this.CreateModelNameSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // レンズ名
                case 6: //  DPPConst.SortKeyIndex.LensName:
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        this.sorts.Add(this.CreateLensNameSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // ISO感度
                case 7: // DPPConst.SortKeyIndex.ISOSpeedRatings
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        this.sorts.Add(this.CreateISOSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // シャッタースピード
                case 8: // DPPConst.SortKeyIndex.ShutterSpeedValue:
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        this.sorts.Add(this.CreateShutterSpeedSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // F値
                case 9: // DPPConst.SortKeyIndex.ApertureValue:
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        this.sorts.Add(this.CreateApertureValueSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // 焦点距離
                case 10: // DPPConst.SortKeyIndex.FocalLength:
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        this.sorts.Add(this.CreateFocalLengthSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // 画像サイズ
                case 12: // DPPConst.SortKeyIndex.ImageSize:
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        this.sorts.Add(this.CreateImageSizeSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // RAW画像種別
                case 13: // DPPConst.SortKeyIndex.RAWType:
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        this.sorts.Add(this.CreateRAWTypeSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // レシピ変更判定
                case 14: // DPPConst.SortKeyIndex.RecipeModified:
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        this.sorts.Add(this.CreateRecipeModifiedSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // フォーカス評価スコア
                case 15: // DPPConst.SortKeyIndex.PSFScore:
                    {
                        this.sorts.Add(this.CreateIsSupportedFileSort(this.SortInfo));
                        this.sorts.Add(this.CreatePSFScoreSort(this.SortInfo));
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        this.NeedParseSort = true;
                        break;
                    }

                // カスタム
                case 11: //DPPConst.SortKeyIndex.Custom:
                    {
                        // With the custom key, the dummy comparer always returns 0, so the final
                        // order comes from customSort followed by the index tie-break in
                        // ApplySort. When another key is set later, EnableCustomSort is false and
                        // customSort is no longer used.
                        this.sorts.Add(this.CreateCustomDummySort(this.SortInfo));
                        this.EnableCustomSort = true;
                        List<string> fileOrder = this.SortInfo.FileOrder;
                        this.customSort = (List<DSFImage> list) =>
                            {
                                // Works on a copy of the input. For each name in fileOrder, the
                                // first item at or after insertIndex with that FullName is moved
                                // to insertIndex. Example: list [A,B,C] with fileOrder [C, X, A]:
                                // C moves to 0 giving [C,A,B]; X is not found; A is already at 1.
                                // Items not named keep their relative order after the named ones.
                                // Searching from insertIndex means an item already placed is never
                                // matched again.
                                List<DSFImage> baseList = new List<DSFImage>(list);
                                int insertIndex = 0;
                                fileOrder.ForEach(fileName =>
                                    {
                                        int removeIndex = baseList.FindIndex(insertIndex, i => { return (i.FullName == fileName); });
                                        if (-1 != removeIndex)
                                        {
                                            DSFImage tmp = baseList[removeIndex];
                                            baseList.RemoveAt(removeIndex);
                                            baseList.Insert(insertIndex, tmp);
                                            ++insertIndex;
                                        }
                                    });
                                return baseList;
                            };
                        break;
                    }

                default:
                    {
                        // Unknown keys sort by file name only.
                        this.sorts.Add(this.CreateFileNameSort(this.SortInfo));
                        break;
                    }
            }
        }

        /// <summary>
        /// ソートを実行して、リストを取得
        /// </summary>
        /// <param name="baseList">対象リスト</param>
        /// <returns>結果リスト</returns>
        public List<DSFImage> ApplySort(List<DSFImage> baseList)
        {
            // Each item is wrapped with its position, numbered 0, 1, 2... by the i++ in the
            // ConvertAll lambdas. Comparing those positions last makes the result fully determined
            // even though List.Sort is not a stable sort.
            int i = 0;
            List<Indexed<DSFImage>> indexImageList;
            // In the custom path the indexes come from customSort's output. With only the dummy
            // comparer active, the custom order is kept, or reversed when SortOrderAscend is
            // false.
            if (null != this.customSort && this.EnableCustomSort)
            {
                indexImageList = this.customSort(baseList).ConvertAll<Indexed<DSFImage>>(image => { return new Indexed<DSFImage>(image, i++); });
            }
            else
            {
                if (null == baseList)
                {
                    return new List<DSFImage>();
                }

                // With no sort info or no comparers, the input order is returned unchanged as a
                // copy.
                if (null == this.SortInfo || null == this.sorts || 0 == this.sorts.Count)
                {
                    return new List<DSFImage>(baseList);
                }

                indexImageList = baseList.ConvertAll<Indexed<DSFImage>>(image => { return new Indexed<DSFImage>(image, i++); });
            }

            // Items equal on every key keep their input order when ascending and reverse it when
            // descending.
            Comparison<Indexed<DSFImage>> indexSort = this.SortInfo.SortOrderAscend
                ? new Comparison<Indexed<DSFImage>>((a, b) => { return (a.Index.CompareTo(b.Index)); })
                : new Comparison<Indexed<DSFImage>>((a, b) => { return (b.Index.CompareTo(a.Index)); });

            // Comparers run in the order SetSortInfo added them. The first nonzero result is
            // returned, and only a full tie reaches the index comparison.
            indexImageList.Sort((a, b) =>
                {
                    int sortResult = 0;
                    foreach (var sort in this.sorts)
                    {
                        sortResult = sort(a.Data, b.Data);
                        if (0 != sortResult)
                        {
                            return sortResult;
                        }
                    }
                    return indexSort(a, b);
                });

            return indexImageList.ConvertAll<DSFImage>(indexedImage => { return indexedImage.Data; });
        }
        #endregion //ソート処理

        #region ソート、フィルタ情報保持ファイル処理
        /// <summary>
        /// ソートデータファイルを読み込みし、指定ソートデータファイル読み込み呼び出し
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="list">出力結果</param>
        internal void LoadSortedDataFile(string path, ref List<string> list, ref int key, ref bool order)
        {
            // When only the old-format manage file exists, it is converted first, so the read
            // below sees the current format.
            if (!DPPUtility.FileExists(this.ManageInfoFileName) && DPPUtility.FileExists(Path.Combine(this.AppDataFolderPathSortedData, Selnevel.Dpp.Common.Utility.DPPConst.OldSortManageInfoFileName)))
            {
                this.TransSortedDataFile();
            }

            // The Action returned here is run in the finally block whatever happens to the read.
            Action deleteReadOnlyAndHidden = DSFUtility.UnflagReadOnlyAndHiddenFileAttributes(this.ManageInfoFileName);
            try
            {
                // FileMode.Open throws when the manage file is missing. The catch below then
                // returns with key, order and list untouched.
                using (var stream = new FileStream(this.ManageInfoFileName, FileMode.Open))
                {
                    using (var binReader = new BinaryReader(stream))
                    {
                        // Each record is read in this order: infoSize, a 16-byte hash, dataSize, a
                        // UTF-16 folder path of dataSize bytes, a 16-byte UUID, a 15-byte ASCII
                        // time stamp, and then sortKey and sortOrder if the record is long enough.
                        SortManageInfo manageInfo = new SortManageInfo();
                        manageInfo.version = binReader.ReadInt32();
                        manageInfo.hashData = new byte[4];
                        while (!binReader.IsFileEOF())
                        {

                            manageInfo.infoSize = binReader.ReadInt32();
                            manageInfo.hashData = binReader.ReadBytes(HashDataSize);
                            manageInfo.dataSize = binReader.ReadInt32();
                            manageInfo.folderPath = Encoding.Unicode.GetString(binReader.ReadBytes(manageInfo.dataSize));
                            manageInfo.uuid = new System.Guid(binReader.ReadBytes(UuidSize));
                            manageInfo.dateTime = Encoding.ASCII.GetString(binReader.ReadBytes(DateTimeSize));
                            // infoSize decides how much of the record follows. Example: dataSize
                            // 40 gives cmpSize 0x3F + 40 = 103. An infoSize of 103 reads key and
                            // order; 95 sets both to 0; 110 reads them and then skips the
                            // remaining 7 bytes.
                            int cmpSize = 0x3F + (manageInfo.dataSize);
                            if (manageInfo.infoSize >= cmpSize)
                            {
                                manageInfo.sortKey = binReader.ReadInt32();
                                manageInfo.sortOrder = binReader.ReadInt32();
                            }
                            else
                            {
                                manageInfo.sortKey = 0;
                                manageInfo.sortOrder = 0;
                            }

                            if (manageInfo.infoSize > cmpSize)
                            {
                                binReader.ReadBytes(manageInfo.infoSize - cmpSize);
                            }

                            // Stored paths are upper-cased and end with a separator, so path is
                            // normalised the same way before the ordinal compare. Example: a path
                            // of C:\Photos is compared as C:\PHOTOS\. path must not already end
                            // with a separator.
                            if (manageInfo.folderPath == (path + Path.DirectorySeparatorChar.ToString()).ToUpper())
                            {
                                key = manageInfo.sortKey;
                                // A stored sortOrder of 0 means ascending (true); any other value
                                // means descending.
                                order = (0 == manageInfo.sortOrder) ? true : false;

                                // For the custom key, the saved names are appended to list and the
                                // order is forced to ascending. Only the first matching record is
                                // used.
                                if ((int)DSFSortKey.Custom == key)
                                {
                                    this.LoadSortedDataFileToPath(manageInfo, ref list);
                                    order = true;
                                }
                                break;
                            }
                        }
                    }
                }
                return;
            }
            catch
            {
                // Read errors are swallowed, leaving the outputs as they were when the error
                // happened.
                return;
            }
            finally
            {
                if (null != deleteReadOnlyAndHidden)
                {
                    deleteReadOnlyAndHidden();
                    deleteReadOnlyAndHidden = null;
                }
            }
        }

        /// <summary>
        /// ソートデータファイルを保存し、指定ソートデータファイル書き込み呼び出し
        /// </summary>
        /// <param name="folderPath">パス</param>
        /// <param name="fullNameList">ファイルリスト情報</param>
        internal void SaveSortedDataFile(string folderPath, List<string> fullNameList, int key, bool order)
        {
            // A null name list writes nothing, not even the sort key.
            if (null == fullNameList)
            {
                return;
            }
            // Both Actions are run in the finally block after the rewrite, whether it succeeds or
            // fails.
            Action reAttrSetForManageInfoFileName = DSFUtility.UnflagReadOnlyAndHiddenFileAttributes(this.ManageInfoFileName);
            Action reAttrSetForManageInfoTempName = DSFUtility.UnflagReadOnlyAndHiddenFileAttributes(this.ManageInfoTempName);

            try
            {
                // Both folders are created before any file is written, so the first save in a
                // fresh data folder works.
                Selnevel.Dpp.Common.Utility.DPPUtility.CreateDirectory(this.AppDataFolderPath);
                Selnevel.Dpp.Common.Utility.DPPUtility.CreateDirectory(this.AppDataFolderPathSortedData);

                // Normalised exactly as LoadSortedDataFile normalises its path, so later loads
                // find the record.
                folderPath = folderPath + Path.DirectorySeparatorChar.ToString();
                folderPath = folderPath.ToUpper();

                // The current file is copied to the temp name first. FileMode.Create below
                // truncates the manage file, so the temp copy is both the source of the old
                // records and the backup restored on failure.
                bool exists = DPPUtility.FileExists(this.ManageInfoFileName);
                if (exists)
                {
                    DPPUtility.FileCopy(this.ManageInfoFileName, this.ManageInfoTempName, true);
                }

                using (var stream = new FileStream(this.ManageInfoFileName, FileMode.Create))
                {
                    using (var binWriter = new BinaryWriter(stream))
                    {
                        bool found = false;
                        SortManageInfo manageInfo = new SortManageInfo();
                        if (!exists)
                        {
                            // A new manage file starts with the version constant and then holds
                            // only the record added below.
                            binWriter.Write(SortedDataFileVersion);  // version

                        }
                        else
                        {
                            // Unlike LoadSortedDataFile, this reader always reads sortKey and
                            // sortOrder and never skips extra bytes. Every existing record must
                            // therefore be exactly 0x3F plus dataSize bytes long for the reads to
                            // stay aligned.
                            using (var tempStream = new FileStream(this.ManageInfoTempName, FileMode.Open))
                            {
                                using (var readBinary = new BinaryReader(tempStream))
                                {
                                    manageInfo.version = readBinary.ReadInt32();
                                    binWriter.Write(manageInfo.version);// version

                                    while (!readBinary.IsFileEOF())
                                    {
                                        manageInfo.infoSize = readBinary.ReadInt32();
                                        manageInfo.hashData = readBinary.ReadBytes(HashDataSize);
                                        manageInfo.dataSize = readBinary.ReadInt32();
                                        manageInfo.folderPath = Encoding.Unicode.GetString(readBinary.ReadBytes(manageInfo.dataSize));
                                        manageInfo.uuid = new System.Guid(readBinary.ReadBytes(UuidSize));
                                        manageInfo.dateTime = Encoding.ASCII.GetString(readBinary.ReadBytes(DateTimeSize));
                                        manageInfo.sortKey = readBinary.ReadInt32();
                                        manageInfo.sortOrder = readBinary.ReadInt32();
                                        if (manageInfo.folderPath == folderPath)
                                        {
                                            // The matching record keeps its hash, UUID and time
                                            // stamp and only takes the new key and order. The
                                            // custom key also rewrites its data file, whose name
                                            // is built from that same UUID and time stamp.
                                            manageInfo.sortKey = key;
                                            manageInfo.sortOrder = ((!order) ? 1 : 0);
                                            if ((int)DSFSortKey.Custom == key)
                                            {
                                                this.SaveSortedDataFileToPath(manageInfo, fullNameList);
                                            }
                                            found = true;
                                        }
                                        // Every record, matching or not, is written back in its
                                        // original order.
                                        this.SaveManageItem(binWriter, manageInfo);
                                    }
                                }
                            }
                        }

                        if (!found)
                        {
                            // A new record's hash is the MD5 of the UTF-16 path bytes, which is 16
                            // bytes and matches HashDataSize. dataSize is the UTF-16 byte count.
                            // Example: a 5-character path gives 10 bytes and infoSize 0x3F + 10 =
                            // 73.
                            manageInfo.hashData = (new MD5CryptoServiceProvider()).ComputeHash(Encoding.Unicode.GetBytes(folderPath));
                            manageInfo.dataSize = Encoding.Unicode.GetByteCount(folderPath);
                            manageInfo.folderPath = folderPath;
                            manageInfo.uuid = System.Guid.NewGuid();
                            DateTime dt = System.DateTime.Now;
                            // Each field is zero-padded, for example hour 9 becomes 09 and
                            // millisecond 7 becomes 007. This gives exactly 15 ASCII characters,
                            // matching DateTimeSize.
                            manageInfo.dateTime = string.Format("{0:D2}", dt.Year % 100) + string.Format("{0:D2}", dt.Month) +
                                                  string.Format("{0:D2}", dt.Day) + string.Format("{0:D2}", dt.Hour) +
                                                  string.Format("{0:D2}", dt.Minute) + string.Format("{0:D2}", dt.Second) +
                                                  string.Format("{0:D3}", dt.Millisecond);
                            manageInfo.sortKey = key;
                            manageInfo.sortOrder = ((!order) ? 1 : 0);
                            manageInfo.infoSize = 0x3F + (manageInfo.dataSize);
                            this.SaveManageItem(binWriter, manageInfo);
                            // A new custom record writes its data file only when there is at least
                            // one name. An existing record rewrites it even for an empty list.
                            if ((int)DSFSortKey.Custom == key && 0 < fullNameList.Count)
                            {
                                this.SaveSortedDataFileToPath(manageInfo, fullNameList);
                            }
                        }
                    }
                }
                return;
            }
            catch
            {
                // ただしDPP3のシャットダウン中はFile不整合キャッシュが作成途中に強制シャットダウンされる可能性があり
                // エラー処理をしてアプリケーションを起動する
                Selnevel.Dpp.Common.Utility.DPPUtility.FileCopy(this.ManageInfoTempName, this.ManageInfoFileName, true);
                // The temp copy above is copied back over the partly written manage file, and the
                // exception is not passed on.
                return;
            }
            finally
            {
                // Both Actions run even if the rewrite failed.
                if (null != reAttrSetForManageInfoFileName)
                {
                    reAttrSetForManageInfoFileName();
                    reAttrSetForManageInfoFileName = null;
                }
                if (null != reAttrSetForManageInfoTempName)
                {
                    reAttrSetForManageInfoTempName();
                    reAttrSetForManageInfoTempName = null;
                }
            }
        }

        /// <summary>
        /// DPP3のデータファイルの状態からDPP4のデータに形式を変換する
        /// </summary>
        internal void TransSortedDataFile()
        {
            // Converts the old-format manage file into the current format under the new name, and
            // then deletes the old file.
            Action reAttrSetForFile = DSFUtility.UnflagReadOnlyAndHiddenFileAttributes(this.ManageInfoFileName);

            try
            {
                // FileMode.Create replaces any existing manage file.
                using (var stream = new FileStream(this.ManageInfoFileName, FileMode.Create))
                {
                    using (var binWriter = new BinaryWriter(stream))
                    {
                        using (var oldStream = new FileStream(Path.Combine(this.AppDataFolderPathSortedData, Selnevel.Dpp.Common.Utility.DPPConst.OldSortManageInfoFileName), FileMode.Open))
                        {
                            using (var binReader = new BinaryReader(oldStream))
                            {
                                SortManageInfo manageInfo = new SortManageInfo();
                                manageInfo.version = binReader.ReadInt32();
                                binWriter.Write(manageInfo.version);  // version

                                while (!binReader.IsFileEOF())
                                {
                                    // Old records have no leading infoSize and no trailing sortKey
                                    // or sortOrder. They start directly with the hash.
                                    manageInfo.hashData = binReader.ReadBytes(HashDataSize);
                                    manageInfo.dataSize = binReader.ReadInt32();
                                    manageInfo.folderPath = Encoding.Unicode.GetString(binReader.ReadBytes(manageInfo.dataSize));
                                    manageInfo.uuid = new System.Guid(binReader.ReadBytes(UuidSize));
                                    manageInfo.dateTime = Encoding.ASCII.GetString(binReader.ReadBytes(DateTimeSize));
                                    // Every converted record gets the custom key and ascending
                                    // order, so LoadSortedDataFile then loads its saved name list.
                                    // infoSize is computed the same way as for new records.
                                    manageInfo.sortKey = (int)DSFSortKey.Custom;
                                    manageInfo.sortOrder = 0;
                                    manageInfo.infoSize = 0x3F + (manageInfo.dataSize);

                                    this.SaveManageItem(binWriter, manageInfo);
                                }
                            }
                        }

                        // The old file is deleted only after every record has been copied, since
                        // its reader is already closed here.
                        Selnevel.Dpp.Common.Utility.DPPUtility.FileDelete(Path.Combine(this.AppDataFolderPathSortedData, Selnevel.Dpp.Common.Utility.DPPConst.OldSortManageInfoFileName));
                    }
                }
                return;
            }
            catch
            {
                // Conversion errors are swallowed. LoadSortedDataFile then goes on to open
                // whatever manage file exists.
                return;
            }
            finally
            {
                if (null != reAttrSetForFile)
                {
                    reAttrSetForFile();
                    reAttrSetForFile = null;
                }
            }
        }

        /// <summary>
        /// 起動終了時の不要ファイル削除 処理全体がインテグレーションテスト
        /// </summary>
        internal void DeleteAllSortedDataFile()
        {
            // Deletes every file directly inside the sorted-data folder: the manage file, its temp
            // copy and all data files. Subfolders are not touched.
            if (System.IO.Directory.Exists(this.AppDataFolderPathSortedData))
            {
                try
                {

                    // The first failing delete ends Array.ForEach, so the remaining files stay,
                    // and the exception is swallowed.
                    Array.ForEach(Directory.GetFiles(this.AppDataFolderPathSortedData, string.Format("*"), SearchOption.TopDirectoryOnly),
                        file =>
                        {
                            File.Delete(file);
                        });
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// ソートデータファイル削除
        /// </summary>
        internal void DeleteSortedDataFile()
        {
            try
            {
                // Only the manage file is deleted. Data files for custom orders remain in the
                // folder.
                DPPUtility.FileDelete(this.ManageInfoFileName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// ソートデータファイルにあるフルパスのファイルリストの最後尾にファイル情報を読み込む
        /// </summary>
        /// <param name="info">ソートデータ管理情報</param>
        /// <param name="list">出力結果</param>
        private void LoadSortedDataFileToPath(SortManageInfo info, ref List<string> list)
        {
            // Data file layout: a version int, the folder path's byte count and UTF-16 path, then
            // repeated pairs of name byte count and UTF-16 name until end of file. Names are
            // appended after anything already in list.
            Action deleteReadOnlyAndHidden = null;
            try
            {
                // The file name is the UUID's string form, then the 15-character time stamp, then
                // the extension, so it matches what SaveSortedDataFileToPath created for the same
                // record.
                var dataFile = Path.Combine(this.AppDataFolderPathSortedData, info.uuid.ToString() + info.dateTime + DPPConst.SortedDataFileExtension);
                deleteReadOnlyAndHidden = DSFUtility.UnflagReadOnlyAndHiddenFileAttributes(dataFile);

                using (var stream = new FileStream(dataFile, FileMode.Open))
                {
                    using (var binReader = new BinaryReader(stream))
                    {
                        SortedData data = new SortedData();
                        // The version and folder path are read only to move past them. They are
                        // not checked.
                        data.fileVersion = binReader.ReadInt32();
                        data.filePathSize = binReader.ReadInt32();
                        data.filePath = Encoding.Unicode.GetString(binReader.ReadBytes(data.filePathSize));
                        while (!binReader.IsFileEOF())
                        {
                            int fnameSize = binReader.ReadInt32();
                            list.Add(Encoding.Unicode.GetString(binReader.ReadBytes(fnameSize)));
                        }
                    }
                }
                return;
            }
            catch
            {
                // Errors are swallowed. Names read before the failure stay in list.
                return;
            }
            finally
            {
                if (null != deleteReadOnlyAndHidden)
                {
                    deleteReadOnlyAndHidden();
                    deleteReadOnlyAndHidden = null;
                }
            }
        }

        /// <summary>
        /// Writes one record in exactly the field order the readers expect. infoSize is written as
        /// the caller supplies it and is not recomputed here.
        /// </summary>
        private void SaveManageItem(BinaryWriter binWriter, SortManageInfo manageInfo)
        {
            binWriter.Write(manageInfo.infoSize);
            binWriter.Write(manageInfo.hashData);
            binWriter.Write(manageInfo.dataSize);
            binWriter.Write(Encoding.Unicode.GetBytes(manageInfo.folderPath));
            // Guid.ToByteArray gives 16 bytes, matching UuidSize. The hash must likewise be 16
            // bytes and the time stamp 15 ASCII characters, or every later record would be read at
            // the wrong offset.
            binWriter.Write(manageInfo.uuid.ToByteArray());
            binWriter.Write(Encoding.ASCII.GetBytes(manageInfo.dateTime));
            binWriter.Write(manageInfo.sortKey);
            binWriter.Write(manageInfo.sortOrder);
        }

        /// <summary>
        /// ソートデータファイルにあるフルパスのファイルリストを出力情報から保存する
        /// </summary>
        /// <param name="info">ソートデータ管理情報</param>
        /// <param name="list">ファイルリスト情報</param>
        private void SaveSortedDataFileToPath(SortManageInfo info, List<string> list)
        {
            // Mirrors LoadSortedDataFileToPath. FileMode.Create replaces an existing data file for
            // the same record.
            Action deleteReadOnlyAndHidden = null;
            try
            {
                var dataFile = Path.Combine(this.AppDataFolderPathSortedData, info.uuid.ToString() + info.dateTime + DPPConst.SortedDataFileExtension);
                deleteReadOnlyAndHidden = DSFUtility.UnflagReadOnlyAndHiddenFileAttributes(dataFile);


                using (var stream = new FileStream(dataFile, FileMode.Create))
                {
                    using (var binWriter = new BinaryWriter(stream))
                    {
                        binWriter.Write(SortedDataFileVersion);
                        // Each string's byte count is written before its bytes, so the reader
                        // knows how many bytes to take.
                        binWriter.Write(Encoding.Unicode.GetByteCount(info.folderPath));
                        binWriter.Write(Encoding.Unicode.GetBytes(info.folderPath));
                        list.ForEach(fname =>
                            {
                                binWriter.Write(Encoding.Unicode.GetByteCount(fname));
                                binWriter.Write(Encoding.Unicode.GetBytes(fname));
                            });
                    }
                }
                return;
            }
            catch
            {
                // Errors are swallowed. A partly written data file may then hold fewer names than
                // the list.
                return;
            }
            finally
            {
                if (null != deleteReadOnlyAndHidden)
                {
                    deleteReadOnlyAndHidden();
                    deleteReadOnlyAndHidden = null;
                }
            }
        }
        #endregion //ソート、フィルタ情報保持ファイル処理

        #region フィルタ抽出、ソートデリゲート生成処理
        /// <summary>
        /// チェックマークフィルタの生成
        /// </summary>
        /// <param name="info">フィルタ情報</param>
        /// <returns>フィルタデリゲート</returns>
        private Predicate<DSFImage> CreateCheckmarkFilter(DSFFilterInfo info)
        {
            // When all six checkmark states are allowed, a predicate that passes everything is
            // returned and no table lookup happens.
            if (info.FilterCheckNone &&
                info.FilterCheck1 &&
                info.FilterCheck2 &&
                info.FilterCheck3 &&
                info.FilterCheck4 &&
                info.FilterCheck5)
            {
                return item => { return true; };
            }

            bool[] checks = new bool[]{
                info.FilterCheckNone, // チェックマーク：なし
                info.FilterCheck1, // チェックマーク：赤
                info.FilterCheck2, // チェックマーク：黄
                info.FilterCheck3, // チェックマーク：緑
                info.FilterCheck4, // チェックマーク：青
                info.FilterCheck5, // チェックマーク：其の他
            };

            // The item's Checkmark value indexes the table directly, so it must be 0 to 5.
            // Example: Checkmark 3 passes only when FilterCheck3 is set.
            return item => { return checks[item.Checkmark]; };
        }

        /// <summary>
        /// レートフィルタの生成
        /// </summary>
        /// <param name="info">フィルタ情報</param>
        /// <returns>フィルタデリゲート</returns>
        private Predicate<DSFImage> CreateRatingFilter(DSFFilterInfo info)
        {
            // An invalid rating filter lets every item through.
            if (info.FilterRatingInvalid)
            {
                return item => { return true; };
            }

            bool[] rates = new bool[]{
                info.FilterRating0, // レート：なし
                info.FilterRating1, // レート：★
                info.FilterRating2, // レート：★★
                info.FilterRating3, // レート：★★★
                info.FilterRating4, // レート：★★★★
                info.FilterRating5  // レート：★★★★★
            };
            bool exclude = info.FilterRatingExclude; // 除外評価

            // A rating of -1 passes only when the exclude flag is set, and other negative values
            // never pass. Ratings 0 to 5 index the table. Example: rating 2 passes when
            // FilterRating2 is set.
            return item =>
            {
                int rate = item.Rating;
                if (rate < 0)
                {
                    return (-1 == rate && exclude);
                }
                return rates[rate];
            };
        }
        
        /// <summary>
        /// ファイルタイプフィルタの生成
        /// </summary>
        /// <param name="info">フィルタ情報</param>
        /// <returns>フィルタデリゲート</returns>
        private Predicate<DSFImage> CreateFileTypeFilter(DSFFilterInfo info)
        {
            // The table has 10 entries, so FileType values must be 0 to 9. Cr3, Heif, Crm and
            // Invalid have no flag and always pass.
            bool[] fileTypes = new bool[]{
                info.FilterFileTypeCr2,
                true, // Cr3
                info.FilterFileTypeCrw,
                info.FilterFileTypeJpg,
                info.FilterFileTypeTiff,
                true, // Heif
                true, // Crm
                info.FilterFileTypeMov,
                info.FilterFileTypeMp4,
                true  // Invalid
            };

            // The table index is the FileType enum value, so the array order must follow that
            // enum's order. A type with no flag of its own passes.
            return item => { return fileTypes[(int)item.FileType]; };
        }
        /// <summary>
        /// ファイル名ソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateFileNameSort(DSFSortInfo info)
        {
            // StrCmpLogicalW compares runs of digits by numeric value, so IMG_2 sorts before
            // IMG_10. The descending comparer swaps the arguments.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) => { return NativeMethods.StrCmpLogicalW(a.Name, b.Name); })
                : new Comparison<DSFImage>((a, b) => { return NativeMethods.StrCmpLogicalW(b.Name, a.Name); });
        }

        /// <summary>
        /// ファイルタイプソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateFileTypeSort(DSFSortInfo info)
        {
            // Orders by the FileType enum's numeric values.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) => { return a.FileType.CompareTo(b.FileType); })
                : new Comparison<DSFImage>((a, b) => { return b.FileType.CompareTo(a.FileType); });
        }
        
        /// <summary>
        /// 撮影日時ソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreatePhotoDateSort(DSFSortInfo info)
        {
            // Descending swaps the operands. Items with equal photo dates fall through to the next
            // comparer.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) => { return a.PhotoDate.CompareTo(b.PhotoDate); })
                : new Comparison<DSFImage>((a, b) => { return b.PhotoDate.CompareTo(a.PhotoDate); });
		}
		
        /// <summary>
        /// チェックマークソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateCheckmarkSort(DSFSortInfo info)
        {
            // In both directions, an item with no checkmark (0) sorts after every marked item, and
            // the direction applies only among marked values. Example: 0, 2, 1 gives 1, 2, 0
            // ascending and 2, 1, 0 descending.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) =>
                {
                	var ac = a.Checkmark;
                    var bc = b.Checkmark;
                    if (ac != 0 && bc == 0)
                    {
                        return -1;
                    }
                    if (ac == 0 && bc != 0)
                    {
                        return 1;
                    }
					return ac.CompareTo(bc); 
				})
                : new Comparison<DSFImage>((a, b) =>
                {
                		var ac = a.Checkmark;
                    var bc = b.Checkmark;
                    if (ac != 0 && bc == 0)
                    {
                        return -1;
                    }
                    if (ac == 0 && bc != 0)
                    {
                        return 1;
                    }
					return bc.CompareTo(ac); 
				});
        }

        /// <summary>
        /// レートソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateRatingSort(DSFSortInfo info)
        {
            // A rating of 0 always sorts last. Any nonzero rating, including a negative one, sorts
            // among the rated items. Example ascending: -1, 0, 3 gives -1, 3, 0.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) => {
                    var ar = a.Rating;
                    var br = b.Rating;
                    if (ar != 0 && br == 0)
                    {
                        return -1;
                    }
                    if (ar == 0 && br != 0)
                    {
                        return 1;
                    }
                    return ar.CompareTo(br);
                })
                : new Comparison<DSFImage>((a, b) => {
                    var ar = a.Rating;
                    var br = b.Rating;
                    if (ar != 0 && br == 0)
                    {
                        return -1;
                    }
                    if (ar == 0 && br != 0)
                    {
                        return 1;
                    }
                    return br.CompareTo(ar);
                });
        }

        /// <summary>
        /// カメラ名ソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateModelNameSort(DSFSortInfo info)
        {
            // Natural string order on camera model names. Descending swaps the arguments.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) => { return NativeMethods.StrCmpLogicalW(a.ModelName, b.ModelName); })
                : new Comparison<DSFImage>((a, b) => { return NativeMethods.StrCmpLogicalW(b.ModelName, a.ModelName); });
		}
		
        /// <summary>
        /// レンズ名ソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateLensNameSort(DSFSortInfo info)
        {
            // Natural string order on lens names. Descending swaps the arguments.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) => { return NativeMethods.StrCmpLogicalW(a.LensName, b.LensName); })
                : new Comparison<DSFImage>((a, b) => { return NativeMethods.StrCmpLogicalW(b.LensName, a.LensName); });
		}
		
        /// <summary>
        /// ISO感度ソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateISOSort(DSFSortInfo info)
        {
            // Plain numeric comparison of ISO values. Descending swaps the operands.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) => { return a.ISOSpeedRatings.CompareTo(b.ISOSpeedRatings); })
                : new Comparison<DSFImage>((a, b) => { return b.ISOSpeedRatings.CompareTo(a.ISOSpeedRatings); });
        }

        /// <summary>
        /// シャッタスピードソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateShutterSpeedSort(DSFSortInfo info)
        {
            // Plain comparison of shutter speed values. Descending swaps the operands.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) => { return a.ShutterSpeedValue.CompareTo(b.ShutterSpeedValue); })
                : new Comparison<DSFImage>((a, b) => { return b.ShutterSpeedValue.CompareTo(a.ShutterSpeedValue); });
		}
		
        /// <summary>
        /// F値ソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateApertureValueSort(DSFSortInfo info)
        {
            // Plain comparison of aperture values. Descending swaps the operands.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) => { return a.ApertureValue.CompareTo(b.ApertureValue); })
                : new Comparison<DSFImage>((a, b) => { return b.ApertureValue.CompareTo(a.ApertureValue); });
		}
		
        /// <summary>
        /// 焦点距離ソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateFocalLengthSort(DSFSortInfo info)
        {
            // Plain comparison of focal lengths. Descending swaps the operands.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) => { return a.FocalLength.CompareTo(b.FocalLength); })
                : new Comparison<DSFImage>((a, b) => { return b.FocalLength.CompareTo(a.FocalLength); });
		}
		
        /// <summary>
        /// 画像サイズソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateImageSizeSort(DSFSortInfo info)
        {
            // The caption is read as width x height and compared by area. The parts around the x
            // must parse as int. Example: 6000x4000 gives 24000000 and 5472x3648 gives 19961856,
            // so ascending puts 5472x3648 first. In ascending order, items with an empty caption
            // come last.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) =>
                {
                    if (a.GetFullviewSizeAtCapturedCaption() != string.Empty)
                    {
                        if (b.GetFullviewSizeAtCapturedCaption() != string.Empty)
                        {
                            return (int.Parse(a.GetFullviewSizeAtCapturedCaption().Substring(0, a.GetFullviewSizeAtCapturedCaption().IndexOf("x"))) * int.Parse(a.GetFullviewSizeAtCapturedCaption().Substring(a.GetFullviewSizeAtCapturedCaption().IndexOf("x") + 1)))
                                .CompareTo(int.Parse(b.GetFullviewSizeAtCapturedCaption().Substring(0, b.GetFullviewSizeAtCapturedCaption().IndexOf("x"))) * int.Parse(b.GetFullviewSizeAtCapturedCaption().Substring(b.GetFullviewSizeAtCapturedCaption().IndexOf("x") + 1)));
                        }
                        return -1;
                    }
                    // Two empty captions compare equal, leaving the order to the file name
                    // comparer.
                    return (b.GetFullviewSizeAtCapturedCaption() != string.Empty) ? 1 : 0;
                })
                : new Comparison<DSFImage>((a, b) =>
                {
                    // This comparer mirrors the ascending one completely, so items with an empty
                    // caption come first instead of last.
                    if (b.GetFullviewSizeAtCapturedCaption() != string.Empty)
                    {
                        if (a.GetFullviewSizeAtCapturedCaption() != string.Empty)
                        {
                            return (int.Parse(b.GetFullviewSizeAtCapturedCaption().Substring(0, b.GetFullviewSizeAtCapturedCaption().IndexOf("x"))) * int.Parse(b.GetFullviewSizeAtCapturedCaption().Substring(b.GetFullviewSizeAtCapturedCaption().IndexOf("x") + 1)))
                                .CompareTo(int.Parse(a.GetFullviewSizeAtCapturedCaption().Substring(0, a.GetFullviewSizeAtCapturedCaption().IndexOf("x"))) * int.Parse(a.GetFullviewSizeAtCapturedCaption().Substring(a.GetFullviewSizeAtCapturedCaption().IndexOf("x") + 1)));
                        }
                        return -1;
                    }
                    return (a.GetFullviewSizeAtCapturedCaption() != string.Empty) ? 1 : 0;
                });
        }

        /// <summary>
        /// RAW画像種別ソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateRAWTypeSort(DSFSortInfo info)
        {
            // Both RAW kinds are mapped through DSFUtility.RawImageSizeToRAWKindForSort, and the
            // mapped values are compared.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) => { return (DSFUtility.RawImageSizeToRAWKindForSort(a.GetRawKind())).CompareTo(DSFUtility.RawImageSizeToRAWKindForSort(b.GetRawKind())); })
                : new Comparison<DSFImage>((a, b) => { return (DSFUtility.RawImageSizeToRAWKindForSort(b.GetRawKind())).CompareTo(DSFUtility.RawImageSizeToRAWKindForSort(a.GetRawKind())); });
        }

        /// <summary>
        /// レシピ変更判定ソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateRecipeModifiedSort(DSFSortInfo info)
        {
            // Orders by the IsRecipeModifiedEx value. Descending swaps the operands.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) => { return a.IsRecipeModifiedEx.CompareTo(b.IsRecipeModifiedEx); })
                : new Comparison<DSFImage>((a, b) => { return b.IsRecipeModifiedEx.CompareTo(a.IsRecipeModifiedEx); });
        }

        /// <summary>
        /// フォーカス評価スコアソートデリゲートの生成
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreatePSFScoreSort(DSFSortInfo info)
        {
            // A score of 0 always sorts last in both directions. Only nonzero scores follow the
            // chosen direction.
            return info.SortOrderAscend
                ? new Comparison<DSFImage>((a, b) =>
                {
                    var ar = a.PSFScore;
                    var br = b.PSFScore;
                    if (ar != 0 && br == 0)
                    {
                        return -1;
                    }
                    if (ar == 0 && br != 0)
                    {
                        return 1;
                    }
                    return ar.CompareTo(br);
                })
                : new Comparison<DSFImage>((a, b) =>
                {
                    var ar = a.PSFScore;
                    var br = b.PSFScore;
                    if (ar != 0 && br == 0)
                    {
                        return -1;
                    }
                    if (ar == 0 && br != 0)
                    {
                        return 1;
                    }
                    return br.CompareTo(ar);
                });
        }

        /// <summary>
        /// Returns 0 for every pair, so ApplySort always falls through to the index comparison and
        /// the order customSort produced is kept.
        /// </summary>
        private Comparison<DSFImage> CreateCustomDummySort(DSFSortInfo info)
        {
            // カスタムソートのインデックスを整えた配列で上書いている状態
            // なのでここでは比較処理は出来ないので0を返す
            return new Comparison<DSFImage>((a, b) =>
            {
                return 0;
            });
        }

        /// <summary>
        /// サポートされてないファイルのソートデリゲートの生成
        /// サポートされないファイルは常に下になるようにする
        /// （ただし今の所最初の１回目に使うだけで他には使わない）
        /// </summary>
        /// <param name="info">ソート情報</param>
        /// <returns>ソートデリゲート</returns>
        private Comparison<DSFImage> CreateIsSupportedFileSort(DSFSortInfo info)
        {
            // For the checkmark, rating and focus-score keys, the comparison is always b against
            // a, whatever SortOrderAscend says. For other keys it follows SortOrderAscend.
            if ((int)DSFSortKey.Checkmark == info.SortKeyIndex ||
                (int)DSFSortKey.Rating == info.SortKeyIndex ||
                (int)DSFSortKey.PSFScore == info.SortKeyIndex) {
                return new Comparison<DSFImage>((a, b) => {
                    // デフォルトは降順だが、OrderDescendが入ってこないため、ここで判定
                    return (b.IsSupportedFile).CompareTo(a.IsSupportedFile);
                });
            } else if (info.SortOrderAscend) { // 該当のソート以外
                return new Comparison<DSFImage>((a, b) => {
                    // 昇順で判定(通常)
                    return (a.IsSupportedFile).CompareTo(b.IsSupportedFile);
                });
            }
            // 降順で判定（ただし比較項目同士で再取得しているので今は実態は降順はない）
            return new Comparison<DSFImage>((a, b) => {
                // The reversed comparison puts the item with the greater IsSupportedFile value
                // first.
                return (b.IsSupportedFile).CompareTo(a.IsSupportedFile);
            });
        }

        /// <summary>
        /// フィルタキー情報を設定する
        /// </summary>
        /// <param name="filter0">フィルタキー0</param>
        /// <param name="filter1">フィルタキー1</param>
        /// <param name="filter2">フィルタキー2</param>
        public void SetFilterKeyInfo(int filter0, int filter1, int filter2)
        {
            // Only stores the keys. NeedParseFilter is recomputed from them on the next
            // SetFilterInfo call.
            this.filterKey0 = filter0;
            this.filterKey1 = filter1;
            this.filterKey2 = filter2;
            // FilterInfo is read without a null check, so this throws if SetFilterInfo was last
            // given null.
            this.FilterInfo.SetFilterKeyInfo(filter0, filter1, filter2);
        }

        #endregion //フィルタ抽出、ソートデリゲート生成処理

        /// <summary>
        /// ソートデータ情報の保存ファイルを書き込むクラス
        /// </summary>
        private class SortFilterInfoWriter : StringWriter
        {
            /// <summary>
            /// Makes the writer report UTF-8 instead of StringWriter's default UTF-16, so anything
            /// that asks the writer for its encoding, such as an XML declaration, records UTF-8.
            /// </summary>
            public override Encoding Encoding
            {
                get { return System.Text.Encoding.UTF8; }
            }
        }

        #region 外部向け表示処理
        /// <summary>
        /// ソートデータファイルに記載されているソートデータ管理情報
        /// </summary>
        private struct SortManageInfo
        {
            /// <summary>
            /// 情報：ファイルバージョン
            /// </summary>
            public int version;

            /// <summary>
            /// 情報：ファイルリストのハッシュ情報
            /// MD5で生成するため16バイト
            /// </summary>
            public byte[] hashData;

            /// <summary>
            /// 情報：フォルダパスの格納バイト数
            /// </summary>
            public int dataSize;

            /// <summary>
            /// 情報：フォルダパス
            /// </summary>
            public string folderPath;

            /// <summary>
            /// 情報：UUID
            /// </summary>
            public System.Guid uuid;

            /// <summary>
            /// 情報：保存した年月日時分秒ミリ秒
            /// </summary>
            public string dateTime;

            /// <summary>
            /// 情報：自身のサイズ
            /// </summary>
            public int infoSize;

            /// <summary>
            /// ソートキー情報
            /// </summary>
            public int sortKey;

            /// <summary>
            /// ソート順情報
            /// </summary>
            public int sortOrder;
        }

        /// <summary>
        /// ソートデータファイルに記載されているソートデータ保持情報
        /// </summary>
        private struct SortedData
        {
            /// <summary>
            /// 情報：ファイルバージョン
            /// </summary>
            public int fileVersion;

            /// <summary>
            /// 情報：フォルダパスの格納バイト数
            /// </summary>
            public int filePathSize;

            /// <summary>
            /// 情報：フォルダパス
            /// </summary>
            public string filePath;
        }
        #endregion //外部向け表示処理
    }
}
