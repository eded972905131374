using System;
using System.IO;
using Selnevel.Dpp.Dsf;
using Xunit;

namespace Selnevel.Tests
{
    /// <summary>
    /// Starts the engine once for the library's tests, with its data folder under a home of the
    /// tests' own. The tests that use the engine run one after another in this collection.
    /// </summary>
    public sealed class EngineFixture : IDisposable
    {
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "dsf-test-home-" + Guid.NewGuid().ToString("N"));

        public EngineFixture()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Assert.Equal(0u, DSF.Initialize());
        }

        public void Dispose()
        {
            DSF.Terminate();
        }

        /// <summary>A new empty folder holding the files named, each with the bytes given.</summary>
        public static string Folder(params string[] files)
        {
            string dir = Path.Combine(Home, "files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in files)
            {
                File.WriteAllText(Path.Combine(dir, file), file);
            }
            return dir;
        }
    }

    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<EngineFixture>
    {
    }
}
