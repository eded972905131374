/*
 * Checks a server, URL or local folder for an updater data package that matches this application,
 * and downloads the .bin files that are missing. At startup, App reads the command-line arguments,
 * then reads config.yml next to the executable, which can override them. It stops if another
 * process with the same name is running, then passes name, version, Win32 flag and generation
 * version to UpdaterChecker. UpdaterChecker fetches an XML index and collects the text of each
 * Component element whose ID, Version and GenVersion match. App resolves those URLs, uses
 * DownloadCommon to keep the ones not yet saved (or forced), asks the user, and hands the rest to
 * DownloadMainWindow.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Text.RegularExpressions;
using System.Windows;

namespace UpdaterDownloader
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Gives this windowed process a console so that the Console output written by printHelp
        /// can be seen.
        /// </summary>
        [DllImport("kernel32.dll")]
         static extern bool AllocConsole();

        [DllImport("User32.dll")]
        static extern int ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("User32.dll")]
        extern static bool SetForegroundWindow(IntPtr hWnd);
        const int SW_SHOWNORMAL = 1;


        #region const member
        /// <summary>
        /// Static so the static message helpers can read it. AppStartup overwrites it with
        /// displayName before any message box is shown, so every dialog carries the application's
        /// display name rather than the resource text.
        /// </summary>
        static String WindowTitle = UpdaterDownloader.Properties.Resources.WindowTitle;
        #endregion

        /// <summary>
        /// parseArgument fills these settings first and parseYaml fills them second, so a key
        /// present in config.yml overwrites the matching command-line value.
        /// </summary>
        String appName = null;
        String appVersion = null;
        String osVer = null;
        String displayName = null;
        /// <summary>
        /// Stays on the official server unless -d/--dir, -u/--url or a Dir:/Url: config line
        /// switches it to LOCAL_DIR or LOCAL_SERVER.
        /// </summary>
        UpdaterChecker.CONNECT_MODE mode = UpdaterChecker.CONNECT_MODE.OFFICIAL_SERVER;
        String connectUrl = null;
        bool isWin32 = false;
        string genVersion = null;

        bool isDebug = false;
        bool forceMode = false;
        String saveDir = null;
        /// <summary>
        /// File names that are downloaded again even when a file of that name already exists in the
        /// save folder; AppStartup fills it.
        /// </summary>
        List<String> forceFileList;

        public App()
        {
            // All work happens in AppStartup, which ends the process itself through
            // Environment.Exit on every path.
            this.Startup += AppStartup;
        }
        private static void AlreadyLaunchedMessage()
        {
            MessageBox.Show(UpdaterDownloader.Properties.Resources.AlreadyLaunched, WindowTitle, MessageBoxButton.OK, MessageBoxImage.Information);

        }
        private static void ErrorMessage()
        {
            MessageBox.Show(UpdaterDownloader.Properties.Resources.CannotConnect, WindowTitle, MessageBoxButton.OK, MessageBoxImage.Information);

        }
        private static void LatestMessage()
        {
            MessageBox.Show(UpdaterDownloader.Properties.Resources.AlreadyNew, WindowTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        private static void ShutdownMessage(string app)
        {
            MessageBox.Show(UpdaterDownloader.Properties.Resources.UpdaterDLComp, WindowTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        private static void TargetDirectoryError()
        {
            MessageBox.Show(UpdaterDownloader.Properties.Resources.FolderExists, WindowTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        /// <summary>
        /// Passes app and ver as format arguments to the UpdaterAvailable resource text and adds
        /// the download-size warning on a new line. Returns true only when the user clicks Yes.
        /// </summary>
        private static bool ConfirmMessage(string app, string ver)
        {
            var q = string.Format(UpdaterDownloader.Properties.Resources.UpdaterAvailable, app, ver);
            var r = UpdaterDownloader.Properties.Resources.WarningDLSize;
            MessageBoxResult ret = MessageBox.Show(q + "\n" + r, WindowTitle, MessageBoxButton.YesNo, MessageBoxImage.Information);
            if( ret == MessageBoxResult.Yes )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the file line by line with regular expressions instead of a YAML parser, so a
        /// later line for the same key replaces an earlier one. A missing file leaves every setting
        /// as parseArgument left it. Returns 0 on both paths, so the non-zero exit check in
        /// AppStartup does not trigger from here.
        /// </summary>
        private int parseYaml(String config_path)
        {
            if( !File.Exists(config_path) )
            { 
                return 0; 
            }

            StreamReader file = new StreamReader(config_path);
            string line;
            while ((line = file.ReadLine()) != null)
            {
                // The patterns are not anchored, so "DisplayName: X" also matches the Name
                // pattern, "GenVersion: 2" also matches Version, and "SaveDir: p" also matches
                // Dir. The else-if chain below tests the longer key first, so each line sets only
                // one setting.
                Match displayNameMatch = Regex.Match(line, "DisplayName: (.+)");
                Match nameMatch = Regex.Match(line, "Name: (\\w+)");
                Match versionMatch = Regex.Match(line, "Version: ([\\d.]+)");
                Match osMatch = Regex.Match(line, "OS: (\\w+)");
                Match debugMatch = Regex.Match(line, "Debug: (\\w+)");
                Match forceMatch = Regex.Match(line, "Force: (\\w+)");
                Match saveDirMatch = Regex.Match(line, "SaveDir: (.+)");
                Match dirMatch = Regex.Match(line, "Dir: (.+)");
                Match urlMatch = Regex.Match(line, "Url: (.+)");
                Match win32Match = Regex.Match(line, "Win32: (\\w+)");
                Match genVersionMatch = Regex.Match(line, "GenVersion: (\\w+)");

                if (displayNameMatch.Success)
                {
                    displayName = displayNameMatch.Groups[1].Value;
                }
                else if (nameMatch.Success)
                {
                    appName = nameMatch.Groups[1].Value;
                    // Name falls back to display name only when neither an argument nor an earlier
                    // DisplayName line has set one. After a command line with two or more
                    // arguments, displayName is already set, so a Name line changes only appName.
                    if (null == displayName)
                    {
                        displayName = appName;
                    }
                }
                else if( genVersionMatch.Success )
                {
                    genVersion = genVersionMatch.Groups[1].Value;
                }
                else if (versionMatch.Success)
                {
                    appVersion = versionMatch.Groups[1].Value;
                }
                else if (osMatch.Success)
                {
                    osVer = osMatch.Groups[1].Value;
                }
                else if (debugMatch.Success)
                {
                    // Only the exact strings "true" or "1" switch the flag on. Any other value,
                    // such as "True", sets it to false, even if --debug set it to true earlier.
                    isDebug = ((debugMatch.Groups[1].Value == "true") || (debugMatch.Groups[1].Value == "1"));
                }
                else if (forceMatch.Success)
                {
                    forceMode = ((forceMatch.Groups[1].Value == "true") || (forceMatch.Groups[1].Value == "1"));
                }
                else if (win32Match.Success)
                {
                    isWin32 = ((win32Match.Groups[1].Value == "true") || (win32Match.Groups[1].Value == "1"));
                }
                else if (saveDirMatch.Success)
                {
                    saveDir = saveDirMatch.Groups[1].Value;
                }
                else if (dirMatch.Success)
                {
                    // Dir and Url share connectUrl, so whichever of those lines comes last decides
                    // both the path and the connection mode.
                    connectUrl = dirMatch.Groups[1].Value;
                    mode = UpdaterChecker.CONNECT_MODE.LOCAL_DIR;
                }
                else if (urlMatch.Success)
                {
                    connectUrl = urlMatch.Groups[1].Value;
                    mode = UpdaterChecker.CONNECT_MODE.LOCAL_SERVER;
                }

            }
            return 0;
        }

        /// <summary>
        /// Waits for a key after printing so the new console stays readable; AppStartup then exits.
        /// </summary>
        private void printHelp()
        {
            AllocConsole();

            Console.WriteLine("Usage:");
            Console.WriteLine("    UpdaterDownLoader.exe <AppName> <Version> [Option]");
            Console.WriteLine("        <AppName>          : Application Name in XML on Server.");
            Console.WriteLine("        <AppVersion>        : Application Version in XML on Server.");
            Console.WriteLine("        -n | --name <DisplayName> : Application Name for Message Dialog.");
            Console.WriteLine("         --win32                  : Get updater for Windows 32bit");
            Console.WriteLine("        --gen <GenVersion>            : Supported version between DPP and DLTool(Neural network Image Processing Tool).");
            Console.WriteLine("        -sd | --sdir <path>     : Set local save folder path.");
            Console.WriteLine("        --debug                  : Enable Debug mode.");
            Console.WriteLine("        --os <os>               : OS Version for Debug.");
            Console.WriteLine("        -f  | --force              : IF file already exist, force to overwrite download file.");
            Console.WriteLine("        -d | --dir <path>     : Set local folder path replaced by server path.");
            Console.WriteLine("        --url <URL>            : Set local server url. test server etc.");
            Console.WriteLine("        -h | --help               : Print Help. This Message.");
            Console.ReadKey();
        }
        /// <summary>
        /// The first two arguments are the application name and version, and options start at index
        /// 2; unknown options are ignored. If fewer than two arguments are given, nothing is set,
        /// and AppStartup later shows help unless config.yml supplies Name and Version. An option
        /// that takes a value moves i forward and stops the loop when the value is missing. For
        /// example, "Foo 1.2.3 -n Bar --os" sets displayName to "Bar" and leaves osVer null.
        /// Returns 0 in every case.
        /// </summary>
        private int parseArgument(String[] arg)
        {
            if( arg.Length < 2 )
            {
                return 0;
            }
            appName = arg[0];
            appVersion = arg[1];
            if (null == displayName)
            {
                displayName = appName;
            }

            for (int i = 2; i < arg.Length; i++)
            {
                if (arg[i] == "--debug")
                {
                    isDebug = true;
                }
                else if( arg[i] == "--win32" )
                {
                    isWin32 = true;
                }
                else if (arg[i] == "--os")
                {
                    ++i;
                    if (i >= arg.Length)
                    {
                        break;
                    }
                    osVer = arg[i];
                }
                else if (arg[i] == "--gen")
                {
                    ++i;
                    if (i >= arg.Length)
                    {
                        break;
                    }
                    genVersion = arg[i];
                }
                else if (arg[i] == "-n" || arg[i] == "--name")
                {
                    ++i;
                    if (i >= arg.Length)
                    {
                        break;
                    }
                    displayName = arg[i];
                }
                else if (arg[i] == "-f" || arg[i] == "--force")
                {
                    forceMode = true;
                }
                else if (arg[i] == "-sd" || arg[i] == "--sdir")
                {
                    ++i;
                    if (i >= arg.Length)
                    {
                        break;
                    }
                    saveDir = arg[i];
                }
                else if (arg[i] == "-d" || arg[i] == "--dir")
                {
                    ++i;
                    // The mode is changed before the bounds check, so a trailing -d with no path
                    // still selects LOCAL_DIR while connectUrl keeps its previous value.
                    mode = UpdaterChecker.CONNECT_MODE.LOCAL_DIR;
                    if (i >= arg.Length)
                    {
                        break;
                    }
                    connectUrl = arg[i];
                }
                else if (arg[i] == "-u" || arg[i] == "--url")
                {
                    ++i;
                    mode = UpdaterChecker.CONNECT_MODE.LOCAL_SERVER;
                    if (i >= arg.Length)
                    {
                        break;
                    }
                    connectUrl = arg[i];
                }
            }

            return 0;
        }
        /// <summary>
        /// Copies the UTF-16 path that the shell returns. The using block then disposes the
        /// SafeCoTaskMemHandle, which frees the shell-allocated buffer only after the copy is made.
        /// </summary>
        public static string uduSHGetKnownFolderPath(Guid knownFolderID, uint flags, IntPtr tokenHandle)
        {
            using (var safeHandle = NativeMethods.SHGetKnownFolderPath(ref knownFolderID, flags, tokenHandle))
            {
                return Marshal.PtrToStringUni(safeHandle.DangerousGetHandle());
            }
        }


        /// <summary>
        /// Matches by process name, so any other running process with the same executable name
        /// counts. On the first such process it shows the already-launched message and returns
        /// false.
        /// </summary>
        private bool checkOlderProcess()
        {
            bool ret = true;
            Process currentProc = Process.GetCurrentProcess();
            Process[] targetProcs = Process.GetProcessesByName(currentProc.ProcessName);
            foreach (Process proc in targetProcs)
            {
                if (proc.Id == currentProc.Id)
                {
                    continue;
                }
                ret = false;
                AlreadyLaunchedMessage();
                break;

            }
            return ret;
        }

        /// <summary>
        /// The order matters. Help comes first, then arguments, then config (so config wins), then
        /// the required name and version check, then the title, then single-instance, index fetch,
        /// URL extraction, save folder, filtering, confirmation and download. Every path, including
        /// the one after the download window closes, ends with Environment.Exit(0).
        /// </summary>
        private void AppStartup(object sender, StartupEventArgs e)
        {

            // Help is recognised only as the first argument; parseArgument ignores -h anywhere
            // else.
            if (e.Args.Length >= 1)
            {
                if (e.Args[0] == "-h" || e.Args[0] == "--help")
                {
                    printHelp();
                    Environment.Exit(0);
                }
            }
            if (parseArgument(e.Args) != 0)
            {
                Environment.Exit(0);
            }

            // Reads config after the arguments so that its values take precedence.
            string fileName = AppDomain.CurrentDomain.BaseDirectory + "config.yml";
            if( parseYaml(fileName) != 0 )
            {
                Environment.Exit(0);
            }


            // Either the command line or the Name and Version lines in config.yml can supply these
            // two values.
            if (appName == null || appVersion == null )
            {
                printHelp();
                Environment.Exit(0);
            }
            WindowTitle = displayName;
            if (!checkOlderProcess())
            {
                Environment.Exit(0);
            }
            forceFileList = new List<string>();
            // This file name is always downloaded again, even when it already exists, because
            // getDownloadFilePath treats names in this list as forced.
            forceFileList.Add("L0000.bin");

            UpdaterChecker uc = new UpdaterChecker(appName, appVersion, osVer, isWin32, genVersion);
            uc.SetConnectMode(mode, connectUrl);
            // Null means the index could not be downloaded or the local index file could not be
            // read.
            Byte[] xmlData = uc.getXmlData();
            if (xmlData == null)
            {
                ErrorMessage();
                Environment.Exit(0);
            }
            List<String> urlList = new List<String>();


            // False when no matching Component left a non-empty URL.
            if (!uc.getDataURL(xmlData, urlList))
            {
                ErrorMessage();
                Environment.Exit(0);
            }

            List<String> downloadUrlList;
            String DefaultSaveDir;
            if (null == saveDir)
            {
                // With no --sdir argument and no SaveDir line, files go to the known folder this
                // GUID identifies, for the current user (flags 0, null token).
                Guid rfid = new Guid("{374DE290-123F-4565-9164-39C4925E467B}");
                DefaultSaveDir = uduSHGetKnownFolderPath(rfid, 0, IntPtr.Zero);
                saveDir = DefaultSaveDir;

            }

            downloadUrlList = new List<String>();

            // A URL that does not end in .bin, such as one with a query string, is followed
            // through redirects to its final address. An entry that still does not end in .bin, or
            // whose request failed, is set to null and skipped.
            for (int i = 0; i < urlList.Count; i++)
            {
                if (Path.GetExtension(urlList[i]) != ".bin")
                {
                    // http:// file?string=123req=1
                    urlList[i] = DownloadCommon.GetResponseUri(urlList[i]);
                }
                if ((null == urlList[i]) || (Path.GetExtension(urlList[i]) != ".bin"))
                {
                    urlList[i] = null;
                    continue;
                }
                // getDownloadFilePath returns null when the target file exists and is not forced,
                // so only files that are missing or forced are queued.
                if (null != DownloadCommon.getDownloadFilePath(urlList[i], saveDir, forceMode, forceFileList))
                {
                    downloadUrlList.Add(urlList[i]);
                }
            }

            // When every file is already present, no dialog appears and the process simply exits.
            if (0 < downloadUrlList.Count)
            {
                if (ConfirmMessage(displayName + "(Data)", appVersion))
                {
                    var downloaderWindow = new DownloadMainWindow(displayName + "(Data) " + appVersion, downloadUrlList, saveDir);
                    var result = downloaderWindow.ShowDialog();
                    if (result.HasValue)
                    {
                        if (result == true)
                        {
                        }
                    }
                }
            }

            Environment.Exit(0);
        }
        private void AppExit(object sender, ExitEventArgs e)
        {
 
        }

        /// <summary>
        /// Owns a pointer the shell allocated with CoTaskMemAlloc and frees it with FreeCoTaskMem
        /// on release. A zero pointer counts as invalid, so it is never freed. The private
        /// parameterless constructor lets the interop marshaler create the handle for a P/Invoke
        /// return value.
        /// </summary>
        public sealed class SafeCoTaskMemHandle : SafeHandle
        {
            private SafeCoTaskMemHandle() : base(IntPtr.Zero, true)
            {
            }
            public SafeCoTaskMemHandle(IntPtr handle, bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
            {
                SetHandle(handle);
            }
            public override bool IsInvalid
            {
                get
                {
                    return handle == IntPtr.Zero;
                }
            }
            protected override bool ReleaseHandle()
            {
                Marshal.FreeCoTaskMem(handle);
                return true;
            }
        }

        static class NativeMethods
        {
            /// <summary>
            /// PreserveSig = false turns a failing HRESULT into an exception and makes the output
            /// path pointer the return value, wrapped in SafeCoTaskMemHandle.
            /// </summary>
            [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
            public static extern SafeCoTaskMemHandle SHGetKnownFolderPath(ref Guid rfid, uint dwFlags, IntPtr hToken);
        }

    }
	
	/// <summary>
	/// Static helpers fetch data, resolve redirects and choose save paths. An instance wraps a
	/// single WebClient for asynchronous file downloads with progress and completion callbacks, and
	/// the finalizer disposes that client.
	/// </summary>
	class DownloadCommon
    {
        /// <summary>
        /// Used as the save folder when getDownloadFilePath gets a null or empty folder.
        /// </summary>
        public static string TemporaryDir = @"E:\temp\";

		System.Net.WebClient wc;
        public DownloadCommon()
		{
			wc = new System.Net.WebClient();
		}
		~DownloadCommon()
		{
			wc.Dispose();
		}


		/// <summary>
		/// Lets a WebClient event handler check whether the sender it received is this instance's
		/// client.
		/// </summary>
		public bool checkSameWebClient(object obj)
		{
			return wc.Equals(obj);
		}
		/// <summary>
		/// Appends the last path segment of the URL or path to TemporaryDir.
		/// </summary>
		static string createTempFileFromUrl( string path )
		{
			return TemporaryDir + System.IO.Path.GetFileName(path);
        }

        /// <summary>
        /// Downloads the whole body synchronously. Any exception is swallowed and null is returned.
        /// Setting SecurityProtocol to SystemDefault lets the operating system choose the TLS
        /// versions, and this setting applies to the whole process.
        /// </summary>
        public static byte[] DownloadFileData( string url )
        {
            byte[] data = null;
            System.Net.WebClient wc = new System.Net.WebClient();
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;
            try
            {
                data = wc.DownloadData(url);
                wc.Dispose();
            }
            catch (Exception)
            {
            }
            return data;
        }

        /// <summary>
        /// Sends a request with automatic redirects and returns the address of the final response.
        /// More than three redirects or any failure returns null. The request is aborted in
        /// finally, so the response body is never read.
        /// </summary>
        public static string GetResponseUri(string url)
        {
            string res = null;
            System.Net.HttpWebRequest httpRec = null;

            try
            {
                httpRec = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);

                // Redirect 回数を3回までに制限する
                httpRec.MaximumAutomaticRedirections = 3;
                // AllowAutoRedirect = true
                httpRec.AllowAutoRedirect = true;

                System.Net.HttpWebResponse htres =
                    (System.Net.HttpWebResponse)httpRec.GetResponse();
                res = htres.ResponseUri.ToString();

            }
            catch(Exception)
            {
                res = null;
            }
            finally
            {
                if (null != httpRec)
                {
                    httpRec.Abort();
                }
            }
            return res;
        }


        public static string getDownloadFilePath(String url, String dir, bool bForce, List<String> forceFileList )
        {

            string saveDir = TemporaryDir;
            if (( dir != null) && ( dir != ""))
            {
                saveDir = dir + "\\";
            }

            string file = System.IO.Path.GetFileNameWithoutExtension(url);
            string savePath = saveDir + file + ".bin";


            if( null != forceFileList )
            { 
                string fileName = System.IO.Path.GetFileName(savePath);

                for (int i = 0; i < forceFileList.Count; i++)
                {
                    if (fileName.Equals(forceFileList[i]))
                    {
                        bForce = true;
                    }
                }
            }

            if (System.IO.File.Exists(savePath))
            {
                if (!bForce)
                {
                    return null;
                }
            }

            return savePath;
        }

        /// <summary>
        /// Adds the given callbacks to the shared WebClient and starts the download asynchronously.
        /// ERR_OK is returned at once, so success or failure reaches the caller only through
        /// completeCallback.
        /// </summary>
        public ERROR DownloadFile(string url, string downloadFilePath, System.Net.DownloadProgressChangedEventHandler progressCallback, System.ComponentModel.AsyncCompletedEventHandler completeCallback)
        {

            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault;
            if (progressCallback != null)
            {
                wc.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(progressCallback);
            }
            if (completeCallback != null)
            {
                wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(completeCallback);
            }
            wc.DownloadFileAsync(new System.Uri(url), downloadFilePath);
			return ERROR.ERR_OK;
		}

		/// <summary>
		/// Asks the WebClient to stop; the completion callback then reports the download as
		/// cancelled.
		/// </summary>
		public ERROR CancelDownload()
		{
			wc.CancelAsync();
			return ERROR.ERR_OK;


		}
	}

    /// <summary>
    /// Builds the component ID and index file location from the application name, fetches the index
    /// for the chosen mode, and extracts the download URLs that match.
    /// </summary>
    class UpdaterChecker
    {
        public string AppName;
        public string AppVersion;
        public string ComponentID;
        public string OsVersion;
        public string GenVersion;
        /// <summary>
        /// Base location of the index when the mode is OFFICIAL_SERVER; SetConnectMode substitutes
        /// it for any given path.
        /// </summary>
        private string ServerXmlBase = "https://updates.example/rmds/ic/autoupdate/common";
        public enum CONNECT_MODE : int
        {
            OFFICIAL_SERVER = 0,
            LOCAL_SERVER,
            LOCAL_DIR
        }
        CONNECT_MODE connectMode;
        String connectPath;
        bool isWin32;
        /// <summary>
        /// ComponentID is computed last because createComponentID reads AppName, isWin32 and
        /// OsVersion. For example, name "Foo" without Win32 gives "auid_component_foo_win_99_99".
        /// </summary>
        public UpdaterChecker(String name, String ver, String osVer = null, bool win32 = false, string genVer = null)
        {
            AppName = name;
            AppVersion = ver;
            isWin32 = win32;
            GenVersion = genVer;
            OsVersion = "99_99";
            ComponentID = createComponentID();
        }

        /// <summary>
        /// Must be called before getXmlData, which builds its path from connectPath.
        /// </summary>
        public void SetConnectMode(CONNECT_MODE mode, String url)
        {
            connectMode = mode;
            connectPath = url;
            if (CONNECT_MODE.OFFICIAL_SERVER == mode)
            {
                connectPath = ServerXmlBase;
            }
        }

        /// <summary>
        /// Lowercasing with a fixed en-US culture keeps the ID the same regardless of the user's
        /// current culture.
        /// </summary>
        private String createComponentID()
        {
            // "auid_component_dpp_win_10_0",
            if (isWin32)
            {
                return "auid_component_" + AppName.ToLower(new CultureInfo("en-US", false)) + "_win32_" + OsVersion;
            }
            else
            {
                return "auid_component_" + AppName.ToLower(new CultureInfo("en-US", false)) + "_win_" + OsVersion;
            }
        }
        /// <summary>
        /// Uses "/" for server URLs; createLocalServerXmlPath uses "\" for folders. For example,
        /// path "D:\idx" and name "Foo" give "D:\idx\tls_foo_updater_url.xml".
        /// </summary>
        private String createServerXmlPath()
        {
            return connectPath + "/" + "tls_" + AppName.ToLower(new CultureInfo("en-US", false)) + "_updater_url.xml";
        }

        private String createLocalServerXmlPath()
        {
            return connectPath + "\\" + "tls_" + AppName.ToLower(new CultureInfo("en-US", false)) + "_updater_url.xml";
        }

        /// <summary>
        /// Both server modes download the index over HTTP; LOCAL_DIR reads the file from disk.
        /// </summary>
        public byte[] getXmlData()
        {
            byte[] data = null;

            if (connectMode == CONNECT_MODE.OFFICIAL_SERVER || connectMode == CONNECT_MODE.LOCAL_SERVER)
            {
                data = DownloadCommon.DownloadFileData(createServerXmlPath());
            }
            else
            {
                // Only LOCAL_DIR mode reaches here. If the file is missing or unreadable, null is
                // returned.
                try
                {
                    FileStream fs = new FileStream(createLocalServerXmlPath(), FileMode.Open);
                    data = new byte[fs.Length];
                    fs.Read(data, 0, (int)fs.Length);
                    fs.Close();
                }
                catch (Exception)
                {
                    data = null;
                }
            }
            return data;
        }

        public bool getDataURL(Byte[] xmlData, List<String> urlList)
        {
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(new MemoryStream(xmlData));
            // With no resolver, the reader does not fetch external resources such as DTDs.
            reader.XmlResolver = null;

            string compID = null;
            string compVer = null;
            string url = null;


            bool bComp = false;

            while (reader.Read())
            {
                System.Xml.XmlNodeType nType = reader.NodeType;

                if (nType == System.Xml.XmlNodeType.Element)
                {
                    string name = reader.Name;

                    System.Console.Write("<" + name);
                    // bComp is cleared at every start tag, so if a child element appears before
                    // the text, the match is dropped.
                    bComp = false;
                    if (name == "Component")
                    {
                        string id = null;
                        string ver = null;
                        string genVer = null;
                        while (reader.MoveToNextAttribute())
                        {
                            string attr_name = reader.Name;
                            string attr_val = reader.Value;
                            System.Console.Write(" {0}='{1}'", attr_name, attr_val);
                            if (attr_name == "ID")
                            {
                                id = attr_val;
                            }
                            if (attr_name == "Version")
                            {
                                ver = attr_val;
                            }
                            if (attr_name == "GenVersion")
                            {
                                genVer = attr_val;
                            }
                        }
                        if (null != id)
                        {
                            if ((null != ver) && (null != genVer))
                            {
                                // All three must match exactly as strings: "1.0" does not equal
                                // "1.0.0". When no GenVersion was given, genVer.Equals(null) is
                                // false, so no component can match.
                                if ((id == ComponentID) &&
                                     (genVer.Equals(GenVersion)) &&
                                    (ver.Equals(AppVersion))
                                       )
                                {
                                    bComp = true;
                                    if (bComp)
                                    {
                                        compID = id;
                                        compVer = ver;
                                    }
                                }

                            }
                        }
                    }

                    System.Console.WriteLine(">");

                }
                else if (nType == System.Xml.XmlNodeType.Text)
                {

                    string val = reader.Value;
                    if (bComp)
                    {
                        url = val;
                    }
                    if (bComp)
                    {
                        urlList.Add(url.Trim());
                    }
                    System.Console.WriteLine(val);
                }
                else if (nType == System.Xml.XmlNodeType.EndElement)
                {

                    System.Console.Write("</{0}>", reader.Name);

                    Console.WriteLine("ComponentID: {0}, Version: {1}, URL: {2}", compID, compVer, url);
                    // compID and compVer are cleared only while no URL has been found. url itself
                    // is never reset, so it keeps the last matched text for the return value.
                    if (url == null)
                    {
                        compVer = null;
                        compID = null;
                    }
                    bComp = false;
                }
            }

            if ((null == url) || (url == ""))
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Formats the running OS version as "Major_Minor", for example "10_0" for version 10.0.
        /// </summary>
        static string getWindowsName()
        {

            OperatingSystem OSInfo = System.Environment.OSVersion;

            // バージョン情報を付与
            return OSInfo.Version.Major + "_" + OSInfo.Version.Minor;

        }

    }

    /// <summary>
    /// Holds a version as three integers and compares it with another version string.
    /// </summary>
    class AppVersion3
    {
        int v1, v2, v3;
        /// <summary>
        /// Setting this write-only property parses the string into v1, v2 and v3.
        /// </summary>
        string verStr {
            set
            {
                parseVersion(value, out v1, out v2, out v3);
            }
        }
        public AppVersion3(string v)
        {
            verStr = v;
        }
        public int getMajorVer()
        {
            return v1;
        }
        private static void parseVersion(string versionString, out int version1, out int version2, out int version3)
        {
            Regex r = new Regex(@"(?<v1>\d+)\.(?<v2>\d+)\.(?<v3>\d+)");
            Match m = r.Match(versionString);

            version1 = int.Parse(m.Groups["v1"].Value);
            version2 = int.Parse(m.Groups["v2"].Value);
            version3 = int.Parse(m.Groups["v3"].Value);
        }

        /// <summary>
        /// Returns true only when target is strictly greater, comparing major, then minor, then
        /// patch. For example, with 1.2.3 stored, "1.10.0" returns true (10 &gt; 2) and "1.2.3"
        /// returns false.
        /// </summary>
        public bool isNewer(string target)
        {
            int t1, t2, t3;
            parseVersion(target, out t1, out t2, out t3);
            if (t1 > v1)
            {
                return true;
            }
            else if (t1 < v1)
            {
                return false;
            }
            if (t2 > v2)
            {
                return true;
            }
            else if (t2 < v2)
            {
                return false;
            }
            if (t3 > v3)
            {
                return true;
            }
            else if (t3 < v3)
            {
                return false;
            }
            return false;
        }

    }
}
