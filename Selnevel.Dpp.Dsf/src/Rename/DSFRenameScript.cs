/*
 * Wraps a native rename script built from a list of thumbnail IDs and writes it to a file. The
 * static Create makes an instance and copies the IDs into a temporary native 64-bit number array.
 * It then asks the native layer for a script handle and releases the array on the way out. On
 * failure the new instance disposes itself. SaveRenameScriptFile then serializes the held handle
 * through a native file stream, and each method returns a native status code with zero for
 * success.
 */
using Selnevel.Dpp.Common.Utility;
using System;
using System.Collections.Generic;

namespace Selnevel.Dpp.Dsf.Rename
{
    public class DSFRenameScript : IDisposable
    {
        private const uint ResultOk = 0u;
        /// <summary>
        /// Starting value for status, so a path that leaves before any native call succeeds still
        /// counts as a failure.
        /// </summary>
        private const uint ResultNg = DPPMWare.DPP_ERR_INTERNAL_ERROR;
        private const uint RenameScriptUninitError = DPPMWare.DPP_ERR_INVALID_HANDLE;

        /// <summary>
        /// Native script handle; zero means not created or already released, which
        /// SaveRenameScriptFile checks before use.
        /// </summary>
        private IntPtr scriptHandle = IntPtr.Zero;
        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                if (scriptHandle != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(scriptHandle);
                    scriptHandle = IntPtr.Zero;
                }
            }

            disposed = true;
        }

        ~DSFRenameScript()
        {
            Dispose(false);
        }

        /// <summary>
        /// The out instance is assigned even on failure, in which case it is already disposed and
        /// its handle is zero, so saving from it returns the uninitialized error.
        /// </summary>
        public static uint Create(IntPtr thumbnailProcessHandle, List<ulong> selectThumbnailIDList, bool isRJ, out DSFRenameScript renameScript)
        {
            renameScript = new DSFRenameScript();
            return renameScript.Create(thumbnailProcessHandle, selectThumbnailIDList, isRJ);
        }

        private uint Create(IntPtr thumbnailProcessHandle, List<ulong> selectThumbnailIDList, bool isRJ)
        {
            uint ret = ResultNg;
            IntPtr ulongArrayHandle = IntPtr.Zero;
            try
            {
                ret = DPPMWare.DppMWCreateNumber64Array(out ulongArrayHandle);
                if (DPPMWare.IsError(ret))
                {
                    return ret;
                }
                // Each ID goes in through its own native call; the first failing add ends the loop
                // and its code becomes the result.
                foreach (ulong id in selectThumbnailIDList)
                {
                    ret = DPPMWare.DppMWAddNumber64ArrayItem(ulongArrayHandle, id);
                    if (DPPMWare.IsError(ret))
                    {
                        return ret;
                    }
                }
                // isRJ is passed to the native call as the integer 1 or 0.
                ret = DPPMWare.DppMWCreateRenameScript(thumbnailProcessHandle, ulongArrayHandle, (isRJ ? 1 : 0), out scriptHandle);
                if (DPPMWare.IsError(ret))
                {
                    return ret;
                }
            }
            finally
            {
                // The temporary ID array is released on every path out of the try block, success
                // or failure.
                if (ulongArrayHandle != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(ulongArrayHandle);
                    ulongArrayHandle = IntPtr.Zero;
                }
                // ret still holds the last native result here, so any early return with an error
                // code disposes this instance and zeroes scriptHandle.
                if (DPPMWare.IsError(ret))
                {
                    Dispose();
                }
            }
            return ResultOk;
        }

        public uint SaveRenameScriptFile(string filePath)
        {
            if (scriptHandle == IntPtr.Zero)
            {
                return RenameScriptUninitError;
            }

            IntPtr fileStreamHandle = IntPtr.Zero;
            try
            {
                uint ret = ResultNg;

                // CreateAlways replaces any existing file at the path.
                ret = DPPMWare.DppMWCreateFileStream(filePath, DPPMWare.DppFileCreateDisposition.CreateAlways, DPPMWare.DppAccess.Write, out fileStreamHandle);
                if (DPPMWare.IsError(ret))
                {
                    return ret;
                }
                ret = DPPMWare.DppMWSerialize(scriptHandle, fileStreamHandle);
                if (DPPMWare.IsError(ret))
                {
                    return ret;
                }
            }
            finally
            {
                if (fileStreamHandle != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(fileStreamHandle);
                    fileStreamHandle = IntPtr.Zero;
                }
            }
            return ResultOk;
        }
    }
}
