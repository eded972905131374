/*
 * Exchanges tether commands with another process through a registered window message and
 * WM_COPYDATA, using the window it is attached to as its own endpoint. Outgoing commands go to the
 * remembered partner window, or are broadcast to all top-level windows while none is known.
 * Incoming WakeUp messages set that partner, and other recognized commands become
 * NotifyDataReceived events. A single Tether flag in status tracks whether tethering is on, and
 * both sent and received commands change it.
 */
using Selnevel.Dpp.Common.Utility;
using Selnevel.Dpp.Common.Win32;
using Selnevel.Dpp.Dsf.Utility;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Selnevel.Dpp.Dsf.Tether.Interface
{
    public class DSFTetherInterface : NativeWindow, IDisposable
    {
        private const int WM_DESTROY = 0x0002;

        private DSFTetherStatus status;
        /// <summary>
        /// Registered by name, so every process registering the same string gets the same message
        /// number.
        /// </summary>
        private readonly int WM_SYNC_DPP_EU = NativeMethods.RegisterWindowMessage("MSG_SYNC_DPP-EU");
        /// <summary>
        /// Partner window; zero means messages are broadcast. The first WakeUp carrying a sender
        /// handle sets it, and a failed send or a sent EndTether clears it.
        /// </summary>
        private IntPtr connectHandle = IntPtr.Zero;
        public event Action<object, DSFTetherEventArgs> NotifyDataReceived;

        public event Action NotifyWakeUp;

        public bool IsTetherStarted => (0 < (status & DSFTetherStatus.Tether));

        public DSFTetherInterface()
        {
            status = 0;
        }

        #region IDisposable Members

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            disposed = true;
        }

        ~DSFTetherInterface()
        {
            Dispose(false);
        }
        #endregion IDisposable Members
        public int SendMessage(DppEuCommandID id)
        {
            int result = 0;
            // The old status is kept so the event below fires only when StartTether or EndTether
            // actually flips the flag; for example, StartTether while already tethered still sends
            // but raises no event.
            DSFTetherStatus oldStatus = status;

            switch (id)
            {
                case DppEuCommandID.StartTether:
                    status |= DSFTetherStatus.Tether;
                    break;

                case DppEuCommandID.EndTether:
                    status &= ~(DSFTetherStatus.Tether);
                    break;
            }

            // The sender's own handle goes in wParam so receivers, this class included, can skip
            // their own messages, and the command goes in lParam; a zero return means the send
            // failed or timed out.
            if (NativeMethods.SendMessageTimeout(
                (connectHandle == IntPtr.Zero) ? NativeDefinitions.HWND_BROADCAST : connectHandle,
                (uint)WM_SYNC_DPP_EU,
                Handle, (IntPtr)(int)id, out result) == 0)
            {
                // The flag change made above stays in place on failure, but no event fires and the
                // next send falls back to broadcast.
                connectHandle = IntPtr.Zero;
                return DPPConst.EuTimeoutErrorCode;
            }
            Console.WriteLine("PostMessage->{0}{1}", id.ToString(), result.ToString());

            if (oldStatus != status) NotifyDataReceived?.Invoke(this, new DSFTetherEventArgs(id));

            if (id == DppEuCommandID.EndTether) connectHandle = IntPtr.Zero;
            return result;
        }

        public int SendMessage(DppEuCommandID id, string str)
        {
            int result = 0;

            switch (id)
            {
                case DppEuCommandID.StartTether:
                    status |= DSFTetherStatus.Tether;
                    break;
            }
            // The id non sends nothing and returns 0.
            if (id != DppEuCommandID.non)
            { 
                NativeDefinitions.COPYDATASTRUCT cd = new NativeDefinitions.COPYDATASTRUCT();
                cd.dwData = (IntPtr)(int)id;
                cd.lpData = Marshal.StringToHGlobalUni(str);
                // The byte count covers the terminating null: for "AB" it is 3 characters times 2
                // bytes, which is 6.
                cd.cbData = Encoding.Unicode.GetByteCount(str + "\0");
                if (NativeMethods.SendMessageTimeout(
                    (connectHandle == IntPtr.Zero) ? NativeDefinitions.HWND_BROADCAST : connectHandle,
                    NativeDefinitions.WM_COPYDATA,
                    Handle, ref cd, out result) == 0)
                {
                    // The unmanaged copy is freed on both the failure and the success path; the
                    // send is synchronous, so the receiver is done with the data by then.
                    Marshal.FreeHGlobal(cd.lpData);
                    return DPPConst.EuTimeoutErrorCode;
                }

                Marshal.FreeHGlobal(cd.lpData);
                cd.lpData = IntPtr.Zero;
            }
            return result;
        }

        protected override void WndProc(ref Message m)
        {
            DppEuCommandID command = DppEuCommandID.non;

            if (m.Msg == WM_SYNC_DPP_EU)
            {
                // Skips this window's own messages, which reach it when it broadcasts.
                if (m.WParam != Handle)
                {
                    switch ((DppEuCommandID)(int)m.LParam)
                    {
                        case DppEuCommandID.WakeUp:
                            // Only the first nonzero sender is kept as partner; later WakeUps from
                            // other windows do not replace it.
                            if (connectHandle == IntPtr.Zero && m.WParam != System.IntPtr.Zero)
                            {
                                connectHandle = m.WParam;
                            }
                            command = DppEuCommandID.WakeUp;
                            NotifyWakeUp?.Invoke();
                            // WakeUp returns here, so it raises only NotifyWakeUp and never
                            // NotifyDataReceived.
                            return;

                        case DppEuCommandID.EndTether:
                            status &= ~(DSFTetherStatus.Tether);
                            command = DppEuCommandID.EndTether;
                            break;

                        case DppEuCommandID.CameraDisconnected:
                            command = DppEuCommandID.CameraDisconnected;
                            break;

                        case DppEuCommandID.TakePicture:
                            command = DppEuCommandID.TakePicture;
                            break;

                        case DppEuCommandID.LiveViewWindow:
                            command = DppEuCommandID.LiveViewWindow;
                            break;

                        case DppEuCommandID.CaptureWindow:
                            command = DppEuCommandID.CaptureWindow;
                            break;

                        // These are recognized but leave command at non, so no event is raised for
                        // them.
                        case DppEuCommandID.Message:
                        case DppEuCommandID.SetProtocolVersion:
                        case DppEuCommandID.FocusFrameInfo:
                        case DppEuCommandID.FocusLevel:
                        case DppEuCommandID.RequestFileNameRuleText:
                        case DppEuCommandID.SendFileNameRuleText:
                        case DppEuCommandID.FileNameRuleSettingWindow:
                        case DppEuCommandID.RequestManualWBList:
                        case DppEuCommandID.SendManualWBList:
                        case DppEuCommandID.SetWBCoeffs:
                        case DppEuCommandID.RequestWindowRect:
                        case DppEuCommandID.SendWindowRect:
                            break;
                    }

                    if (command != DppEuCommandID.non) NotifyDataReceived?.Invoke(this, new DSFTetherEventArgs(command));
                }
                // Every registered sync message returns without reaching base.WndProc, including
                // ones this window sent itself.
                return;
            }
            else if (m.Msg == NativeDefinitions.WM_COPYDATA)
            {
                NativeDefinitions.COPYDATASTRUCT cd = new NativeDefinitions.COPYDATASTRUCT();
                // lParam points to the sender's COPYDATASTRUCT, which stays valid only while this
                // message is being handled.
                cd = (NativeDefinitions.COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(NativeDefinitions.COPYDATASTRUCT));
                string str = string.Empty;

                switch ((DppEuCommandID)(int)cd.dwData)
                {
                    case DppEuCommandID.CameraConnected:
                        // Text is read only when the sender gave a nonzero byte count; otherwise
                        // the event carries an empty string.
                        if (0 < cd.cbData) str = Marshal.PtrToStringUni(cd.lpData);
                        command = DppEuCommandID.CameraConnected;
                        break;

                    case DppEuCommandID.Message:
                        if (0 < cd.cbData) str = Marshal.PtrToStringUni(cd.lpData);
                        command = DppEuCommandID.Message;
                        break;

                    case DppEuCommandID.CameraInfoChanged:
                        if (0 < cd.cbData) str = Marshal.PtrToStringUni(cd.lpData);
                        command = DppEuCommandID.CameraInfoChanged;
                        break;

                    // A received StartTether sets the flag without reading any text, so its event
                    // carries an empty string.
                    case DppEuCommandID.StartTether:
                        status |= DSFTetherStatus.Tether;
                        command = DppEuCommandID.StartTether;
                        break;

                    case DppEuCommandID.SendFileNameRuleText:
                        if (0 < cd.cbData) str = Marshal.PtrToStringUni(cd.lpData);
                        command = DppEuCommandID.SendFileNameRuleText;
                        break;

                    case DppEuCommandID.SendManualWBList:
                        if (0 < cd.cbData) str = Marshal.PtrToStringUni(cd.lpData);
                        command = DppEuCommandID.SendManualWBList;
                        break;

                    case DppEuCommandID.SendWindowRect:
                        if (0 < cd.cbData) str = Marshal.PtrToStringUni(cd.lpData);
                        command = DppEuCommandID.SendWindowRect;
                        break;
                }

                if (command != DppEuCommandID.non)
                {
                    NotifyDataReceived?.Invoke(this, new DSFTetherEventArgs(command, str));
                } 
            }
            else if (m.Msg == WM_DESTROY)
            {
                // Calls OnHandleChange as the attached window is destroyed, then passes the
                // message on to base.WndProc.
                OnHandleChange();
            }
            base.WndProc(ref m);
        }
    }
}
