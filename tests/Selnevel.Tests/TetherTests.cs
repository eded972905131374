using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Selnevel.Dpp.Common.Utility;
using Selnevel.Dpp.Common.Win32;
using Selnevel.Dpp.Dsf.Tether;
using Selnevel.Dpp.Dsf.Utility;
using Xunit;

namespace Selnevel.Tests
{
    /// <summary>
    /// Tethering with the companion utility through window messages. No other program's window
    /// exists here: a broadcast reaches nobody, a message to the utility's window fails, and the
    /// utility's messages are delivered to the application's window by these tests.
    /// </summary>
    [Collection("Engine")]
    public class TetherTests : IDisposable
    {
        // A window of its own for each test: a tethering interface stays assigned to its window.
        static int windows = 0x4000;
        readonly IntPtr window = new IntPtr(Interlocked.Increment(ref windows)), utility = new IntPtr(0x5001);
        readonly DSFTetherManager tether = new DSFTetherManager();
        readonly List<string> received = new List<string>();
        int wakeUps;

        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessageW", CharSet = CharSet.Unicode)]
        static extern int RegisterWindowMessage(string name);

        static readonly int SyncMessage = RegisterWindowMessage("MSG_SYNC_DPP-EU");

        public TetherTests()
        {
            tether.Initialize();
            tether.SetHandle(window);
            tether.NotifyDataReceived += (sender, e) => received.Add(e.CommandID + (e.Message.Length > 0 ? " " + e.Message : ""));
            tether.NotifyWakeUp += () => wakeUps++;
        }

        public void Dispose()
        {
            tether.Dispose();
        }

        /// <summary>
        /// Delivers a message to the window as Mono's message loop does, through its window
        /// procedure, which hands it to each NativeWindow the window's handle is assigned to.
        /// </summary>
        void Deliver(int message, IntPtr wParam, IntPtr lParam)
        {
            MethodInfo wndProc = typeof(NativeWindow).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Static);
            wndProc.Invoke(null, new object[] { window, Enum.ToObject(wndProc.GetParameters()[1].ParameterType, message), wParam, lParam });
        }

        void Deliver(DppEuCommandID command, IntPtr sender)
        {
            Deliver(SyncMessage, sender, (IntPtr)(int)command);
        }

        [Fact]
        public void CommandsAreBroadcastUntilTheUtilityWakesUpAndAfterItFails()
        {
            Assert.Equal(0, tether.SendCommand(DppEuCommandID.StartTether));
            Assert.True(tether.IsTetherStarted);

            Deliver(DppEuCommandID.WakeUp, utility);

            // The utility's window is not there to answer: the command times out, and the next
            // one is broadcast again, until the utility wakes up again.
            Assert.Equal(DPPConst.EuTimeoutErrorCode, tether.SendCommand(DppEuCommandID.CameraConnected));
            Assert.Equal(0, tether.SendCommand(DppEuCommandID.NotifySavePath, "/images"));
            tether.Terminate();
            Deliver(DppEuCommandID.WakeUp, utility);
            Assert.Equal(DPPConst.EuTimeoutErrorCode, tether.SendCommand(DppEuCommandID.NotifySavePath, "/images"));

            Assert.False(tether.IsTetherStarted);
            Assert.Equal(2, wakeUps);
            Assert.Equal(new[] { "StartTether", "EndTether" }, received);
        }

        [Fact]
        public void TheUtilitysMessagesAreHandedOn()
        {
            tether.SendCommand(DppEuCommandID.StartTether);
            var data = new NativeDefinitions.COPYDATASTRUCT { dwData = (IntPtr)(int)DppEuCommandID.CameraConnected, lpData = Marshal.StringToHGlobalUni("camera 1") };
            data.cbData = ("camera 1".Length + 1) * 2;
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, lParam, false);
            try
            {
                Deliver(DppEuCommandID.WakeUp, utility);
                Deliver(DppEuCommandID.TakePicture, utility);
                Deliver(NativeDefinitions.WM_COPYDATA, utility, lParam);
                // What the application's own window sent is not handed on.
                Deliver(DppEuCommandID.CaptureWindow, window);
                Deliver(DppEuCommandID.EndTether, utility);
            }
            finally
            {
                Marshal.FreeHGlobal(data.lpData);
                Marshal.FreeHGlobal(lParam);
            }

            Assert.Equal(1, wakeUps);
            Assert.Equal(new[] { "StartTether", "TakePicture", "CameraConnected camera 1", "EndTether" }, received);
            Assert.False(tether.IsTetherStarted);
        }
    }
}
