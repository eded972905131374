/*
 * Exercises the engine's debug facilities, which are reached through environment variables and
 * static calls. They are a log file named in DPPMW_DEBUG_LOG, a value store keyed by name, key and
 * revision, and a console that reads command lines from the named pipe in DPPMW_DEBUG_CONSOLE.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Selnevel.Dpp.Dsf;
using Xunit;

namespace Selnevel.Tests
{
    /// <summary>The engine's debug output, log, console and key/value store (DPPMWare.RecipesDebugAndTypes.cs).</summary>
    [Collection("Engine")]
    public class DebugTests
    {
        /// <summary>What the engine writes to its debug log (DPPMW_DEBUG_LOG) while action runs.</summary>
        static string[] Log(Action action)
        {
            // A fresh file per call keeps lines from other calls out of the result. The variable
            // is cleared in finally even if action throws, and a log that was never written reads
            // as no lines.
            string log = Path.Combine(EngineFixture.Home, "debug-" + Guid.NewGuid().ToString("N") + ".log");
            Environment.SetEnvironmentVariable("DPPMW_DEBUG_LOG", log);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("DPPMW_DEBUG_LOG", null);
            }
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        [Fact]
        public void OutputAndLogLinesReachTheEnginesLog()
        {
            string[] lines = Log(() =>
            {
                DPPMWare.DppDebugOutput("output {0} {1}", 1, "é");
                DPPMWare.DebugLogTemp("temp {0}", 2);
                // The format of a log id is the engine's; the stand-in's is the id itself.
                DPPMWare.DebugLogWarn(LogId.i010001, 3);
                DPPMWare.DebugLogCritical(LogId.i000001);
            });

            // Plain output appears exactly as formatted, while the other levels carry a prefix.
            // The warning's extra argument 3 does not appear in its line, and é must come through
            // unchanged.
            Assert.Equal(new[] { "output 1 é", "log: temp 2", "warn: 010001", "critical: 000001" }, lines);
        }

        [Fact]
        public void StoreKeepsAValuePerNameKeyAndRevision()
        {
            DPPMWare.DppDebugSave("store", 1, 0, new byte[] { 1, 2, 3 });
            DPPMWare.DppDebugSaveStr("store", 1, 1, "é");
            DPPMWare.DppDebugSaveStr("store", 2, 0, "");

            Assert.Equal(new byte[] { 1, 2, 3 }, DPPMWare.DppDebugLoad("store", 1, 0, null));
            Assert.Equal("é", DPPMWare.DppDebugLoadStr("store", 1, 1, null));
            // An empty value is stored; the default answers only what was never saved.
            Assert.Equal("", DPPMWare.DppDebugLoadStr("store", 2, 0, "default"));
            Assert.Equal("default", DPPMWare.DppDebugLoadStr("store", 3, 0, "default"));
            // Assert.Same: for a name never saved, the very default instance passed in comes back.
            Assert.Same(Array.Empty<byte>(), DPPMWare.DppDebugLoad("other", 1, 0, Array.Empty<byte>()));
        }

        [Fact]
        public void ConsoleRunsTheRegisteredCommandWithItsWords()
        {
            // The engine's console reads command lines from the named pipe DPPMW_DEBUG_CONSOLE.
            string pipe = Path.Combine(EngineFixture.Home, "console");
            // mkfifo creates the pipe in the file system before the engine is pointed at it.
            using (Process mkfifo = Process.Start("mkfifo", pipe))
            {
                mkfifo.WaitForExit();
            }
            Environment.SetEnvironmentVariable("DPPMW_DEBUG_CONSOLE", pipe);
            string[] received = null;
            using (var ran = new ManualResetEventSlim())
            {
                DPPMWare.DppDebugEntryCommand("show", "shows its words", args => { received = args; ran.Set(); });
                // A full collection between registering and writing means the command runs only if
                // the registered delegate is still held after garbage collection.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                // Opening a FIFO for writing waits until a reader has it open; disposing the
                // writer closes the pipe after the line is sent.
                using (var console = new StreamWriter(new FileStream(pipe, FileMode.Open, FileAccess.Write)))
                {
                    console.Write("show one  två\n");
                }

                Assert.True(ran.Wait(ImageList.Timeout), "the command did not run");
            }
            // The two spaces yield no empty word: the command name comes first, then one and två.
            Assert.Equal(new[] { "show", "one", "två" }, received);
        }
    }
}
