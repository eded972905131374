/*
 * Downloads a list of URLs one at a time into a new GUID-named folder under the temp directory,
 * then moves every file into the target directory. The constructor builds five parallel lists
 * indexed alike: the URL, a DownloadCommon instance, the last percent reported, the final path and
 * the temp path. It then starts the first download. Each completion callback counts the finish
 * under a lock and starts the next index. Once the count reaches the list length without cancel or
 * error, a background task moves the temp files and sends the final status back through the UI
 * dispatcher. A 30-second timer cancels everything when the progress bar stalls, and updateStatus
 * sets the message text and which of the two buttons is enabled.
 */
using System;
using System.Net;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using UpdaterDownloader.Properties;

namespace UpdaterDownloader
{
    public partial class DownloadMainWindow : Window
    {

        // システムメニュー（閉じるボタン）非表示
        private const int GWL_STYLE = -16;
        /// <summary>
        /// This bit is cleared from GWL_STYLE in OnSourceInitialized, which removes the title bar's
        /// system menu and its close button.
        /// </summary>
        private const int WS_SYSMENU = 0x80000;

        // Alt+F4無効  
        private static readonly int WM_SYSKEYDOWN = 0x0104;
        /// <summary>
        /// WndProc swallows WM_SYSKEYDOWN carrying this virtual key, so Alt+F4 cannot close the
        /// window.
        /// </summary>
        private static readonly int VK_F4 = 0x73;

        /// <summary>
        /// CANCEL, COMPLETE and ERROR are the only states in which DownloadMainClose lets the
        /// window close.
        /// </summary>
        enum STATUS
        {
            INIT,
            DOWNLOAD,
            CANCEL,
            COMPLETE,
            ERROR,
            COPY
        }
        /// <summary>
        /// Written on the UI thread and inside DownloadFileCompleted; the completion handler reads
        /// it while holding syncObject.
        /// </summary>
        private STATUS status;
        // ダウンロード用クラスの配列
        private List<DownloadCommon> downloadUtilityList;
        // プログレス用値
        private List<int> downloadUtilityProgress;
        // ダウンロードURL
        private List<String> targetUrl;
        // ダウンロードファイルPath
        private List<String> downloadFilePathList;
        /// <summary>
        /// Entry i here pairs with entry i of targetUrl, downloadUtilityList,
        /// downloadUtilityProgress and downloadFilePathList.
        /// </summary>
        private List<String> downloadTmpFilePathList;
        // ダウンロード完了件数
        private int dlCompletedNum;
        // ダウンロード中の排他制御で使う用のラッチ
        private object syncObject;

        // ウィンドウを作成したスレッドのDispatcher
        private Dispatcher disp = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// The native handle exists from this point, so the style change can be applied before the
        /// window is shown.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            var hwnd = new WindowInteropHelper(this).Handle;

            // ウィンドウスタイルを変更する
            var style = GetWindowLong(hwnd, GWL_STYLE);
            // Only the system-menu bit is removed; every other style bit is written back
            // unchanged.
            style &= ~WS_SYSMENU;
            SetWindowLong(hwnd, GWL_STYLE, style);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Created only when at least one URL gets usable paths; it stays null when the constructor
        /// ends in ERROR.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Progress bar value at the previous tick; the same value on the next tick means 30
        /// seconds without progress.
        /// </summary>
        private double beforeProgressValue;

