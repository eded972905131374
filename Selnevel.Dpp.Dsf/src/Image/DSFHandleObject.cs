/*
 * Binds a native middleware process handle and a thumbnail ID so that every property read or write
 * for one image goes through DPPMWare calls with that pair. The ProcessHandle setter keeps a
 * retain/release balance, and both construction and disposal rely on it. Methods return the
 * middleware's uint result code, with 0 on success, while the string properties and
 * IsPropertyModified return null on error. Writes pick the matching middleware overload from the
 * runtime type of the value and fold a "changing" flag into the parameter.
 */
using System;
using System.Runtime.InteropServices;

namespace Selnevel.Dpp.Dsf.Image
{
    public abstract class DSFHandleObject : IDisposable
    {
        #region Private fields

        /// <summary>
        /// Written through ProcessHandle so that retain and release stay paired; assigning this
        /// field directly skips both calls.
        /// </summary>
        protected nint procHandle = IntPtr.Zero;
        /// <summary>
        /// Passed with the handle on every middleware call; reset to 0 when disposed with disposing
        /// set to true.
        /// </summary>
        protected ulong thumbnailID;
        /// <summary>
        /// Makes Dispose(bool) do its work only once, whichever path reaches it first.
        /// </summary>
        private bool disposed;
        #endregion

        #region Public properties

        /// <summary>
        /// False for the parameterless constructor and after Dispose(), since both leave the handle
        /// at zero.
        /// </summary>
        public bool IsHandleValid
        {
            get
            {
                return ProcessHandle != IntPtr.Zero;
            }
        }
        #endregion

        #region Protected properties

        protected IntPtr ProcessHandle
        {
            get { return procHandle; }
            set
            {
                // The old handle is released before the new one is retained, and zero is never
                // passed to either call.
                if (procHandle != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(procHandle);
                }
                if (value != IntPtr.Zero)
                {
                    DPPMWare.DppMWRetain(value);
                }

                procHandle = value;
            }
        }

        public string AdditionalUserPictureStyleString
        {
            get
            {
                string outAdditional = "";
                // Uses parameter 0; any error code from the read becomes a null result rather than
                // an exception.
                uint ret = GetPropertyStringDataWithID((uint)DPPMWare.DppPropertyID.ePicStyleDetailedSetting, out outAdditional);
                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outAdditional;
            }
        }

        public string AdditionalAutoPictureStyleString
        {
            get
            {
                string outAdditional = "";
                // The same property ID as the fine-detail string below; only the parameter value
                // selects which value set is read.
                uint ret = GetPropertyStringDataWithID((uint)DPPMWare.DppPropertyID.ePicStyleDetailedInfo, (int)DPPMWare.DppParamPicStyle.ePicAutoPictureStyleValuesEx, out outAdditional);
                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outAdditional;
            }
        }

        public string AdditionalFineDetailPictureStyleString
        {
            get
            {
                string outAdditional = "";
                uint ret = GetPropertyStringDataWithID((uint)DPPMWare.DppPropertyID.ePicStyleDetailedInfo, (int)DPPMWare.DppParamPicStyle.ePicFineDetailPictureStyleValuesEx, out outAdditional);
                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outAdditional;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// A zero handle makes the setter retain nothing, so IsHandleValid starts out false.
        /// </summary>
        public DSFHandleObject() :
            this(IntPtr.Zero, 0)
        {
        }

        public DSFHandleObject(IntPtr handle, ulong tid)
        {
            // Going through the property retains a non-zero handle, so this object holds its own
            // count, which is released on replacement or disposal.
            ProcessHandle = handle;
            thumbnailID = tid;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path clears the handle, which releases it through the setter; the
        /// finalizer path only marks the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    ProcessHandle = IntPtr.Zero;
                    thumbnailID = 0;
                }
                disposed = true;
            }
        }

