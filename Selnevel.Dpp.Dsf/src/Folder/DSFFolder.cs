/*
 * Wraps one shell namespace item as a tree node. Each node holds the item's relative PIDL, the
 * IShellFolder bound to it, its parent and child nodes, and attributes read from the shell. Both
 * shell-backed constructors fill state in a fixed order (text, then path, then attributes, then
 * icons and type name), because each step reads what the earlier steps set. Expand and
 * ExpandAddChild enumerate subfolders through the bound IShellFolder, build one child node per
 * item and filter them with IsAvailableAddItem; rejected or duplicate nodes give back their COM
 * reference and PIDL. Absolute ID lists are rebuilt on demand by walking up the Parent chain.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Selnevel.Dpp.Common.Win32;
using Selnevel.Dpp.Dsf.ShellExDll;
using Selnevel.Dpp.Common.Utility;
namespace Selnevel.Dpp.Dsf.Folder
{
    /// <summary>
    /// Folder class (based on IShellFolder)
    /// </summary>
    public class DSFFolder : IComparable
    {
        /// <summary>
        /// The raw IShellFolder pointer is kept beside the wrapper so ReleaseChildFolder can call
        /// Marshal.Release on it when a freshly built child is discarded.
        /// </summary>
        private IntPtr shellFolderPtr;
        /// <summary>
        /// Taken from the folder manager only by the child constructor, so it stays null on a root
        /// node and IsLibrary, IsControlPanel and IsTrashBox then always report false.
        /// </summary>
        private DSFFolder desktopItem;
        #region Property
        /// <summary>
        /// The ID list relative to the parent folder; only the desktop constructor stores a clone,
        /// while the child constructor keeps the enumerated pointer itself.
        /// </summary>
        internal PIDL Pidl { get; private set; }
        internal IShellFolder ShellFolder { get; private set; }
        internal DSFFolder Parent { get; private set; }
        public string Path { get; private set; }
        internal string Text { get; private set; }

        internal List<DSFFolder> Children { get; private set; }
        /// <summary>
        /// Counts entries, not real folders, so a single null placeholder added by Expand in probe
        /// mode is enough to make this true.
        /// </summary>
        internal bool HasChildren
        {
            get
            {
                return (this.Children.Count > 0);
            }
        }

        internal int SelectIconIndex { get; set; }
        internal int IconIndex { get; set; }
        /// <summary>
        /// Read once from SFGAO_HASSUBFOLDER during construction and refreshed only by
        /// CheckHasSubFolder.
        /// </summary>
        internal bool HasSubFolder { get; private set; }
        internal bool CanBookmark { get; private set; }
        internal bool IsReadOnly { get; private set; }
        /// <summary>
        /// True when Path is not a rooted file system path; SetAttributes may clear it again once a
        /// rooted path is found.
        /// </summary>
        internal bool IsSpecialNode { get; private set; }
        /// <summary>
        /// Set only by Expand after a full enumeration, or when enumeration fails without an owner
        /// window, and cleared by Collapse; a later Expand returns early while it stays true unless
        /// forced.
        /// </summary>
        internal bool IsExpanded { get; private set; }

        internal bool IsSystemFolder { get; private set; }
        internal bool IsZipFile { get; private set; }
        internal bool IsDesktop { get; private set; }
        internal bool IsDrive { get; private set; }
        internal bool IsDirectory { get; private set; }
        /// <summary>
        /// Parses the libraries CLSID through the desktop folder to get its PIDL, reads that item's
        /// display and type names, frees the PIDL, and reports a match when both names equal this
        /// node's Text and typeName. Identity is decided by names, not by comparing PIDLs.
        /// </summary>
        internal bool IsLibrary
        {
            get
            {
                if (this.desktopItem != null)
                {
                    uint eaten = 0;
                    IntPtr prefixPidl = IntPtr.Zero;
                    NativeDefinitions.SFGAO attr = 0;
                    desktopItem.ShellFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero,
                        NativeDefinitions.CLSID_Libraries, ref eaten,
                        out prefixPidl, ref attr);

                    NativeDefinitions.SHFILEINFO sfi = new NativeDefinitions.SHFILEINFO();
                    NativeMethods.SHGetFileInfo(prefixPidl, 0, ref sfi,
                        NativeDefinitions.cbFileInfo, NativeDefinitions.SHGFI.SHGFI_DISPLAYNAME | NativeDefinitions.SHGFI.SHGFI_TYPENAME | NativeDefinitions.SHGFI.SHGFI_PIDL);
                    Marshal.FreeCoTaskMem(prefixPidl);
                    if (this.typeName == sfi.szTypeName && this.Text == sfi.szDisplayName)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        internal bool IsComputer
        {
            get
            {
                return IsSpecialFolder(NativeDefinitions.CSIDL.CSIDL_DRIVES);
            }
        }
        internal bool IsNetwork
        {
            get
            {
                return IsSpecialFolder(NativeDefinitions.CSIDL.CSIDL_NETWORK);
            }
        }
        /// <summary>
        /// Recurses up the Parent chain, so a node three levels below the network node is still a
        /// network child; each level re-runs the IsNetwork lookup.
        /// </summary>
        internal bool IsNetworkChild
        {
            get
            {
                return (Parent != null && (Parent.IsNetwork || Parent.IsNetworkChild));
            }
        }

        /// <summary>
        /// Same name-matching test as IsLibrary, run against the control panel CLSID;
        /// IsAvailableAddItem uses it to keep this item out of the tree.
        /// </summary>
        private bool IsControlPanel
        {
            get
            {
                if (this.desktopItem != null)
                {
                    uint eaten = 0;
                    IntPtr prefixPidl = IntPtr.Zero;
                    NativeDefinitions.SFGAO attr = 0;
                    desktopItem.ShellFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero,
                        NativeDefinitions.CLSID_Control, ref eaten,
                        out prefixPidl, ref attr);

                    NativeDefinitions.SHFILEINFO sfi = new NativeDefinitions.SHFILEINFO();
                    NativeMethods.SHGetFileInfo(prefixPidl, 0, ref sfi,
                        NativeDefinitions.cbFileInfo, NativeDefinitions.SHGFI.SHGFI_DISPLAYNAME | NativeDefinitions.SHGFI.SHGFI_TYPENAME | NativeDefinitions.SHGFI.SHGFI_PIDL);
                    Marshal.FreeCoTaskMem(prefixPidl);
                    if (this.typeName == sfi.szTypeName && this.Text == sfi.szDisplayName)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Same name-matching test as IsLibrary against CLSID_TrashBox, used by IsAvailableAddItem
        /// to reject the node.
        /// </summary>
        private bool IsTrashBox
        {
            get
            {
                if (this.desktopItem != null)
                {
                    uint eaten = 0;
                    IntPtr prefixPidl = IntPtr.Zero;
                    NativeDefinitions.SFGAO attr = 0;
                    desktopItem.ShellFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero,
                        NativeDefinitions.CLSID_TrashBox, ref eaten,
                        out prefixPidl, ref attr);

                    NativeDefinitions.SHFILEINFO sfi = new NativeDefinitions.SHFILEINFO();
                    NativeMethods.SHGetFileInfo(prefixPidl, 0, ref sfi,
                        NativeDefinitions.cbFileInfo, NativeDefinitions.SHGFI.SHGFI_DISPLAYNAME | NativeDefinitions.SHGFI.SHGFI_TYPENAME | NativeDefinitions.SHGFI.SHGFI_PIDL);
                    Marshal.FreeCoTaskMem(prefixPidl);
                    if (this.typeName == sfi.szTypeName && this.Text == sfi.szDisplayName)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// True only for an existing file whose path DPPUtility classifies as an archive; any
        /// exception from either check is treated as not an archive.
        /// </summary>
        private bool IsArchiveFile
        {
            get
            {
                try
                {
                    bool is_archive_file = false;
                    if (DPPUtility.FileExists(this.Path) &&
                        DPPUtility.IsArchivePath(this.Path))
                    {
                        is_archive_file = true;
                    }
                    return is_archive_file;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        #endregion

        #region 変数
        /// <summary>
        /// Folder type
        /// </summary>
        private string typeName = string.Empty;

        #endregion

        #region Constructor
        /// <summary>
        /// Root constructor for the desktop. The PIDL is cloned, so the caller keeps ownership of
        /// pidlPtr. Text comes from the caller, and Path comes from the desktop directory rather
        /// than from the shell item.
        /// </summary>
        public DSFFolder(IntPtr shellPtr, IntPtr pidlPtr, string desktopText, DSFFolderTreeManager folderManager)
        {
            this.Pidl = new PIDL(pidlPtr, true);

            this.shellFolderPtr = shellPtr;
            this.ShellFolder = (IShellFolder)Marshal.GetTypedObjectForIUnknown(shellPtr, typeof(IShellFolder));
            this.Parent = null;
            this.Children = new List<DSFFolder>();

            this.SetText(true, desktopText, folderManager);
            this.SetPath(true, folderManager);
            this.SetAttributes(true, folderManager);
            this.SetInfo(true, folderManager);
        }

        /// <summary>
        /// Child constructor. The PIDL is wrapped without copying, so this node takes ownership of
        /// pidlSubItem. Parent must be set before SetText and SetPath run, because both query the
        /// parent's IShellFolder.
        /// </summary>
        public DSFFolder(IntPtr shellPtr, IntPtr pidlPtr, DSFFolder parentFolder, DSFFolderTreeManager folderManager)
        {
            this.Pidl = new PIDL(pidlPtr, false);

            this.shellFolderPtr = shellPtr;
            this.ShellFolder = (IShellFolder)Marshal.GetTypedObjectForIUnknown(shellPtr, typeof(IShellFolder));
            this.Parent = parentFolder;
            this.Children = new List<DSFFolder>();

            this.SetText(false, string.Empty, folderManager);
            this.SetPath(false, folderManager);
            this.SetAttributes(false, folderManager);
            this.SetInfo(false, folderManager);
            // Assigned after SetInfo, so the library, control panel and recycle checks only work
            // once construction has finished, as in IsAvailableAddItem.
            this.desktopItem = folderManager.DesktopItem;
        }

        /// <summary>
        /// Path-only node with no PIDL or shell folder: ShellFolder stays null, so Expand and
        /// ExpandAddChild return without enumerating, and both icon indexes are -1.
        /// </summary>
        public DSFFolder(string folderPath, DSFFolderTreeManager folderManager)
        {
            this.Parent = null;
            this.Children = new List<DSFFolder>();
            this.Text = System.IO.Path.GetFileName(folderPath);
            this.Path = folderPath;
            this.IconIndex = -1;
            this.SelectIconIndex = -1;
        }

        #endregion

        #region Text
        /// <summary>
        /// Asks the parent folder for the in-folder display name, for example the plain folder name
        /// rather than a full path. The STRRET lands in a CoTaskMem buffer, is converted into a
        /// MAX_PATH StringBuilder, and the buffer is freed even if the call throws; a failed call
        /// yields an empty string.
        /// </summary>
        internal static string GetText(IntPtr pidlPtr, DSFFolder parentFolder)
        {
            string folderText = string.Empty;
            IntPtr bufferPtr = IntPtr.Zero;
            try
            {
                bufferPtr = Marshal.AllocCoTaskMem(NativeDefinitions.MAX_PATH2x + 4);
                // The first four bytes of the STRRET buffer are zeroed before the shell fills it.
                Marshal.WriteInt32(bufferPtr, 0, 0);
                StringBuilder buffer = new StringBuilder(NativeDefinitions.MAX_PATH);

                if (parentFolder.ShellFolder.GetDisplayNameOf(pidlPtr, NativeDefinitions.SHGDNF.SHGDN_INFOLDER,
                    bufferPtr) == NativeDefinitions.S_OK)
                {
                    NativeMethods.StrRetToBuf(bufferPtr, pidlPtr, buffer, NativeDefinitions.MAX_PATH);
                    folderText = buffer.ToString();
                }
            }
            finally
            {
                if (bufferPtr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(bufferPtr);
                    bufferPtr = IntPtr.Zero;
                }
            }
            return folderText;
        }

        private void SetText(bool isDesktop, string desktopText, DSFFolderTreeManager folderManager)
        {
            this.Text = isDesktop ? desktopText : DSFFolder.GetText(this.Pidl.Ptr, this.Parent);
        }

        #endregion

        #region Path
        /// <summary>
        /// First tries SHGetPathFromIDList on the absolute ID list built by GetFullItemIDList. If
        /// that fails or yields nothing, as for virtual items, it falls back to the parent's
        /// parsing name (SHGDN_FORPARSING | SHGDN_FORADDRESSBAR), which can be a non-rooted string
        /// and later marks the node as special.
        /// </summary>
        private string GetPath(IntPtr pidlPtr, DSFFolder parentFolder)
        {
            string folderPath = string.Empty;
            IntPtr bufferPtr = IntPtr.Zero;
            try
            {
                bufferPtr = Marshal.AllocCoTaskMem(NativeDefinitions.MAX_PATH2x + 4);
                Marshal.WriteInt32(bufferPtr, 0, 0);
                StringBuilder buffer = new StringBuilder(NativeDefinitions.MAX_PATH);

                IntPtr fullItemIDList = this.GetFullItemIDList();
                bool gotPath = NativeMethods.SHGetPathFromIDList(fullItemIDList, buffer);
                // The absolute list is a fresh CoTaskMem allocation owned here, so it is freed
                // right after use.
                PIDL.Free(fullItemIDList);
                if (!gotPath || buffer.Length == 0)
                {
                    if (parentFolder.ShellFolder.GetDisplayNameOf(pidlPtr, NativeDefinitions.SHGDNF.SHGDN_FORPARSING | NativeDefinitions.SHGDNF.SHGDN_FORADDRESSBAR, bufferPtr) == NativeDefinitions.S_OK)
                    {
                        NativeMethods.StrRetToBuf(bufferPtr, pidlPtr, buffer, NativeDefinitions.MAX_PATH);
                    }
                }
                folderPath = buffer.ToString();

            }
            finally
            {
                if (bufferPtr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(bufferPtr);
                    bufferPtr = IntPtr.Zero;
                }
            }
            return folderPath;
        }

        private void SetPath(bool isDesktop, DSFFolderTreeManager folderManager)
        {
            this.Path = isDesktop ? folderManager.GetSpecialFolderPath(NativeDefinitions.CSIDL.CSIDL_DESKTOPDIRECTORY) : this.GetPath(this.Pidl.Ptr, this.Parent);
            // Any path that System.IO.Path does not see as rooted, such as one produced by the
            // parsing-name fallback, is treated as a special node.
            this.IsSpecialNode = !System.IO.Path.IsPathRooted(this.Path);

        }
        #endregion

        #region Attribute
        /// <summary>
        /// Reads the SFGAO flags for this single item from the parent folder and derives the node's
        /// flags. Runs after SetPath because IsDrive, the rooted-path lookup and CanBookmark all
        /// read Path.
        /// </summary>
        private void SetAttributes(bool isDesktop, DSFFolderTreeManager folderManager)
        {
            this.IsDesktop = isDesktop;
            if (isDesktop)
            {
                // The desktop skips the shell attribute query and gets fixed values; IsReadOnly
                // and IsDirectory keep their default false.
                this.IsDrive = false;
                this.IsSystemFolder = true;
                this.IsZipFile = false;
                this.CanBookmark = true;
                this.HasSubFolder = true;
                return;
            }

            NativeDefinitions.SFGAO attr =
                (
                        NativeDefinitions.SFGAO.SFGAO_STORAGE | NativeDefinitions.SFGAO.SFGAO_CANRENAME |
                        NativeDefinitions.SFGAO.SFGAO_SHARE | NativeDefinitions.SFGAO.SFGAO_READONLY | NativeDefinitions.SFGAO.SFGAO_HIDDEN |
                        NativeDefinitions.SFGAO.SFGAO_BROWSABLE | NativeDefinitions.SFGAO.SFGAO_FILESYSTEM | NativeDefinitions.SFGAO.SFGAO_HASSUBFOLDER
                );

            this.Parent.ShellFolder.GetAttributesOf(1, new IntPtr[] { this.Pidl.Ptr }, ref attr);
            this.IsReadOnly = ((attr & NativeDefinitions.SFGAO.SFGAO_READONLY) != 0);
            // A drive root is recognised purely by path shape: "C:\" has length 3 and ends with
            // ":\", while "C:\Data" does not.
            this.IsDrive = (this.Path.Length == 3 && this.Path.EndsWith(@":\"));
            this.IsDirectory = ((attr & NativeDefinitions.SFGAO.SFGAO_FOLDER) != 0);
            this.HasSubFolder = ((attr & NativeDefinitions.SFGAO.SFGAO_HASSUBFOLDER) != 0);
            bool folderBrowsable = ((attr & NativeDefinitions.SFGAO.SFGAO_BROWSABLE) != 0);
            bool folderSystem = ((attr & NativeDefinitions.SFGAO.SFGAO_FILESYSTEM) != 0);
            bool fileCanRename = ((attr & NativeDefinitions.SFGAO.SFGAO_CANRENAME) != 0);
            // An item that is browsable, part of the file system and renamable is flagged as a zip
            // file; AddChildFolder drops such nodes.
            this.IsZipFile = (folderBrowsable && folderSystem && fileCanRename);

            // A special node backed by the file system may still map to a real path; when the
            // folder manager finds one, the node is promoted to a normal path-based node before
            // SetInfo looks up icons by path.
            if (this.IsSpecialNode && folderSystem)
            {
                string rootedPath = folderManager.GetRootedPath(this.Pidl.Ptr);
                if (!rootedPath.IsNullOrEmpty())
                {
                    this.Path = rootedPath;
                    this.IsSpecialNode = false;
                }
            }
            this.CanBookmark = CheckPathIsValid(this.Path);
        }
        
        /// <summary>
        /// Opens the node's path with no access rights and FILE_FLAG_BACKUP_SEMANTICS, which lets
        /// CreateFile return a handle for directories as well as files. The handle is closed at
        /// once; only success matters.
        /// </summary>
        private bool CheckPathIsValid(string path)
        {
            int handle = NativeMethods.CreateFile(this.Path, 0, NativeDefinitions.FILE_SHARE_READ, 0, NativeDefinitions.OPEN_EXISTING, NativeDefinitions.FILE_FLAG_BACKUP_SEMANTICS, 0);
            if (handle != NativeDefinitions.INVALID_HANDLE_VALUE)
            {
                NativeMethods.CloseHandle(handle);
                return true;
            }
            return false;
        }

        #endregion

        #region Info
        /// <summary>
        /// Normal and open-state icon indexes are fetched separately. The desktop node keeps an
        /// empty typeName, while other nodes are marked as system folders when their type name
        /// equals the manager's system folder name.
        /// </summary>
        private void SetInfo(bool isDesktop, DSFFolderTreeManager folderManager)
        {
            this.IconIndex = this.GetFileIconIndex(false, folderManager);
            this.SelectIconIndex = this.GetFileIconIndex(true, folderManager);

            if (!isDesktop)
            {
                this.typeName = this.GetFileTypeName(folderManager);
                this.IsSystemFolder = (this.typeName == folderManager.SystemFolderName);
            }
        }

        private IntPtr GetFullItemIDList()
        {
            return GetFullItemIDList(this.Pidl.Ptr);
        }

        /// <summary>
        /// Builds the absolute ID list for pidl by taking the parent's absolute list and appending
        /// pidl after it. Example: a parent list of 20 bytes and a child item of 14 bytes gives 14
        /// + 20 + 2 = 36 bytes, with the parent copied at offset 0, the child at 20, and the last 2
        /// zeroed bytes as terminator. The caller owns and frees the result.
        /// </summary>
        private IntPtr GetFullItemIDList(IntPtr pidl)
        {
            IntPtr result = IntPtr.Zero;

            int pidlSize = PIDL.GetItemIDListSize(pidl);
            // Recursion goes up one level per call until a node with no parent is reached; each
            // level frees its intermediate list once copied.
            IntPtr parentIDList = this.Parent != null ? this.Parent.GetFullItemIDList() : IntPtr.Zero;
            result = this.GetFullItemIDList(
                this.Parent != null ? parentIDList : this.Pidl.Ptr,
                pidlSize, this.IsDesktop);
            PIDL.Free(parentIDList);

            int relativeSize = PIDL.GetItemIDListSize(result);
            // The copy writes no terminator of its own; the zeroed tail left by ZeroItemIDList
            // ends the list.
            PIDL.CopyItemIDList(PIDL.GetNextItemIDList(result, relativeSize), pidl, pidlSize, false);

            return result;
        }

        /// <summary>
        /// Allocates and zeroes room for pidl plus totalSize bytes plus one 2-byte terminator, then
        /// copies pidl to the start. For the desktop, pidl's own size is not added to totalSize.
        /// </summary>
        private IntPtr GetFullItemIDList(IntPtr pidl, int totalSize, bool isDesktop)
        {
            IntPtr result = IntPtr.Zero;

            int pidlSize = PIDL.GetItemIDListSize(pidl);

            if (!isDesktop)
            {
                totalSize += pidlSize;
            }
            totalSize += PIDL.cbSize;

            result = Marshal.AllocCoTaskMem(totalSize);
            PIDL.ZeroItemIDList(result, totalSize);

            PIDL.CopyItemIDList(result, pidl, pidlSize, false);
            return result;
        }

        /// <summary>
        /// Special nodes and the user's desktop have no usable file path, so their icon comes from
        /// the absolute PIDL through the folder manager; other nodes are looked up by Path. The
        /// selected variant adds SHGFI_OPENICON.
        /// </summary>
        private int GetFileIconIndex(bool selected, DSFFolderTreeManager folderManager)
        {
            NativeDefinitions.SHFILEINFO fileInfo = new NativeDefinitions.SHFILEINFO();
            NativeDefinitions.SHGFI flag = NativeDefinitions.SHGFI.SHGFI_SYSICONINDEX | NativeDefinitions.SHGFI.SHGFI_SMALLICON;
            if (selected)
            {
                flag |= NativeDefinitions.SHGFI.SHGFI_OPENICON;
            }

            if (this.IsSpecialNode || this.IsUserDesktop(folderManager))
            {
                IntPtr fullItemIDList = GetFullItemIDList();
                fileInfo = folderManager.GetFileInfo(fullItemIDList, flag | NativeDefinitions.SHGFI.SHGFI_PIDL);

                if (fileInfo.iIcon == 0)
                {
                    fileInfo.iIcon = 1; // If icon was not taken, leaf icon is taken
                }
                PIDL.Free(fullItemIDList);
            }
            else
            {
                fileInfo = GetFileInfo(this.Path, flag);
            }
            return fileInfo.iIcon;
        }

        /// <summary>
        /// Mirrors GetFileIconIndex for the type name. A special node with no type name gets the
        /// manager's SystemFolderName, which SetInfo then treats as a system folder.
        /// </summary>
        private string GetFileTypeName(DSFFolderTreeManager folderManager)
        {
            NativeDefinitions.SHFILEINFO fileInfo = new NativeDefinitions.SHFILEINFO();
            NativeDefinitions.SHGFI flag = NativeDefinitions.SHGFI.SHGFI_TYPENAME;

            if (this.IsSpecialNode)
            {
                IntPtr fullItemIDList = GetFullItemIDList();
                fileInfo = folderManager.GetFileInfo(fullItemIDList, flag | NativeDefinitions.SHGFI.SHGFI_PIDL);

                if (fileInfo.szTypeName.IsNullOrEmpty())
                {
                    fileInfo.szTypeName = folderManager.SystemFolderName;
                }
                PIDL.Free(fullItemIDList);
            }
            else
            {
                fileInfo = GetFileInfo(this.Path, flag);
            }
            return fileInfo.szTypeName;
        }

        /// <summary>
        /// An empty path returns SHFILEINFO.Empty without calling the shell. For directories and
        /// network items, SHGFI_USEFILEATTRIBUTES with the directory attribute makes the shell
        /// answer from that attribute instead of reading the item.
        /// </summary>
        private NativeDefinitions.SHFILEINFO GetFileInfo(string path, NativeDefinitions.SHGFI flag)
        {
            if (path.IsNullOrEmpty())
            {
                return NativeDefinitions.SHFILEINFO.Empty;
            }

            NativeDefinitions.SHFILEINFO fileInfo = new NativeDefinitions.SHFILEINFO();
            NativeDefinitions.FILE_ATTRIBUTE fileAttr = 0;

            if (IsDirectory || IsNetwork || IsNetworkChild)
            {
                fileAttr = NativeDefinitions.FILE_ATTRIBUTE.FILE_ATTRIBUTE_DIRECTORY;
                flag |= NativeDefinitions.SHGFI.SHGFI_USEFILEATTRIBUTES;
            }

            NativeMethods.SHGetFileInfo(path, fileAttr, ref fileInfo, NativeDefinitions.cbFileInfo, flag);
            return fileInfo;
        }

        /// <summary>
        /// The desktop is recognised by matching display text against the manager's desktop node,
        /// so any node with the same Text also counts.
        /// </summary>
        private bool IsUserDesktop(DSFFolderTreeManager folderManager)
        {
            return (folderManager.DesktopNode != null && (this.Text == folderManager.DesktopNode.Text));
        }

        #endregion

        /// <summary>
        /// Matches by reference, so an equal-looking but different node returns -1.
        /// </summary>
        internal int GetChildIndex(DSFFolder folderItem)
        {
            return this.Children.FindIndex(delegate(DSFFolder childItem)
            {
                return (childItem == folderItem);
            });
        }

        /// <summary>
        /// Enumerates subfolders and returns newly found ones without adding them to Children. An
        /// item is skipped when a child with the same Text already exists, and its bound pointer
        /// and PIDL are freed. If no item binds as a folder, Children is cleared. Children is
        /// sorted in the finally block whichever path is taken, and errors produce an empty or
        /// partial list.
        /// </summary>
        internal List<DSFFolder> ExpandAddChild(DSFFolderTreeManager folderManager)
        {
            List<DSFFolder> newItems = new List<DSFFolder>();
            if (this.ShellFolder == null)
            {
                return newItems;
            }

            IEnumIDList folderEnum = null;
            IntPtr folderEnumPtr = IntPtr.Zero;
            try
            {
                bool isFolderItem = false;
                if (this.ShellFolder.EnumObjects(IntPtr.Zero,
                    NativeDefinitions.SHCONTF.SHCONTF_FOLDERS |
                    NativeDefinitions.SHCONTF.SHCONTF_INCLUDEHIDDEN,
                    out folderEnumPtr) == NativeDefinitions.S_OK)
                {
                    try
                    {
                        int fetched = 0;
                        IntPtr pidlSubItem = IntPtr.Zero;
                        folderEnum = (IEnumIDList)Marshal.GetTypedObjectForIUnknown(folderEnumPtr, typeof(IEnumIDList));

                        while (folderEnum.Next(1, out pidlSubItem, out fetched) == NativeDefinitions.S_OK && fetched == 1)
                        {
                            Guid iid_sf = NativeDefinitions.IID_IShellFolder;
                            // The bound interface is kept in a local, so this node's field stays
                            // as it is.
                            IntPtr childFolderPtr = IntPtr.Zero;
                            if (this.ShellFolder.BindToObject(pidlSubItem, IntPtr.Zero, ref iid_sf, out childFolderPtr) == NativeDefinitions.S_OK)
                            {
                                isFolderItem = true;
                                string newItemText = DSFFolder.GetText(pidlSubItem, this);
                                // The null check is needed because Expand in probe mode can leave
                                // a null placeholder in Children.
                                if (this.Children.Find(delegate(DSFFolder f) { return (f != null && f.Text == newItemText); }) == null)
                                {
                                    DSFFolder folderItem = new DSFFolder(childFolderPtr, pidlSubItem, this, folderManager);
                                    if (DSFFolder.IsAvailableAddItem(folderItem))
                                    {
                                        newItems.Add(folderItem);
                                    }
                                    else
                                    {
                                        DSFFolder.ReleaseChildFolder(folderItem);
                                    }
                                }
                                else
                                {
                                    Marshal.Release(childFolderPtr);
                                    Marshal.FreeCoTaskMem(pidlSubItem);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!isFolderItem)
                {
                    this.Children.Clear();
                }
                return newItems;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (folderEnum != null && folderEnumPtr != IntPtr.Zero)
                {
                    ReleaseFolderEnum(folderEnum, folderEnumPtr);
                }
                this.Children.Sort();
            }
            return newItems;
        }

        /// <summary>
        /// With expanded false this only probes: it clears Children, adds one null placeholder at
        /// the first subfolder and returns true without setting IsExpanded, so the node shows an
        /// expander. With expanded true it rebuilds Children from every subfolder and sorts them.
        /// forceExpand bypasses the cached IsExpanded.
        /// </summary>
        internal bool Expand(bool expanded, bool forceExpand, DSFFolderTreeManager folderManager)
        {
            if (!forceExpand && this.IsExpanded)
            {
                return true;
            }

            if (this.ShellFolder == null)
            {
                return this.IsExpanded;
            }

            IEnumIDList folderEnum = null;
            IntPtr folderEnumPtr = IntPtr.Zero;
            try
            {
                // Network children get the process main window as owner for any UI the shell shows
                // during enumeration; other nodes enumerate without a window.
                IntPtr hwnd = this.IsNetworkChild ? Process.GetCurrentProcess().MainWindowHandle : IntPtr.Zero;
                if (this.ShellFolder.EnumObjects(hwnd,
                    NativeDefinitions.SHCONTF.SHCONTF_FOLDERS |
                    NativeDefinitions.SHCONTF.SHCONTF_INCLUDEHIDDEN,
                    out folderEnumPtr) == NativeDefinitions.S_OK)
                {
                    this.Children.Clear();
                    int fetched = 0;
                    IntPtr pidlSubItem = IntPtr.Zero;
                    folderEnum = (IEnumIDList)Marshal.GetTypedObjectForIUnknown(folderEnumPtr, typeof(IEnumIDList));

                    while (folderEnum.Next(1, out pidlSubItem, out fetched) == NativeDefinitions.S_OK && fetched == 1)
                    {
                        if (expanded == false)
                        {
                            this.Children.Add(null);
                            return true;
                        }
                        AddChildFolder(pidlSubItem, folderManager);
                    }
                    this.Children.Sort();
                    this.IsExpanded = true;
                }
                else if(hwnd == IntPtr.Zero)
                {
                    this.IsExpanded = true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (folderEnum != null && folderEnumPtr != IntPtr.Zero)
                {
                    ReleaseFolderEnum(folderEnum, folderEnumPtr);
                }
            }
            return this.IsExpanded;
        }

        internal void Collapse()
        {
            this.IsExpanded = false;
        }

        /// <summary>
        /// Both are released: the runtime wrapper made by GetTypedObjectForIUnknown and the raw
        /// reference that EnumObjects returned.
        /// </summary>
        internal void ReleaseFolderEnum(IEnumIDList folderEnum, IntPtr folderEnumPtr)
        {

            if (folderEnum != null)
            {
                Marshal.ReleaseComObject(folderEnum);
            }
            if (folderEnumPtr != IntPtr.Zero)
            {
                Marshal.Release(folderEnumPtr);
            }
        }

        /// <summary>
        /// Returns null when the item will not bind as an IShellFolder; on success the new node
        /// owns both the bound pointer and the PIDL.
        /// </summary>
        private DSFFolder CreateChildFolder(IntPtr pidlSubItem, DSFFolderTreeManager folderManager)
        {
            DSFFolder newFolder = null;
            Guid iid_sf = NativeDefinitions.IID_IShellFolder;
            IntPtr shellFolderPtr = IntPtr.Zero;

            if (this.ShellFolder.BindToObject(pidlSubItem, IntPtr.Zero, ref iid_sf, out shellFolderPtr) == NativeDefinitions.S_OK)
            {
                newFolder = new DSFFolder(shellFolderPtr, pidlSubItem, this, folderManager);
            }
            return newFolder;
        }

        private static void ReleaseChildFolder(DSFFolder folder)
        {
            Marshal.Release(folder.shellFolderPtr);
            Marshal.FreeCoTaskMem(folder.Pidl.Ptr);
        }

        /// <summary>
        /// Drops items that fail to bind, zip-like items, paths already present (compared
        /// upper-cased, so "C:\Data" and "c:\data" collide) and items rejected by
        /// IsAvailableAddItem; each dropped node's pointer and PIDL are released.
        /// </summary>
        private void AddChildFolder(IntPtr pidlSubItem, DSFFolderTreeManager folderManager)
        {
            DSFFolder newItem = CreateChildFolder(pidlSubItem, folderManager);
            if (newItem == null || newItem.IsZipFile)
            {
                if (newItem != null)
                {
                    DSFFolder.ReleaseChildFolder(newItem);
                }
                return;
            }

            if (Children.Exists(delegate(DSFFolder item) { return (item.Path.ToUpper() == newItem.Path.ToUpper()); }))
            {
                DSFFolder.ReleaseChildFolder(newItem);
                return;
            }

            if (DSFFolder.IsAvailableAddItem(newItem))
            {
                this.Children.Add(newItem);
            }
            else
            {
                DSFFolder.ReleaseChildFolder(newItem);
            }
        }

        /// <summary>
        /// Re-reads only SFGAO_HASSUBFOLDER from the parent folder; it needs a non-null Parent, so
        /// it cannot be used on a root node.
        /// </summary>
        internal bool CheckHasSubFolder()
        {
            NativeDefinitions.SFGAO attr = NativeDefinitions.SFGAO.SFGAO_HASSUBFOLDER;

            this.Parent.ShellFolder.GetAttributesOf(1, new IntPtr[] { this.Pidl.Ptr }, ref attr);
            this.HasSubFolder = ((attr & NativeDefinitions.SFGAO.SFGAO_HASSUBFOLDER) != 0);
            return this.HasSubFolder;
        }

        /// <summary>
        /// Resolves the special folder's location, reads its display and type names, and compares
        /// them with this node's Text and typeName, the same name test the CLSID-based properties
        /// use.
        /// </summary>
        private bool IsSpecialFolder(NativeDefinitions.CSIDL csidl)
        {
            IntPtr idlist = IntPtr.Zero;
            NativeDefinitions.SHFILEINFO fileInfo = new NativeDefinitions.SHFILEINFO();
            NativeMethods.SHGetSpecialFolderLocation(IntPtr.Zero, csidl, out idlist);

            using (MarshalPointer mp = new MarshalPointer(idlist))
            {
                NativeMethods.SHGetFileInfo(mp.Ptr, 0, ref fileInfo, NativeDefinitions.cbFileInfo,
                    NativeDefinitions.SHGFI.SHGFI_DISPLAYNAME | NativeDefinitions.SHGFI.SHGFI_TYPENAME | NativeDefinitions.SHGFI.SHGFI_PIDL);
                if (this.typeName == fileInfo.szTypeName && this.Text == fileInfo.szDisplayName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rejects the control panel, IsTrashBox matches and archive files; every other item may be
        /// added to the tree.
        /// </summary>
        internal static bool IsAvailableAddItem(DSFFolder adjudicateItem)
        {
            if (adjudicateItem.IsControlPanel || adjudicateItem.IsTrashBox)
            {
                return false;
            }

            if (adjudicateItem.IsArchiveFile)
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            return this.Path;
        }

        /// <summary>
        /// Compare between folder objects
        /// </summary>
        public int CompareTo(object compareData)
        {
            DSFFolder compareItem = ((DSFFolder)compareData);
            if (this.Parent != null)
            {
                int result = this.Parent.ShellFolder.CompareIDs(IntPtr.Zero, this.Pidl.Ptr, compareItem.Pidl.Ptr);
                if (result < 0)
                {
                    return 0;
                }
                return (DPPUtility.HResultCode(result));
            }
            return 0;
        }
    }
}
