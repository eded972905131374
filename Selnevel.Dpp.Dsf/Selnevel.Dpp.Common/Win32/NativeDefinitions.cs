using System;
using System.Runtime.InteropServices;

namespace Selnevel.Dpp.Common.Win32
{
	/// <summary>
	/// Windows API constants, enumerations and structures (values and layouts of the Windows SDK).
	/// Where the callers use two spellings of one flag (the SDK name and a short name), both are
	/// declared with the same value.
	/// </summary>
	public static class NativeDefinitions
	{
		#region Constants

		public const int S_OK = 0;

		/// <summary>
		/// Maximum path length in characters, the terminating null included.
		/// </summary>
		public const int MAX_PATH = 260;

		/// <summary>
		/// MAX_PATH in bytes of UTF-16 characters.
		/// </summary>
		public const int MAX_PATH2x = MAX_PATH * 2;

		public const int WM_COPYDATA = 0x004A;

		public static readonly IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);

		/// <summary>
		/// INVALID_HANDLE_VALUE ((HANDLE)-1) as the int handle NativeMethods.CreateFile returns.
		/// </summary>
		public const int INVALID_HANDLE_VALUE = -1;

		public const uint FILE_SHARE_READ = 0x00000001;

		public const uint OPEN_EXISTING = 3;

		public const uint FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;

		/// <summary>
		/// Success of the bookmark calls of the folder tree.
		/// </summary>
		public const uint CSTK_NO_ERROR = 0;

		/// <summary>
		/// Size of SHFILEINFO in bytes, for SHGetFileInfo.
		/// </summary>
		public static readonly int cbFileInfo = Marshal.SizeOf(typeof(SHFILEINFO));

		public static readonly Guid IID_IShellFolder = new Guid("000214E6-0000-0000-C000-000000000046");

		public static readonly Guid IID_IContextMenu = new Guid("000214E4-0000-0000-C000-000000000046");

		public static readonly Guid FOLDERID_Libraries = new Guid("1B3EA5DC-B587-4786-B4EF-BD1DC332AEAE");

		/// <summary>
		/// Parsing name of the Control Panel (CLSID_ControlPanel).
		/// </summary>
		public const string CLSID_Control = "::{21EC2020-3AEA-1069-A2DD-08002B30309D}";

		/// <summary>
		/// Parsing name of the Libraries folder (CLSID_UsersLibraries).
		/// </summary>
		public const string CLSID_Libraries = "::{031E4825-7B94-4DC3-B131-E946B44C8DD5}";

		/// <summary>
		/// Parsing name of the Recycle Bin (CLSID_RecycleBin).
		/// </summary>
		public const string CLSID_TrashBox = "::{645FF040-5081-101B-9F08-00AA002F954E}";

		/// <summary>
		/// Parsing name of the user's files folder (CLSID_UsersFiles).
		/// </summary>
		public const string CLSID_UserHome = "::{59031A47-3F72-44A7-89C5-5595FE6B30EE}";

		#endregion

		#region Enumerations

		/// <summary>
		/// SHGetFileInfo flags.
		/// </summary>
		[Flags]
		public enum SHGFI : uint
		{
			LARGEICON = 0x00000000,
			SMALLICON = 0x00000001,
			SHGFI_SMALLICON = SMALLICON,
			OPENICON = 0x00000002,
			SHGFI_OPENICON = OPENICON,
			PIDL = 0x00000008,
			SHGFI_PIDL = PIDL,
			USEFILEATTRIBUTES = 0x00000010,
			SHGFI_USEFILEATTRIBUTES = USEFILEATTRIBUTES,
			DISPLAYNAME = 0x00000200,
			SHGFI_DISPLAYNAME = DISPLAYNAME,
			TYPENAME = 0x00000400,
			SHGFI_TYPENAME = TYPENAME,
			SYSICONINDEX = 0x00004000,
			SHGFI_SYSICONINDEX = SYSICONINDEX,
		}

		/// <summary>
		/// Shell item attributes.
		/// </summary>
		[Flags]
		public enum SFGAO : uint
		{
			SFGAO_STORAGE = 0x00000008,
			SFGAO_CANRENAME = 0x00000010,
			SFGAO_SHARE = 0x00020000,
			SFGAO_READONLY = 0x00040000,
			SFGAO_HIDDEN = 0x00080000,
			SFGAO_BROWSABLE = 0x08000000,
			SFGAO_FOLDER = 0x20000000,
			SFGAO_FILESYSTEM = 0x40000000,
			SFGAO_HASSUBFOLDER = 0x80000000,
		}