        public DownloadMainWindow(String appname , List<String> urlList, String dir)
        {
            InitializeComponent();

            // Alt+F4無効
            this.Loaded += (o, e) =>
            {
                // The hook is installed after Loaded because the window handle is needed to look
                // up the HwndSource.
                HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                source.AddHook(WndProc);
            };

            this.DataContext = this;

            //ダウンロードクラスの初期化
            this.downloadUtilityList = new List<DownloadCommon>();
            this.downloadFilePathList = new List<string>();
            this.downloadTmpFilePathList = new List<string>();
            this.downloadUtilityProgress = new List<int>();
            this.targetUrl = new List<string>();
            // INIT disables both buttons until the constructor either starts a download or ends in
            // ERROR.
            this.updateStatus(STATUS.INIT);
            this.syncObject = new object();

            // 表示関連の処理
            this.UpdaterVerLabel.Content = appname;
            this.startButton.Content = UpdaterDownloader.Properties.Resources.ButtonClose;
            this.cancelButton.Content = UpdaterDownloader.Properties.Resources.ButtonCancel;
            this.progressWindow.Title = UpdaterDownloader.Properties.Resources.WindowTitleDownloading;

            // Temp領域以下にダウンロードディレクトリを作成する。
            String tempPath = Path.GetTempPath();
            Guid guid = Guid.NewGuid();
            // GetTempPath ends with a separator, so the folder sits directly under it, e.g. the
            // temp path followed by "{" plus the GUID plus "}".
            tempPath = tempPath + "{" + guid + "}"; 
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            // A URL is kept only if both its final and temp paths resolve; skipped URLs leave no
            // gap, so all five lists stay aligned.
            for (int i = 0; i < urlList.Count; i++)
            {
                DownloadCommon downloadUtility = new DownloadCommon();
                // ダウンロード先のシステム上のパス名
                String downloadFilePath = DownloadCommon.getDownloadFilePath(urlList[i], dir, true, null);
                String downloadTmpFilePath = DownloadCommon.getDownloadFilePath(urlList[i], tempPath, true, null);

                if (downloadFilePath != null && downloadTmpFilePath != null)
                {
                    this.targetUrl.Add(urlList[i]);
                    this.downloadUtilityList.Add(downloadUtility);
                    this.downloadUtilityProgress.Add(0);
                    this.downloadFilePathList.Add(downloadFilePath);
                    this.downloadTmpFilePathList.Add(downloadTmpFilePath);
                }
            }

            if(this.targetUrl.Count > 0)
            {
                // Only index 0 starts here; each later file is started from DownloadFileCompleted,
                // so at most one download runs at a time.
                this.downloadUtilityList[0].DownloadFile(this.targetUrl[0], this.downloadTmpFilePathList[0], DownloadProgressCallback, DownloadFileCompleted);
                this.updateStatus(STATUS.DOWNLOAD);

                timer = new DispatcherTimer(DispatcherPriority.Normal);
                timer.Interval = new TimeSpan(0, 0, 30);
                timer.Tick += new EventHandler(downloadHeartBeat);
                beforeProgressValue = 0.0;
                timer.Start();
            }
            else
            {
                // With no usable URL, ERROR enables the close button; timer is still null here,
                // and the ERROR branch is the only one that checks for that.
                this.updateStatus(STATUS.ERROR);
            }

        }

        private void downloadHeartBeat(object sender, EventArgs e)
        {
            // Exact comparison of the bar value; any progress report with a nonzero change moves
            // it, so equality means nothing arrived during the interval.
            if (beforeProgressValue == this.progressBar.Value)
            {
                // ダウンロードの更新がなければ30秒でキャンセルする
                for (int i = 0; i < downloadUtilityList.Count; i++)
                {
                    downloadUtilityList[i].CancelDownload();
                }

                this.cleanDownloadFile();
                this.updateStatus(STATUS.ERROR);
            }
            beforeProgressValue = this.progressBar.Value;
        }


        /// <summary>
        /// Setting handled stops default processing of Alt+F4; every other message passes through
        /// with handled left as it was.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Alt+F4押下時のハンドリング
            if (msg == WM_SYSKEYDOWN && wParam.ToInt32() == VK_F4)
            {
                handled = true;
            }

            return IntPtr.Zero;
        }

