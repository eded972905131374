/*
 * Tests how the library finds and starts the companion programs from 32-bit machine registry keys.
 * Each test gets a fresh class instance, and xUnit runs the constructor and Dispose around every
 * test. The constructor points Mono's registry at the test home, and Dispose deletes the
 * registered subtree, so each test starts without keys. Program writes a shell script that records
 * its arguments, and Arguments waits for that record.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Selnevel.Dpp.Common.Utility;
using Selnevel.Dpp.Dsf.Utility;
using Xunit;

namespace Selnevel.Tests
{
    /// <summary>
    /// Finding and starting the companion programs through their registry keys. The machine
    /// registry of these tests is a folder of their own (Mono's MONO_REGISTRY_PATH), empty unless a
    /// test registers a program it has made.
    /// </summary>
    [Collection("Engine")]
    public class CompanionProgramTests : IDisposable
    {
        /// <summary>
        /// Every key a test registers must sit under this subtree, or Dispose will not remove it.
        /// </summary>
        const string Software = @"SOFTWARE\Selnevel";

        public CompanionProgramTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(EngineFixture.Home, "registry"));
        }

        public void Dispose()
        {
            using (RegistryKey machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                // Passing false means no exception is thrown when a test registered nothing.
                machine.DeleteSubKeyTree(Software, false);
            }
        }

        static void Register(string key, string name, string value)
        {
            using (RegistryKey machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey entry = machine.CreateSubKey(key))
            {
                entry.SetValue(name, value);
            }
        }

        /// <summary>A program in a new folder that writes the arguments it was started with to path.args.</summary>
        static string Program(string name)
        {
            string path = Path.Combine(EngineFixture.Folder(), name);
            // The script writes its arguments one per line to a .tmp file and then renames it, so
            // Arguments never reads a file that is only partly written.
            File.WriteAllText(path, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.args\"\n");
            // The script must be made executable before the library can start it.
            using (Process chmod = Process.Start("chmod", "+x \"" + path + "\""))
            {
                chmod.WaitForExit();
            }
            return path;
        }

        static string[] Arguments(string program)
        {
            var waited = Stopwatch.StartNew();
            // The loop polls every 20 ms until the record appears or ImageList.Timeout has passed.
            // If the record never appears, ReadAllLines throws FileNotFoundException.
            while (!File.Exists(program + ".args") && waited.Elapsed < ImageList.Timeout)
            {
                Thread.Sleep(20);
            }
            return File.ReadAllLines(program + ".args");
        }

        [Fact]
        public void NothingIsInstalledWithoutTheRegistryKeys()
        {
            Assert.False(DSFUtility.ConfirmEOSUtilityInstalled());
            Assert.False(DSFUtility.StartEOSUtility(new IntPtr(0x4001)));
            Assert.False(DSFUtility.ConfirmEOSMovieUtilityInstalled());
            Assert.False(DSFUtility.StartEOSMovieUtility("/images/MVI_0001.MP4"));
            Assert.False(DSFUtility.ConfirmEOSLensRegToolInstalled());
            Assert.Equal(string.Empty, DSFUtility.GetEOSLensRegToolExePath());
        }

        [Fact]
        public void TheUtilityStartsFromItsInstallFolderWithTheWindowHandle()
        {
            string program = Program(DPPConst.EOSUtilityExeName);
            Register(DPPConst.EOSUtilityInstallConfirmKey, DPPConst.EOSUtilityInstallVersionKey, "1.0");
            Register(DPPConst.EOSUtilityInstallFolderKey, DPPConst.EOSUtilityInstallPathKey, Path.GetDirectoryName(program));

            Assert.True(DSFUtility.ConfirmEOSUtilityInstalled());
            Assert.True(DSFUtility.StartEOSUtility(new IntPtr(0x4001)));

            // The handle 0x4001 is passed as the decimal string 16385, as the single argument.
            Assert.Equal(new[] { "16385" }, Arguments(program));
        }

        [Fact]
        public void TheMovieUtilityOpensTheFileAsOneArgumentWhileItExists()
        {
            string program = Program("MovieUtility");
            Register(DPPConst.EOSMovieUtilityInstallConfirmKey, DPPConst.EOSMovieUtilityAssistantPathKey, program);

            Assert.True(DSFUtility.StartEOSMovieUtility("/images/a\" MVI_0001.MP4"));

            // The double quote inside the path is dropped, and the path, spaces included, arrives
            // as one argument.
            Assert.Equal(new[] { "/images/a MVI_0001.MP4" }, Arguments(program));
            File.Delete(program);
            // Deleting the program makes the install check fail even though its registry key is
            // still present.
            Assert.False(DSFUtility.ConfirmEOSMovieUtilityInstalled());
        }

        [Fact]
        public void TheLensToolCountsFromItsLeastVersion()
        {
            string program = Program("LensRegTool");
            string key = DPPConst.EOSLensRegToolInstallConfirmKey;
            Register(key, DPPConst.EOSLensRegToolInstallPathKey, program);
            Register(key, DPPConst.EOSLensRegToolInstallVersionKey, "0.9.9.9");

            Assert.False(DSFUtility.ConfirmEOSLensRegToolInstalled());
            Assert.Equal(string.Empty, DSFUtility.GetEOSLensRegToolExePath());

            // Registering exactly DPPConst.EOSLensRegToolVersion is enough for the tool to count
            // as installed.
            Register(key, DPPConst.EOSLensRegToolInstallVersionKey, DPPConst.EOSLensRegToolVersion);

            Assert.True(DSFUtility.ConfirmEOSLensRegToolInstalled());
            Assert.Equal(program, DSFUtility.GetEOSLensRegToolExePath());
        }
    }
}
