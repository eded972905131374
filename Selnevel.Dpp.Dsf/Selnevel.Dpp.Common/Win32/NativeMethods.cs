using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Selnevel.Dpp.Common.Win32
{
	/// <summary>
	/// Windows API functions used by the library.
	/// </summary>
	public static class NativeMethods
	{
		/// <summary>
		/// SendMessageTimeout flag: the call returns at once when the receiving thread is hung.
		/// Without SMTO_BLOCK the calling thread still handles the messages sent to it meanwhile.
		/// </summary>
		private const uint SMTO_ABORTIFHUNG = 0x0002;

		/// <summary>
		/// Time in milliseconds that SendMessageTimeout waits for each receiving window.
		/// </summary>
		private const uint SendMessageTimeoutMilliseconds = 1000;

		#region shell32

		[DllImport("shell32.dll", EntryPoint = "SHGetFileInfoW", CharSet = CharSet.Unicode)]
		public static extern IntPtr SHGetFileInfo(string pszPath, NativeDefinitions.FILE_ATTRIBUTE dwFileAttributes, ref NativeDefinitions.SHFILEINFO psfi, int cbFileInfo, NativeDefinitions.SHGFI uFlags);

		/// <summary>
		/// SHGetFileInfo for an item id list; uFlags must contain SHGFI_PIDL.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "SHGetFileInfoW", CharSet = CharSet.Unicode)]
		public static extern IntPtr SHGetFileInfo(IntPtr pidl, NativeDefinitions.FILE_ATTRIBUTE dwFileAttributes, ref NativeDefinitions.SHFILEINFO psfi, int cbFileInfo, NativeDefinitions.SHGFI uFlags);

		[DllImport("shell32.dll")]
		public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, NativeDefinitions.CSIDL nFolder, out IntPtr ppidl);

		[DllImport("shell32.dll")]
		public static extern int SHGetDesktopFolder(out IntPtr ppshf);

		[DllImport("shell32.dll", EntryPoint = "SHGetFolderPathW", CharSet = CharSet.Unicode)]
		public static extern int SHGetFolderPath(IntPtr hwndOwner, NativeDefinitions.CSIDL nFolder, IntPtr hToken, uint dwFlags, StringBuilder pszPath);

		[DllImport("shell32.dll", EntryPoint = "SHGetPathFromIDListW", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

		[DllImport("shell32.dll")]
		public static extern uint SHChangeNotifyRegister(IntPtr hwnd, NativeDefinitions.SHCNRF fSources, NativeDefinitions.SHCNE fEvents, uint wMsg, int cEntries, ref NativeDefinitions.SHChangeNotifyEntry pshcne);

		[DllImport("shell32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SHChangeNotifyDeregister(uint ulID);

		[DllImport("shell32.dll")]
		public static extern int SHGetKnownFolderPath(ref Guid rfid, NativeDefinitions.KNOWN_FOLDER_FLAG dwFlags, IntPtr hToken, [MarshalAs(UnmanagedType.LPWStr)] out string ppszPath);

		[DllImport("shell32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ILIsEqual(IntPtr pidl1, IntPtr pidl2);

		#endregion

		#region shlwapi

		[DllImport("shlwapi.dll", EntryPoint = "StrRetToBufW", CharSet = CharSet.Unicode)]
		public static extern int StrRetToBuf(IntPtr pstr, IntPtr pidl, StringBuilder pszBuf, int cchBuf);

		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern int StrCmpLogicalW(string psz1, string psz2);

		#endregion

		#region comctl32

		/// <summary>
		/// Sets the background colour (a COLORREF) of an image list and returns the former one.
		/// </summary>
		[DllImport("comctl32.dll")]
		public static extern uint ImageList_SetBkColor(IntPtr himl, uint clrBk);

		#endregion

		#region kernel32

		[DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool CloseHandle(IntPtr hObject);

		/// <summary>
		/// CreateFile with the handle, the security attributes and the template handle as int, as
		/// the callers hold them; the handle is passed to the API at its full pointer size.
		/// </summary>
		public static int CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, int lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, int hTemplateFile)
		{
			IntPtr handle = CreateFile(lpFileName, dwDesiredAccess, dwShareMode, new IntPtr(lpSecurityAttributes), dwCreationDisposition, dwFlagsAndAttributes, new IntPtr(hTemplateFile));
			return (int)handle.ToInt64();
		}

		/// <summary>
		/// CloseHandle for a handle that NativeMethods.CreateFile returned.
		/// </summary>
		public static bool CloseHandle(int hObject)
		{
			return CloseHandle(new IntPtr(hObject));
		}

		[DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr LoadLibrary(string lpFileName);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool FreeLibrary(IntPtr hModule);

		/// <summary>
		/// Export names are ANSI; GetProcAddress has no Unicode form.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

		#endregion

		#region user32

		[DllImport("user32.dll", EntryPoint = "RegisterWindowMessageW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int RegisterWindowMessage(string lpString);

		[DllImport("user32.dll", EntryPoint = "SendMessageTimeoutW", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam, uint fuFlags, uint uTimeout, out IntPtr lpdwResult);

		[DllImport("user32.dll", EntryPoint = "SendMessageTimeoutW", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint msg, IntPtr wParam, ref NativeDefinitions.COPYDATASTRUCT lParam, uint fuFlags, uint uTimeout, out IntPtr lpdwResult);

		/// <summary>
		/// Sends the message and waits at most SendMessageTimeoutMilliseconds for each receiver,
		/// giving up at once on a hung one. Returns 0 on failure or timeout, otherwise nonzero;
		/// result receives the reply.
		/// </summary>
		public static int SendMessageTimeout(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam, out int result)
		{
			IntPtr reply;
			IntPtr ret = SendMessageTimeout(hWnd, msg, wParam, lParam, SMTO_ABORTIFHUNG, SendMessageTimeoutMilliseconds, out reply);
			result = (int)reply.ToInt64();
			return (ret == IntPtr.Zero) ? 0 : 1;
		}

		/// <summary>
		/// WM_COPYDATA form of SendMessageTimeout, with the same flags and timeout.
		/// </summary>
		public static int SendMessageTimeout(IntPtr hWnd, int msg, IntPtr wParam, ref NativeDefinitions.COPYDATASTRUCT lParam, out int result)
		{
			IntPtr reply;
			IntPtr ret = SendMessageTimeout(hWnd, (uint)msg, wParam, ref lParam, SMTO_ABORTIFHUNG, SendMessageTimeoutMilliseconds, out reply);
			result = (int)reply.ToInt64();
			return (ret == IntPtr.Zero) ? 0 : 1;
		}

		#endregion
	}
}