        private void DownloadMainClose(object sender, System.ComponentModel.CancelEventArgs e)
        {

            // ボタン状態が不正の場合は閉じないようにする
            if (status == STATUS.CANCEL || status == STATUS.COMPLETE || status == STATUS.ERROR)
            {
                e.Cancel = false;
            }
            else
            {
                // DOWNLOAD, COPY and INIT keep the window open, so it cannot be closed while files
                // are transferring or being moved.
                e.Cancel = true;
            }

            // True only in COMPLETE, so the caller sees success only after every file was moved
            // into place.
            DialogResult = (status == STATUS.COMPLETE);
        }

        private void DownloadProgressCallback(Object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // Marshalled to the UI thread because the progress bar and the per-file percent list
            // are touched here.
            disp.Invoke(() => {
                double diff = 0;
                for (int i = 0; i < downloadUtilityList.Count; i ++)
                {
                    if (downloadUtilityList[i].checkSameWebClient(sender))
                    {
                        // Each file contributes at most 100 / count to the bar. With 3 files and
                        // one going from 40 to 70 percent, diff is 30 and the bar rises by 10.
                        diff = e.ProgressPercentage - downloadUtilityProgress[i];
                        downloadUtilityProgress[i] = e.ProgressPercentage;
                        break;
                    }
                }

                // If no entry matches the sender, diff stays 0 and the bar does not move.
                progressBar.Value = progressBar.Value + diff / targetUrl.Count;

            });
        }

        /// <summary>
        /// Deletes only the temp copies, never the destination files, and swallows any exception so
        /// cleanup cannot block the status change that follows.
        /// </summary>
        private void cleanDownloadFile()
        {
            try
            {
                for (int i = 0; i < this.downloadTmpFilePathList.Count; i++)
                {
                    if (File.Exists(this.downloadTmpFilePathList[i]))
                    {
                        File.Delete(this.downloadTmpFilePathList[i]);
                    }
                }
            }
            catch
            {

            }
        }

