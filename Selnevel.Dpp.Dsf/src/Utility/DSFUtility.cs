/*
 * Static helpers around the native DPPMWare middleware and the Windows desktop APIs used by the
 * image layer. Many of the middleware wrappers return the uint status code unchanged. Multi-step
 * ones such as GetExifItemName, CalcToneCurve and ExistBatchDestFilePath create native arrays,
 * check each status with DPPMWare.IsError and release their handles in a finally block. Histograms
 * are drawn with GDI+ from a byte-per-bin array turned into a closed GraphicsPath, and native
 * images are rendered straight into locked Bitmap memory. Other helpers build output paths per
 * save format, create temp folders under the data folder reported by the middleware, pick
 * placeholder icons by the largest size that fits, locate and start companion tools through the
 * 32-bit HKLM registry view, and collect AF frame and crop data from a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Selnevel.Dpp.Common.Utility;
using Selnevel.Dpp.Dsf.Image;
using Selnevel.Dpp.Dsf.Properties;
using Microsoft.Win32;

namespace Selnevel.Dpp.Dsf.Utility
{   
    /// <summary>
    /// DSF系封装の便利機能
    /// </summary>
    public static partial class DSFUtility
    {
        /// <summary>
        /// 別AppDomain間の通信に使用するポート名
        /// </summary>
        public static readonly string RemoteConnectionAppPortName = "SelnevelDPPEx";

        /// <summary>
        /// 別AppDomain間の通信に使用するURL
        /// </summary>
        public static readonly string RemoteConnectionAppUrl = "SelnevelDPPExData";

        /// <summary>
        /// バッチ処理に使用するポート名
        /// </summary>
        public static readonly string RemoteConnectionBatchPortName = "SelnevelDPPExBatch";

        /// <summary>
        /// バッチ処理に使用するURL
        /// </summary>
        public static readonly string RemoteConnectionBatchUrl = "SelnevelDPPExBatchData";

        /// <summary>
        /// 背景色
        /// </summary>
        static readonly Color HistogramBackgroundColor = Color.FromArgb(66, 66, 66);

        /// <summary>
        /// グリッドのペン
        /// </summary>
        static readonly Pen HistogramGridPen = new Pen(Color.FromArgb(128, 128, 128));

        /// <summary>
        /// 背景ラインの本数
        /// </summary>
        private const int HistogramBackLineCount = 5;

        /// <summary>
        /// 背景ペン
        /// </summary>
        static readonly Pen HistogramBackLinePen = new Pen(DPPConst.HistogramBackLineColor);

        /// <summary>
        /// 縦ラインブラシ
        /// </summary>
        static readonly Brush HistogramRGBFillBrush = new SolidBrush(DPPConst.HistogramRGBFillColor);

        /// <summary>
        /// 外周ペン
        /// </summary>
        static readonly Pen HistogramRGBLinePen = new Pen(DPPConst.HistogramRGBLineColor);

        /// <summary>
        /// ヒストグラム用のGraphicsPathを作成する
        /// </summary>
        /// <param name="h">height</param>
        /// <param name="bytes">ヒストグラムデータ</param>
        /// <returns>GraphicsPath</returns>
        public static GraphicsPath CreateHistogramPath(float h, byte[] bytes)
        {
            // Builds a closed outline for FillPath. It starts at the baseline on the left, climbs
            // to the first bin, follows every bin as a polyline, drops back to the baseline on the
            // right and returns along the baseline. Each bin is one x unit wide, so 256 bins span
            // x 0 to 255. Heights are subtracted from h because bitmap y grows downward: a bin
            // value of 40 with h 100 plots at y 60. The array must hold at least one element,
            // since bytes[0] and the last element are read without a length check.
            GraphicsPath path = new GraphicsPath();

            PointF bottomLeft = new PointF(0, h);
            PointF bottomRight = new PointF(bytes.Length-1, h);

            // This vertical edge from the baseline up to the first bin closes the left side of the
            // filled shape.
            path.AddLine(bottomLeft, new PointF(0, h - bytes[0]));
            // Joins neighbouring bins. With n bins this adds n-1 segments, and none when n is 1.
            for (int i = 0; i < bytes.Length - 1; i++)
            {
                path.AddLine(new PointF(i, h - bytes[i]), new PointF(i + 1, h - bytes[i + 1]));
            }
            path.AddLine(new PointF(bytes.Length-1, h - bytes[bytes.Length - 1]), bottomRight);
            // Closing the outline along the baseline makes the fill cover the whole area under the
            // curve rather than a thin band.
            path.AddLine(bottomRight, bottomLeft);

            return path;
        }

        /// <summary>
        /// Y成分のヒストグラム画像を作成する
        /// </summary>
        /// <param name="histY">Y成分のヒストグラムデータ</param>
        /// <param name="height">画像高さ</param>
        /// <returns>Y成分のヒストグラム画像</returns>
        public static Bitmap CreateYHistogram(byte[] histY, int height)
        {
            // Null or empty data yields null instead of a bitmap. This also keeps
            // CreateHistogramPath from reading bytes[0] of an empty array.
            if (histY == null || histY.Length == 0)
            {
                return null;
            }

            // The bitmap is one pixel wide per bin, so path coordinates map directly onto pixels.
            // The caller owns the returned bitmap and must dispose it.
            Bitmap bitmap = new Bitmap(histY.Length, height, PixelFormat.Format32bppArgb);
            // Paints the fill colour and the vertical lines through its own Graphics. The block
            // below then clears and repaints the same background and lines before drawing the
            // curve, so the final appearance is set by that block.
            DrawBackground(ref bitmap, DPPConst.HistogramBackFillColor, DSFUtility.HistogramBackLinePen, height);

            using (GraphicsPath path = CreateHistogramPath(height, histY))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(DPPConst.HistogramBackFillColor);
                if (HistogramBackLinePen != null)
                {
                    for (int i = 0; i < HistogramBackLineCount; i++)
                    {
                        // Draws HistogramBackLineCount vertical lines at width*i/(count-1). For
                        // width 256 they fall at x 0, 64, 128, 192 and 255. The last one is pulled
                        // in by one pixel because x equal to the width lies outside the bitmap.
                        g.DrawLine(HistogramBackLinePen, new Point(((bitmap.Width * i) / (HistogramBackLineCount - 1)) + ((i == (HistogramBackLineCount - 1)) ? -1 : 0), 0), new Point(((bitmap.Width * i) / (HistogramBackLineCount - 1)) + ((i == (HistogramBackLineCount - 1)) ? -1 : 0), height));
                    }
                }
                // Fill first, then outline, so the outline stays visible on top of the filled
                // area.
                g.FillPath(DSFUtility.HistogramRGBFillBrush, path);
                g.DrawPath(DSFUtility.HistogramRGBLinePen, path); 
            }

            return bitmap;
        }

        /// <summary>
        /// 背景とグリッドを描画する
        /// </summary>
        /// <param name="bmp">対象となる画像</param>
        private static void DrawBackground(ref Bitmap bmp, Color backColor, Pen gridPen, int height)
        {
            // A null bitmap is ignored and nothing is drawn.
            if (bmp == null)
            {
                return;
            }

            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(backColor);
                if (gridPen != null)
                {
                    for (int i = 0; i < HistogramBackLineCount; i++)
                    {
                        // Uses the same placement as CreateYHistogram: lines at
                        // width*i/(HistogramBackLineCount-1), with the last one moved one pixel
                        // left to stay inside the bitmap. Lines span from y 0 to the given height
                        // rather than the bitmap height.
                        g.DrawLine(gridPen, new Point(((bmp.Width * i) / (HistogramBackLineCount - 1)) + ((i == (HistogramBackLineCount - 1)) ? -1 : 0), 0), new Point(((bmp.Width * i) / (HistogramBackLineCount - 1)) + ((i == (HistogramBackLineCount - 1)) ? -1 : 0), height));
                    }
                }
            }
        }

        /// <summary>
        /// 背景を描画する
        /// </summary>
        /// <param name="g">グラフィックス</param>
        private static void DrawBackground(Graphics g, ref Bitmap bmp)
        {
            // Unlike the other overload, this one uses the fixed HistogramBackgroundColor and
            // HistogramGridPen. It draws only the three interior lines, at one quarter, one half
            // and three quarters of the width, over the full bitmap height. For width 400 they
            // fall at x 100, 200 and 300.
            g.Clear(HistogramBackgroundColor);
            for (int i = 1; i < 4; i++)
            {
                g.DrawLine(HistogramGridPen, new Point((bmp.Width * i) / 4, 0), new Point((bmp.Width * i) / 4, bmp.Height));
            }
        }

        /// <summary>
        /// フレームを描画する
        /// </summary>
        /// <param name="g">グラフィックス</param>
        private static void DrawFrame(Graphics g, ref Bitmap bmp)
        {
            // Width and height are reduced by one because DrawRectangle with a one-pixel pen
            // covers both end coordinates. A 100x50 bitmap gets its border on pixel columns 0 and
            // 99 and rows 0 and 49.
            g.DrawRectangle(HistogramGridPen, new Rectangle(0, 0, bmp.Width - 1, bmp.Height - 1));
        }

        /// <summary>
        /// DSF number配列を作成する
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static uint CreateNumberArray(out IntPtr array)
        {
            // Thin pass-through to the middleware. In this class the returned handle is later
            // freed with DPPMWare.DppMWRelease, as GetExifItemName does in its finally block.
            return DPPMWare.DppMWCreateNumberArray(out array);
        }

        /// <summary>
        /// DSF String配列を作成する
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static uint CreateStringArray(out IntPtr array)
        {
            // Pass-through like CreateNumberArray. The handle is released by the caller once the
            // strings have been copied out.
            return DPPMWare.DppMWCreateStringArray(out array);
        }

        /// <summary>
        /// DSF exif配列を取得する
        /// </summary>
        /// <param name="numArray"></param>
        /// <param name="strArray"></param>
        /// <returns></returns>
        public static uint GetAllExifIDStringArray(IntPtr numArray, IntPtr strArray)
        {
            // Fills both arrays in parallel, so the ID at index i of numArray pairs with the name
            // at index i of strArray. GetExifItemName relies on this pairing to look up a name by
            // index.
            return DPPMWare.DppMWGetAllExifIDStringArray(numArray, strArray);
        }

        /// <summary>
        /// DSF配列の要素数を取得する
        /// </summary>
        /// <param name="array"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static uint GetArrayCount(IntPtr array, out int count)
        {
            // Returns the element count through count. GetExifItemName and the AF frame reader use
            // it as their loop bound.
            return DPPMWare.DppMWGetArrayCount(array, out count);
        }

        /// <summary>
        /// DSF number配列から要素を取得する
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static uint GetNumberArrayItem(IntPtr array, uint index, out uint value)
        {
            // Reads one unsigned value by zero-based index. The index is typed uint here, unlike
            // the Int32 index of CopyStringArrayItem.
            return DPPMWare.DppMWGetNumberArrayItem(array, index, out value);
        }

        /// <summary>
        /// DSF String配列から要素を取得する
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public static uint CopyStringArrayItem(IntPtr array, Int32 index, out String str)
        {
            // Copies the string at index into a managed string, so the native array can be
            // released afterwards without affecting str.
            return DPPMWare.DppMWCopyStringArrayItem(array, index, out str);
        }

        /// <summary>
        /// ExifIDに対応するExif項目名を取得する
        /// </summary>
        /// <param name="exifID">Exif取得のためのキー</param>
        /// <param name="exifItemName">Exif項目名</param>
        /// <returns>処理結果</returns>
        public static uint GetExifItemName(uint exifID, out string exifItemName)
        {
            //戻り値
            uint ret = DPPMWare.DPP_ERR_INTERNAL_ERROR;
            // The name stays empty unless a matching ID is found. An unknown ID therefore still
            // returns ErrorFreeCode, with an empty name.
            exifItemName = string.Empty;
            //出力引数
            IntPtr numArray = IntPtr.Zero;
            // Both handles start at zero so the finally block can tell which arrays were actually
            // created and release only those.
            IntPtr strArray = IntPtr.Zero;

            try
            {
                //exif項目名取得のためのキー配列
                ret = CreateNumberArray(out numArray);
                // Each early return still runs the finally block, so any array created before the
                // failure is released.
                if (DPPMWare.IsError(ret)) { return ret; }
                //exif項目名配列
                ret = CreateStringArray(out strArray);
                if (DPPMWare.IsError(ret)) { return ret; }
                //キー配列と対になる名前の配列を取得
                ret = GetAllExifIDStringArray(numArray, strArray);
                if (DPPMWare.IsError(ret)) { return ret; }
                //配列数取得
                int count = 0;
                ret = GetArrayCount(numArray, out count);
                if (DPPMWare.IsError(ret)) { return ret; }
                //exif項目配列から引数のExifIDと一致するインデックスのExif項目名を返す
                for (int index = 0; index < count; index++)
                {
                    uint key = 0;
                    // The loop index is cast to uint because this getter takes an unsigned index,
                    // while CopyStringArrayItem below takes Int32.
                    ret = DPPMWare.DppMWGetNumberArrayItem(numArray, (uint)index, out key);
                    // A failed read of one ID skips that entry instead of aborting the whole
                    // search.
                    if (DPPMWare.IsError(ret)) { continue; }
                    if (exifID == key)
                    {
                        String str = string.Empty;
                        ret = CopyStringArrayItem(strArray, index, out str);
                        // If copying the matched name fails, that error code is returned and
                        // exifItemName stays empty.
                        if (DPPMWare.IsError(ret)) { return ret; }
                        exifItemName = str;
                        // The first matching index wins. Any later entry with the same ID is not
                        // examined.
                        break;
                    }
                }
            }
            finally
            {
                //文字列配列を解放する
                if (numArray != IntPtr.Zero)
                {
                    // Both handles are freed on every exit path, successful or not, and reset to
                    // zero after release.
                    DPPMWare.DppMWRelease(numArray);
                    numArray = IntPtr.Zero;
                }
                //文字列配列を解放する
                if (strArray != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(strArray);
                    strArray = IntPtr.Zero;
                }
            }
            // Reached after a match or after scanning every entry. The status of the last per-item
            // read is not reported, so skipped entries do not turn the result into an error.
            return DPPConst.ErrorFreeCode;
        }

        /// <summary>
        /// 文字列「aaa,bbb,ccc」をList<uint>([aaa, bbb, ccc])にへんかんする
        /// 各ValueはSettingsExifIdSplitChar(,)で区切られている想定
        /// </summary>
        /// <param name="stringString"></param>
        /// <returns></returns>
        public static List<uint> GetSettingsExifIdList(this string stringString)
        {
            // Splits on DPPConst.SettingsExifIdSplitChar. A null string throws here, because Split
            // is invoked on it.
            string[] idStrList = stringString.Split(DPPConst.SettingsExifIdSplitChar);

            List<uint> retList = new List<uint>();
            foreach (string str in idStrList)
            {
                // Every token is written to the debug output. Debug.WriteLine only has an effect
                // in builds where Debug output is compiled in.
                Debug.WriteLine("string:" + str);
                uint ret = 0;
                // Tokens that uint.TryParse rejects are dropped without error: empty tokens,
                // letters, negative numbers and values above 4294967295. For "12,abc,,7" the
                // result is [12, 7]. Leading or trailing spaces are accepted by the default number
                // style, and duplicate IDs are kept.
                bool retResult = uint.TryParse(str, out ret);
                if (retResult)
                {
                    retList.Add(ret);
                }
            }

            return retList;
        }

        #region プロファイルのパスの取得方法
        /// <summary>
        /// 指定フォルダ以下にある印刷用ICCプロファイル情報を返します
        /// </summary>
        /// <param name="folder">対象フォルダ</param>
        /// <param name="filePathNameList">フルパスと名前のリスト</param>
        /// <returns>処理結果</returns>
        public static uint EnumPrintProfile(string folder, out List<Tuple<string, string>> filePathNameList)
        {
            // The folder scan is left to the middleware. Each tuple pairs a profile's full path
            // with its name, as the parameter description states.
            return DPPMWare.DppMWGetPrintProfilePathAndNameArray(folder, out filePathNameList);
        }

        /// <summary>
        /// 指定フォルダ以下にあるCMYK変換用ICCプロファイル情報を返します
        /// </summary>
        /// <param name="folder">対象フォルダ</param>
        /// <param name="filePathNameList">フルパスと名前のリスト</param>
        /// <returns>処理結果</returns>
        public static uint EnumCMYKProfile(string folder, out List<Tuple<string, string>> filePathNameList)
        {
            // Same shape as EnumPrintProfile, but asks the middleware for the simulation (CMYK)
            // profiles found under the folder.
            return DPPMWare.DppMWGetSimulationProfilePathAndNameArray(folder, out filePathNameList);
        }
        #endregion

        #region トーンカーブ
        /// <summary>
        /// 画像編集トーンカーブ補間
        /// </summary>
        /// <param name="points">座標群</param>
        /// <param name="lineType">補間タイプ</param>
        /// <param name="outPoints">補間座標</param>
        /// <returns>処理結果</returns>
        public static uint CalcToneCurve(Point[] points, DPPMWare.DppToneCurveLineType lineType, out Point[] outPoints)
        {
            // outPoints is set first, so every return path hands back a non-null array, including
            // the argument check.
            outPoints = new Point[0];
            // At least two control points are required. Fewer returns the internal-error code
            // without touching the middleware.
            if (points == null || points.Length < 2) { return DPPMWare.DPP_ERR_INTERNAL_ERROR; }

            uint result = DPPMWare.DPP_ERR_INTERNAL_ERROR;
            IntPtr inPointArray = IntPtr.Zero;
            // Both handles start at zero so the outer finally releases only the arrays that were
            // created.
            IntPtr outPointArray = IntPtr.Zero;
            try
            {
                result = DPPMWare.DppMWCreatePointArray(out inPointArray);
                if (DPPMWare.IsError(result)) { return result; }
                result = DPPMWare.DppMWCreatePointArray(out outPointArray);
                if (DPPMWare.IsError(result)) { return result; }

                // One DppPoint is reused for every input point. Its fields are overwritten each
                // iteration before it is passed to the add call.
                var point = new DPPMWare.DppPoint();
                foreach (var p in points)
                {
                    point.x = p.X;
                    // The middleware's y axis points up, while the caller's points use screen
                    // orientation, so y is mirrored about 255. A control point (64, 200) is sent
                    // as (64, 55). The mirror is undone on output, so coordinates are expected in
                    // the 0 to 255 range.
                    point.y = 255 - p.Y;
                    result = DPPMWare.DppMWAddPointArrayItem(inPointArray, point);
                    if (DPPMWare.IsError(result)) { return result; }
                }

                // lineType selects the interpolation. The middleware writes the resulting curve
                // samples into outPointArray, whose count is read next.
                result = DPPMWare.DppMWCalculateToneCurve(inPointArray, lineType, outPointArray);
                if (DPPMWare.IsError(result)) { return result; }

                int count = 0;
                result = DPPMWare.DppMWGetArrayCount(outPointArray, out count);
                if (DPPMWare.IsError(result)) { return result; }

                IntPtr unmanagedData = IntPtr.Zero;
                try
                {
                    // A single unmanaged buffer the size of one DppPoint is reused for every item,
                    // because the getter writes into caller-supplied memory.
                    unmanagedData = Marshal.AllocHGlobal(Marshal.SizeOf(point));
                    // Sizing the result to the middleware's count before the loop lets each index
                    // be filled in place.
                    Array.Resize(ref outPoints, count);
                    for (int i = 0; i < count; ++i)
                    {
                        result = DPPMWare.DppMWGetPointArrayItem(outPointArray, i, unmanagedData);
                        if (DPPMWare.IsError(result)) { return result; }

                        // Copies the native struct into managed form. outPoints[i] can be assigned
                        // field by field because an array element of a struct type is modified in
                        // place.
                        point = (DPPMWare.DppPoint)Marshal.PtrToStructure(unmanagedData, typeof(DPPMWare.DppPoint));
                        outPoints[i].X = point.x;
                        // Reverses the input mirror. A sample returned as (64, 55) becomes (64,
                        // 200) in the caller's orientation.
                        outPoints[i].Y = 255 - point.y;
                    }
                }
                finally
                {
                    // Runs even when an item read fails and returns, so the buffer is freed on
                    // every path out of the loop.
                    if (unmanagedData != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(unmanagedData);
                        unmanagedData = IntPtr.Zero;
                    }
                }
            }
            catch
            {
                // Any exception, including one from marshalling, is turned into the internal-error
                // code with an empty result.
                outPoints = new Point[0];
                return DPPMWare.DPP_ERR_INTERNAL_ERROR;
            }
            finally
            {
                if (inPointArray != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(inPointArray);
                    inPointArray = IntPtr.Zero;
                }
                if (outPointArray != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(outPointArray);
                    outPointArray = IntPtr.Zero;
                }
                // On an error return, result still holds the failing code, so this check discards
                // any partially filled points. A successful run keeps them.
                if (DPPMWare.IsError(result))
                {
                    outPoints = new Point[0];
                }
            }
            // Success is reported only after every sample has been read and mirrored.
            return DPPConst.ErrorFreeCode;
        }
        #endregion

        /// <summary>
        /// プレビュー時に必要な表示ウィンドウ全体のサイズを計算する（指定長辺＋ウィンドウ全体のサイズでのパスが必要な場合に使用）
        /// もし余白などが必要であれば（指定長辺－サイズ）
        /// </summary>
        /// <param name="imageSize">画像のサイズ</param>
        /// <param name="longSide">指定の長辺サイズ</param>
        /// <returns>計算値のサイズ</returns>
        public static Size CalcSinglePreviewWindowSize(Size imageSize, int longSide)
        {
            // The greatest common divisor reduces the image size to its smallest whole-number
            // ratio. That ratio is then scaled so its longer side equals longSide.
            int e = Euclid(imageSize.Width, imageSize.Height);
            if (e > 0)
            {
                // Integer division is exact here because e divides both sides. For 6000x4000, e is
                // 2000, giving 3 and 2. The scale is then longSide / 3, so longSide 900 yields
                // 900x600.
                float x_ = imageSize.Width / e;
                float y_ = imageSize.Height / e;

                float x_y = x_ >= y_ ? x_ : y_;
                float scale = longSide / x_y;

                // Truncation to int can shorten the other side. For 1920x1080 the ratio is 16:9
                // and the scale for 900 is 56.25, giving 900 by 506 (506.25 truncated).
                return new Size((int)(x_ * scale), (int)(y_ * scale));
            }
            
            // Reached when Euclid returns zero or less, for example when both dimensions are zero.
            // A square of longSide is returned instead.
            return new Size(longSide, longSide);
        }

        /// <summary>
        /// 互いに素にする除算（画像のスケール値なども計算させる）
        /// </summary>
        /// <param name="m">横ピクセル数</param>
        /// <param name="n">縦ピクセル数</param>
        /// <returns>除算した値</returns>
        private static int Euclid(int m, int n)
        {
            // Euclidean algorithm: order the pair so x is the larger, then replace (x, y) by (y, x
            // mod y) until y is zero. For 6000 and 4000 the steps are (6000, 4000), (4000, 2000),
            // (2000, 0), returning 2000. If one side is zero, the other side is returned.
            int x = (m >= n) ? m : n;
            int y = (m >= n) ? n : m;
            while (y != 0)
            {
                int r = y;
                y = x % y;
                x = r;
            }
            return x;
        }

        /// <summary>
        /// 指定したパスと保存形式を含めた出力パスリストを取得する
        /// </summary>
        /// <param name="dstFilePath">出力パス</param>
        /// <param name="dstFileTypeIndex">保存形式のインデックス</param>
        /// <param name="dstFilePathArray">出力パスリスト</param>
        /// <param name="dstFileTypeArray">出力ファイル形式リスト</param>
        public static void GetFilePathTypeArray(string dstFilePath, int dstFileTypeIndex, out string[] dstFilePathArray, out DPPMWare.DppImageType[] dstFileTypeArray)
        {
            // Both outputs are nulled first. On normal completion they are replaced by arrays,
            // which are empty for unknown indexes.
            dstFilePathArray = null;
            dstFileTypeArray = null;

            List<string> filePathList = new List<string>();
            List<DPPMWare.DppImageType> fileTypeList = new List<DPPMWare.DppImageType>();
            // Keeps the destination's folder and file name but drops its extension, so each
            // format's extension can be appended. For a destination named IMG_0001.CR3, index 0
            // yields IMG_0001.JPG next to it.
            string path = Path.Combine(DPPUtility.GetParentDirectoryPath(dstFilePath), Path.GetFileNameWithoutExtension(dstFilePath));

            // Index mapping: 0 JPEG, 1 8-bit TIFF, 2 16-bit TIFF, 3 JPEG plus 8-bit TIFF, 4 JPEG
            // plus 16-bit TIFF, 5 HEIF, 6 DPX. The path and type lists are filled in the same
            // order, so entry i of one matches entry i of the other.
            switch (dstFileTypeIndex)
            {
                case 0:
                    filePathList.Add(path + DSFUtility.GetFileExtension(DPPMWare.DppImageType.Jpeg));
                    fileTypeList.Add(DPPMWare.DppImageType.Jpeg);
                    break;
                case 1:
                    filePathList.Add(path + DSFUtility.GetFileExtension(DPPMWare.DppImageType.Tiff8));
                    fileTypeList.Add(DPPMWare.DppImageType.Tiff8);
                    break;
                case 2:
                    filePathList.Add(path + DSFUtility.GetFileExtension(DPPMWare.DppImageType.Tiff16));
                    fileTypeList.Add(DPPMWare.DppImageType.Tiff16);
                    break;
                case 3:
                    // Combined choices produce two paths with different extensions, so the JPEG
                    // and TIFF outputs do not overwrite each other.
                    filePathList.Add(path + DSFUtility.GetFileExtension(DPPMWare.DppImageType.Jpeg));
                    fileTypeList.Add(DPPMWare.DppImageType.Jpeg);
                    filePathList.Add(path + DSFUtility.GetFileExtension(DPPMWare.DppImageType.Tiff8));
                    fileTypeList.Add(DPPMWare.DppImageType.Tiff8);
                    break;
                case 4:
                    filePathList.Add(path + DSFUtility.GetFileExtension(DPPMWare.DppImageType.Jpeg));
                    fileTypeList.Add(DPPMWare.DppImageType.Jpeg);
                    // Both TIFF depths map to .TIF. Only the type array tells index 2 apart from
                    // index 1, and index 4 apart from index 3.
                    filePathList.Add(path + DSFUtility.GetFileExtension(DPPMWare.DppImageType.Tiff16));
                    fileTypeList.Add(DPPMWare.DppImageType.Tiff16);
                    break;
                case 5:
                    filePathList.Add(path + DSFUtility.GetFileExtension(DPPMWare.DppImageType.HEIF));
                    fileTypeList.Add(DPPMWare.DppImageType.HEIF);
                    break;
                case 6:
                    filePathList.Add(path + DSFUtility.GetFileExtension(DPPMWare.DppImageType.DPX));
                    fileTypeList.Add(DPPMWare.DppImageType.DPX);
                    break;
                // Any other index, including a negative one, leaves both lists empty. The caller
                // then receives zero-length arrays rather than null.
                default:
                    break;
            }


            dstFilePathArray = filePathList.ToArray();
            dstFileTypeArray = fileTypeList.ToArray();
        }

        /// <summary>
        /// 指定されたファイルタイプに対応した拡張子を返します
        /// </summary>
        /// <param name="imageType">取得対象となるファイルタイプ</param>
        /// <returns>拡張子（取得できないファイルタイプの場合は空文字列）</returns>
        public static string GetFileExtension(DPPMWare.DppImageType imageType)
        {
            // Extensions are upper case with a leading dot, so they can be appended directly to a
            // path stem, as GetFilePathTypeArray does.
            switch (imageType)
            {
                case DPPMWare.DppImageType.Jpeg:
                    return ".JPG";
                case DPPMWare.DppImageType.CRW:
                    return ".CRW";
                case DPPMWare.DppImageType.RAW:
                    return ".RAW";
                case DPPMWare.DppImageType.CR2:
                    return ".CR2";
                case DPPMWare.DppImageType.CR3:
                    return ".CR3";
                case DPPMWare.DppImageType.Tiff8:
                // Both TIFF bit depths share one extension; the depth is not visible in the file
                // name.
                case DPPMWare.DppImageType.Tiff16:
                    return ".TIF";
                case DPPMWare.DppImageType.HEIF:
                    return ".HIF";
                case DPPMWare.DppImageType.CRM:
                    return ".CRM";
                case DPPMWare.DppImageType.DPX:
                    return ".DPX";
                default:
                    // Unmapped types give an empty string. Appending it leaves the path without an
                    // extension.
                    return string.Empty;
            }
        }

        /// <summary>
        /// ネイティブ画像からBitmap画像に変換する
        /// </summary>
        /// <param name="image">ネイティブ画像</param>
        /// <returns>Bitmap画像</returns>
        public static Bitmap CreateBitmapImage(IntPtr image)
        {
            DPPMWare.DppImageInfo info;
            // Image dimensions come from the middleware. A failed query, or a width or height of
            // zero or less, returns null before any bitmap is allocated.
            uint ret = DPPMWare.DppMWGetImageInfo(image, out info);
            if (DPPMWare.IsError(ret)) { return null; }
			if (info.width <= 0 || info.height <= 0) { return null; }

			Bitmap bitmap = null;
            try
            {
				// The bitmap is created with its default pixel format, but LockBits below asks for
				// 24-bit RGB. GDI+ therefore supplies a 24-bit buffer and writes it back into the
				// bitmap on UnlockBits.
				bitmap = new Bitmap((Int32)info.width, (Int32)info.height);
				BitmapData bitmapData = null;
				IntPtr memoryStream = IntPtr.Zero;
				try
				{
					var bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
					bitmapData = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
					var data = bitmapData.Scan0;
					// The buffer size is the locked stride times the height, which covers every
					// row including its end-of-row padding.
					var size = (UInt32)(bitmapData.Stride * bitmap.Height);

					// Wraps the locked pixel memory as a middleware stream, so the image is
					// rendered straight into the bitmap's pixels.
					ret = DPPMWare.DppMWCreateMemoryStreamFromPointer(data, size, out memoryStream);
					if (DPPMWare.IsError(ret)) { return null; }

					// BGR8 matches the byte order of Format24bppRgb, which stores blue, green,
					// red. The row pitch rounds width*3 up to a multiple of four to match GDI+ row
					// alignment: width 101 gives 303 bytes, and (303+3)/4*4 = 304.
					ret = DPPMWare.DppMWWriteImageToStream(image, DPPMWare.DppTargetImageType.BGR8, (UInt32)(((bitmap.Width * 3) + 3) / 4 * 4), memoryStream);
					// A failed write returns null. The finally block below still unlocks the bits
					// and releases the stream.
					if (DPPMWare.IsError(ret)) { return null; }
				}
				finally
				{
					// The stream refers to the locked memory, and the bitmap cannot be used until
					// it is unlocked, so both steps run whatever the outcome.
					bitmap.UnlockBits(bitmapData);
					if (memoryStream != IntPtr.Zero)
					{
						DPPMWare.DppMWRelease(memoryStream);
						memoryStream = IntPtr.Zero;
					}
				}
			}
            catch(Exception)
            {
                // On an exception the partially built bitmap is disposed before rethrowing, so the
                // caller never receives it.
                if (bitmap != null)
                {
                	bitmap.Dispose();
                	bitmap = null;
                }

                throw;
            }

            return bitmap;
        }
        /// <summary>
        /// DPP4で作成した一時ファイルのディレクトリパスを取得する
        /// </summary>
        /// <returns>一時ファイルのディレクトリパス</returns>
        public static string GetDPP4TempFolderPath()
        {
            // The temp root is the data folder, then ApplicationDataFolder, then TempFolderName.
            // The directory is created on each call, so callers can write into it immediately.
            string tempFolderPath = Path.Combine(DSFUtility.GetDPP4DataFolderPath(), DPPConst.ApplicationDataFolder, DPPConst.TempFolderName);
            DPPUtility.CreateDirectory(tempFolderPath);

            return tempFolderPath;
        }

        /// <summary>
        /// Photoshop.exeに渡す一時ファイルのディレクトリパスを取得する
        /// </summary>
        /// <returns>Photoshop.exeに渡す一時ファイルのディレクトリパス</returns>
        public static string GetPhotoshopTempFolderPath()
        {
            Guid guid = Guid.NewGuid();
            // A fresh GUID in "N" format (32 hex digits, no hyphens) gives each call its own
            // subfolder under the temp root. Separate hand-offs therefore never share a folder.
            string tempFolderPath = Path.Combine(DSFUtility.GetDPP4TempFolderPath(), DPPConst.PhotoshopTempFolderName, guid.ToString("N"));
            DPPUtility.CreateDirectory(tempFolderPath);

            return tempFolderPath;
		}

		/// <summary>
		/// バッチ処理用の一時ファイルのディレクトリパスを取得する
		/// </summary>
		/// <returns>バッチ処理用の一時ファイルのディレクトリパス</returns>
		public static string GetDPP4BatchTempFolderPath()
		{
			// Lives under the temp root. GetExistBatchScriptFile lists the files in this folder.
			string tempFolderPath = Path.Combine(DSFUtility.GetDPP4TempFolderPath(),DPPConst.BatchScriptFolderName);
			DPPUtility.CreateDirectory(tempFolderPath);

			return tempFolderPath;
		}

		/// <summary>
		/// Focus Stakcingバッチ処理用の一時ファイルのディレクトリパスを取得する
		/// </summary>
		/// <returns>Focus Stakcingバッチ処理用の一時ファイルのディレクトリパス</returns>
		public static string GetDPP4FocusStackingBatchTempFolderPath()
		{
			// Sibling of the batch folder under the temp root, kept separate so the two kinds of
			// scripts are listed apart.
			string tempFolderPath = Path.Combine(DSFUtility.GetDPP4TempFolderPath(), DPPConst.FocusStackingBatchScriptFolderName);
			DPPUtility.CreateDirectory(tempFolderPath);

			return tempFolderPath;
		}

		/// <summary>
		/// Tether撮影用の一時ファイルのディレクトリパスを取得する
		/// </summary>
		/// <returns>Tether撮影用一時ファイルのディレクトリパス</returns>
		public static string GetDPP4TetherTempFolderPath()
        {
            // Unlike the other temp folders, this one sits directly under the data folder, not
            // under ApplicationDataFolder.
            string tempFolderPath = Path.Combine(DSFUtility.GetDPP4DataFolderPath(), DPPConst.TetherTempFolderName);
			DPPUtility.CreateDirectory(tempFolderPath);

            return tempFolderPath;
        }

        /// <summary>
        /// 指定されたサイズにあうサムネイルの代替画像を返します
        /// </summary>
        /// <param name="width">画像幅</param>
        /// <param name="height">画像高さ</param>
        /// <param name="isMovieFile">動画オブジェクトかどうか</param>
        /// <param name="isSupportedHEIF">サポートされているHEIFかどうか</param>
        /// <returns>代替画像</returns>
        public static Bitmap GetInvalidImage(int width, int height, bool isMovieFile = false, bool isSupportedHEIF = false)
        {
            // Movies get a new blank bitmap of exactly the requested size, which the caller owns.
            if (isMovieFile)
            {
                //動画
                return new Bitmap(width, height);
            }
            else if (isSupportedHEIF)
            {
                //対応HEIF
                if (width < Resources.W_heif_L_N.Width || height < Resources.W_heif_L_N.Height)
                {
                    // Tiers are tried from largest to smallest, and the largest icon whose width
                    // and height both fit inside the request is returned. If the L icon is too
                    // wide or too tall but M fits, M is chosen.
                    if (width < Resources.W_heif_M_N.Width || height < Resources.W_heif_M_N.Height)
                    {
                        if (width < Resources.W_heif_S_N.Width || height < Resources.W_heif_S_N.Height)
                        {
                            // The smallest icon is the fallback, even when it too is larger than
                            // the requested size.
                            return Resources.W_heif_SS_N;
                        }
                        return Resources.W_heif_S_N;
                    }
                    return Resources.W_heif_M_N;
                }
                return Resources.W_heif_L_N;
            }
            else
            {
                //？アイコン
                if (width < Resources.W_question_L_N.Width || height < Resources.W_question_L_N.Height)
                {
                    // Same largest-that-fits cascade, using the question-mark icons. This covers
                    // anything that is neither a movie nor a supported HEIF.
                    if (width < Resources.W_question_M_N.Width || height < Resources.W_question_M_N.Height)
                    {
                        if (width < Resources.W_question_S_N.Width || height < Resources.W_question_S_N.Height)
                        {
                            return Resources.W_question_SS_N;
                        }
                        return Resources.W_question_S_N;
                    }
                    return Resources.W_question_M_N;
                }
                return Resources.W_question_L_N;
            }
        }

        /// <summary>
        /// 指定されたサイズにあうムービースタイルの代替画像を返します
        /// </summary>
        /// <returns>動画の代替画像</returns>
        public static Bitmap GetInvalidImageForMovie()
        {
            // Always the large movie icon; no size is taken into account.
            return Resources.W_movie_L_N;
        }

        /// <summary>
        /// 指定されたサイズにあうプレビューの代替画像を返します
        /// </summary>
        /// <param name="width">基準となる横幅</param>
        /// <param name="height">基準となる高さ</param>
        /// <param name="isMovieFile">動画かどうか</param>
        /// <returns>代替画像</returns>
        public static Bitmap GetInvalidImageForPreview(int width, int height, bool isMovieFile = false)
        {
            if (isMovieFile)
            {
                // In this preview variant, movies get a sized movie icon instead of a blank
                // bitmap, using the same largest-that-fits cascade.
                if (width < Resources.W_movie_L_N.Width || height < Resources.W_movie_L_N.Height)
                {
                    if (width < Resources.W_movie_M_N.Width || height < Resources.W_movie_M_N.Height)
                    {
                        if (width < Resources.W_movie_S_N.Width || height < Resources.W_movie_S_N.Height)
                        {
                            return Resources.W_movie_SS_N;
                        }
                        return Resources.W_movie_S_N;
                    }
                    return Resources.W_movie_M_N;
                }
                return Resources.W_movie_L_N;
            }
            else
            {
                // There is no HEIF branch here, so every non-movie file gets a question-mark icon.
                if (width < Resources.W_question_L_N.Width || height < Resources.W_question_L_N.Height)
                {
                    if (width < Resources.W_question_M_N.Width || height < Resources.W_question_M_N.Height)
                    {
                        if (width < Resources.W_question_S_N.Width || height < Resources.W_question_S_N.Height)
                        {
                            return Resources.W_question_SS_N;
                        }
                        return Resources.W_question_S_N;
                    }
                    return Resources.W_question_M_N;
                }
                return Resources.W_question_L_N;
            }
        }

        /// <summary>
        /// 指定されたサイズにあう代替画像を返します
        /// </summary>
        /// <param name="size">基準となるサイズ</param>
        /// <param name="processObject">DSF画像情報</param>
        /// <param name="isPreview">プレビュー画像としての処理かどうか</param>
        /// <returns>代替画像</returns>
        public static Bitmap GetInvalidImageEx(Size size, DSFProcessObject processObject = null, bool isPreview = false, bool isTableView = false)
        {
            // A null processObject skips both the movie and HEIF checks and falls through to the
            // question-mark icons.
            if (processObject != null && processObject.IsMovieFile)
            {
                //動画
                if (isPreview)
                {
                    // Preview of a movie uses the movie icon cascade: the largest tier whose width
                    // and height both fit inside size.
                    if (size.Width < Resources.W_movie_L_N.Width || size.Height < Resources.W_movie_L_N.Height)
                    {
                        if (size.Width < Resources.W_movie_M_N.Width || size.Height < Resources.W_movie_M_N.Height)
                        {
                            if (size.Width < Resources.W_movie_S_N.Width || size.Height < Resources.W_movie_S_N.Height)
                            {
                                return Resources.W_movie_SS_N;
                            }
                            return Resources.W_movie_S_N;
                        }
                        return Resources.W_movie_M_N;
                    }
                    return Resources.W_movie_L_N;
                }
                else
                {
                    // Outside preview, movies get a blank bitmap of the requested size, matching
                    // GetInvalidImage.
                    return new Bitmap(size.Width, size.Height);
                }
            }
            else if (processObject != null && processObject.FileType == DSFFileType.Heif && processObject.IsSupportedFile)
            {
                //対応HEIF
                if (isTableView)
                {
                    // テーブル表示ではサムネイルは使用しないため、
                    // リソースファイルに一番小さなアイコンを指定する
                    return Resources.W_heif_SS_N;
                }
                // isTableView only affects supported HEIF files; the movie and question-mark
                // branches ignore it. Otherwise the HEIF icon is chosen by the same
                // largest-that-fits rule.
                if (size.Width < Resources.W_heif_L_N.Width || size.Height < Resources.W_heif_L_N.Height)
                {
                    if (size.Width < Resources.W_heif_M_N.Width || size.Height < Resources.W_heif_M_N.Height)
                    {
                        if (size.Width < Resources.W_heif_S_N.Width || size.Height < Resources.W_heif_S_N.Height)
                        {
                            return Resources.W_heif_SS_N;
                        }
                        return Resources.W_heif_S_N;
                    }
                    return Resources.W_heif_M_N;
                }
                return Resources.W_heif_L_N;
            }
            else
            {
                //？アイコン
                if (size.Width < Resources.W_question_L_N.Width || size.Height < Resources.W_question_L_N.Height)
                {
                    // Fallback for unknown, unsupported or null objects, again choosing the
                    // largest question-mark tier that fits.
                    if (size.Width < Resources.W_question_M_N.Width || size.Height < Resources.W_question_M_N.Height)
                    {
                        if (size.Width < Resources.W_question_S_N.Width || size.Height < Resources.W_question_S_N.Height)
                        {
                            return Resources.W_question_SS_N;
                        }
                        return Resources.W_question_S_N;
                    }
                    return Resources.W_question_M_N;
                }
                return Resources.W_question_L_N;
            }
        }

        /// <summary>
        /// 指定したファイルパスがDSFで処理可能なファイルが確認する
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>可否</returns>
        public static bool IsValidFile(string filePath)
        {
            int result = 0;
            // Both conditions are needed: the call must succeed and the returned flag must be
            // exactly 1. Any other flag value, or an error code, counts as not processable.
            return DPPMWare.DppMWIsValidFile(filePath, out result) == DPPConst.ErrorFreeCode && result == 1;
        }

        /// <summary>
        /// サムネイル取得対象となる画像情報を取得する
        /// </summary>
        /// <param name="thumbnailList">画像情報の一覧</param>
        /// <returns>動画を除いた画像情報</returns>
        public static IEnumerable<DSFImage> GetThumbnailListWithoutMovie(DSFImage[] thumbnailList)
        {
            // Evaluation is deferred, so the filter runs only when the result is enumerated. Null
            // entries and entries whose IsImageFile is false are dropped.
            return thumbnailList.Where(i => (i != null && i.IsImageFile));
        }

        /// <summary>
        /// DPP4のデータフォルダーパスを取得する
        /// </summary>
        /// <returns>DPP4のデータフォルダーパス</returns>
        public static string GetDPP4DataFolderPath()
        {
            string path = string.Empty;
            // On success the folder is created before the path is returned. On failure an empty
            // string is returned, whatever the out parameter held.
            if (DPPMWare.DppMWCopyDPP4DataFolderpath(out path) == DPPConst.ErrorFreeCode)
            {
                DPPUtility.CreateDirectory(path);
            }
            else
            {
                path = string.Empty;
            }
            return path;
        }

        /// <summary>
        /// ホワイトバランスの保存パスを取得する
        /// </summary>
        /// <param name="index">登録順番</param>
        /// <returns>指定の登録位置に対応したパス</returns>
        public static string GetCustomWhiteBalanceFilePath(uint index)
        {
            // Each call resolves the data folder and creates the custom white balance folder. The
            // file name comes from DPPConst.CustomWBFilePathFormat, with index as the format
            // argument.
            string customWBFolderPath = Path.Combine(GetDPP4DataFolderPath(), DPPConst.ApplicationDataFolder, DPPConst.CustomWBDataFolder);
            DPPUtility.CreateDirectory(customWBFolderPath);
            return Path.Combine(customWBFolderPath, string.Format(DPPConst.CustomWBFilePathFormat, index));
        }

        /// <summary>
        /// EOS Utilityがインストールされているかチェックする
        /// </summary>
        /// <returns>インストールしているかどうか</returns>
        public static bool ConfirmEOSUtilityInstalled()
        {
            bool result = false;
            // HKLM is read through the 32-bit registry view, even in a 64-bit process. A missing
            // subkey gives false. Registry exceptions are not caught here; GetEOSUtilityExePath
            // wraps this call in a catch.
            using (RegistryKey lmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey swKey = lmKey.OpenSubKey(DPPConst.EOSUtilityInstallConfirmKey))
            {
                if (swKey != null)
                {
                    // The as-cast turns a non-string registry value into null instead of throwing,
                    // so only a non-empty string version counts as installed.
                    result = !((swKey.GetValue(DPPConst.EOSUtilityInstallVersionKey) as string).IsNullOrEmpty());
                }
            }
            return result;
        }

        /// <summary>
        /// EOSUtilityの実行ファイルのパスを取得する
        /// </summary>
        /// <returns>EOSUtilityの実行ファイルのパス</returns>
        private static string GetEOSUtilityExePath()
        {
            string exePath = string.Empty;
            try
            {
                // The install check runs first, so a path is built only when the version value
                // exists. Any exception during the lookup yields an empty string.
                if (ConfirmEOSUtilityInstalled())
                {
                    using (RegistryKey lmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey emKey = lmKey.OpenSubKey(DPPConst.EOSUtilityInstallFolderKey))
                    {
                        if (emKey != null)
                        {
                            // The install folder and the executable name are combined. If the
                            // folder value is missing, Path.Combine throws on the null, and the
                            // catch returns an empty string.
                            exePath = Path.Combine((string)emKey.GetValue(DPPConst.EOSUtilityInstallPathKey), DPPConst.EOSUtilityExeName);
                        }
                    }
                }
            }
            catch
            {
                exePath = string.Empty;
            }
            return exePath;
        }

        /// <summary>
        /// EOS Utilityを開始する
        /// </summary>
        /// <returns>開始できたかどうか</returns>
        public static bool StartEOSUtility(IntPtr windowHandle)
        {
            bool result = false;
            try
            {
                string exePath = GetEOSUtilityExePath();
                // A launch is attempted only when the resolved path names an existing file;
                // otherwise false is returned without starting anything.
                if (DPPUtility.FileExists(exePath))
                {
                    // The window handle is formatted as a 64-bit integer into the
                    // DPPConst.EOSUtilityArgument template.
                    string arguments = string.Format(DPPConst.EOSUtilityArgument, windowHandle.ToInt64());
                    // Disposing the Process object releases only the managed handle. The started
                    // program keeps running and is not waited for.
                    using (Process p = Process.Start(exePath, arguments))
                    {
                        if (p != null)
                        {
                            result = true;
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only access denial is caught. Other exceptions from Process.Start propagate to
                // the caller.
                System.Diagnostics.Debug.WriteLine("Unauthorized Access Exception " + ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// EOS MovieUtilityがインストールされているかチェックする
        /// </summary>
        /// <returns>インストールしているかどうか</returns>
        public static bool ConfirmEOSMovieUtilityInstalled()
        {
            // Counts as installed only when a non-empty path to an existing executable can be
            // resolved.
            return !(GetEOSMovieUtilityExePath().IsNullOrEmpty());
        }

        /// <summary>
        /// EOSMovieUtilityの実行ファイルのパスを取得する
        /// </summary>
        /// <returns>EOSMovieUtilityの実行ファイルのパス</returns>
        private static string GetEOSMovieUtilityExePath()
        {
            string exePath = string.Empty;
            try
            {
                // The subkey name depends on process bitness, while the base key is always opened
                // in the 32-bit view.
                string confirmKey = DPPUtility.Is32BitProcess() ?
                                        DPPConst.EOSMovieUtilityInstallConfirmKey32 : DPPConst.EOSMovieUtilityInstallConfirmKey;
                using (RegistryKey lmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (RegistryKey swKey = lmKey.OpenSubKey(confirmKey))
                {
                    if (swKey == null) { return string.Empty; }
                    // The value is taken as the full executable path. A non-string value throws on
                    // the cast and is caught below. An empty value, or a path that is not an
                    // existing file, becomes an empty string.
                    exePath = (string)swKey.GetValue(DPPConst.EOSMovieUtilityAssistantPathKey);
                    if (exePath.IsNullOrEmpty() || !DPPUtility.FileExists(exePath))
                    {
                        exePath = string.Empty;
                    }
                }
            }
            catch
            {
                exePath = string.Empty;
            }
            return exePath;
        }

        /// <summary>
        /// EOS MovieUtilityを開始する
        /// </summary>
        /// <returns>開始できたかどうか</returns>
        public static bool StartEOSMovieUtility(string filePath)
        {
            bool result = false;
            try
            {
                string exePath = GetEOSMovieUtilityExePath();
                if (!exePath.IsNullOrEmpty())
                {
                    // パスに含まれ得ない引用符は除去し、引数の分割を防ぐ
                    string arguments = string.Format(DPPConst.EOSMovieUtilityArgument, filePath?.Replace("\"", string.Empty));
                    // A null filePath yields an empty argument, since string.Format renders null
                    // as empty. Success only means Process.Start returned an object; the process
                    // is not awaited.
                    if (Process.Start(exePath, arguments) != null)
                    {
                        result = true;
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                System.Diagnostics.Debug.WriteLine("Unauthorized Access Exception " + ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// EOS Lens Registration Toolがインストールされているかチェックする
        /// </summary>
        /// <returns>インストールしているかどうか</returns>
        public static bool ConfirmEOSLensRegToolInstalled()
        {
            using (RegistryKey lmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey swKey = lmKey.OpenSubKey(DPPConst.EOSLensRegToolInstallConfirmKey))
            {
                // A missing subkey or an empty version value means not installed.
                if (swKey == null) { return false; }
                string version = (string)swKey.GetValue(DPPConst.EOSLensRegToolInstallVersionKey);
                if (version.IsNullOrEmpty()) { return false; }
                // Version parses the registry string. A malformed string throws here, and of the
                // methods shown only GetEOSLensRegToolExePath catches it.
                Version systemVersion = new Version(version);
                // Comparison is per numeric component, so 2.10 counts as newer than 2.9. An equal
                // version also qualifies because the test is >= 0.
                return systemVersion.CompareTo(new Version(DPPConst.EOSLensRegToolVersion)) >= 0;
            }
        }

        /// <summary>
        /// EOS Lens Reg Toolの実行ファイルのパスを取得する
        /// </summary>
        /// <returns>EOS Lens Reg Toolの実行ファイルのパス</returns>
        public static string GetEOSLensRegToolExePath()
        {
            string exePath = string.Empty;
            try
            {
                // The subkey that holds the version also holds the executable path, so it is
                // reopened after the check.
                if (ConfirmEOSLensRegToolInstalled())
                {
                    using (RegistryKey lmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey swKey = lmKey.OpenSubKey(DPPConst.EOSLensRegToolInstallConfirmKey))
                    {
                        exePath = (string)swKey.GetValue(DPPConst.EOSLensRegToolInstallPathKey);
                        // An empty path value, or one that is not an existing file, becomes an
                        // empty string. A non-string value throws on the cast and is caught below.
                        if (exePath.IsNullOrEmpty() || !DPPUtility.FileExists(exePath))
                        {
                            exePath = string.Empty;
                        }
                    }
                }
            }
            catch
            {
                exePath = string.Empty;
            }
            return exePath;
        }

        /// <summary>
        /// スナップショットからAF位置、切り取り位置を取得する
        /// </summary>
        /// <param name="snapShot">デフコレハンドル</param>
        /// <param name="useThumbnailProperty">サムネイルのプロパティを使用するか</param>
        /// <param name="afFrameInfoList">AF位置</param>
        /// <param name="userSetImageCropInfo">切り取り位置</param>
        /// <returns>処理結果</returns>
        public static uint GetAFFrameInfoAndUserSetCropInfoFromSnapshot(IntPtr snapShot, bool useThumbnailProperty, out List<DSFAFFrameInfo> afFrameInfoList, out DSFUserSetImageCropInfo userSetImageCropInfo)
        {
            // Outputs are created up front. An error return before the frame loop leaves an empty
            // list and default crop info, while an error after the loop leaves the collected
            // frames in place.
            afFrameInfoList = new List<DSFAFFrameInfo>();
            userSetImageCropInfo = new DSFUserSetImageCropInfo();

            uint ret = DPPMWare.DPP_ERR_INTERNAL_ERROR;

            // When useThumbnailProperty is false, thumbnailSize and thumbnailDisplayArea keep
            // their default values and are copied into every result as such.
            DPPMWare.DppSize fullviewSize = new DPPMWare.DppSize();
            DPPMWare.DppRect imageCropArea = new DPPMWare.DppRect();
            DPPMWare.DppSize thumbnailSize = new DPPMWare.DppSize();
            DPPMWare.DppRect thumbnailDisplayArea = new DPPMWare.DppRect();

            Boolean isImageCropped = false;

            // フルビューの表示サイズ
            ret = DPPMWare.DppMWGetPropertyDataWithID(snapShot, 0, (UInt32)DPPMWare.DppPropID.IMAGE_INFO_FULLVIEW_RECT_SIZE, 0, out fullviewSize);
            if (DPPMWare.IsError(ret)) { return ret; }

            // クロップ位置（フルビューのサイズにおける切り出し矩形の位置・サイズ）
            ret = DPPMWare.DppMWGetPropertyDataWithID(snapShot, 0, (UInt32)DPPMWare.DppPropID.EDIT_INFO_CROP_RECT, 0, out imageCropArea);
            if (DPPMWare.IsError(ret)) { return ret; }

            // Thumbnail size and frame area are read only on request. A failure in either aborts
            // before any AF frame is read.
            if (useThumbnailProperty)
            {
                // サムネイルの表示サイズ
                ret = DPPMWare.DppMWGetPropertyDataWithID(snapShot, 0, (UInt32)DPPMWare.DppPropID.IMAGE_INFO_THUMBNAIL_SIZE, 0, out thumbnailSize);
                if (DPPMWare.IsError(ret)) { return ret; }

                // AFフレーム描画領域（サムネイルのサイズにおける補正された矩形）
                ret = DPPMWare.DppMWGetPropertyDataWithID(snapShot, 0, (UInt32)DPPMWare.DppPropID.DISPLAY_INFO_THUMBNAIL_FRAME, 0, out thumbnailDisplayArea);
                if (DPPMWare.IsError(ret)) { return ret; }
            }

            // AF位置
            IntPtr array = IntPtr.Zero;
            // The frame array is fetched after the properties, so each frame can be given the same
            // size and crop context.
            ret = DPPMWare.DppMWGetAFFrameArrayFromSnapshot(snapShot, out array);
            if (DPPMWare.IsError(ret)) { return ret; }

            //配列数取得
            int count = 0;
            ret = GetArrayCount(array, out count);
            if (DPPMWare.IsError(ret)) { return ret; }

            for (int i = 0; i < count; i++)
            {
                DPPMWare.DppAFFrame aFFrame = new DPPMWare.DppAFFrame();
                ret = DPPMWare.DppMWGetAFFrameArrayItem(array, i, out aFFrame);
                // A frame that cannot be read is skipped, so the list may hold fewer entries than
                // count.
                if (DPPMWare.IsError(ret)) { continue; }

                DSFAFFrameInfo dsfAFFrame = new DSFAFFrameInfo();
                // Every frame receives its own copy of the shared fullview size, crop rectangle,
                // thumbnail size and display area, so each DSFAFFrameInfo carries everything
                // needed to position it.
                dsfAFFrame.FullviewSize = fullviewSize.ConvertToSize();
                dsfAFFrame.ImageCropArea = imageCropArea.ConvertToRectangle();
                dsfAFFrame.ThumbnailSize = thumbnailSize.ConvertToSize();
                dsfAFFrame.ThumbnailDisplayArea = thumbnailDisplayArea.ConvertToRectangle();
                // A focus value of exactly 1 marks the frame as in focus; any other value is
                // treated as not in focus.
                dsfAFFrame.IsFocus = (aFFrame.focus == 1);
                // The four corner points are copied in point1 to point4 order.
                dsfAFFrame.Points = new System.Drawing.Point[]
                {
                    aFFrame.frame.point1.ConvertToPoint(),
                    aFFrame.frame.point2.ConvertToPoint(),
                    aFFrame.frame.point3.ConvertToPoint(),
                    aFFrame.frame.point4.ConvertToPoint(),
                };

                afFrameInfoList.Add(dsfAFFrame);
            }

            // クロップ有効属性
            ret = DPPMWare.DppMWGetPropertyDataWithID(snapShot, 0, (UInt32)DPPMWare.DppPropID.EDIT_INFO_CROP_EFFECTIVE_ATTRIBUTE, 0, out isImageCropped);
            // This flag is read last. A failure here returns the error after the frames have
            // already been added to the list.
            if (DPPMWare.IsError(ret)) { return ret; }

            // The crop info repeats the rectangle and sizes already copied into each frame, and
            // adds the flag saying whether the crop is in effect.
            userSetImageCropInfo.IsImageCropped = isImageCropped;
            userSetImageCropInfo.ImageCropArea = imageCropArea.ConvertToRectangle();
            userSetImageCropInfo.FullviewSize = fullviewSize.ConvertToSize();
            userSetImageCropInfo.ThumbnailSize = thumbnailSize.ConvertToSize();
            userSetImageCropInfo.ThumbnailDisplayArea = thumbnailDisplayArea.ConvertToRectangle();

            // ret holds the successful status of the last property read.
            return ret;
        }

        /// <summary>
        /// バッチ処理スクリプトに指定のパスの情報が存在しているかチェックする
        /// </summary>
        /// <param name="inSrcFilePath">変換対象のRAWファイルパス</param>
        /// <param name="inDstFilePathArray">変換後ファイルパスリスト</param>
        /// <param name="oldBatchScriptFilePath">旧バッチスクリプトファイルパス（自動更新用）</param>
        /// <param name="existInvalidFile">存在するかどうか（無ければtrue、あったらfalse）</param>
        /// <returns></returns>
        public static uint ExistBatchDestFilePath(string inSrcFilePath, string[] inDstFilePathArray, string[] oldBatchScriptFilePath, out bool existInvalidFile)
        {
            // Starts as true, so every error return reports the path as not found. It becomes
            // false only when the middleware check succeeds and finds an existing entry.
            existInvalidFile = true;

            // The source path is copied to unmanaged memory as UTF-16. The finally block frees it
            // with FreeHGlobal.
            IntPtr srcFileName = Marshal.StringToHGlobalUni(inSrcFilePath);

            IntPtr dstFilePathArray = IntPtr.Zero;
            IntPtr oldFilePathArray = IntPtr.Zero;

            try
            {
                uint ret = DPPMWare.DPP_ERR_INTERNAL_ERROR;

                ret = DPPMWare.DppMWCreatePathArray(out dstFilePathArray);
                if (DPPMWare.IsError(ret))
                {
                    return ret;
                }
                // Each destination path is appended in order. The first failed add stops the whole
                // check with that error code.
                foreach (var item in inDstFilePathArray)
                {
                    ret = DPPMWare.DppMWAddPathArrayItem(dstFilePathArray, item);
                    if (DPPMWare.IsError(ret))
                    {
                        return ret;
                    }
                }

                ret = DPPMWare.DppMWCreatePathArray(out oldFilePathArray);
                if (DPPMWare.IsError(ret))
                {
                    return ret;
                }
                // The old script files to search are gathered into a second path array in the same
                // way; any failed add aborts.
                foreach (var item in oldBatchScriptFilePath)
                {
                    ret = DPPMWare.DppMWAddPathArrayItem(oldFilePathArray, item);
                    if (DPPMWare.IsError(ret))
                    {
                        return ret;
                    }
                }

                //バッチスクリプトファイル内の既存ファイルパスをチェック
                bool exist = false;
                // The middleware receives the source path, the new destinations and the old script
                // files, and reports through exist whether a matching path is already recorded.
                ret = DPPMWare.DppMWCheckSaveFilepathWithBatchScripts(srcFileName, dstFilePathArray, oldFilePathArray, out exist);
                if (DPPMWare.IsError(ret))
                {
                    return ret;
                }
                // The output is the inverse of exist: true means no existing entry was found.
                existInvalidFile = !exist;
            }
            finally
            {
                //ファイルパス配列を解放する
                if (oldFilePathArray != IntPtr.Zero)
                {
                    // The arrays are released in reverse order of creation, then the unmanaged
                    // string. Handles that were never created are still zero and are skipped.
                    DPPMWare.DppMWRelease(oldFilePathArray);
                    oldFilePathArray = IntPtr.Zero;
                }

                //ファイルパス配列を解放する
                if (dstFilePathArray != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(dstFilePathArray);
                    dstFilePathArray = IntPtr.Zero;
                }
                
                if (srcFileName != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(srcFileName);
                    srcFileName = IntPtr.Zero;
                }
            }

            // Success is reported after the check; the answer itself is in existInvalidFile.
            return DPPConst.ErrorFreeCode;
        }

        /// <summary>
        /// バッチ処理スクリプトのパスのリストを取得する
        /// </summary>
        /// <returns>バッチ処理スクリプトのパスのリスト</returns>
        public static string[] GetExistBatchScriptFile()
        {
            // Lists only files directly in the batch folder, not subfolders. The folder is created
            // first, so a missing folder gives an empty array rather than an exception.
            return Directory.GetFiles(GetDPP4BatchTempFolderPath());
        }

        /// <summary>
        /// プリンタープラグインの情報を取得する
        /// </summary>
        /// <param name="pluginPrintInfoList">プラグイン一覧</param>
        /// <returns>取得結果</returns>
        public static uint EnumPrintPluginInfo(out Tuple<uint, string>[] pluginPrintInfoList)
        {
            // Preset to an empty array, then overwritten through the middleware call's out
            // argument.
            pluginPrintInfoList = new Tuple<uint, string>[0];
            return DPPMWare.DppMWGetPluginPrintInfoArray(out pluginPrintInfoList);
        }

        /// <summary>
        /// 読み取り専用と隠し属性をとる
        /// 取得した属性をActionで返すので、不要になったら呼び出しが必要な状態になる
        /// </summary>
        /// <param name="file">対象ファイルパス</param>
        public static Action UnflagReadOnlyAndHiddenFileAttributes(string file)
        {
            // attr starts as Normal but is replaced by the file's real attributes before anything
            // is changed.
            FileAttributes attr = FileAttributes.Normal;
            try
            {
                attr = File.GetAttributes(file);
                // Only the ReadOnly and Hidden bits are cleared; other bits such as Archive are
                // kept. A file with ReadOnly, Hidden and Archive is left with Archive only.
                File.SetAttributes(file, attr & ~(FileAttributes.ReadOnly | FileAttributes.Hidden));
            }
            catch
            {
                // If reading or changing the attributes fails, a no-op action is returned, so the
                // caller can always invoke the result.
                return () => { };
            }
            // The closure captures the original attributes and writes them back when invoked.
            // Failures during the restore, for example if the file no longer exists, are
            // swallowed.
            return () =>
            {
                try
                {
                    File.SetAttributes(file, attr);
                }
                catch { }
            };
        }

        /// <summary>
        /// RAW画像サイズに応じたソート用のRAWタイプを算出する
        /// </summary>
        /// <param name="rawImageSize">RAW画像サイズ</param>
        /// <returns>ソート用のRAWタイプ</returns>
        public static int RawImageSizeToRAWKindForSort(uint rawImageSize)
        {
            // Maps middleware size codes to a sort key. Unknown codes and the explicit other code
            // share 0, movies come next at 1, the RAW variants follow in the listed order, and the
            // out-of-range code sorts last at 9.
            switch (rawImageSize)
            {
                case 0xFFFFFFFF:
                    return 9; // 範囲外
                case 0x40000000:
                    return 0; // その他
                case 0x00000000:
                    return 1; // 動画
                case 0x00000001:
                    return 2; // ファイルのRAW
                case 0x00000002:
                    return 3; // ファイルのMRAW
                case 0x10000001:
                    return 4; // ファイルのsRAW1
                case 0x10000002:
                    return 5; // ファイルのsRAW2
                case 0x20000000:
                    return 6; // ファイルのCRAW
                case 0x80000000:
                    return 7; // ファイルのCMRAW
                case 0x01000000:
                    return 8; // ファイルのCsRAW1
                default: // 想定外の値
                    return 0; // その他
            }
        }
    }
}
