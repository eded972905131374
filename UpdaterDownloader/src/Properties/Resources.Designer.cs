namespace UpdaterDownloader.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UpdaterDownloader.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします (
        ///   すべてのリソース参照に対して、この厳密に型指定されたリソース クラスを使用します)。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   指定のアプリケーションは既に起動しています。のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string AlreadyLaunched {
            get {
                return ResourceManager.GetString("AlreadyLaunched", resourceCulture);
            }
        }
        
        /// <summary>
        ///   最新のため、アップデートは必要ありません。のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string AlreadyNew {
            get {
                return ResourceManager.GetString("AlreadyNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャンセル のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string ButtonCancel {
            get {
                return ResourceManager.GetString("ButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   閉じる のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string ButtonClose {
            get {
                return ResourceManager.GetString("ButtonClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アップデート先のサーバと接続することが出来ませんでした。のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string CannotConnect {
            get {
                return ResourceManager.GetString("CannotConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイルをコピーしています。 のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string CopyDLFile {
            get {
                return ResourceManager.GetString("CopyDLFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロードがキャンセルされました。のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string DownloadCanceled {
            get {
                return ResourceManager.GetString("DownloadCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロードが完了しました。のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string DownloadComplete {
            get {
                return ResourceManager.GetString("DownloadComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロード中です。 のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string DownloadProgress {
            get {
                return ResourceManager.GetString("DownloadProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロード中に異常が発生したため、キャンセルされました。のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string ErrorOccurred {
            get {
                return ResourceManager.GetString("ErrorOccurred", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロード先のフォルダが存在しないため、アップデートを終了します。のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string FolderExists {
            get {
                return ResourceManager.GetString("FolderExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ボタンを押すと、ダウンロードが始まります。 のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string StartMessage {
            get {
                return ResourceManager.GetString("StartMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定のアプリケーションのアップデートが存在します。のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string UpdaterAvailable {
            get {
                return ResourceManager.GetString("UpdaterAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   リリースノートを表示しますので、ご確認ください。のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string UpdaterDLComp {
            get {
                return ResourceManager.GetString("UpdaterDLComp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイルが大容量の可能性があります。[先頭 : {0}MB] 通信環境にご注意ください。のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string WarningDLSize {
            get {
                return ResourceManager.GetString("WarningDLSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   最新バージョンへアップデート のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string WindowTitle {
            get {
                return ResourceManager.GetString("WindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロード中 のようにローカライズされた文字列を検索します。
        /// </summary>
        public static string WindowTitleDownloading {
            get {
                return ResourceManager.GetString("WindowTitleDownloading", resourceCulture);
            }
        }
    }
}