        ~DSFHandleObject()
        {
            Dispose(false);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// The out value is true only for DppState.On, and any other state gives false; on error
        /// the code is returned with the out value left false.
        /// </summary>
        public uint GetPropertyStateWithID(uint inPropertyID, out bool outPropertyState)
        {
            outPropertyState = false;
            DPPMWare.DppState outState;
            uint ret = DPPMWare.DppMWGetPropertyStateWithID(ProcessHandle, thumbnailID, inPropertyID, out outState);
            if (DPPMWare.IsError(ret))
            {
                return ret;
            }

            outPropertyState = outState == DPPMWare.DppState.On;

            return 0;
        }

        public uint SetPropertyStateWithID(uint inPropertyID, bool inPropertyState)
        {
            return SetPropertyStateWithID(inPropertyID, 0, inPropertyState);
        }

        /// <summary>
        /// Virtual so derived classes can change how a state write reaches the middleware; the bool
        /// maps to On or Off.
        /// </summary>
        protected virtual uint SetPropertyStateWithID(uint inPropertyID, int inParam, bool inPropertyState)
        {
            return DPPMWare.DppMWSetPropertyStateWithIDEx(ProcessHandle, thumbnailID, inPropertyID, inParam, inPropertyState ? DPPMWare.DppState.On : DPPMWare.DppState.Off);
        }

        /// <summary>
        /// Always sends parameter 0; how T is marshalled depends on the middleware overload it
        /// binds to.
        /// </summary>
        public uint GetPropertyDataWithID<T>(uint inPropertyID, out T outPropertyData)
        {
            return DPPMWare.DppMWGetPropertyDataWithID(ProcessHandle, thumbnailID, inPropertyID, 0, out outPropertyData);
        }

        public uint GetPropertyStringDataWithID(uint inPropertyID, out string outPropertyData)
        {
            return GetPropertyStringDataWithID(inPropertyID, 0, out outPropertyData);
        }

        public uint GetPropertyStringDataWithID(uint inPropertyID, int inParam, out string outPropertyData)
        {
            return DPPMWare.DppMWGetPropertyStringDataWithID(ProcessHandle, thumbnailID, inPropertyID, inParam, out outPropertyData);
        }

        /// <summary>
        /// Both public overloads end in the private dispatcher below, with parameter 0 and, here,
        /// no changing flag.
        /// </summary>
        public uint SetPropertyDataWithID(uint inPropertyID, Object inPropertyData)
        {
            return SetPropertyDataWithID(inPropertyID, inPropertyData, false);
        }

        public uint SetPropertyDataWithID(uint inPropertyID, Object inPropertyData, bool isPropertyChanging)
        {
            return SetPropertyDataWithID(inPropertyID, 0, inPropertyData, isPropertyChanging);
        }

        protected virtual uint SetPropertyDataWithID(uint inPropertyID, int inParam, Object inPropertyData, bool isPropertyChanging)
        {
            return SetPropertyDataWithID(ProcessHandle, thumbnailID, inPropertyID, inParam, inPropertyData, isPropertyChanging);
        }

        /// <summary>
        /// Picks a middleware overload from the runtime type of the value; any non-error result
        /// collapses to 0, and an error code is returned as is.
        /// </summary>
        private uint SetPropertyDataWithID(IntPtr inProcess, ulong inThumbnailId, uint inPropertyID, int inParam, Object inPropertyData, bool isPropertyChanging)
        {
            // Overwritten in each branch below, so this default is never what the method returns.
            uint ret = (uint)DPPMWare.DppResult.DPP_RESULT_ERROR;

            // A null value throws here, before any middleware call is made.
            Type dataType = inPropertyData.GetType();
            // ORs the changing flag into the caller's parameter, so a derived class's non-zero
            // parameter keeps its own bits alongside the flag.
            inParam |= isPropertyChanging ? (int)DPPMWare.DppParam.eDdpPropertyChanging : 0;

            if (inPropertyData is Array)
            {
                Type realType = dataType.GetElementType();
                Array arr = inPropertyData as Array;
                if (arr == null)
                {
                    return (uint)DPPMWare.DppResult.DPP_EXP_INVALIDPARAM;
                }

                // Byte size is the element's unmanaged size times the length; for example, a
                // double[3] gives 8 × 3 = 24.
                int arraySize = Marshal.SizeOf(realType) * arr.Length;
                // Only double arrays go to a typed array overload, and every other element type is
                // passed as a plain object with the computed size.
                if (realType == typeof(double))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithIDValue(inProcess, inThumbnailId, inPropertyID, inParam, arraySize, (double[])inPropertyData);
                }
                else
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithIDValue(inProcess, inThumbnailId, inPropertyID, inParam, arraySize, inPropertyData);
                }

                if (DPPMWare.IsError(ret))
                {
                    return ret;
                }
            }
            else
            {
                // Marshal.SizeOf on a boxed value gives its unmanaged layout size, for example 4
                // for an int or 8 for a double.
                int propertySize = Marshal.SizeOf(inPropertyData);

                // Primitive types use the Value overloads with an explicit size, while the known
                // structs below use typed overloads that take no size.
                if (dataType == typeof(double))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithIDValue(inProcess, inThumbnailId, inPropertyID, inParam, propertySize, (double)inPropertyData);
                }
                else if (dataType == typeof(int))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithIDValue(inProcess, inThumbnailId, inPropertyID, inParam, propertySize, (int)inPropertyData);
                }
                else if (dataType == typeof(uint))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithIDValue(inProcess, inThumbnailId, inPropertyID, inParam, propertySize, (uint)inPropertyData);
                }
                else if (dataType == typeof(DPPMWare.DppRect))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithID(inProcess, inThumbnailId, inPropertyID, inParam, (DPPMWare.DppRect)inPropertyData);
                }
                else if (dataType == typeof(DPPMWare.DppSize))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithID(inProcess, inThumbnailId, inPropertyID, inParam, (DPPMWare.DppSize)inPropertyData);
                }
                else if (dataType == typeof(DPPMWare.DppPoint))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithID(inProcess, inThumbnailId, inPropertyID, inParam, (DPPMWare.DppPoint)inPropertyData);
                }
                else if (dataType == typeof(DPPMWare.DppFPoint))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithID(inProcess, inThumbnailId, inPropertyID, inParam, (DPPMWare.DppFPoint)inPropertyData);
                }
                else if (dataType == typeof(DPPMWare.DppRGBGammaInfo))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithID(inProcess, inThumbnailId, inPropertyID, inParam, (DPPMWare.DppRGBGammaInfo)inPropertyData);
                }
                else if (dataType == typeof(DPPMWare.DppChromaticAberration))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithID(inProcess, inThumbnailId, inPropertyID, inParam, (DPPMWare.DppChromaticAberration)inPropertyData);
                }
                else if (dataType == typeof(DPPMWare.DppHSL))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithID(inProcess, inThumbnailId, inPropertyID, inParam, (DPPMWare.DppHSL)inPropertyData);
                }
                else if (dataType == typeof(DPPMWare.DppCircularInfo))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithID(inProcess, inThumbnailId, inPropertyID, inParam, (DPPMWare.DppCircularInfo)inPropertyData);
                }
                else if (dataType == typeof(DPPMWare.DppExtenderInfo))
                {
                    ret = DPPMWare.DppMWSetPropertyDataWithID(inProcess, inThumbnailId, inPropertyID, inParam, (DPPMWare.DppExtenderInfo)inPropertyData);
                }
                else
                {
                    // Any other type is sent as a boxed object together with the size measured
                    // above.
                    ret = DPPMWare.DppMWSetPropertyDataWithIDValue(inProcess, inThumbnailId, inPropertyID, inParam, propertySize, inPropertyData);
                }

                if (DPPMWare.IsError(ret))
                {
                    return ret;
                }
            }

            return 0;
        }

        /// <summary>
        /// True means the property differs from its default, false means it is at its default, and
        /// null means the query failed.
        /// </summary>
        internal bool? IsPropertyModified(uint inPropertyID)
        {
            bool outIsDefaultValue = false;
            uint ret = DPPMWare.DppMWIsPropertyDefaultValueWithID(ProcessHandle, thumbnailID, inPropertyID, out outIsDefaultValue);
            if (DPPMWare.IsError(ret))
            {
                return null;
            }

            return !outIsDefaultValue;
        }
        #endregion
    }
}