        private void DownloadFileCompleted(Object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(this.syncObject, ref lockTaken);
                // Incremented first so it doubles as the next index: after file 0 finishes it is
                // 1, the index started below.
                this.dlCompletedNum++;
                // キャンセル時
                if (this.status == STATUS.CANCEL)
                {
                    // 削除
                    this.cleanDownloadFile();
                    // Returning still runs the finally block, where the CANCEL status keeps the
                    // move step from starting.
                    return;
                }

                // 異常時
                if (e.Error != null)
                {
                    System.Console.WriteLine(e.Error);
                    this.cleanDownloadFile();
                    // ERROR is set before finally runs, so the move step is skipped.
                    updateStatus(STATUS.ERROR);
                    return;
                }

                // 次のファイルのダウンロードを開始
                if (dlCompletedNum < this.targetUrl.Count)
                {
                    // With 3 URLs, finishing the first makes the count 1, which is below 3, so
                    // index 1 starts. After the third finishes the count is 3, nothing starts, and
                    // finally begins the move.
                    this.downloadUtilityList[dlCompletedNum].DownloadFile(targetUrl[dlCompletedNum], this.downloadTmpFilePathList[dlCompletedNum], DownloadProgressCallback, DownloadFileCompleted);
                    this.updateStatus(STATUS.DOWNLOAD);
                }
            }
            finally
            {
                // The move starts only when the last download has completed and neither cancel nor
                // error was recorded.
                if (this.dlCompletedNum == targetUrl.Count && status != STATUS.CANCEL && status != STATUS.ERROR)
                {
                    this.updateStatus(STATUS.COPY);
                    // File moves run off the UI thread; status updates go back through disp.Invoke
                    // because they touch controls.
                    Task.Factory.StartNew(() =>
                    {
                        bool copyStatus = true;

                        // ダウンロードが無事完了した時は、Temp領域のファイルをコピー先に移動する
                        try
                        {
                            for (int i = 0; i < this.downloadTmpFilePathList.Count; i++)
                            {
                                // The existing destination file is deleted first, because
                                // File.Move throws when the target already exists.
                                if (File.Exists(this.downloadFilePathList[i]))
                                {
                                    File.Delete(this.downloadFilePathList[i]);
                                }
                                File.Move(this.downloadTmpFilePathList[i], this.downloadFilePathList[i]);
                            }
                        }
                        catch
                        {
                            // A failure partway leaves earlier files already moved, but the whole
                            // operation is reported as an error.
                            copyStatus = false;
                        }

                        // 正常
                        if (copyStatus)
                        {
                            disp.Invoke(() =>
                            {
                                this.updateStatus(STATUS.COMPLETE);
                            });

                        }
                        else
                        {
                            disp.Invoke(() =>
                            {
                                // Deletes the temp files that were not yet moved.
                                this.cleanDownloadFile();
                                this.updateStatus(STATUS.ERROR);
                            });
                        }
                    });
                }

                // Released last, so the decision to start the move is made under the same lock as
                // the counter update.
                if (lockTaken) Monitor.Exit(this.syncObject);
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // COMPLETE時はInstallerを起動させるために、trueをセット
            if (status == STATUS.COMPLETE)
            {
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }

            //  INIT時は画面を閉じない
            if (status != STATUS.INIT)
            {
                this.Close();
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // キャンセルボタンを押すと、ダウンロードを中止する
            for (int i = 0; i < downloadUtilityList.Count; i++)
            {
                // Every DownloadCommon instance is cancelled, including those whose download has
                // not yet started.
                downloadUtilityList[i].CancelDownload();
            } 

            // CANCEL enables the close button and stops the heartbeat timer.
            this.updateStatus(STATUS.CANCEL);
        }

        /// <summary>
        /// Stores the state first, then sets the message text and enables or disables the two
        /// buttons to match it.
        /// </summary>
        private void updateStatus(STATUS s)
        {
            this.status = s;

            if (s == STATUS.INIT)
            {
                String text = UpdaterDownloader.Properties.Resources.StartMessage;
                this.textBlock.Content = text;

                this.startButton.IsEnabled = false;
                this.cancelButton.IsEnabled = false;
            }
            else if (s == STATUS.DOWNLOAD)
            {
                String text = UpdaterDownloader.Properties.Resources.DownloadProgress;
                // The counter is zero-based, so with dlCompletedNum 1 and 3 URLs the label reads
                // "[ 2 / 3 ]".
                this.textBlock.Content = text + "[ " + (dlCompletedNum + 1) + " / " + this.targetUrl.Count + " ]";

                this.startButton.IsEnabled = false;
                this.cancelButton.IsEnabled = true;
            }
            else if (s == STATUS.COMPLETE)
            {
                String text = UpdaterDownloader.Properties.Resources.DownloadComplete;
                this.textBlock.Content = text;

                this.startButton.IsEnabled = true;
                this.cancelButton.IsEnabled = false;

                // The timer is stopped here so the heartbeat cannot report a stall after the work
                // is over.
                timer.Stop();
            }
            else if (s == STATUS.CANCEL)
            {
                String text = UpdaterDownloader.Properties.Resources.DownloadCanceled;
                this.textBlock.Content = text;

                this.startButton.IsEnabled = true;
                this.cancelButton.IsEnabled = false;

                timer.Stop();

            }
            else if (s == STATUS.ERROR)
            {
                String text = UpdaterDownloader.Properties.Resources.ErrorOccurred;
                this.textBlock.Content = text;

                this.startButton.IsEnabled = true;
                this.cancelButton.IsEnabled = false;

                if (timer != null) timer.Stop();
            }
            else if (s == STATUS.COPY)
            {
                String text = UpdaterDownloader.Properties.Resources.CopyDLFile;
                this.textBlock.Content = text;

                // Both buttons are disabled while files are moved, and DownloadMainClose also
                // refuses to close in COPY.
                this.startButton.IsEnabled = false;
                this.cancelButton.IsEnabled = false;

                timer.Stop();
            }

        }
    }
}
