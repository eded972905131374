using System;
using System.Runtime.InteropServices;

namespace Selnevel.Dpp.Common.Utility
{
	/// <summary>
	/// Stops and resumes the drawing of a window.
	/// </summary>
	public static class DPPLockWindowUpdate
	{
		/// <summary>
		/// Locks drawing in the window; IntPtr.Zero unlocks it again.
		/// </summary>
		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool LockWindowUpdate(IntPtr hWndLock);
	}
}
