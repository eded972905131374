/*
 * Declares managed views of Windows Shell COM interfaces for context menus, item-ID enumeration,
 * shell extension setup and shell folders. Each one uses the shell's IID and an IUnknown-based
 * layout, so member order must match the native vtable slot order. Every method keeps its
 * signature, returning the raw HRESULT as int instead of throwing, so callers must check it. The
 * flag types and CMINVOKECOMMANDINFOEX come from the statically imported NativeDefinitions.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using static Selnevel.Dpp.Common.Win32.NativeDefinitions;

namespace Selnevel.Dpp.Dsf.ShellExDll {
	/// <summary>
	/// WindowsShell COM I/F : IContextMenu
	/// </summary>
	[ComImport]
	[Guid("000214e4-0000-0000-c000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IContextMenu {
		/// <summary>
		/// MethodImplOptions.PreserveSig and the shorter [PreserveSig] used below have the same
		/// effect: the HRESULT is returned as is.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int QueryContextMenu(IntPtr hmenu, uint iMenu, uint idCmdFirst, uint idCmdLast, CMF uFlags);

		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int InvokeCommand(ref CMINVOKECOMMANDINFOEX info);

		/// <summary>
		/// Here the command string is written into a caller-sized byte buffer, with cch as its
		/// capacity. The later interfaces use a StringBuilder marshalled as a wide string.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int GetCommandString(uint idcmd, GCS uflags, uint reserved, [MarshalAs(UnmanagedType.LPArray)] byte[] commandstring, int cch);
	}

	/// <summary>
	/// WindowsShell COM I/F : IContextMenu2
	/// </summary>
	[ComImport]
	[Guid("000214f4-0000-0000-c000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IContextMenu2 {
		/// <summary>
		/// COM interop interfaces do not inherit vtable slots, so the three IContextMenu methods
		/// are declared again first, in their native order, before the new member.
		/// </summary>
		[PreserveSig]
		int QueryContextMenu(IntPtr hmenu, uint iMenu, uint idCmdFirst, uint idCmdLast, CMF uFlags);

		[PreserveSig]
		int InvokeCommand(ref CMINVOKECOMMANDINFOEX info);

		[PreserveSig]
		int GetCommandString(uint idcmd, GCS uflags, uint reserved, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder commandstring, int cch);

		[PreserveSig]
		int HandleMenuMsg(uint uMsg, IntPtr wParam, IntPtr lParam);
	}

	/// <summary>
	/// WindowsShell COM I/F : IContextMenu3
	/// </summary>
	[ComImport]
	[Guid("bcfce0a0-ec17-11d0-8d10-00a0c90f2719")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IContextMenu3 {
		[PreserveSig]
		int QueryContextMenu(IntPtr hmenu, uint iMenu, uint idCmdFirst, uint idCmdLast, CMF uFlags);

		[PreserveSig]
		int InvokeCommand(ref CMINVOKECOMMANDINFOEX info);

		[PreserveSig]
		int GetCommandString(uint idcmd, GCS uflags, uint reserved, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder commandstring, int cch);

		[PreserveSig]
		int HandleMenuMsg(uint uMsg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// This adds a fourth argument, plResult, a raw pointer through which a result value can be
		/// passed back, on top of the IContextMenu2 layout.
		/// </summary>
		[PreserveSig]
		int HandleMenuMsg2(uint uMsg, IntPtr wParam, IntPtr lParam, IntPtr plResult);
	}

	/// <summary>
	/// WindowsShell COM I/F : IEnumIDList
	/// </summary>
	[ComImport]
	[Guid("000214F2-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEnumIDList {
		/// <summary>
		/// rgelt is a single out IntPtr, so each call receives at most one item pointer, and
		/// pceltFetched reports how many came back.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int Next(int celt, out IntPtr rgelt, out int pceltFetched);

		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int Skip(int celt);

		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int Reset();

		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int Clone(out IEnumIDList ppenum);
	}

	/// <summary>
	/// WindowsShell COM I/F : IShellExtInit
	/// </summary>
	[ComImport]
	[Guid("000214e8-0000-0000-c000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IShellExtInit {
		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int Initialize(IntPtr pidlFolder, IntPtr lpdobj, uint hKeyProgID);
	}

	/// <summary>
	/// WindowsShell COM I/F : IShellFolder
	/// </summary>
	[ComImport]
	[Guid("000214E6-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IShellFolder {
		/// <summary>
		/// pchEaten and pdwAttributes are passed by reference, so they carry values in and receive
		/// results. ppidl returns a raw item-ID pointer.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int ParseDisplayName(IntPtr hwnd,
			IntPtr pbc,
			[MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName,
			ref uint pchEaten,
			out IntPtr ppidl,
			ref SFGAO pdwAttributes);

		/// <summary>
		/// enumIDList comes back as a raw COM pointer, not as IEnumIDList, so the caller has to
		/// wrap it and release it.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int EnumObjects(IntPtr hwnd,
			SHCONTF grfFlags, out IntPtr enumIDList);

		/// <summary>
		/// riid selects the interface requested, and ppv receives it as an unwrapped pointer.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int BindToObject(IntPtr pidl,
			IntPtr pbc,
			ref Guid riid,
			out IntPtr ppv);

		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int BindToStorage(IntPtr pidl,
			IntPtr pbc,
			ref Guid riid,
			out IntPtr ppv);

		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);

		/// <summary>
		/// riid is taken by value here but marshalled as a pointer to the GUID.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int CreateViewObject(IntPtr hwndOwner, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);

		/// <summary>
		/// cidl must match the number of entries in apidl. rgfInOut carries the requested
		/// attributes in and the applicable ones out.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int GetAttributesOf(
			uint cidl,
			[MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl,
			ref SFGAO rgfInOut);

		/// <summary>
		/// The same cidl/apidl pairing applies here. ppv returns the requested UI object as a raw
		/// pointer.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int GetUIObjectOf(IntPtr hwndOwner,
			uint cidl,
			[MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl,
			ref Guid riid,
			IntPtr rgfReserved, out IntPtr ppv);

		/// <summary>
		/// lpName is a raw pointer to a caller-allocated STRRET that receives the name.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int GetDisplayNameOf(IntPtr pidl, SHGDNF uFlags, IntPtr lpName);

		/// <summary>
		/// ppidlOut returns the item's new ID pointer after the rename.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.PreserveSig)]
		int SetNameOf(IntPtr hwnd, IntPtr pidl,
			[MarshalAs(UnmanagedType.LPWStr)] string pszName,
			SHGDNF uFlags, out IntPtr ppidlOut);
	}

}
