/*
 * Checks the engine's stop and start status codes, the data folder the engine reports under the
 * fixture's home, and that IsValidFile accepts a named image only when the file is there and is
 * not a text file.
 */
using System.IO;
using Selnevel.Dpp.Dsf;
using Selnevel.Dpp.Dsf.Utility;
using Xunit;

namespace Selnevel.Tests
{
    [Collection("Engine")]
    public class StartTests
    {
        [Fact]
        public void StopAndStartReturnTheEnginesStatus()
        {
            // The test ends with Initialize, so the engine is running again for the other tests of
            // the Engine collection.
            Assert.Equal(0u, DSF.Terminate());
            Assert.Equal(0u, DSF.Initialize());
            Assert.Equal(0u, DPPMWare.DppMWRefreshResourceData());
        }

        [Fact]
        public void DataFolderComesFromTheEngineAndExists()
        {
            string folder = DSFUtility.GetDPP4DataFolderPath();

            // The folder is expected under the fixture's Home, at .local/share/DppMWare.
            Assert.Equal(Path.Combine(EngineFixture.Home, ".local", "share", "DppMWare"), folder);
            Assert.True(Directory.Exists(folder));
        }

        [Fact]
        public void OnlyAnExistingImageFileIsValid()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR2", "notes.txt");

            Assert.True(DSFUtility.IsValidFile(Path.Combine(dir, "IMG_0001.CR2")));
            Assert.False(DSFUtility.IsValidFile(Path.Combine(dir, "notes.txt")));
            // This name has the same extension as the valid one but the file was never created, so
            // a name alone is not enough.
            Assert.False(DSFUtility.IsValidFile(Path.Combine(dir, "IMG_0002.CR2")));
        }
    }
}
