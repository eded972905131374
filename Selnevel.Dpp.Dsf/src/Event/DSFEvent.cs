using System;
using System.Drawing;
using Selnevel.Dpp.Dsf.Image;

namespace Selnevel.Dpp.Dsf.Event
{
    /// <summary>
    /// Definition of DSFEventRequestNotify without parameter
    /// </summary>
    public class DSFEventRequestNotify : IDSFRequest, IDSFNotify
    {
        /// <summary>
        /// Request method
        /// </summary>
        public void Request()
        {
            // With no subscriber, a request does nothing; handlers run on the thread of the
            // caller.
            this.Notify?.Invoke();
        }

        /// <summary>
        /// Return result requests from storyboard
        /// </summary>
        public event Action Notify;
    }

    /// <summary>
    /// Definition of DSFEventRequestNotify with one parameter
    /// </summary>
    public class DSFEventRequestNotify<TArg1> : IDSFRequest<TArg1>, IDSFNotify<TArg1>
    {
        /// <summary>
        /// Request method
        /// </summary>
        public void Request(TArg1 arg)
        {
            // The argument is passed through to subscribers unchanged.
            this.Notify?.Invoke(arg);
        }

		/// <summary>
        /// Return result requests from storyboard
        /// </summary>
        public event Action<TArg1> Notify;
    }

    /// <summary>
    /// Definition of DSFEventRequestNotify with two parameters
    /// </summary>
    public class DSFEventRequestNotify<TArg1, TArg2> : IDSFRequest<TArg1, TArg2>, IDSFNotify<TArg1, TArg2>
    {
        /// <summary>
        /// Request method
        /// </summary>
        public void Request(TArg1 arg1, TArg2 arg2)
        {
            this.Notify?.Invoke(arg1, arg2);
        }

		/// <summary>
        /// Return results requests from storyboard
        /// </summary>
        public event Action<TArg1, TArg2> Notify;
    }

    /// <summary>
    /// Definition of DSFEventRequestNotify with three parameters
    /// </summary>
    public class DSFEventRequestNotify<TArg1, TArg2, TArg3> : IDSFRequest<TArg1, TArg2, TArg3>, IDSFNotify<TArg1, TArg2, TArg3>
    {
        /// <summary>
        /// Request method
        /// </summary>
        public void Request(TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            this.Notify?.Invoke(arg1, arg2, arg3);
        }

		/// <summary>
        /// Return result requests from storyboard
        /// </summary>
        public event Action<TArg1, TArg2, TArg3> Notify;
    }

    /// <summary>
    /// Definition of DSFEventCreateBitmap, a request with two parameters returning a bitmap
    /// </summary>
    public class DSFEventCreateBitmap : IDSFRequestWithResult<DSFProcessObject, IntPtr, Bitmap>, IDSFNotifyWithResult<DSFProcessObject, IntPtr, Bitmap>
    {
        /// <summary>
        /// Request method
        /// </summary>
        public Bitmap Request(DSFProcessObject arg1, IntPtr arg2)
        {
            // Returns null when there is no subscriber; with several subscribers, only the result
            // of the last one is returned.
            Bitmap bitmap = null;
            if (this.Notify != null)
            {
                bitmap = this.Notify(arg1, arg2);
            }

            return bitmap;
        }

        /// <summary>
        /// Return result requests from storyboard
        /// </summary>
        public event Func<DSFProcessObject, IntPtr, Bitmap> Notify;
    }
}
