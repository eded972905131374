/*
 * Checks where the engine places its work folders under the data folder, and that it creates them.
 * It also checks how DSFFolderTreeManager adds, lists and removes bookmarks, and the results it
 * gives for duplicates, missing folders and nodes that hold no folder. Bookmark lists are filtered
 * to the folders each test made, so any others the engine holds do not affect the result.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Selnevel.Dpp.Dsf;
using Selnevel.Dpp.Dsf.Folder;
using Selnevel.Dpp.Dsf.Utility;
using Xunit;

namespace Selnevel.Tests
{
    [Collection("Engine")]
    public class FolderTests
    {
        [Fact]
        public void WorkFoldersAreMadeUnderTheDataFolder()
        {
            string data = DSFUtility.GetDPP4DataFolderPath();
            string temp = Path.Combine(data, "ApplicationData", "Temp");

            string[] folders =
            {
                DSFUtility.GetDPP4TempFolderPath(),
                DSFUtility.GetDPP4BatchTempFolderPath(),
                DSFUtility.GetDPP4FocusStackingBatchTempFolderPath(),
                DSFUtility.GetDPP4TetherTempFolderPath(),
            };
            // Temp, BatchScript and FocusStackingBatchScript sit under ApplicationData, while
            // TetherTemp sits directly under the data folder.
            Assert.Equal(new[]
            {
                temp,
                Path.Combine(temp, "BatchScript"),
                Path.Combine(temp, "FocusStackingBatchScript"),
                Path.Combine(data, "TetherTemp"),
            }, folders);

            // Each hand-off to the external editor gets a new folder of its own.
            string editor1 = DSFUtility.GetPhotoshopTempFolderPath(), editor2 = DSFUtility.GetPhotoshopTempFolderPath();
            Assert.NotEqual(editor1, editor2);
            Assert.All(new[] { editor1, editor2 }, f => Assert.Equal(Path.Combine(temp, "PhotoshopTemp"), Path.GetDirectoryName(f)));
            // Asking for each path is enough for its folder to exist on disk.
            Assert.All(folders.Concat(new[] { editor1, editor2 }), f => Assert.True(Directory.Exists(f), f));

            string whiteBalance = DSFUtility.GetCustomWhiteBalanceFilePath(3);
            // The index is written into the file name, so 3 gives CustomWB3.dat. Only its folder
            // must exist, not the file.
            Assert.Equal(Path.Combine(data, "ApplicationData", "CustomWBData", "CustomWB3.dat"), whiteBalance);
            Assert.True(Directory.Exists(Path.GetDirectoryName(whiteBalance)));
        }

        [Fact]
        public void BookmarksAreAddedListedAndRemoved()
        {
            string a = EngineFixture.Folder(), b = EngineFixture.Folder();
            var tree = new DSFFolderTreeManager();
            // Without the shell's tree (not here), a bookmark's node is made from its path.
            TreeNode nodeA = tree.GetBookmarkNode(a), nodeB = tree.GetBookmarkNode(b);

            Assert.Equal(0u, tree.AddBookmark(nodeA, out string added));
            Assert.Equal(a, added);
            Assert.Equal(0u, tree.AddBookmark(nodeB, out added));
            // The engine lists bookmarks in the order they were added: a before b.
            Assert.Equal(new[] { a, b }, Bookmarks(tree, a, b));

            Assert.Equal(0u, tree.RemoveBookmark(nodeA));
            Assert.Equal(new[] { b }, Bookmarks(tree, a, b));
            // Removing the second bookmark leaves neither of this test's folders listed.
            tree.RemoveBookmark(nodeB);
        }

        [Fact]
        public void ARefusedBookmarkHandsBackNoPath()
        {
            string dir = EngineFixture.Folder();
            var tree = new DSFFolderTreeManager();
            TreeNode node = tree.GetBookmarkNode(dir);
            Assert.Equal(0u, tree.AddBookmark(node, out string added));

            Assert.Equal(DPPMWare.DPP_ERR_DIR_ENTRY_EXISTS, tree.AddBookmark(node, out added));
            // A refused add still sets added, to an empty string.
            Assert.Equal("", added);
            Assert.Equal(DPPMWare.DPP_ERR_DIR_NOT_FOUND, tree.AddBookmark(tree.GetBookmarkNode(Path.Combine(dir, "gone")), out added));
            Assert.Equal("", added);

            Assert.Equal(0u, tree.RemoveBookmark(node));
            Assert.Equal(DPPMWare.DPP_ERR_DIR_ENTRY_NOT_FOUND, tree.RemoveBookmark(node));

            // A node that holds no folder is refused before the engine is asked.
            Assert.Equal(2u, tree.AddBookmark(new TreeNode(), out added));
            Assert.Equal(2u, tree.RemoveBookmark(new TreeNode()));
        }

        /// <summary>The bookmarks the engine lists, of those given, in its order.</summary>
        static string[] Bookmarks(DSFFolderTreeManager tree, params string[] mine)
        {
            Assert.Equal(0u, tree.GetBookmarkPathList(out string[] paths));
            // Where keeps the order of the engine's list, so the result shows the engine's order
            // and not the order of mine.
            return paths.Where(mine.Contains).ToArray();
        }
    }
}
