/*
 * Owns one tether interface and republishes its data and wake-up events to its own subscribers.
 * Initialize must run first: it creates the interface and wires the forwarding handlers, and
 * SetHandle then attaches the window that carries the messages. Commands pass straight through to
 * the interface, and Terminate sends the end messages only while tethering is active.
 */
using Selnevel.Dpp.Dsf.Tether.Interface;
using Selnevel.Dpp.Dsf.Utility;
using System;

namespace Selnevel.Dpp.Dsf.Tether
{
    public class DSFTetherManager : IDisposable
    {
        public event Action<object, Interface.DSFTetherEventArgs> NotifyDataReceived;

        public event Action NotifyWakeUp;
        private Interface.DSFTetherInterface tetherIF;

        private void DataReceived(object sender, Interface.DSFTetherEventArgs e)
        {
            NotifyDataReceived?.Invoke(sender, e);
        }

        private void WakeUp()
        {
            NotifyWakeUp?.Invoke();
        }

        #region IDisposable Members
        private bool disposed = false;
        /// <summary>
        /// Reads through to the interface, so Initialize must have run.
        /// </summary>
        public bool IsTetherStarted => tetherIF.IsTetherStarted;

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
                if (tetherIF != null) tetherIF.Dispose();
                tetherIF = null;
            }
            disposed = true;
        }
        ~DSFTetherManager()
        {
            Dispose(false);
        }
        #endregion IDisposable Members

        public void Initialize()
        {
            tetherIF = new Interface.DSFTetherInterface();
            tetherIF.NotifyDataReceived += DataReceived;
            tetherIF.NotifyWakeUp += WakeUp;
        }

        public void Terminate()
        {
            if (tetherIF.IsTetherStarted)
            {
                // EndTether clears the interface's tether flag and its partner window, so the
                // following RequestEndEU goes out as a broadcast.
                SendCommand(DppEuCommandID.EndTether);
                SendCommand(DppEuCommandID.RequestEndEU);
            }
        }

        private IntPtr parentHandle = IntPtr.Zero;
        /// <summary>
        /// Only the first nonzero handle is kept; a handle given before Initialize is stored but
        /// not attached, and later calls return early.
        /// </summary>
        public void SetHandle(IntPtr handle)
        {
            if (parentHandle != IntPtr.Zero) 
                return;

            parentHandle = handle;
            if (tetherIF != null) tetherIF.AssignHandle(parentHandle);
        }

        public int SendCommand(DppEuCommandID id)
        {
            return tetherIF.SendMessage(id);
        }

        public int SendCommand(DppEuCommandID id, string folderPath)
        {
            return tetherIF.SendMessage(id, folderPath);
        }
    }
}
/* EOF */
