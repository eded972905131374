/*
 * LocalServer answers HTTP requests on a free loopback port, passing each one to a handler the
 * test supplies. UpdaterTests gives UpdaterChecker an XML update list, from a local folder or from
 * that server, and checks which component URLs it keeps. The remaining tests cover DownloadCommon:
 * resolving a redirect, choosing a target path for each file, downloading a file, and cancelling a
 * download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UpdaterDownloader;
using Xunit;

namespace Selnevel.Tests
{
    /// <summary>A small HTTP server on 127.0.0.1 for the updater's own calls.</summary>
    sealed class LocalServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Action<HttpListenerContext> handle;
        public readonly string Root;

        public LocalServer(Action<HttpListenerContext> handle)
        {
            // Binding to port 0 lets the OS pick a free port. The probe is then stopped so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with a slash. Root is used both as the prefix and as
            // the base of the test URLs.
            Root = "http://127.0.0.1:" + port + "/";
            this.handle = handle;
            listener.Prefixes.Add(Root);
            listener.Start();
            // A background thread does not keep the test process alive once the tests are done.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            // GetContext blocks for the next request and throws once Dispose closes the listener,
            // which ends the loop.
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                // Each request runs on a pool thread, so a slow handler like the one in the cancel
                // test does not hold up the accept loop.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try { handle(context); context.Response.Close(); }
                    catch (Exception) { }
                });
            }
        }

        public static void Send(HttpListenerContext context, byte[] body)
        {
            // The length has to be set before the first write, because writing to the response
            // sends its headers.
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class UpdaterTests
    {
        /// <summary>
        /// There are four entries. Two match the 64-bit ID at 4.1.0, one is an older 4.0.0, and one
        /// has the win32 ID. The first URL is padded with spaces, which the expected result shows
        /// trimmed.
        /// </summary>
        const string UpdateList =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
            "<Updater>\n" +
            "  <Component ID=\"auid_component_dpp_win_99_99\" Version=\"4.1.0\" GenVersion=\"2\"> http://127.0.0.1/data/L0001.bin </Component>\n" +
            "  <Component ID=\"auid_component_dpp_win_99_99\" Version=\"4.0.0\" GenVersion=\"2\">http://127.0.0.1/old/L0009.bin</Component>\n" +
            "  <Component ID=\"auid_component_dpp_win32_99_99\" Version=\"4.1.0\" GenVersion=\"2\">http://127.0.0.1/x86/L0008.bin</Component>\n" +
            "  <Component ID=\"auid_component_dpp_win_99_99\" Version=\"4.1.0\" GenVersion=\"2\">http://127.0.0.1/data/L0000.bin</Component>\n" +
            "</Updater>\n";

        static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "updater-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void UpdateListFromLocalFolderGivesTheMatchingComponentsUrls()
        {
            string dir = NewFolder();
            // This is the file name the checker reads. The server test shows the same name
            // requested after its base URL.
            File.WriteAllText(Path.Combine(dir, "tls_dpp_updater_url.xml"), UpdateList);

            var checker = new UpdaterChecker("DPP", "4.1.0", null, false, "2");
            checker.SetConnectMode(UpdaterChecker.CONNECT_MODE.LOCAL_DIR, dir);
            var urls = new List<string>();

            Assert.True(checker.getDataURL(checker.getXmlData(), urls));
            // The result keeps document order, trims the padded URL, and leaves out the 4.0.0
            // entry and the win32 entry.
            Assert.Equal(new[] { "http://127.0.0.1/data/L0001.bin", "http://127.0.0.1/data/L0000.bin" }, urls);

            // With the fourth argument set to true, only the win32 entry is picked.
            var win32 = new UpdaterChecker("DPP", "4.1.0", null, true, "2");
            win32.SetConnectMode(UpdaterChecker.CONNECT_MODE.LOCAL_DIR, dir);
            var urls32 = new List<string>();
            Assert.True(win32.getDataURL(win32.getXmlData(), urls32));
            Assert.Equal(new[] { "http://127.0.0.1/x86/L0008.bin" }, urls32);

            var withoutList = new UpdaterChecker("DPP", "4.1.0", null, false, "2");
            withoutList.SetConnectMode(UpdaterChecker.CONNECT_MODE.LOCAL_DIR, NewFolder());
            // A folder without the list file gives null rather than data.
            Assert.Null(withoutList.getXmlData());
        }

        [Fact]
        public void UpdateListFromLocalServerIsFetchedFromTheUrlGiven()
        {
            string requested = null;
            using (var server = new LocalServer(c =>
            {
                requested = c.Request.Url.AbsolutePath;
                LocalServer.Send(c, Encoding.UTF8.GetBytes(UpdateList));
            }))
            {
                var checker = new UpdaterChecker("DPP", "4.1.0", null, false, "2");
                checker.SetConnectMode(UpdaterChecker.CONNECT_MODE.LOCAL_SERVER, server.Root + "lists");
                var urls = new List<string>();

                Assert.True(checker.getDataURL(checker.getXmlData(), urls));
                // The checker appends a slash and the list's file name to the base URL it was
                // given.
                Assert.Equal("/lists/tls_dpp_updater_url.xml", requested);
                Assert.Equal(2, urls.Count);
            }
        }

        [Fact]
        public void UpdateListWithoutAMatchOrWithAnEmptyMatchGivesFalse()
        {
            var otherVersion = new UpdaterChecker("DPP", "5.0.0", null, false, "2");
            // No entry has version 5.0.0, so nothing matches and the call returns false.
            Assert.False(otherVersion.getDataURL(Encoding.UTF8.GetBytes(UpdateList), new List<string>()));

            var otherGeneration = new UpdaterChecker("DPP", "4.1.0", null, false, "3");
            // The version matches, but no entry has GenVersion 3.
            Assert.False(otherGeneration.getDataURL(Encoding.UTF8.GetBytes(UpdateList), new List<string>()));

            string empty = "<Updater><Component ID=\"auid_component_dpp_win_99_99\" Version=\"4.1.0\" GenVersion=\"2\"></Component></Updater>";
            var checker = new UpdaterChecker("DPP", "4.1.0", null, false, "2");
            // An entry that matches but carries no URL still gives false.
            Assert.False(checker.getDataURL(Encoding.UTF8.GetBytes(empty), new List<string>()));
        }

        [Fact]
        public void ResponseUriFollowsTheRedirectToTheDataFile()
        {
            using (var server = new LocalServer(c =>
            {
                if (c.Request.Url.AbsolutePath == "/file")
                {
                    // A 302 response with a relative Location points to the data file.
                    c.Response.StatusCode = 302;
                    c.Response.RedirectLocation = "/files/L0003.bin";
                    LocalServer.Send(c, new byte[0]);
                }
                else
                {
                    LocalServer.Send(c, new byte[] { 1, 2, 3 });
                }
            }))
            {
                // The query string of the request is gone from the result, which is the absolute
                // URL after the redirect.
                Assert.Equal(server.Root + "files/L0003.bin", DownloadCommon.GetResponseUri(server.Root + "file?string=123&req=1"));
            }
            // Nothing listens on port 1, so the failed request gives null.
            Assert.Null(DownloadCommon.GetResponseUri("http://127.0.0.1:1/nothing"));
        }

        [Fact]
        public void DownloadFilePathSkipsSavedFilesUnlessForced()
        {
            string dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "L0001.bin"), "saved");
            File.WriteAllText(Path.Combine(dir, "L0000.bin"), "saved");
            var forceList = new List<string> { "L0000.bin" };

            // L0001.bin already exists, is not forced, and is not in the force list, so no path is
            // returned.
            Assert.Null(DownloadCommon.getDownloadFilePath("http://127.0.0.1/data/L0001.bin", dir, false, forceList));
            // Forcing gives the path even for a saved file, joined with a backslash.
            Assert.Equal(dir + "\\L0001.bin", DownloadCommon.getDownloadFilePath("http://127.0.0.1/data/L0001.bin", dir, true, forceList));
            // Being in forceList has the same effect for L0000.bin.
            Assert.Equal(dir + "\\L0000.bin", DownloadCommon.getDownloadFilePath("http://127.0.0.1/data/L0000.bin", dir, false, forceList));
            // A file not yet saved always gets its path.
            Assert.Equal(dir + "\\L0002.bin", DownloadCommon.getDownloadFilePath("http://127.0.0.1/data/L0002.bin", dir, false, forceList));
        }

        [Fact]
        public void DownloadFileSavesTheServedBytesAndReportsCompletion()
        {
            byte[] payload = new byte[200000];
            // The fixed seed gives the same 200,000 bytes on every run.
            new Random(7).NextBytes(payload);
            string target = Path.Combine(NewFolder(), "L0004.bin");
            using (var server = new LocalServer(c => LocalServer.Send(c, payload)))
            using (var done = new ManualResetEventSlim())
            using (var complete = new ManualResetEventSlim())
            {
                System.ComponentModel.AsyncCompletedEventArgs result = null;
                var download = new DownloadCommon();

                // The progress reports come on threads of the pool, in no set order.
                download.DownloadFile(server.Root + "data/L0004.bin", target,
                    (s, e) => { if (e.ProgressPercentage == 100) complete.Set(); },
                    (s, e) => { result = e; done.Set(); });

                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
                Assert.Null(result.Error);
                Assert.False(result.Cancelled);
                // Completion is awaited first. The 100 % report gets its own wait because it can
                // arrive after completion.
                Assert.True(complete.Wait(TimeSpan.FromSeconds(30)), "no progress report of 100 %");
                Assert.Equal(payload, File.ReadAllBytes(target));
            }
        }

        [Fact]
        public void CancelDownloadDuringASlowTransferReportsACancelledCompletion()
        {
            string target = Path.Combine(NewFolder(), "L0005.bin");
            using (var started = new ManualResetEventSlim())
            using (var server = new LocalServer(c =>
            {
                // The handler announces 1,000,000 bytes but writes 100 blocks of 100 bytes, one
                // every 100 ms. The transfer therefore stays unfinished for about ten seconds.
                c.Response.ContentLength64 = 1000000;
                for (int i = 0; i < 100; i++)
                {
                    c.Response.OutputStream.Write(new byte[100], 0, 100);
                    c.Response.OutputStream.Flush();
                    // started is set after the first flushed block, so the cancel below comes once
                    // data is already flowing.
                    started.Set();
                    Thread.Sleep(100);
                }
            }))
            using (var done = new ManualResetEventSlim())
            {
                System.ComponentModel.AsyncCompletedEventArgs result = null;
                var download = new DownloadCommon();
                download.DownloadFile(server.Root + "data/L0005.bin", target, null, (s, e) => { result = e; done.Set(); });

                Assert.True(started.Wait(TimeSpan.FromSeconds(30)));
                download.CancelDownload();

                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
                Assert.True(result.Cancelled);
            }
        }
    }
}
