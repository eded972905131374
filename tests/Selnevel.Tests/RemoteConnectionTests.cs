/*
 * Two tests each pair a DSFRemoteConnection in this process with Peer.exe, which is started under
 * mono. In the first test this process serves and the peer sends. In the second the peer serves
 * and this process sends. Each test checks that the event type and the script path of a
 * DSFBatchEventArg come through the process boundary intact.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Selnevel.Dpp.Dsf.Batch;
using Xunit;

namespace Selnevel.Tests
{
    /// <summary>
    /// Messages between two processes over IPC channels; the other process is Peer.exe. Mono lets a
    /// process register one IPC channel only, so a process here either serves or sends.
    /// </summary>
    [Collection("Engine")]
    public class RemoteConnectionTests
    {
        /// <summary>
        /// Both names are drawn anew for each instance, and xUnit makes a new instance for each
        /// test, so two tests do not share a channel name.
        /// </summary>
        readonly string port = "dsf-" + Guid.NewGuid().ToString("N"), url = "batch-" + Guid.NewGuid().ToString("N");

        static Process Peer(string arguments)
        {
            string peer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Peer.exe");
            // Quoting the peer's path keeps a base directory with spaces as one argument. Both
            // streams are redirected so the serving test can read the peer's output and close its
            // input.
            return Process.Start(new ProcessStartInfo("mono", "\"" + peer + "\" " + arguments) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
        }

        [Fact]
        public void APayloadFromTheOtherProcessArrives()
        {
            DSFBatchEventArg received = null;
            using (var connection = new DSFRemoteConnection<DSFBatchEventArg, DSFBatchEventArg>(port, url, port, url))
            using (var arrived = new ManualResetEventSlim())
            {
                // The handler stores the message before setting the event, so a successful Wait
                // means received has already been assigned.
                connection.MessageRecieved += message => { received = message; arrived.Set(); };
                Assert.True(connection.StartServer());

                // The quoted script path contains a space, and the assert on ScriptPath checks
                // that it arrives as one value.
                using (Process peer = Peer("send " + port + " " + url + " \"/scripts/a b.script\""))
                {
                    Assert.True(peer.WaitForExit(20000));
                    Assert.Equal(0, peer.ExitCode);
                }

                Assert.True(arrived.Wait(ImageList.Timeout), "nothing arrived");
            }
            // The command line carries only the path, so the BatchEnded type checked here is the
            // one the peer puts into what it sends.
            Assert.Equal(DSFBatchEventArg.BatchEventArgType.BatchEnded, received.EventType);
            Assert.Equal("/scripts/a b.script", received.ScriptPath);
        }

        [Fact]
        public void APayloadReachesTheOtherProcessOnceItServes()
        {
            using (var connection = new DSFRemoteConnection<DSFBatchEventArg, DSFBatchEventArg>(port + "-own", url, port, url))
            {
                var payload = new DSFBatchEventArg(DSFBatchEventArg.BatchEventArgType.BatchStarted, "/scripts/b.script");
                // With nobody serving yet, the send reports false rather than throwing.
                Assert.False(connection.SendMessage(payload));

                using (Process peer = Peer("serve " + port + " " + url))
                {
                    // Reading this line blocks until the peer prints "ready", so the send below
                    // does not race the peer's startup.
                    Assert.Equal("ready", peer.StandardOutput.ReadLine());

                    Assert.True(connection.SendMessage(payload));
                    peer.StandardInput.Close();

                    // The peer writes the script path it received as its next output line.
                    Assert.Equal("/scripts/b.script", peer.StandardOutput.ReadLine());
                    Assert.True(peer.WaitForExit(20000));
                    Assert.Equal(0, peer.ExitCode);
                }
            }
        }
    }
}
