using System;
using System.Runtime.InteropServices;
using Selnevel.Dpp.Common.Win32;

namespace Selnevel.Dpp.Dsf.ShellExDll
{
    /// <summary>
    /// A class for encapsulating an ItemIDList (also called 
    /// a Pointer to an Item Identifier List or PIDL)
    /// When cloning, the class copies the ItemIDList 
    /// to unmanaged memory
    /// </summary>
    public class PIDL
    {
        /// <summary>
        /// The pointer to the item identifier list 
        /// </summary>
        public IntPtr Ptr
        {
            get { return this.pidl; }
        }

        /// <summary>
        /// The pointer to the item identifier list 
        /// </summary>
        private IntPtr pidl = IntPtr.Zero;

        /// <summary>
        /// Obtain a PIDL from a known IntPtr value
        /// </summary>
        /// <param name="pidl">the pointer to an unmanaged
        /// ItemIdList</param>
        /// <param name="clone">true if you want a clone of
        /// the ItemIdList to be made. If false, the ItemIdList 
        /// is directly wrapped for you to manipulate.</param>
        public PIDL(IntPtr pidl, bool clone)
        {
            if (clone)
            {
                this.pidl = CloneItemIDList(pidl);
            }
            else
            {
                this.pidl = pidl;
            }
        }

        internal const int cbSize = 2;  //  Size of USHORT member in ITEMID

        /// <summary>
        /// A list is empty when its first item's size field is 2 or less, i.e. only the terminator;
        /// a null pointer also counts as empty.
        /// </summary>
        internal static bool IsEmpty(IntPtr pidl)
        {
            if (pidl == IntPtr.Zero)
            {
                return true;
            }
            byte[] size = new byte[cbSize];
            Marshal.Copy(pidl, size, 0, cbSize);
            // The size field is little-endian: bytes 0x1A,0x00 give 26.
            int nSize = size[1] * 0x0100 + size[0];
            return (nSize <= cbSize);
        }

        internal static void Free(IntPtr pidl)
        {
            if (pidl != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(pidl);
                // Only the local copy is cleared; the caller's pointer still holds the freed
                // address.
                pidl = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Sums item sizes up to the terminator, which is not counted. Two items of 20 and 14 bytes
        /// give 34.
        /// </summary>
        internal static int GetItemIDListSize(IntPtr pidl)
        {
            if (pidl == IntPtr.Zero)
            {
                return 0;
            }

            int totalSize = 0;
            int nSize = 0;

            // A size of 2 or less stops the walk, so a malformed size field of 0 or 1 cannot loop
            // forever.
            while ((nSize = GetItemIDSize(pidl)) > cbSize)
            {
                totalSize += nSize;
                pidl = GetNextItemIDList(pidl, nSize);
            }
            return totalSize;
        }

        /// <summary>
        /// offset is the start index in the managed array, not a byte offset into the list.
        /// </summary>
        private static int GetItemIDSize(IntPtr pidl, int offset = 0)
        {
            if (pidl == IntPtr.Zero)
            {
                return 0;
            }

            byte[] size = new byte[cbSize];
            Marshal.Copy(pidl, size, offset, cbSize);
            return (int)size[1] * 0x0100 + (int)size[0];
        }

        /// <summary>
        /// With the default size of -1, the current item's size field decides the step.
        /// </summary>
        internal static IntPtr GetNextItemIDList(IntPtr pidl, int size = -1)
        {
            if (size == -1)
            {
                size = GetItemIDSize(pidl);
            }

            return IntPtr.Add(pidl, size);
        }

        private static IntPtr CloneItemIDList(IntPtr pidl)
        {
            // Takes the size without the terminator; CopyItemIDList adds the zeroed two bytes.
            int totalSize = GetItemIDListSize(pidl);
            return CopyItemIDList(IntPtr.Zero, pidl, totalSize);
        }

        private static IntPtr CloneItemIDListOfFirst(IntPtr pidl)
        {
            int size = GetItemIDSize(pidl);
            return CopyItemIDList(IntPtr.Zero, pidl, size);
        }

        /// <summary>
        /// With end true, two zero bytes follow the copied data as a terminator, so 34 bytes of
        /// items become 36. With a non-zero dest, the caller must supply memsize bytes.
        /// </summary>
        internal static IntPtr CopyItemIDList(IntPtr dest, IntPtr src, int size, bool end = true)
        {
            if (src == IntPtr.Zero)
            {
                return dest;
            }

            // The managed array starts zeroed, so the extra bytes written are the terminator.
            int memsize = end ? size + cbSize : size;
            byte[] bytePidl = new byte[memsize];

            Marshal.Copy(src, bytePidl, 0, size);
            if (dest == IntPtr.Zero)
            {
                dest = Marshal.AllocCoTaskMem(memsize);
            }
            Marshal.Copy(bytePidl, 0, dest, memsize);
            return dest;
        }

        /// <summary>
        /// Writes size zero bytes over pidl, so the buffer reads as an empty list until filled.
        /// </summary>
        internal static void ZeroItemIDList(IntPtr pidl, int size)
        {
            if (size <= 0)
            {
                return;
            }

            byte[] bytePidl = new byte[size];
            Marshal.Copy(bytePidl, 0, pidl, size);
        }

        /// <summary>
        /// An IntPtr argument is compared by shell identity, not by address. Any exception from the
        /// native call counts as unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                if (obj is IntPtr)
                {
                    return NativeMethods.ILIsEqual(this.Ptr, (IntPtr)obj);
                }
                else if (obj is PIDL)
                {
                    return NativeMethods.ILIsEqual(this.Ptr, ((PIDL)obj).Ptr);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception) 
            {
                return false;
            }
        }

        /// <summary>
        /// The hash follows the pointer while Equals follows list contents, so equal lists at
        /// different addresses hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            return this.pidl.GetHashCode();
        }
    }
}
