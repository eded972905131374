using Selnevel.Dpp.Dsf.Image;
using System;
using System.Linq;

namespace Selnevel.Dpp.Dsf.Stream {
    /// <summary>
    /// Handler of the stream
    /// </summary>
    public class DSFStream : DSFHandleObject {
        /// <summary>
        /// handle of the stream
        /// </summary>
        public IntPtr StreamHandle { get { return ProcessHandle; } }

        /// <summary>
        /// Offset position from the beginning of this stream [byte].
        /// </summary>
        internal UInt32 Position {
            get {
                // Stays 0 when the native call fails, because its error code is ignored.
                UInt32 position = 0;
                DPPMWare.DppMWGetPosition(StreamHandle, out position);
                return position;
            }
        }

        /// <summary>
        /// Pointer of the buffer if this stream is memory stream. Null is returned if this stream is not memory.
        /// </summary>
        public IntPtr Pointer {
            get {
                IntPtr ptr = IntPtr.Zero;
                UInt32 errCode = DPPMWare.DppMWGetPointer(StreamHandle, out ptr);
                // Any error, including a stream that is not a memory stream, is reported as
                // IntPtr.Zero and not as an error code.
                if (DPPMWare.IsError(errCode))
                    return IntPtr.Zero;
                return ptr;
            }
        }

        //------------------------------------------------------------------
        #region Public method

        /// <summary>
        /// create file stream opened the file of file path
        /// </summary>
        /// <param name="inFileName">file path</param>
        /// <param name="inCreateDisposition">File creation disposition.</param>
        /// <param name="inDesiredAccess">File access.</param>
        /// <returns>return DSFStream if success</returns>
        public static DSFStream CreateFileStream(string inFileName, DPPMWare.DppFileCreateDisposition inCreateDisposition, DPPMWare.DppAccess inDesiredAccess) {
            IntPtr handle = IntPtr.Zero;
            UInt32 errCode = DPPMWare.DppMWCreateFileStream(inFileName, inCreateDisposition, inDesiredAccess, out handle);
            if (DPPMWare.IsError(errCode))
                return null;
            // The wrapper is built before the creation reference is released, so the handle stays
            // alive for the wrapper; only this file-stream factory does the release.
            var stream = new DSFStream(handle);
            DPPMWare.DppMWRelease(handle);
            return stream;
        }

        /// <summary>
        /// Create a memory stream with data. Memories within ptr are copied to the new memory buffer.
        /// </summary>
        /// <param name="data">A copy source pointer</param>
        /// <param name="dataSize">A copy source size</param>
        /// <returns>return DSFStream if success</returns>
        public static DSFStream CreateMemoryStreamWithData(IntPtr data, UInt32 dataSize) {
            IntPtr handle = IntPtr.Zero;
            UInt32 errCode = DPPMWare.DppMWCreateMemoryStreamFromPointer(data, dataSize, out handle);
            if (DPPMWare.IsError(errCode))
                return null;
            // Unlike CreateFileStream, the creation reference is not released here, so the wrapper
            // holds it.
            return new DSFStream(handle);
        }

        /// <summary>
        /// Create an [un-initialized] memory stream. (DataSize is not initialized)
        /// </summary>
        /// <param name="dataSize">A memory data capacity possessed by the instance.</param>
        /// <returns>return DSFStream if success</returns>
        public static DSFStream CreateEmptyMemoryStream(UInt32 dataSize) {
            IntPtr handle = IntPtr.Zero;
            UInt32 errCode = DPPMWare.DppMWCreateMemoryStream(dataSize, out handle);
            if (DPPMWare.IsError(errCode))
                return null;
            return new DSFStream(handle);
        }

        #endregion

        /// <summary>
        /// constractor
        /// </summary>
        /// <param name="stream">handle of the stream</param>
        private DSFStream(IntPtr stream) : base(stream, 0) {
        }

        //------------------------------------------------------------------
        #region Member method

        /// <summary>
        /// Open the instance to be used as an I/O access target.
        /// 
        /// Opening may fail and error is occured in the following case.
        /// 1.It does not have the access which opened the file.
        /// 2.It does not have the access desired as a direction of an access.
        /// To avoid a sharing violation, DppAccessShareRead shall be designated as a reading.
        /// </summary>
        /// <returns>error code</returns>
        public UInt32 Open() {
            // Read, Write and Seek need the stream to be open; pair every successful Open with
            // Close.
            return DPPMWare.DppMWOpen(this.StreamHandle);
        }

        /// <summary>
        /// Close the instance after I/O access nature.
        /// </summary>
        /// <returns>error code</returns>
        public UInt32 Close() {
            return DPPMWare.DppMWClose(this.StreamHandle);
        }

        /// <summary>
        /// Read data from the current position of this stream.
        /// The position is advanced the size of the data to read from this stream.
        /// </summary>
        /// <param name="inReadSize">size to read from this stream</param>
        /// <param name="outBuffer">buffer</param>
        /// <param name="outReadSize">size actually read from this stream</param>
        /// <returns>error code</returns>
        public UInt32 Read(UInt32 inReadSize, IntPtr outBuffer, out UInt32 outReadSize) {
            // outReadSize can be smaller than inReadSize near the end of the data, so callers
            // should use it, not the requested size.
            return DPPMWare.DppMWRead(this.StreamHandle, inReadSize, outBuffer, out outReadSize);
        }

        /// <summary>
        /// Write data to the current position of this stream.
        /// The position is advanced the size of the data to write to this stream.
        /// </summary>
        /// <param name="inWriteSize">size to write to this stream</param>
        /// <param name="inBuffer">buffer</param>
        /// <param name="outWrittenSize">size actually written to this stream</param>
        /// <returns>error code</returns>
        public UInt32 Write(UInt32 inWriteSize, IntPtr inBuffer, out UInt32 outWrittenSize) {
            return DPPMWare.DppMWWrite(this.StreamHandle, inWriteSize, inBuffer, out outWrittenSize);
        }

        /// <summary>
        /// Change the offset position in this stream to the position based on the designated basic position. 
        /// </summary>
        /// <param name="inSeekOffset">offset position adjustment</param>
        /// <param name="inSeekOrigin">basic position</param>
        /// <returns>error code</returns>
        public UInt32 Seek(int inSeekOffset, DPPMWare.DppSeekOrigin inSeekOrigin) {
            // inSeekOffset is signed so it can move backward from the chosen origin.
            return DPPMWare.DppMWSeek(this.StreamHandle, inSeekOffset, inSeekOrigin);
        }
        #endregion
    }
}