		/// <summary>
		/// IShellFolder.EnumObjects flags.
		/// </summary>
		[Flags]
		public enum SHCONTF : uint
		{
			Folders = 0x00000020,
			SHCONTF_FOLDERS = Folders,
			IncludeHidden = 0x00000080,
			SHCONTF_INCLUDEHIDDEN = IncludeHidden,
		}

		/// <summary>
		/// IShellFolder display name flags.
		/// </summary>
		[Flags]
		public enum SHGDNF : uint
		{
			NORMAL = 0x00000000,
			SHGDN_INFOLDER = 0x00000001,
			SHGDN_FORADDRESSBAR = 0x00004000,
			FORPARSING = 0x00008000,
			SHGDN_FORPARSING = FORPARSING,
		}

		/// <summary>
		/// Special folder ids.
		/// </summary>
		public enum CSIDL : int
		{
			CSIDL_DESKTOP = 0x0000,
			CSIDL_DESKTOPDIRECTORY = 0x0010,
			CSIDL_DRIVES = 0x0011,
			CSIDL_NETWORK = 0x0012,
			CSIDL_MYPICTURES = 0x0027,
		}

		/// <summary>
		/// Shell change notification events.
		/// </summary>
		[Flags]
		public enum SHCNE : uint
		{
			Create = 0x00000002,
			MkDir = 0x00000008,
			RmDir = 0x00000010,
			MediaInserted = 0x00000020,
			MediaRemoved = 0x00000040,
			DriveRemoved = 0x00000080,
			DriveAdd = 0x00000100,
			UpdateDir = 0x00001000,
			RenameFolder = 0x00020000,
			AllEvents = 0x7FFFFFFF,
		}

		/// <summary>
		/// Sources of shell change notifications.
		/// </summary>
		[Flags]
		public enum SHCNRF : int
		{
			InterruptLevel = 0x0001,
			ShellLevel = 0x0002,
			RecursiveInterrupt = 0x1000,
			NewDelivery = 0x8000,
		}

		/// <summary>
		/// File attributes.
		/// </summary>
		[Flags]
		public enum FILE_ATTRIBUTE : uint
		{
			FILE_ATTRIBUTE_DIRECTORY = 0x00000010,
			NORMAL = 0x00000080,
		}

		/// <summary>
		/// SHGetKnownFolderPath flags.
		/// </summary>
		public enum KNOWN_FOLDER_FLAG : uint
		{
			KF_FLAG_DEFAULT = 0x00000000,
		}

		/// <summary>
		/// IContextMenu.QueryContextMenu flags.
		/// </summary>
		[Flags]
		public enum CMF : uint
		{
		}

		/// <summary>
		/// IContextMenu.GetCommandString flags.
		/// </summary>
		public enum GCS : uint
		{
		}

		#endregion

		#region Structures

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct SHFILEINFO
		{
			public static readonly SHFILEINFO Empty = new SHFILEINFO();

			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SHChangeNotifyEntry
		{
			public IntPtr pidl;
			[MarshalAs(UnmanagedType.Bool)]
			public bool fRecursively;
		}

		/// <summary>
		/// The two item id lists that a shell change notification carries in its wParam.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SHNOTIFYSTRUCT
		{
			public IntPtr dwItem1;
			public IntPtr dwItem2;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct COPYDATASTRUCT
		{
			public IntPtr dwData;
			public int cbData;
			public IntPtr lpData;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int x;
			public int y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct CMINVOKECOMMANDINFOEX
		{
			public int cbSize;
			public uint fMask;
			public IntPtr hwnd;
			public IntPtr lpVerb;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpParameters;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpDirectory;
			public int nShow;
			public uint dwHotKey;
			public IntPtr hIcon;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpTitle;
			public IntPtr lpVerbW;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpParametersW;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpDirectoryW;
			[MarshalAs(UnmanagedType.LPWStr)]
			public string lpTitleW;
			public POINT ptInvoke;
		}

		#endregion
	}
}
