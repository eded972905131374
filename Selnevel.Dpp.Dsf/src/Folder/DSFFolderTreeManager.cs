/*
 * Builds and maintains a WinForms TreeNode tree that mirrors the shell namespace from the Desktop
 * down, with each node's Tag holding the DSFFolder behind it. Initialize must run first: it
 * fetches the system image lists, creates the Desktop folder and node, caches display names of
 * special folders that later matching compares against, and fills the first two levels. Deeper
 * levels load lazily: a node that may have subfolders carries one blank placeholder child until
 * ExpandTreeNode replaces it, and GetFolderNode walks and expands the tree segment by segment to
 * locate a path. Shell change notifications registered on the desktop pidl come back through
 * ReceiveChangeNotify, whose handlers add, remove or refresh nodes while keeping each DSFFolder
 * Children list in the same order as its TreeNode list. Removals found during a refresh are queued
 * and applied only after the walk ends, and a removed node holding the selection first passes it
 * to a neighbour or parent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Selnevel.Dpp.Common.Utility;
using Selnevel.Dpp.Common.Win32;
using Selnevel.Dpp.Dsf.ShellExDll;

namespace Selnevel.Dpp.Dsf.Folder
{
    /// <summary>
    /// DSFFolderTree管理クラス
    /// </summary>
    public class DSFFolderTreeManager
    {
        #region field
        /// <summary>
        /// Buffer size: in characters for the StringBuilders, and in bytes for the STRRET block
        /// allocated in GetDisplayNameOf.
        /// </summary>
        private const int MAX_PATH = 260;
        /// <summary>
        /// Message id the shell posts on a change; 0x0401 is WM_USER + 1. The receiving window
        /// passes the message's wParam and lParam to ReceiveChangeNotify.
        /// </summary>
        private const uint WM_USER_SHELL_NOTIFY = 0x0401;

        /// <summary>
        /// Registration id from SHChangeNotifyRegister. 0 means not registered:
        /// RegisterChangeNotify uses this to refuse a second registration, and
        /// UnregisterChangeNotify uses it to skip deregistering.
        /// </summary>
        private uint changeNotifyRegID = 0;
        private TreeNode selectedNode;

        /// <summary>
        /// Display names of special folders, filled by CreateFolderList and left empty if a lookup
        /// fails. They are compared with DSFFolder.Path or node text to recognise those folders,
        /// for example to hide the recycle bin and control panel or to give the network entry a
        /// placeholder.
        /// </summary>
        private string userHomeName = string.Empty;
        private string myPicturesName = string.Empty;
        private string computerName = string.Empty;
        private string networkName = string.Empty;
        private string controlPanelName = string.Empty;
        private string trashBoxName = string.Empty;

        /// <summary>
        /// Queue of nodes that a refresh found stale. AddRemoveNode fills it without duplicates
        /// while RefreshTreeView walks the tree, and RemoveFolderNode() drains it afterwards, so no
        /// node collection is changed while it is being enumerated.
        /// </summary>
        private IList<TreeNode> currentRemoveNodeList = new List<TreeNode>();
        #endregion

        #region property
        /// <summary>
        /// 選択ノードを取得する
        /// </summary>
        public TreeNode SelectedFolderNode
        {
            get { return this.selectedNode; }
            private set
            {
                // Null is ignored, so a failed lookup assigned here, as in NotifyRenameFolder,
                // leaves the previous selection in place rather than clearing it.
                if (value == null)
                {
                    return;
                }
                this.selectedNode = value;
            }
        }

        /// <summary>
        /// 選択を取得する
        /// </summary>
        public string SelectedFolderNodePath
        {
            get
            {
                // Empty before any selection; otherwise the node's FullPath. NotifyRenameFolder
                // and NotifyUpdateMedia compare this value before and after a change to detect
                // that the selection moved.
                if (this.SelectedFolderNode == null)
                {
                    return string.Empty;
                }
                return this.SelectedFolderNode.FullPath;
            }
        }

        /// <summary>
        /// アイコンファイルを取得する（１６×１６）
        /// </summary>
        public IntPtr SmallImageListHandle { get; private set; }
        /// <summary>
        /// アイコンファイルを取得する（３２×３２）
        /// </summary>
        public IntPtr LargeImageListHandle { get; private set; }

        /// <summary>
        /// Desktopノードを取得する
        /// </summary>
        public TreeNode DesktopNode { get; private set; }

        /// <summary>
        /// DesktopのDSF Folderを取得する
        /// </summary>
        internal DSFFolder DesktopItem { get; private set; }

        /// <summary>
        /// フォルダー名を取得する
        /// </summary>
        internal string SystemFolderName { get; private set; }
        #endregion

        #region Initialize

        /// <summary>
        /// 初期化する
        /// </summary>
        public void Initialize()
        {
            //アイコンファイルの取得
            this.CreateIconList();
            //フォルダリストを作成する。
            this.CreateFolderList();
            //ノードリストを作成する。
            this.CreateNodeItems();
        }

        /// <summary>
        /// 終末処理
        /// </summary>
        public void Terminate()
        {
            // Does nothing when RegisterChangeNotify never registered, because the id is then
            // still 0.
            this.UnregisterChangeNotify();
        }

        /// <summary>
        /// アイコンリスト作成
        /// </summary>
        private void CreateIconList()
        {
            // USEFILEATTRIBUTES lets the shell answer for the ".txt" extension without a real
            // file. With SYSICONINDEX, SHGetFileInfo returns the handle of the shared system image
            // list rather than one icon, and each folder's IconIndex points into that list.
            NativeDefinitions.SHGFI flags = NativeDefinitions.SHGFI.USEFILEATTRIBUTES | NativeDefinitions.SHGFI.SYSICONINDEX | NativeDefinitions.SHGFI.OPENICON;
            this.SmallImageListHandle = this.GetFileHandle(".txt", flags | NativeDefinitions.SHGFI.SMALLICON);
            this.LargeImageListHandle = this.GetFileHandle(".txt", flags | NativeDefinitions.SHGFI.LARGEICON);
            // Only the small list gets a background colour. ColorRef packs (48, 48, 48) as 48 +
            // 48*256 + 48*65536 = 3158064, that is 0x303030.
            NativeMethods.ImageList_SetBkColor(this.SmallImageListHandle, ColorRef(Color.FromArgb(48, 48, 48)));
        }

        /// <summary>
        /// ファイル情報を取得する、
        /// </summary>
        /// <param name="path"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        private IntPtr GetFileHandle(string path, NativeDefinitions.SHGFI flag)
        {
            // An empty path returns IntPtr.Zero, which the image-list property then holds.
            if (path.IsNullOrEmpty())
            {
                return IntPtr.Zero;
            }

            // The SHFILEINFO contents are not read; with SYSICONINDEX the return value itself is
            // the image-list handle.
            var dummy = new NativeDefinitions.SHFILEINFO();
            return NativeMethods.SHGetFileInfo(path, NativeDefinitions.FILE_ATTRIBUTE.NORMAL, ref dummy,
                NativeDefinitions.cbFileInfo, flag);
        }

        /// <summary>
        /// Packs a Color into the Win32 COLORREF layout 0x00BBGGRR, dropping alpha.
        /// </summary>
        private static uint ColorRef(Color c)
        {
            return c.R + ((uint)c.G << 8) + ((uint)c.B << 16);
        }

        /// <summary>
        /// フォルダリストを作成する。
        /// </summary>
        private void CreateFolderList()
        {
            //Desktopフォルダのノードと、Itemを作成する。
            this.CreateDesktopNode();

            //userフォルダ名
            this.userHomeName = this.GetFileDisplayName(NativeDefinitions.CLSID_UserHome);
            //picturesフォルダ名
            this.myPicturesName = this.GetFileDisplayName(NativeDefinitions.CSIDL.CSIDL_MYPICTURES);
            //systemフォルダ名
            this.SystemFolderName = this.GetFileTypeName(NativeDefinitions.CSIDL.CSIDL_DRIVES);
            //computerフォルダ名
            this.computerName = this.GetFileDisplayName(NativeDefinitions.CSIDL.CSIDL_DRIVES);
            //Network名
            this.networkName = this.GetFileDisplayName(NativeDefinitions.CSIDL.CSIDL_NETWORK);
            //trash boxフォルダ名
            this.trashBoxName = this.GetFileDisplayName(NativeDefinitions.CLSID_TrashBox);
            //controlPanelフォルダ名
            this.controlPanelName = this.GetFileDisplayName(NativeDefinitions.CLSID_Control);
        }

        /// <summary>
        /// フォルダの表示名を取得する。
        /// </summary>
        /// <param name="csidl">CSIDL</param>
        /// <returns>フォルダ名</returns>
        private string GetFileDisplayName(NativeDefinitions.CSIDL csidl)
        {
            var pidl = this.GetSpecialFolderLocation(csidl);
            if (pidl == IntPtr.Zero)
            {
                return string.Empty;
            }

            var szFi = this.GetFileInfo(pidl, NativeDefinitions.SHGFI.PIDL | NativeDefinitions.SHGFI.DISPLAYNAME);
            Marshal.FreeCoTaskMem(pidl);
            return szFi.szDisplayName;
        }

        /// <summary>
        /// フォルダの表示名を取得する。
        /// </summary>
        /// <param name="sid">SIDのパス</param>
        /// <returns>フォルダ名</returns>
        private string GetFileDisplayName(string sid)
        {
            IntPtr pidl = IntPtr.Zero;
            uint dummy = 0;
            NativeDefinitions.SFGAO dummy2 = 0;
            // Parses the string relative to the desktop shell folder, so DesktopItem must already
            // exist; this is why CreateFolderList calls CreateDesktopNode before the lookups that
            // use this overload.
            this.DesktopItem.ShellFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, sid, ref dummy, out pidl, ref dummy2);
            if (pidl == IntPtr.Zero)
            {
                return string.Empty;
            }

            var szFi = this.GetFileInfo(pidl, NativeDefinitions.SHGFI.PIDL | NativeDefinitions.SHGFI.DISPLAYNAME);
            Marshal.FreeCoTaskMem(pidl);
            return szFi.szDisplayName;
        }

        /// <summary>
        /// タイプ名を取得する
        /// </summary>
        /// <param name="csidl">CSIDL</param>
        /// <returns>タイプ名</returns>
        private string GetFileTypeName(NativeDefinitions.CSIDL csidl)
        {
            var pidl = this.GetSpecialFolderLocation(csidl);
            if (pidl == IntPtr.Zero)
            {
                return string.Empty;
            }

            // TYPENAME asks for the type description instead of the display name; CreateFolderList
            // stores the one for the computer folder as SystemFolderName.
            var szFi = this.GetFileInfo(pidl, NativeDefinitions.SHGFI.PIDL | NativeDefinitions.SHGFI.TYPENAME);
            Marshal.FreeCoTaskMem(pidl);
            return szFi.szTypeName;
        }

        /// <summary>
        /// 特殊フォルダのPIDLを取得する
        /// </summary>
        /// <param name="csidl">CSIDL</param>
        /// <returns>PIDLの先頭アドレス</returns>
        private IntPtr GetSpecialFolderLocation(NativeDefinitions.CSIDL csidl)
        {
            // The return code is not checked; callers treat IntPtr.Zero as failure. A non-zero
            // pidl belongs to the caller, who frees it with Marshal.FreeCoTaskMem.
            IntPtr pidl = IntPtr.Zero;
            NativeMethods.SHGetSpecialFolderLocation(IntPtr.Zero, csidl, out pidl);
            return pidl;
        }

        /// <summary>
        /// 新規ノードの作成する。
        /// </summary>
        /// <param name="folderItem"></param>
        /// <returns>新規ノード</returns>
        private TreeNode CreateTreeNode(DSFFolder folderItem)
        {
            // A null folder yields a node with no Tag and empty text. Such a node looks the same
            // as the placeholder child that HasDummyNode detects.
            if (folderItem == null)
            {
                return new TreeNode();
            }

            var result = new TreeNode()
            {
                Tag = folderItem,
                Text = folderItem.Text,
                ImageIndex = folderItem.IconIndex,
                SelectedImageIndex = folderItem.SelectIconIndex,
            };
            // Name is set to the text so the node can be found by key in a TreeNodeCollection.
            result.Name = result.Text;
            return result;
        }

        /// <summary>
        /// Desktopフォルダのノードと、Itemを作成する。
        /// </summary>
        private void CreateDesktopNode()
        {
            // The rest of Initialize reads DesktopItem and DesktopNode, so it relies on this pidl
            // being obtained; on failure both stay null.
            IntPtr desktopPidl = this.GetSpecialFolderLocation(NativeDefinitions.CSIDL.CSIDL_DESKTOP);
            if (desktopPidl == IntPtr.Zero)
            {
                return;
            }

            var fi = this.GetFileInfo(desktopPidl,
            (NativeDefinitions.SHGFI.PIDL | NativeDefinitions.SHGFI.DISPLAYNAME));

            IntPtr ptr;
            NativeMethods.SHGetDesktopFolder(out ptr);
            this.DesktopItem = new DSFFolder(ptr, desktopPidl, fi.szDisplayName, this);
            this.DesktopNode = this.CreateTreeNode(this.DesktopItem);
            // Expanding the desktop item fills its Children, which CreateNodeItems reads next to
            // build the first tree level.
            this.DesktopItem.Expand(true, false, this);
            Marshal.FreeCoTaskMem(desktopPidl);
        }

        /// <summary>
        /// 初期のノード構成を作成する。
        /// </summary>
        private TreeNode CreateNodeItems()
        {
            // Builds two levels under the desktop node: each desktop child and, except for the
            // network entry, that child's own children. Grandchildren get no placeholder here, so
            // they show no expand marker until ExpandTreeNode runs on their parent.
            this.DesktopItem.Children.ForEach(desktopChild =>
            {
                // ごみ箱とコントロールパネルは除外する
                if (desktopChild.Path == this.trashBoxName || desktopChild.Path == this.controlPanelName)
                {
                    return;
                }

                TreeNode desktopChildNode = this.CreateTreeNode(desktopChild);

                // The network folder is not enumerated at startup. A blank child stands in so the
                // node shows an expand marker, and ExpandTreeNode enumerates it when the user
                // expands it.
                if (desktopChild.Path == this.networkName)
                {
                    //ダミーノードの設定を行う
                    desktopChildNode.Nodes.Add(new TreeNode());
                }
                else
                {
                    //フォルダアイテムの登録のみを行う
                    desktopChild.Expand(false, false, this);

                    desktopChild.Children.ForEach(child =>
                    {
                        desktopChildNode.Nodes.Add(this.CreateTreeNode(child));
                    });
                }

                this.DesktopNode.Nodes.Add(desktopChildNode);
            });

            return this.DesktopNode;
        }

        #endregion

        #region public function

        public void SetCurrentTreeNode(TreeNode node)
        {
            this.SelectedFolderNode = node;
        }

        /// <summary>
        /// SHFILEINFO構造体を取得する
        /// </summary>
        /// <param name="pidl">PIDLの先頭アドレス</param>
        /// <param name="flag">取得フラグ</param>
        /// <returns>SHFILEINFO構造体</returns>
        internal NativeDefinitions.SHFILEINFO GetFileInfo(IntPtr pidl, NativeDefinitions.SHGFI flag)
        {
            if (pidl == IntPtr.Zero)
            {
                return NativeDefinitions.SHFILEINFO.Empty;
            }

            var szFi = new NativeDefinitions.SHFILEINFO();
            NativeMethods.SHGetFileInfo(pidl, 0, ref szFi, NativeDefinitions.cbFileInfo, flag);
            return szFi;
        }

        /// <summary>
        /// Specialフォルダのパスを取得する
        /// </summary>
        /// <param name="csidl">CSIDL</param>
        /// <returns>Specialフォルダのパス</returns>
        internal string GetSpecialFolderPath(NativeDefinitions.CSIDL csidl)
        {
            var sb = new StringBuilder(MAX_PATH);
            NativeMethods.SHGetFolderPath(IntPtr.Zero, csidl, IntPtr.Zero, 0, sb);

            return sb.ToString();
        }

        /// <summary>
        /// PIDLからパスを取得する
        /// </summary>
        /// <param name="pidl">PIDLの先頭アドレス</param>
        /// <returns></returns>
        internal string GetRootedPath(IntPtr pidl)
        {
            if (pidl == IntPtr.Zero)
            {
                return string.Empty;
            }

            var sb = new StringBuilder(MAX_PATH);
            NativeMethods.SHGetPathFromIDList(pidl, sb);
            return sb.ToString();
        }

        /// <summary>
        /// 指定したノードのフォルダ情報を展開する
        /// </summary>
        /// <param name="targetNode">選択されたノード</param>
        /// <param name="forceExpand">強制的に展開するか</param>
        /// <returns>実行結果 true:成功 false:失敗</returns>
        public bool ExpandTreeNode(TreeNode targetNode, bool forceExpand)
        {
            if (targetNode == null)
            {
                return false;
            }
            // Only nodes backed by a DSFFolder can be expanded; placeholder nodes have no Tag and
            // return false.
            var folderItem = targetNode.Tag as DSFFolder;
            if (folderItem == null)
            {
                return false;
            }

            // Skips the rebuild when the folder was already enumerated and the node shows real
            // children. A node still holding only the placeholder is rebuilt even if its folder
            // reports IsExpanded.
            if (!forceExpand && folderItem.IsExpanded && !this.HasDummyNode(targetNode))
            {
                return true;
            }

            TreeView tree = targetNode.TreeView;

            try
            {
                // BeginUpdate suspends repainting while the child list is rebuilt. The finally
                // block restores painting and the cursor even when Expand fails and the method
                // returns false early.
                Cursor.Current = Cursors.WaitCursor;
                if (tree != null)
                {
                    tree.BeginUpdate();
                }

                // On failure the existing child nodes, placeholder included, stay untouched.
                if (!folderItem.Expand(true, forceExpand, this))
                {
                    return false;
                }

                // All child nodes are rebuilt from folderItem.Children, so node objects held for
                // the old children are detached from the tree afterwards.
                targetNode.Nodes.Clear();

                var findNodeList = new List<TreeNode>();
                folderItem.Children.ForEach(child =>
                {
                    if (child == null)
                    {
                        return;
                    }

                    TreeNode childNode = this.CreateTreeNode(child);
                    findNodeList.Add(childNode);
                    // The condition reduces to: the network folder, or any folder reporting
                    // HasSubFolder, gets one blank placeholder so it can be expanded later without
                    // being enumerated now.
                    if ((child.Path == this.networkName) || ((child.Path != this.networkName) && child.HasSubFolder))
                    {
                        childNode.Nodes.Add(new TreeNode());
                    }
                });

                // The children are added in one call, in the order of folderItem.Children, which
                // keeps node order and model order the same.
                if (findNodeList.Count > 0)
                {
                    targetNode.Nodes.AddRange(findNodeList.ToArray());
                }
            }
            finally
            {
                if (tree != null)
                {
                    tree.EndUpdate();
                }

                Cursor.Current = Cursors.Default;
            }

            return true;
        }

        /// <summary>
        /// ダミーノードの存在を確認する
        /// </summary>
        /// <param name="targetNode">選択されたノード</param>
        /// <returns>true:存在 false:non存在</returns>
        private bool HasDummyNode(TreeNode targetNode)
        {
            // A placeholder is recognised only as exactly one child with empty text; a node with
            // two or more children never counts as unexpanded.
            return (targetNode.Nodes.Count == 1) && (targetNode.Nodes[0].Text.IsNullOrEmpty());
        }

        /// <summary>
        /// 現在選択しているフォルダのパスを取得する
        /// </summary>
        /// <param name="node">選択されたノード</param>
        /// <returns>フォルダのパス</returns>
        public string GetSelectedFolderPath(TreeNode node, bool getParentPath)
        {
            // Resolution order: the given node's folder, or its parent folder when getParentPath
            // is set and a parent exists; then the current selection; then the desktop. Example:
            // with node null and no selection, the desktop's Path is returned.
            DSFFolder targetFolder = null;
            if (node != null)
            {
                targetFolder = node.Tag as DSFFolder;
                if (targetFolder != null && targetFolder.Parent != null && getParentPath)
                {
                    targetFolder = targetFolder.Parent;
                }
            }

            if (targetFolder == null)
            {
                if (this.SelectedFolderNode != null)
                {
                    targetFolder = this.SelectedFolderNode.Tag as DSFFolder;
                }
                if (targetFolder == null)
                {
                    targetFolder = this.DesktopItem;
                }
            }
            // For system folders other than the desktop, Path is not used; the parsing name from
            // the parent shell folder is returned instead.
            if (targetFolder != this.DesktopItem && targetFolder.IsSystemFolder)
            {
                return this.GetDisplayNameOf(targetFolder);
            }

            return targetFolder.Path;
        }

        /// <summary>
        /// DisplayNameを取得する
        /// </summary>
        /// <param name="targetFolder"></param>
        /// <returns></returns>
        private string GetDisplayNameOf(DSFFolder targetFolder)
        {
            // Requires targetFolder.Parent, because the name is asked of the parent IShellFolder
            // with the child's relative pidl. On any failure the result is empty.
            string path = string.Empty;
            IntPtr pStrRet = IntPtr.Zero;
            try
            {
                pStrRet = Marshal.AllocCoTaskMem(MAX_PATH);
                // Zeroing the first four bytes clears the STRRET type field before the call fills
                // it.
                Marshal.WriteInt32(pStrRet, 0, 0);
                var strPath = new StringBuilder(MAX_PATH);

                if (targetFolder.Parent.ShellFolder.GetDisplayNameOf(targetFolder.Pidl.Ptr, NativeDefinitions.SHGDNF.FORPARSING, pStrRet) == NativeDefinitions.S_OK)
                {
                    // StrRetToBuf copies the name into strPath. It takes the same pidl because one
                    // STRRET form stores an offset into that pidl.
                    NativeMethods.StrRetToBuf(pStrRet, targetFolder.Pidl.Ptr, strPath, MAX_PATH);
                    path = strPath.ToString();
                }
            }
            finally
            {
                if (pStrRet != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pStrRet);
                    pStrRet = IntPtr.Zero;
                }
            }
            return path;
        }

        /// <summary>
        /// 指定したフォルダのノードを取得する
        /// </summary>
        /// <param name="fullPath">指定するフォルダへのフルパス</param>
        /// <returns>指定したフォルダへのフルパス</returns>
        public string GetFolderNodePath(string fullPath)
        {
            // Converts a file-system path into the node path GetFolderNode expects. A path already
            // starting with the desktop node text, or an empty one, comes back unchanged.
            var nodePath = fullPath;
            if (!nodePath.IsNullOrEmpty())
            {
                if (!nodePath.StartsWith(this.DesktopNode.Text))
                {
                    // Desktopノードの下のパスに追加、DesktopとComputerは省略
                    if (nodePath.StartsWith(@"\\"))
                    {
                        // UNC example, with desktop text "Desktop" and network name "Network":
                        // "\\srv\share" becomes "\Network\srv\share" after Insert(1, ...), then
                        // "Desktop\Network\srv\share", and each backslash is then replaced by the
                        // node separator.
                        nodePath = this.DesktopItem.Text + nodePath.Insert(1, this.networkName);
                        nodePath = nodePath.Replace(Path.DirectorySeparatorChar.ToString(), DPPConst.NodePathSeparator);
                    }
                    else
                    {
                        // Local example: "C:\Users" becomes "C:" and "Users" joined by the node
                        // separator, prefixed with the computer name and one separator. No desktop
                        // segment is added, because GetFolderNode accepts paths that start below
                        // the desktop.
                        nodePath = fullPath.Replace(Path.DirectorySeparatorChar.ToString(), DPPConst.NodePathSeparator);
                        nodePath = this.computerName + DPPConst.NodePathSeparator + nodePath;
                    }
                }
            }

            return nodePath;
        }

        /// <summary>
        /// 指定したパスに該当するノードを取得する
        /// </summary>
        /// <param name="primaryFullPath">取得との１</param>
        /// <param name="secondaryFullPathEx">取得との２</param>
        /// <returns>指定したフォルダのノード</returns>
        public TreeNode GetLastSelectedFolderNode(string primaryFullPath, string secondaryFullPathEx)
        {
            //ノードパスを取得
            string nodePath = this.GetFolderNodePath(primaryFullPath);
            //フォルダノードを取得
            TreeNode node = this.IsNetworkNode(nodePath) ? null : this.GetFolderNode(nodePath);
            //フォルダノードを取得できない場合
            if (node == null)
            {
                //ノードパスを再度取得
                nodePath = this.GetFolderNodePath(secondaryFullPathEx);
                //フォルダノードを取得
                node = this.IsNetworkNode(nodePath) ? null : this.GetFolderNode(nodePath);
            }

            // フォルダが見つからない場合、マイピクチャーに移動する
            if (node == null)
            {
                // Reached when neither path resolves; network paths count as unresolved. The
                // pictures folder under the user home node is tried, and the desktop node is the
                // last fallback, so the result is non-null whenever DesktopNode is set.
                if (this.GetMyPicturesNode() == null)
                {
                    return this.DesktopNode;
                }
                else
                {
                    return this.GetMyPicturesNode();
                }
            }

            return node;
        }

        /// <summary>
        /// ネットワークのノードかを判断する
        /// </summary>
        /// <param name="nodePath">パス</param>
        /// <returns>true:該当 false:非該当</returns>
        public bool IsNetworkNode(string nodePath)
        {
            // Built from the desktop text, the separator and the network display name, so it
            // matches the node paths GetFolderNodePath produces for UNC input.
            string networkPath
                = this.DesktopItem.Text
                    + DPPConst.NodePathSeparator
                    + this.networkName;

            // Empty input also counts as network, which makes GetLastSelectedFolderNode skip it
            // rather than search for it.
            return nodePath.IsNullOrEmpty() || nodePath.StartsWith(networkPath);
        }

        /// <summary>
        /// フォルダのノードを取得する
        /// </summary>
        /// <param name="fullPath">取得するノードのパス</param>
        /// <returns>フォルダのノード</returns>
        public TreeNode GetFolderNode(string fullPath)
        {
            // Resolves a node path by walking down from DesktopNode one segment at a time. It
            // returns null as soon as any segment cannot be matched.
            TreeNode findNode = this.DesktopNode;
            TreeNode cNode = null;

            if (findNode == null || fullPath.IsNullOrEmpty())
            {
                return null;
            }

            if (fullPath == this.DesktopNode.FullPath)
            {
                return this.DesktopNode;
            }

            // Each character of NodePathSeparator acts as a separator, and empty segments are
            // dropped, so doubled separators do not create empty levels.
            string[] splitNode
                = fullPath.Split(
                    DPPConst.NodePathSeparator.ToCharArray(),
                    StringSplitOptions.RemoveEmptyEntries);

            //Networkが含まれていても動作するように修正。
            var startIndex = (splitNode[0] == this.DesktopNode.Text) ? 1 : 0;
            // splitIndex tracks the last segment that has been matched; -1 means none yet.
            int splitIndex = -(1);

            // First pass: match against child nodes that already exist, without expanding
            // anything, and stop at the first segment that is not found.
            for (int targetIndex = startIndex; targetIndex < splitNode.Length; targetIndex++)
            {
                if (splitNode[targetIndex].IsNullOrEmpty())
                {
                    splitIndex = targetIndex;
                    continue;
                }
                // targetIndex - 1 is passed so that, for a path whose first segment is the
                // computer name, node-path segment n lines up with file-system segment n - 1;
                // GetNodeSub uses it that way.
                cNode = this.GetNodeFromParent(findNode, splitNode[targetIndex], targetIndex - 1);
                if (cNode == null)
                {
                    break;
                }
                findNode = cNode;
                splitIndex = targetIndex;
            }

            // Second pass: for each remaining segment, re-enumerate the current node with a forced
            // expand and then look for the segment among the fresh children. Example, with | as
            // separator: for "Computer|C:|Users" with C: not yet expanded, the first pass matches
            // Computer and C: and stops with splitIndex 1. Here C: is expanded, Users is found,
            // and splitIndex becomes 2.
            for (int folderLayer = splitIndex + 1; folderLayer < splitNode.Length; folderLayer++)
            {
                this.ExpandTreeNode(findNode, true);
                if (!splitNode[folderLayer].IsNullOrEmpty())
                {
                    cNode = this.GetNodeFromParent(findNode, splitNode[folderLayer], folderLayer - 1);
                    if (cNode == null)
                    {
                        break;
                    }
                    findNode = cNode;
                    splitIndex = folderLayer;
                }
            }

            // Succeeds only when the last segment was matched. A partial match returns null,
            // though nodes expanded along the way stay expanded.
            if (splitIndex >= splitNode.Length - 1)
            {
                return findNode;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 対象の階層のから指定した名称のノードを取得する
        /// </summary>
        /// <param name="parentNode">親ノード</param>
        /// <param name="nodeText">探索ノードテキスト</param>
        /// <param name="splitIndex">分割ノードパスのインデックス番号</param>
        /// <returns>検索したフォルダノード（見つからない場合はnull）</returns>
        private TreeNode GetNodeFromParent(TreeNode parentNode, string nodeText, int splitIndex)
        {
            // Scans only the direct children of parentNode and returns the first one GetNodeSub
            // accepts.
            if (nodeText.IsNullOrEmpty())
            {
                return null;
            }

            TreeNode result = null;
            foreach (TreeNode node in parentNode.Nodes)
            {
                result = this.GetNodeSub(node, nodeText, splitIndex);
                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 指定した名称のノードを取得する
        /// </summary>
        /// <param name="node">選択中のノード</param>
        /// <param name="nodeText">比較用テキスト</param>
        /// <param name="splitIndex">分割ノードパスのインデックス番号</param>
        /// <returns>該当のノード</returns>
        private TreeNode GetNodeSub(TreeNode node, string nodeText, int splitIndex)
        {
            if (node == null)
            {
                return null;
            }
            var folder = node.Tag as DSFFolder;
            if (folder == null)
            {
                return null;
            }

            // Three matches are tried in order. First, the node text equals the segment. Second,
            // the folder is a drive whose Path is the segment plus a backslash, so "C:" matches
            // Path "C:\". Third, for non-drive folders and segments without a colon, the segment
            // equals part splitIndex of the folder's Path split on backslashes.
            if (node.Text == nodeText)
            {
                return node;
            }

            if (folder.IsDrive && (folder.Path == nodeText + Path.DirectorySeparatorChar.ToString()))
            {
                return node;
            }

            if (!folder.IsDrive && nodeText.LastIndexOf(":") == -1)
            {
                // Example: Path "C:\Users\me" splits into "C:", "Users" and "me"; with splitIndex
                // 2, the segment "me" matches. A splitIndex of -1 disables this test, so
                // GetMyPicturesNode matches by node text only.
                string[] targetFolderItemSpt = folder.Path.Split(Path.DirectorySeparatorChar);
                if (splitIndex != -1 && splitIndex < targetFolderItemSpt.Length)
                {
                    if (nodeText == targetFolderItemSpt[splitIndex])
                    {
                        return node;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// MyPicturesのフォルダを取得する
        /// </summary>
        /// <returns>myPicturesのフォルダ</returns>
        private TreeNode GetMyPicturesNode()
        {
            // Both lookups use cached display names. If the user home or pictures name could not
            // be read, this returns null and the caller falls back to the desktop.
            if (this.myPicturesName.IsNullOrEmpty())
            {
                return null;
            }

            var parentNode = this.GetNodeFromParent(this.DesktopNode, this.userHomeName, -1);
            if (parentNode == null)
            {
                return null;
            }
            // TreeNode.IsExpanded is the on-screen state, not DSFFolder expansion. A user home
            // node that is collapsed in the view is therefore re-enumerated here even if its
            // children were loaded before.
            if (!parentNode.IsExpanded)
            {
                this.ExpandTreeNode(parentNode, true);
            }
            return this.GetNodeFromParent(parentNode, this.myPicturesName, -1);
        }

        /// <summary>
        /// フォルダ名を変更する
        /// </summary>
        /// <param name="node">TreeNodeオブジェクト</param>
        /// <param name="hwnd">ウィンドウのハンドル</param>
        /// <param name="folderName">新しいフォルダ名</param>
        /// <returns>成功:S_OK 失敗 >S_OK</returns>
        public int RenameFolder(TreeNode node, IntPtr hwnd, string folderName)
        {
            // Returns the HRESULT from the parent's IShellFolder.SetNameOf, or -1 when the node
            // has no DSFFolder or no parent folder. The tree is not changed here; a RenameFolder
            // notification handled by NotifyRenameFolder updates it.
            var targetFolder = node.Tag as DSFFolder;
            if (targetFolder == null || targetFolder.Parent == null)
            {
                return -1;
            }

            IntPtr pNewPidl = IntPtr.Zero;
            return targetFolder.Parent.ShellFolder.SetNameOf(hwnd, targetFolder.Pidl.Ptr, folderName, NativeDefinitions.SHGDNF.NORMAL, out pNewPidl);
        }

        /// <summary>
        /// 指定したノード上のコンテキストメニューを取得する
        /// </summary>
        /// <param name="node">現在のノード</param>
        /// <returns>IContextMenu COMポインタ</returns>
        public IntPtr GetFolderContextMenu(TreeNode node)
        {
            var targetFolder = node.Tag as DSFFolder;
            if (targetFolder == null)
            {
                return IntPtr.Zero;
            }

            // Context menus are asked of the parent folder with the item's relative pidl; the
            // desktop, which has no parent, asks itself.
            IShellFolder targetParentFolder = (targetFolder.Parent != null) ? targetFolder.Parent.ShellFolder : targetFolder.ShellFolder;

            Guid iid = NativeDefinitions.IID_IContextMenu;
            IntPtr result = IntPtr.Zero;
            // On success the caller receives an IContextMenu pointer carrying a COM reference it
            // must release; IntPtr.Zero means failure.
            if (targetParentFolder.GetUIObjectOf(IntPtr.Zero, 1, new[] { targetFolder.Pidl.Ptr }, ref iid, IntPtr.Zero, out result) != NativeDefinitions.S_OK)
            {
                return IntPtr.Zero;
            }

            return result;
        }

        /// <summary>
        /// 指定したノード上のフォルダが作成可能かを判定する
        /// </summary>
        /// <param name="node">指定ノード</param>
        /// <returns>true:作成可能 false:作成不可</returns>
        public bool CanCreateFolder(TreeNode node)
        {
            // This and the following Can... and Is... queries read node.Tag, so they require a
            // non-null node. They answer false for nodes without a DSFFolder, such as
            // placeholders.
            var targetFolder = node.Tag as DSFFolder;
            if (targetFolder == null)
            {
                return false;
            }

            return !targetFolder.IsReadOnly && !targetFolder.IsSpecialNode;
        }

        /// <summary>
        /// フォルダ名の変更が可能かを判断する。
        /// </summary>
        /// <param name="node">指定ノード</param>
        /// <returns>true:変更可能 false:変更不可</returns>
        public bool CanRename(TreeNode node)
        {
            var targetFolder = node.Tag as DSFFolder;
            if (targetFolder == null)
            {
                return false;
            }

            return !targetFolder.IsSystemFolder;
        }

        /// <summary>
        /// フォルダのしおりの追加、削除が可能かを判断する
        /// </summary>
        /// <param name="node">指定ノード</param>
        /// <returns>true:作成可能 false:作成不可</returns>
        public bool CanBookmark(TreeNode node)
        {
            var targetFolder = node.Tag as DSFFolder;

            if (targetFolder == null)
            {
                return false;
            }

            return targetFolder.CanBookmark;
        }

        /// <summary>
        /// ドライブのノードか判定する
        /// </summary>
        /// <param name="node">指定ノード</param>
        /// <returns>true:ドライブ false:非ドライブ</returns>
        public bool IsDriveNode(TreeNode node)
        {
            var targetFolder = node.Tag as DSFFolder;

            if (targetFolder == null)
            {
                return false;
            }

            return targetFolder.IsDrive;
        }

        /// <summary>
        /// デスクトップのノードか判定する
        /// </summary>
        /// <param name="node">指定ノード</param>
        /// <returns>true:Desktop false:非Desktop</returns>
        public bool IsDesktopNode(TreeNode node)
        {
            var targetFolder = node.Tag as DSFFolder;

            if (targetFolder == null)
            {
                return false;
            }

            return targetFolder.IsDesktop;
        }

        /// <summary>
        /// しおりのノードを取得する
        /// </summary>
        /// <param name="folderPath">しおりのフォルダパス</param>
        /// <returns>しおりに該当するノード</returns>
        public TreeNode GetBookmarkNode(string folderPath)
        {
            TreeNode result = null;

            // An existing directory is looked up in the main tree via a computer-prefixed node
            // path. If that fails, or the directory does not exist, a standalone node is built
            // from the path alone.
            if (DPPUtility.DirectoryExists(folderPath))
            {
                string nodePath = this.GetBookmarkNodePath(folderPath);
                result = this.GetFolderNode(nodePath);
            }

            TreeNode copyNode = null;
            if (result == null)
            {
                copyNode = this.CreateTreeNode(new DSFFolder(folderPath, this));
            }
            else
            {
                // The found node is cloned so the bookmark view gets its own subtree;
                // TreeNode.Clone copies the child nodes, and the clones share the same DSFFolder
                // Tag objects. ResetExpanded then gives unloaded branches of the copy their
                // placeholders.
                copyNode = (TreeNode)result.Clone();
                this.ResetExpanded(copyNode, true);
            }

            return copyNode;
        }

        /// <summary>
        /// しおりフォルダを取得する時の正しいパスを取得する
        /// </summary>
        /// <param name="folderPath">しおりフォルダパス</param>
        /// <returns>しおりフォルダの用のパス</returns>
        private string GetBookmarkNodePath(string folderPath)
        {
            // Unlike GetFolderNodePath, UNC paths get no network prefix, and the check is against
            // the computer name, so a path already starting with it is not prefixed twice.
            string nodePath = folderPath.Replace(Path.DirectorySeparatorChar.ToString(), DPPConst.NodePathSeparator);
            if (!nodePath.IsNullOrEmpty() && !nodePath.StartsWith(this.computerName))
            {
                nodePath = this.computerName + DPPConst.NodePathSeparator + nodePath;
            }

            return nodePath;
        }

        /// <summary>
        /// 指定したノードによって展開状態を解析し、展開可能（未展開のノード）ならダミーを登録する
        /// </summary>
        /// <param name="parentNode">対象の親ノード</param>
        /// <param name="isTopNode">指定ノードがトップ階層かどうか</param>
        private void ResetExpanded(TreeNode parentNode, bool isTopNode)
        {
            if (parentNode == null)
            {
                return;
            }

            var parentFolder = parentNode.Tag as DSFFolder;
            if (parentFolder == null)
            {
                return;
            }

            // The top node is handled only if its folder has been expanded. Below it, a node with
            // no children whose folder reports subfolders gets one placeholder and is not
            // descended further.
            if (isTopNode)
            {
                if (!parentFolder.IsExpanded)
                {
                    return;
                }
            }
            else
            {
                if ((parentNode.Nodes.Count <= 0) && parentFolder.CheckHasSubFolder())
                {
                    parentNode.Nodes.Add(new TreeNode());
                    return;
                }
            }

            // Recursion follows only children whose folders are expanded; unexpanded ones keep
            // whatever child nodes they were cloned with.
            foreach (TreeNode node in parentNode.Nodes)
            {
                var nodeFolder = node.Tag as DSFFolder;
                if (nodeFolder != null && nodeFolder.IsExpanded)
                {
                    this.ResetExpanded(node, false);
                }
            }
        }

        /// <summary>
        /// ブックマークの一覧を取得する
        /// </summary>
        /// <param name="bookmarkPathList">ブックマーに登録されたパス一覧が格納</param>
        /// <returns>
        /// 0：成功、
        /// それ以外：MWareのエラーコード
        /// </returns>
        public uint GetBookmarkPathList(out string[] bookmarkPathList)
        {
            bookmarkPathList = new string[0];
            return DPPMWare.DppMWGetBookmarkFolderList(out bookmarkPathList);
        }

        /// <summary>
        /// ブックマークに追加する
        /// </summary>
        /// <param name="node">ブックマークに追加するフォルダの該当するノード</param>
        /// <param name="folderPath">追加に成功した場合、追加したパスを格納</param>
        /// <returns>エラーコード、(NativeDefinition.CSTK_NO_ERROR = 0 は成功)</returns>
        public uint AddBookmark(TreeNode node, out string folderPath)
        {
            // Bookmarks are keyed by DSFFolder.Path. A node without a folder, or with an empty
            // Path, yields DPP_ERR_INTERNAL_ERROR before the middleware is called.
            folderPath = this.GetBookmarkPath(node);
            if (folderPath.IsNullOrEmpty())
            {
                return DPPMWare.DPP_ERR_INTERNAL_ERROR;
            }

            var errNo = DPPMWare.DppMWAddFolderToBookmark(folderPath);
            // On error folderPath is cleared, so the caller sees a path only on success.
            if (DPPMWare.IsError(errNo))
            {
                folderPath = string.Empty;
                return errNo;
            }

            return NativeDefinitions.CSTK_NO_ERROR;
        }

        /// <summary>
        /// ブックマークから削除する
        /// </summary>
        /// <param name="node">ブックマークから削除するフォルダの該当するノード</param>
        /// <returns>
        /// 0：成功、
        /// それ以外：MWareのエラーコード
        /// </returns>
        public uint RemoveBookmark(TreeNode node)
        {
            // Same path lookup as AddBookmark; the middleware's return code is passed through
            // unchanged.
            string folderPath = this.GetBookmarkPath(node);
            if (!folderPath.IsNullOrEmpty())
            {
                return DPPMWare.DppMWRemoveFolderFromBookmark(folderPath);
            }

            return DPPMWare.DPP_ERR_INTERNAL_ERROR;
        }

        /// <summary>
        /// ブックマークのパスを取得する
        /// </summary>
        /// <param name="node">ブックマークのノード</param>
        /// <returns>ブックマークのパス</returns>
        private string GetBookmarkPath(TreeNode node)
        {
            var targetFolder = node.Tag as DSFFolder;
            if (targetFolder == null)
            {
                return string.Empty;
            }

            return targetFolder.Path;
        }

        /// <summary>
        /// 受信通知を登録する
        /// </summary>
        /// <param name="hwnd">メッセージを受信するウィンドウのハンドル</param>
        public void RegisterChangeNotify(IntPtr hwnd)
        {
            // Registers at most once: a second call, or a zero window handle, does nothing until
            // Terminate clears the id.
            if (this.changeNotifyRegID != 0 || hwnd == IntPtr.Zero)
            {
                return;
            }

            var le = new NativeDefinitions.SHChangeNotifyEntry();
            // Watching the desktop pidl recursively covers the whole namespace under it, and
            // AllEvents delivers every event type; RefreshTreeNode ignores the types it does not
            // handle.
            le.pidl = this.DesktopItem.Pidl.Ptr;
            le.fRecursively = true;
            this.changeNotifyRegID = NativeMethods.SHChangeNotifyRegister(hwnd,
                NativeDefinitions.SHCNRF.ShellLevel | NativeDefinitions.SHCNRF.InterruptLevel
                | NativeDefinitions.SHCNRF.NewDelivery | NativeDefinitions.SHCNRF.RecursiveInterrupt,
                NativeDefinitions.SHCNE.AllEvents, //全指定
                WM_USER_SHELL_NOTIFY, 1, ref le);
        }

        /// <summary>
        /// 受信通知を解除する
        /// </summary>
        private void UnregisterChangeNotify()
        {
            if (this.changeNotifyRegID != 0)
            {
                NativeMethods.SHChangeNotifyDeregister(this.changeNotifyRegID);
                this.changeNotifyRegID = 0;
            }
        }

        /// <summary>
        /// 受信した通知を処理する
        /// </summary>
        /// <param name="wParam">イベントに関連付けられたアイテム</param>
        /// <param name="lParam">イベントID</param>
        /// <returns></returns>
        public TreeNode ReceiveChangeNotify(IntPtr wParam, IntPtr lParam)
        {
            // When no form of the application is active, painting of the tree is suspended around
            // the update. This requires DesktopNode to be attached to a TreeView.
            bool isInactive = Form.ActiveForm == null;
            if (isInactive)
            {
                this.DesktopNode.TreeView.BeginUpdate();
            }

            // lParam is read as the event id, and wParam as a pointer to the structure holding the
            // affected pidls, which RefreshTreeNode reads.
            var eventId = (NativeDefinitions.SHCNE)(int)lParam;
            TreeNode result = this.RefreshTreeNode(wParam, eventId);

            if (isInactive)
            {
                this.DesktopNode.TreeView.EndUpdate();
            }
            return result;
        }

        /// <summary>
        /// 現在表示している情報と受信した情報を比較し更新する
        /// </summary>
        /// <param name="wParam">比較対象の情報１</param>
        /// <param name="eventId">イベント番号</param>
        /// <returns>選択中のノード（失敗時はnull）</returns>
        private TreeNode RefreshTreeNode(IntPtr wParam, NativeDefinitions.SHCNE eventId)
        {
            // dwItem1 is the affected item, or the old pidl for a rename, whose new pidl is
            // dwItem2. Events without a first item are ignored.
            var info = (NativeDefinitions.SHNOTIFYSTRUCT)Marshal.PtrToStructure(wParam, typeof(NativeDefinitions.SHNOTIFYSTRUCT));
            if (info.dwItem1 == IntPtr.Zero)
            {
                return null;
            }

            // result decides the return value: the current selection after a handled event, or
            // null for MkDir, for unhandled events and after any exception, which is swallowed.
            bool result = true;
            try
            {
                switch (eventId)
                {
                    // A Create event is acted on only when the new item's parent directory is the
                    // Libraries known folder; it is then handled like a new directory.
                    case NativeDefinitions.SHCNE.Create:
                        var createMkPath = this.GetRootedPath(info.dwItem1);
                        if (!createMkPath.IsNullOrEmpty())
                        {
                            var parentMkPath = DPPUtility.GetParentDirectoryPath(createMkPath);
                            var libraiesPath = GetKnownFolderPath(NativeDefinitions.FOLDERID_Libraries);
                            if (parentMkPath == libraiesPath)
                            {
                                // ライブラリ直下に作成された場合のみ追加する
                                this.NotifyMkDir(this.DesktopNode, info.dwItem1);
                            }
                        }
                        break;

                    case NativeDefinitions.SHCNE.MkDir:
                        // The new directory is inserted, but result is set to false, so the method
                        // returns null rather than the selection.
                        this.NotifyMkDir(this.DesktopNode, info.dwItem1);
                        result = false;
                        break;

                    case NativeDefinitions.SHCNE.RmDir:
                    // A removed directory and a removed drive are both matched by path against
                    // existing nodes and removed.
                    case NativeDefinitions.SHCNE.DriveRemoved:
                        this.NotifyRmDir(this.DesktopNode, info.dwItem1);
                        break;

                    // UpdateDir refreshes the whole loaded tree from the desktop, skipping network
                    // folders, whichever directory the event named.
                    case NativeDefinitions.SHCNE.UpdateDir:
                        this.NotifyUpdateDir(this.DesktopNode);
                        break;

                    case NativeDefinitions.SHCNE.RenameFolder:
                        this.NotifyRenameFolder(info.dwItem1, info.dwItem2);
                        break;

                    case NativeDefinitions.SHCNE.MediaInserted:
                    case NativeDefinitions.SHCNE.MediaRemoved:
                        this.NotifyUpdateMedia(info.dwItem1);
                        break;

                    // DriveAdd changes nothing but still returns the current selection.
                    case NativeDefinitions.SHCNE.DriveAdd:
                        break;

                    // Any other event type changes nothing and returns null.
                    default:
                        result = false;
                        break;
                }
            }
            catch
            {
                // Any exception from a handler is swallowed; whatever the handler changed before
                // it stays changed, and null is returned.
                result = false;
            }
            if (!result)
            {
                return null;
            }
            return this.SelectedFolderNode;
        }

        /// <summary>
        /// ディレクトリ作成通知
        /// </summary>
        /// <param name="targetNode">指定したノード</param>
        /// <param name="dwItem">通知内容</param>
        /// <returns>実行結果(ディレクトリを追加した/追加しなかった)</returns>
        private bool NotifyMkDir(TreeNode targetNode, IntPtr dwItem)
        {
            if (targetNode == null)
            {
                return false;
            }

            var targetFolder = targetNode.Tag as DSFFolder;
            if (targetFolder == null)
            {
                return false;
            }

            // Nothing is added under a desktop that has not been expanded.
            if (targetFolder.IsDesktop && !targetFolder.IsExpanded)
            {
                return false;
            }

            // Items without a file-system path stop here, so such items never create nodes through
            // this method.
            var itemPath = this.GetRootedPath(dwItem);
            if (itemPath.IsNullOrEmpty())
            {
                return false;
            }

            // When DPPUtility gives no parent directory, the parent is searched in the cached
            // DSFFolder hierarchy under the desktop, matching Path exactly.
            var parentPath = DPPUtility.GetParentDirectoryPath(itemPath);
            if (parentPath.IsNullOrEmpty())
            {
                parentPath = this.GetParentDirectoryPath(this.DesktopItem, itemPath);
            }

            // nodeAdded is combined with the non-short-circuit |, so every AddFolderNode and
            // recursive call still runs after an earlier one has returned true.
            bool nodeAdded = false;
            // A library, or a direct child of a library, re-reads its children without comparing
            // paths.
            if (targetFolder.IsSpecialNode)
            {
                if (targetFolder.IsLibrary || (targetFolder.Parent != null && targetFolder.Parent.IsLibrary))
                {
                    nodeAdded = nodeAdded | this.AddFolderNode(targetNode);
                }
            }

            // A drive node refreshes its whole subtree through RefreshTreeNode(TreeNode, bool),
            // which also applies the queued removals.
            if (targetFolder.IsDrive)
            {
                this.RefreshTreeNode(targetNode); //ドライブフォルダ配下にフォルダを作成した場合のみ対象
            }

            // The ordinary case: this node's folder is the direct parent, so the new child is
            // added here.
            if (targetFolder.Path == parentPath)
            {
                nodeAdded = nodeAdded | this.AddFolderNode(targetNode);
            }

            // The search goes on into the children when this node is the desktop or the computer,
            // or when it is not the parent. Once the parent has been handled, its subtree is not
            // searched.
            if (targetFolder.IsDesktop || targetFolder.IsComputer || targetFolder.Path != parentPath)
            {
                foreach (TreeNode item in targetNode.Nodes)
                {
                    if (item != null)
                    {
                        if (item.Tag is DSFFolder)
                        {
                            nodeAdded = nodeAdded | this.NotifyMkDir(item, dwItem);
                        }
                    }
                }
            }
            return nodeAdded;
        }

        /// <summary>
        /// 指定したフォルダの親ディレクトリを取得する
        /// </summary>
        /// <param name="searchFolder">指定したフォルダ情報</param>
        /// <param name="searchChildDirectoryPath">親を取得するディレクトリへのパス</param>
        /// <returns>取得した親ディレクトリへのパス</returns>
        private string GetParentDirectoryPath(DSFFolder searchFolder, string searchChildDirectoryPath)
        {
            // Depth-first search over the cached Children lists, not over tree nodes. A null entry
            // ends the scan of that list, and "" means not found.
            string result = "";
            foreach (DSFFolder child in searchFolder.Children)
            {
                if (child == null)
                {
                    break;
                }

                if (child.Path == searchChildDirectoryPath)
                {
                    result = searchFolder.Path;
                    break;
                }

                result = this.GetParentDirectoryPath(child, searchChildDirectoryPath);
                if (!result.IsNullOrEmpty())
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// フォルダのノードを追加する
        /// </summary>
        /// <param name="node">指定したノード</param>
        private bool AddFolderNode(TreeNode node)
        {
            if (node == null)
            {
                return false;
            }
            var targetFolder = node.Tag as DSFFolder;
            if (targetFolder == null)
            {
                return false;
            }

            // A node still showing only its placeholder has not been enumerated; its children are
            // read in full when it is expanded, so nothing is added now.
            if (this.HasDummyNode(node))
            {
                return false;
            }

            // ExpandAddChild supplies the folders to add, and each one that passes
            // IsAvailableAddItem is inserted with sorting.
            var newFolderList = targetFolder.ExpandAddChild(this);
            if (newFolderList == null || newFolderList.Count <= 0)
            {
                return false;
            }

            bool nodeAdded = false;
            newFolderList.ForEach(newItem =>
            {
                if (DSFFolder.IsAvailableAddItem(newItem))
                {
                    nodeAdded = nodeAdded | this.AddNewNode(node, newItem, true);
                }
            });
            return nodeAdded;
        }

        /// <summary>
        /// ノードを追加する
        /// </summary>
        /// <param name="targetNode">指定したノード</param>
        /// <param name="addFolder">追加したノードに該当するフォルダ</param>
        /// <param name="sortChildren">ソートを行うかどうか(子ノードなら不要と思われるから)</param>
        /// <returns>ノードの追加を行ったか</returns>
        private bool AddNewNode(TreeNode targetNode, DSFFolder addFolder, bool sortChildren)
        {
            var parentItem = targetNode.Tag as DSFFolder;

            if (parentItem == null)
            {
                return false;
            }

            // Duplicates are rejected by case-insensitive path comparison against the parent
            // itself and every existing child, so a repeated notification adds nothing and returns
            // false.
            if (parentItem.Path.ToUpper() == addFolder.Path.ToUpper()
                || parentItem.Children.Exists(item => (item != null && item.Path.ToUpper() == addFolder.Path.ToUpper())))
            {
                return false;
            }

            parentItem.Children.Add(addFolder);
            var addNode = this.CreateTreeNode(addFolder);

            // Without sorting, the new folder stays last in Children, so its node is appended.
            if (sortChildren)
            {
                parentItem.Children.Sort();
            }

            // Model and node lists must stay in the same order: the folder is added and Children
            // sorted first, then the node goes in at the folder's resulting index. Example: if
            // sorting puts the new folder at index 1 of three, its node is inserted at index 1.
            int insertIndex = parentItem.GetChildIndex(addFolder);
            targetNode.Nodes.Insert(insertIndex, addNode);

            // Same placeholder rule as ExpandTreeNode: the network folder or any folder reporting
            // HasSubFolder gets one.
            if ((addFolder.Path == this.networkName) || ((addFolder.Path != this.networkName) && addFolder.HasSubFolder))
            {
                addNode.Nodes.Add(new TreeNode());
            }

            return true;
        }

        /// <summary>
        /// ディレクトリ削除通知
        /// </summary>
        /// <param name="parentNode">親ノードの情報</param>
        /// <param name="dwItem">通知情報</param>
        private void NotifyRmDir(TreeNode parentNode, IntPtr dwItem)
        {
            if (parentNode == null)
            {
                return;
            }
            var targetFolder = parentNode.Tag as DSFFolder;
            if (targetFolder == null)
            {
                return;
            }

            // Mirrors NotifyMkDir: walks down from the given node and removes the child whose Path
            // equals the removed directory. Items without a file-system path stop here.
            var itemPath = this.GetRootedPath(dwItem);
            if (itemPath.IsNullOrEmpty())
            {
                return;
            }

            var parentPath = DPPUtility.GetParentDirectoryPath(itemPath);
            // Library children are matched by name rather than by path when the removed item lay
            // directly in the Libraries known folder.
            if (targetFolder.IsLibrary)
            {
                var libraiesPath = GetKnownFolderPath(NativeDefinitions.FOLDERID_Libraries);
                if (parentPath == libraiesPath)
                {
                    this.RemoveFolderNode(parentNode, itemPath);
                }
            }

            if (targetFolder.Path == parentPath)
            {
                this.RemoveFolderNode(parentNode, itemPath);
            }

            // Descends when this node is the desktop or is not the parent. A direct child whose
            // Path equals the removed path is removed from its parent, and the loop ends at once,
            // so the foreach never continues over a changed collection.
            if (targetFolder.IsDesktop || targetFolder.Path != parentPath)
            {
                foreach (TreeNode childItem in parentNode.Nodes)
                {
                    var folderItem = childItem.Tag as DSFFolder;
                    if (folderItem != null)
                    {
                        if (folderItem.Path == itemPath)
                        {
                            this.RemoveFolderNode(childItem.Parent, folderItem.Path);
                            break;
                        }
                        // Every other child backed by a DSFFolder is searched recursively,
                        // collapsed ones included; placeholders have no Tag and are skipped.
                        this.NotifyRmDir(childItem, dwItem);
                    }
                }
            }
        }

        /// <summary>
        /// 指定したフォルダのIDからフォルダへのパスを取得する
        /// </summary>
        /// <param name="folderId">取得するフォルダのフォルダID</param>
        /// <returns>取得したフォルダへのパス</returns>
        private static string GetKnownFolderPath(Guid folderId)
        {
            // Gives the path SHGetKnownFolderPath reports for the id; callers compare it with
            // parent paths to detect items lying directly in the Libraries folder.
            string result = string.Empty;
            NativeMethods.SHGetKnownFolderPath(ref folderId, NativeDefinitions.KNOWN_FOLDER_FLAG.KF_FLAG_DEFAULT, IntPtr.Zero, out result);
            return result;
        }

        /// <summary>
        /// フォルダノードの削除
        /// </summary>
        private void RemoveFolderNode()
        {
            // Drains the queue filled by AddRemoveNode, always taking the first entry and removing
            // it afterwards, so entries are processed in the order they were queued.
            if (this.currentRemoveNodeList.Count <= 0)
            {
                return;
            }
            while (true)
            {
                if (this.currentRemoveNodeList.Count == 0)
                {
                    break;
                }

                TreeNode removeTargetNode = this.currentRemoveNodeList[0];
                if (removeTargetNode != null)
                {
                    // 削除要素の親ノード取得
                    TreeNode removeNodeParent = removeTargetNode.Parent;

                    // あわせてModel要素を削除
                    if (removeNodeParent != null)
                    {
                        // The selection is moved away first, while the node is still in its
                        // parent's collection, because OptimizationSelectedFolderNode chooses a
                        // sibling by index.
                        this.OptimizationSelectedFolderNode(removeNodeParent, removeTargetNode);

                        // 該当のノードを削除
                        removeNodeParent.Nodes.Remove(removeTargetNode);
                    }

                    // The backing folder is removed from its parent's Children as well, keeping
                    // model and tree in step; this reads folderItem.Parent, so the folder needs a
                    // parent.
                    var folderItem = removeTargetNode.Tag as DSFFolder;
                    if (folderItem != null)
                    {
                        // 該当のノードを削除
                        folderItem.Parent.Children.Remove(folderItem);
                    }
                }
                this.currentRemoveNodeList.RemoveAt(0);
            }
        }

        /// <summary>
        /// フォルダノードの削除
        /// </summary>
        /// <param name="targetNode">削除したいフォルダノード</param>
        /// <param name="fullPath">削除notify通知ファイル</param>
        private void RemoveFolderNode(TreeNode targetNode, string fullPath)
        {
            // Removes at most one child of targetNode. Under a library the match is by file name
            // of the child's parsing name against the notified path; otherwise it is by exact
            // Path. Each branch leaves the foreach right after changing the collection.
            var parentFolderItem = targetNode.Tag as DSFFolder;
            if (parentFolderItem == null)
            {
                return;
            }
            foreach (TreeNode childNode in targetNode.Nodes)
            {
                var childItem = childNode.Tag as DSFFolder;
                if (childItem != null)
                {
                    // ライブラリの場合は表示名で比較する
                    if (parentFolderItem.IsLibrary)
                    {
                        var targetFileName = Path.GetFileName(this.GetDisplayNameOf(childItem));
                        var fullFileName = Path.GetFileName(fullPath);
                        if (targetFileName == fullFileName)
                        {
                            this.OptimizationSelectedFolderNode(targetNode, childNode);
                            parentFolderItem.Children.Remove(childItem);
                            targetNode.Nodes.Remove(childNode);
                            break;
                        }
                    }
                    if (childItem != null && childItem.Path == fullPath)
                    {
                        //削除されたノードが選択中の場合、最適化する
                        this.OptimizationSelectedFolderNode(targetNode, childNode);

                        // If the folder was not in Children, the node stays in the tree and the
                        // method stops.
                        if (!parentFolderItem.Children.Remove(childItem))
                        {
                            break;
                        }

                        //選択中のノードが削除された場合、1階層上を選択する
                        bool isSelectedRmDir = (targetNode.TreeView.SelectedNode == childNode);

                        //削除後フォルダが空になった場合、親ノードの展開を閉じて選択対象にしない
                        bool hasChild = (parentFolderItem.Children.Count > 0);
                        // When the last child goes, both the model folder and the node are
                        // collapsed. If that child was the TreeView's selection, the TreeView
                        // selection is cleared and the parent becomes the selection, overriding
                        // the choice made above; this needs targetNode attached to a TreeView.
                        if (!hasChild)
                        {
                            parentFolderItem.Collapse();
                            targetNode.Collapse();
                        }

                        targetNode.Nodes.Remove(childNode);
                        if (!hasChild && isSelectedRmDir)
                        {
                            targetNode.TreeView.SelectedNode = null;
                            this.SelectedFolderNode = targetNode;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 削除するノードに選択中ノードが含まれる場合、選択ノードを移動する
        /// </summary>
        /// <param name="removeParentNode">削除したノードの親ノード</param>
        /// <param name="removeNode">削除したノード</param>
        private void OptimizationSelectedFolderNode(TreeNode removeParentNode, TreeNode removeNode)
        {
            // Acts only when the current selection is removeNode itself or lies anywhere in its
            // subtree.
            if (this.GetFolderNode(removeNode, this.SelectedFolderNode) == null)
            {
                return;
            }

            // Picks the next sibling, or the previous one when the removed node is last, or the
            // parent when it is the only child. With three children, removing index 0 selects
            // index 1, and removing index 2 also selects index 1. With one child, the parent is
            // selected.
            int target = removeParentNode.Nodes.IndexOf(removeNode);
            int next = target + 1;
            if (next == removeParentNode.Nodes.Count)
            {
                if (removeParentNode.Nodes.Count == 1)
                {
                    this.SelectedFolderNode = removeParentNode;
                }
                else
                {
                    this.SelectedFolderNode = removeParentNode.Nodes[target - 1];
                }
            }
            else
            {
                if (next <= removeParentNode.Nodes.Count)
                {
                    this.SelectedFolderNode = removeParentNode.Nodes[target + 1];
                }
                else
                {
                    this.SelectedFolderNode = removeParentNode;
                }
            }
        }

        /// <summary>
        /// 対象の検索対象の親ノードのノード情報を取得する
        /// </summary>
        /// <param name="startNode">検索開始ノード</param>
        /// <param name="searchNode">検索対象ノード</param>
        /// <returns>検索結果</returns>
        private TreeNode GetFolderNode(TreeNode startNode, TreeNode searchNode)
        {
            // Depth-first identity search for searchNode under startNode; a null child ends the
            // scan of that level.
            if (startNode == null || searchNode == null)
            {
                return null;
            }
            if (startNode == searchNode)
            {
                return startNode;
            }

            TreeNode result = null;
            foreach (TreeNode childNode in startNode.Nodes)
            {
                if (childNode == null)
                {
                    break;
                }
                if (childNode == searchNode)
                {
                    result = childNode;
                    break;
                }

                result = this.GetFolderNode(childNode, searchNode);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// フォルダ名の変更を行う
        /// </summary>
        /// <param name="dwItem1">変更元</param>
        /// <param name="dwItem2">変更先</param>
        private void NotifyRenameFolder(IntPtr dwItem1, IntPtr dwItem2)
        {
            //第一値から取得する
            var path = this.GetRootedPath(dwItem1);
            // Renames of drive roots such as "C:\", three characters ending in ":\", are ignored,
            // as are items with no file-system path.
            if (path.IsNullOrEmpty() || ((path.Length == 3) && path.EndsWith(@":\")))
            {
                return;
            }

            // A rename is replayed as an add of the new pidl followed by a removal of the old one.
            // The selection path captured here shows afterwards whether the removal moved the
            // selection.
            var preName = this.SelectedFolderNodePath;

            //第二値から取得する
            this.NotifyMkDir(this.DesktopNode, dwItem2);
            this.NotifyRmDir(this.DesktopNode, dwItem1);

            // If the selection moved, the node for the new path is looked up by file-system path;
            // when none is found, the setter ignores null and the neighbour chosen during removal
            // stays selected.
            if (preName != this.SelectedFolderNodePath)
            {
                var cPath = this.GetRootedPath(dwItem2);
                TreeNode node = this.GetFolderNode(this.DesktopNode, cPath);
                this.SelectedFolderNode = node;
            }
        }

        /// <summary>
        /// ディレクトリの変更を行う
        /// </summary>
        /// <param name="dwItem">ディレクトリ変更通知</param>
        private void NotifyUpdateMedia(IntPtr dwItem)
        {
            // The item first goes through the add pass. Only when that inserted a node does a
            // removal pass for the same item follow, with the selection re-resolved by path if it
            // changed.
            var preName = this.SelectedFolderNodePath;

            var result = this.NotifyMkDir(this.DesktopNode, dwItem);
            if (result)
            {
                this.NotifyRmDir(this.DesktopNode, dwItem);

                if (preName != this.SelectedFolderNodePath)
                {
                    var cPath = this.GetRootedPath(dwItem);
                    TreeNode node = this.GetFolderNode(this.DesktopNode, cPath);
                    this.SelectedFolderNode = node;
                }
            }
        }

        /// <summary>
        /// 指定したフォルダのノード上のノードを取得する
        /// </summary>
        /// <param name="startNode">検索開始ノード</param>
        /// <param name="searchFolder">検索フォルダパス</param>
        /// <returns>取得したノード</returns>
        private TreeNode GetFolderNode(TreeNode startNode, string searchFolder)
        {
            // Depth-first search by file-system Path. A null entry, or a node with no DSFFolder
            // such as a placeholder, ends the scan of its level.
            TreeNode result = null;
            foreach (TreeNode targetNode in startNode.Nodes)
            {
                if (targetNode == null)
                {
                    break;
                }

                var targetItem = targetNode.Tag as DSFFolder;
                if (targetItem == null)
                {
                    break;
                }

                // Children of a library are matched by the file name of their parsing name when
                // the searched path lies directly in the Libraries known folder.
                if (targetItem.Parent != null && targetItem.Parent.IsLibrary)
                {
                    var parentPath = DPPUtility.GetParentDirectoryPath(searchFolder);
                    var libraiesPath = GetKnownFolderPath(NativeDefinitions.FOLDERID_Libraries);
                    if (libraiesPath == parentPath)
                    {
                        var targetFileName = Path.GetFileName(this.GetDisplayNameOf(targetItem));
                        var fullFileName = Path.GetFileName(searchFolder);
                        if (targetFileName == fullFileName)
                        {
                            result = targetNode;
                            break;
                        }
                    }
                }
                if (targetItem.Path == searchFolder)
                {
                    result = targetNode;
                    break;
                }

                result = this.GetFolderNode(targetNode, searchFolder);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// ディレクトリの構成情報を更新する
        /// </summary>
        /// <param name="targetNode">指定ノード</param>
        private void NotifyUpdateDir(TreeNode targetNode)
        {
            // Passing true makes RefreshTargetNode leave network folders and their children alone.
            this.RefreshTreeNode(targetNode, true);
        }

        /// <summary>
        /// Refreshes every loaded branch from the desktop, network included, and returns the
        /// selection, which removals during the refresh may have moved.
        /// </summary>
        public TreeNode RefreshAllTreeNode()
        {
            this.RefreshTreeNode(this.DesktopNode);
            return this.SelectedFolderNode;
        }

        public void RefreshTreeNode(TreeNode targetNode, bool receiveUpdateDir = false)
        {
            // Window locking is applied only when the node is attached to a TreeView, since it
            // needs that window's handle.
            bool isUnmanagedCode = targetNode != null && targetNode.TreeView != null;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                if (isUnmanagedCode)
                {
                    // LockWindowUpdate blocks drawing in the tree window; the finally block passes
                    // IntPtr.Zero, which unlocks it, even when the refresh throws.
                    DPPLockWindowUpdate.LockWindowUpdate(targetNode.TreeView.Handle);
                }

                // Order matters: the walk only queues stale nodes, and RemoveFolderNode() removes
                // them once no collection is being enumerated.
                this.RefreshTreeView(targetNode, receiveUpdateDir);
                this.RemoveFolderNode();
            }
            finally
            {
                if (isUnmanagedCode)
                {
                    DPPLockWindowUpdate.LockWindowUpdate(IntPtr.Zero);
                }

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// 指定されたディレクトリ以下のディレクトリを更新する。
        /// </summary>
        /// <param name="targetNode">指定したフォルダ以下のノード</param>
        private void RefreshTreeView(TreeNode targetNode, bool receiveUpdateDir)
        {
            // The node itself is refreshed first. Its children are visited only if its folder is
            // expanded, and then only those that are expanded or have no children.
            this.RefreshTargetNode(targetNode, receiveUpdateDir);
            var folderItem = targetNode.Tag as DSFFolder;
            if (folderItem == null || !folderItem.IsExpanded)
            {
                return;
            }
            foreach (TreeNode childNode in targetNode.Nodes)
            {
                if (childNode != null)
                {
                    var childItem = childNode.Tag as DSFFolder;
                    if (childItem != null)
                    {
                        if (childItem.IsExpanded || !childItem.HasChildren)
                        {
                            this.RefreshTreeView(childNode, receiveUpdateDir);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 指定したディレクトリを更新する。
        /// </summary>
        /// <param name="targetNode">指定したフォルダノード</param>
        private void RefreshTargetNode(TreeNode targetNode, bool receiveUpdateDir)
        {
            var targetFolder = targetNode.Tag as DSFFolder;
            if (targetFolder == null)
            {
                return;//現在のノードが指定されていない場合は、TreeView更新終了
            }
            // When the refresh comes from UpdateDir, network folders and their children are left
            // unchanged.
            if (receiveUpdateDir)
            {
                if (targetFolder.IsNetwork || targetFolder.IsNetworkChild)
                {
                    return;
                }
            }
            // A node whose parent folder is not expanded is not refreshed.
            if (targetFolder.Parent != null && !targetFolder.Parent.IsExpanded)
            {
                return;
            }

            // An unexpanded child of the network folder only gets a blank child node and is not
            // enumerated.
            if (targetFolder.IsNetworkChild && !targetFolder.IsExpanded)
            {
                targetNode.Nodes.Add(new TreeNode());
                return;
            }

            IEnumIDList folderEnum = null;
            IntPtr enumPointer = IntPtr.Zero;

            try
            {
                bool isAdded = false;
                // Enumerates subfolders, hidden ones included.
                if (targetFolder.ShellFolder.EnumObjects(IntPtr.Zero, NativeDefinitions.SHCONTF.Folders | NativeDefinitions.SHCONTF.IncludeHidden, out enumPointer) == NativeDefinitions.S_OK)
                {
                    // Snapshot of the current child nodes. Each enumerated folder that already has
                    // a node takes that node out of the snapshot, and whatever remains afterwards,
                    // placeholders included, is queued for removal. Nodes added during the loop
                    // are not in the snapshot.
                    var removeNodeList = new TreeNode[targetNode.Nodes.Count];
                    targetNode.Nodes.CopyTo(removeNodeList, 0);
                    IList<TreeNode> nodeList = removeNodeList.ToList();

                    try
                    {
                        int cFetched = 0;
                        IntPtr itemPtr = IntPtr.Zero;
                        folderEnum = (IEnumIDList)Marshal.GetTypedObjectForIUnknown(enumPointer, typeof(IEnumIDList));
                        // Each item must also bind as an IShellFolder; items that do not are
                        // passed over and do not set isAdded.
                        while (folderEnum.Next(1, out itemPtr, out cFetched) == NativeDefinitions.S_OK && cFetched == 1)
                        {
                            var iid = NativeDefinitions.IID_IShellFolder;
                            IntPtr folderPointer = IntPtr.Zero;
                            if (targetFolder.ShellFolder.BindToObject(itemPtr, IntPtr.Zero, ref iid, out folderPointer) == NativeDefinitions.S_OK)
                            {
                                isAdded = true;
                                // Existing children are matched by display text, not by path.
                                string newItemText = DSFFolder.GetText(itemPtr, targetFolder);
                                DSFFolder targetFolderItem = targetFolder.Children.Find(
                                    item => (item != null && item.Text == newItemText));
                                var appendItem = new DSFFolder(folderPointer, itemPtr, targetFolder, this);
                                // A candidate rejected by IsAvailableAddItem neither adds a node
                                // nor keeps an old one, so a matching old node stays in the
                                // snapshot and is queued for removal.
                                if (DSFFolder.IsAvailableAddItem(appendItem))
                                {
                                    if (targetFolderItem == null)
                                    {
                                        this.AddNewNode(targetNode, appendItem, true);
                                    }
                                    else
                                    {
                                        foreach (TreeNode removeNode in nodeList)
                                        {
                                            DSFFolder removeFolderItem = removeNode.Tag as DSFFolder;
                                            if (removeFolderItem != null && removeFolderItem.Text == targetFolderItem.Text)
                                            {
                                                nodeList.Remove(removeNode);
                                                break;
                                            }
                                        }
                                    }
                                    // For a folder that is not expanded, the loop ends after the
                                    // first accepted item, and the rest of the snapshot is then
                                    // queued.
                                    if (!targetFolder.IsExpanded)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    // An exception inside the loop ends enumeration early, but the remaining
                    // snapshot is still queued.
                    foreach (TreeNode removeNode in nodeList)
                    {
                        this.AddRemoveNode(removeNode);
                    }
                }
                else
                {
                    // When the folder cannot be enumerated, a special node is removed only if its
                    // parent no longer lists it by text, and any other non-drive node is removed.
                    // A drive keeps its node and falls through, so its children are queued below.
                    if (targetFolder.IsSpecialNode)
                    {
                        if (!this.IsContainsParentFolder(targetFolder))
                        {
                            this.AddRemoveNode(targetNode);
                        }
                        return;
                    }
                    if (!targetFolder.IsDrive)
                    {
                        this.AddRemoveNode(targetNode);
                        return;
                    }
                }

                // isAdded stays false when no item bound as a shell folder, so every child node is
                // queued; AddRemoveNode skips any already queued.
                if (!isAdded)
                {
                    foreach (TreeNode removeTarget in targetNode.Nodes)
                    {
                        this.AddRemoveNode(removeTarget);
                    }
                }
                return;
            }
            catch
            {
                return;
            }
            finally
            {
                // The enumerator is released through the folder that created it, and only when one
                // was obtained.
                if (folderEnum != null && enumPointer != IntPtr.Zero)
                {
                    targetFolder.ReleaseFolderEnum(folderEnum, enumPointer);
                }

                // Children are sorted on every exit path.
                targetFolder.Children.Sort();
            }
        }

        /// <summary>
        /// 削除対象ノードとして登録する
        /// </summary>
        /// <param name="removeNode">削除したいノード</param>
        private void AddRemoveNode(TreeNode removeNode)
        {
            // Null and already-queued nodes are ignored; the comparison is by reference.
            if (removeNode != null && !this.currentRemoveNodeList.Contains(removeNode))
            {
                this.currentRemoveNodeList.Add(removeNode);
            }
        }

        /// <summary>
        /// フォルダの親フォルダに対象フォルダが存在するかを判断する
        /// </summary>
        /// <param name="targetFolder">検索対象</param>
        /// <returns>result(true 存在している、false 存在していない)</returns>
        private bool IsContainsParentFolder(DSFFolder targetFolder)
        {
            // Enumerates the parent's subfolders and compares display texts. The result is false
            // when there is no parent, when enumeration fails, or when an exception occurs.
            DSFFolder parentItem = targetFolder.Parent;
            if (parentItem == null)
            {
                return false;
            }

            bool result = false;
            IEnumIDList folderEnum = null;
            IntPtr enumPointer = IntPtr.Zero;
            try
            {
                if (parentItem.ShellFolder.EnumObjects(IntPtr.Zero, NativeDefinitions.SHCONTF.Folders | NativeDefinitions.SHCONTF.IncludeHidden, out enumPointer) == NativeDefinitions.S_OK)
                {
                    int cFetched = 0;
                    IntPtr itemPtr = IntPtr.Zero;
                    folderEnum = (IEnumIDList)Marshal.GetTypedObjectForIUnknown(enumPointer, typeof(IEnumIDList));
                    while (folderEnum.Next(1, out itemPtr, out cFetched) == NativeDefinitions.S_OK && cFetched == 1)
                    {
                        var iid = NativeDefinitions.IID_IShellFolder;
                        IntPtr folderPointer = IntPtr.Zero;
                        if (parentItem.ShellFolder.BindToObject(itemPtr, IntPtr.Zero, ref iid, out folderPointer) == NativeDefinitions.S_OK)
                        {
                            if (DSFFolder.GetText(itemPtr, parentItem) == targetFolder.Text)
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (folderEnum != null && enumPointer != IntPtr.Zero)
                {
                    parentItem.ReleaseFolderEnum(folderEnum, enumPointer);
                }
            }
            return result;
        }

        #endregion
    }
}
