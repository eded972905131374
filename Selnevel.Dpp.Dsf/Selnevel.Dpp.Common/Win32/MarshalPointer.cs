using System;
using System.Runtime.InteropServices;

namespace Selnevel.Dpp.Common.Win32
{
	/// <summary>
	/// Owns a pointer allocated with the COM task allocator, such as a shell item id list, and
	/// frees it on Dispose.
	/// </summary>
	public class MarshalPointer : IDisposable
	{
		public MarshalPointer(IntPtr pointer)
		{
			this.Ptr = pointer;
		}

		public IntPtr Ptr { get; private set; }

		public void Dispose()
		{
			if (this.Ptr != IntPtr.Zero)
			{
				Marshal.FreeCoTaskMem(this.Ptr);
				this.Ptr = IntPtr.Zero;
			}
		}
	}
}
