/*
 * Tests DSFCollectionListManager against the engine's stored collections. The first test creates a
 * collection, fills it from a folder and single files, checks its count and type, opens it as a
 * thumbnail list, removes files through that list, and deletes it. The second test covers the
 * refusal of names that are taken or missing. It shows that collections persist beyond one
 * manager, and that a manager checks names against the list it last read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Selnevel.Dpp.Dsf;
using Selnevel.Dpp.Dsf.Collection;
using Selnevel.Dpp.Dsf.Image;
using Xunit;

namespace Selnevel.Tests
{
    [Collection("Engine")]
    public class CollectionTests
    {
        static string NewName()
        {
            // A Guid makes the name unique, so collections that persist in the engine never clash
            // between tests or runs.
            return "collection " + Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void ACollectionKeepsItsFilesAndIsListedLikeAFolder()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0002.JPG", "notes.txt");
            string other = EngineFixture.Folder("IMG_0003.CR2", "IMG_0004.JPG");
            string name = NewName();
            var collections = new DSFCollectionListManager();
            int counted = -1;
            collections.NotifyCollectionCountChanged += n => counted = n;
            Assert.Equal(0u, collections.GetCollectionNameList());

            Assert.Equal(0u, collections.CreateCollection(name));
            // The count event must have fired with the new total after the create.
            Assert.Equal(collections.CollectionNameList.Count, counted);
            Assert.Equal(0u, collections.AddFolder(name, dir));
            Assert.Equal(0u, collections.AddFile(name, Path.Combine(other, "IMG_0003.CR2")));
            Assert.Equal(0u, collections.AddFiles(name, new[] { Path.Combine(other, "IMG_0004.JPG"), Path.Combine(dir, "IMG_0001.CR3") }));

            Assert.Equal(0u, collections.GetCollectionFileCount(name, out uint count));
            // The count is 4. The folder adds IMG_0001.CR3 and IMG_0002.JPG but not notes.txt,
            // then come IMG_0003.CR2 and IMG_0004.JPG, and IMG_0001.CR3 added a second time is
            // counted once.
            Assert.Equal(4u, count);
            Assert.Equal(0u, collections.GetCollectionType(name, out DPPMWare.DppMWCollectionType type));
            Assert.Equal(DPPMWare.DppMWCollectionType.Default, type);
            Assert.Equal(0u, collections.CopyCollectionNameForType(type, out string first));
            // For the Default type, the name copied is the first one in CollectionNameList.
            Assert.Equal(collections.CollectionNameList[0], first);

            using (var list = new ImageList())
            {
                var images = list.Await<List<DSFImage>>(
                    handler => list.Manager.NotifyCompleteThumbnailListBeforeSortFilter += i => handler(new List<DSFImage>(i)),
                    () => Assert.Equal(0u, list.Manager.CreateThumbnailListOfCollection(name)));
                Assert.Equal(new[] { "IMG_0001.CR3", "IMG_0002.JPG", "IMG_0003.CR2", "IMG_0004.JPG" }, images.Select(i => i.Name));

                // The files taken out leave the open list as deleted files leave a folder's.
                ulong[] removed = { images[0].ThumbnailID, images[2].ThumbnailID };
                list.Await<List<DSFImage>>(
                    handler => list.Manager.NotifyDeleteThumbnailList += (i, focus, selected) => handler(i),
                    () => Assert.Equal(0u, collections.RemoveFiles(list.Manager, removed)));
                // Removing files goes through the open manager and raises its delete event. Only
                // the two files not removed stay in its list.
                Assert.Equal(new[] { "IMG_0002.JPG", "IMG_0004.JPG" }, list.Run(() => list.Manager.OriginalImageList.Select(i => i.Name).ToArray()));
            }
            collections.GetCollectionFileCount(name, out count);
            // The removal is kept in the collection itself, so the count is 2 after the list is
            // disposed.
            Assert.Equal(2u, count);

            Assert.Equal(0u, collections.RemoveCollection(name));
            Assert.DoesNotContain(name, collections.CollectionNameList);
            Assert.Equal(collections.CollectionNameList.Count, counted);
        }

        [Fact]
        public void NamesTakenOrMissingAreRefused()
        {
            string name = NewName(), renamed = NewName(), missing = NewName();
            var collections = new DSFCollectionListManager();
            Assert.Equal(0u, collections.GetCollectionNameList());
            Assert.Equal(0u, collections.CreateCollection(name));

            // The engine refuses a name it has to a manager that does not know it yet.
            Assert.Equal(DPPMWare.DPP_ERR_DIR_ENTRY_EXISTS, new DSFCollectionListManager().CreateCollection(name));

            Assert.Equal(DPPMWare.DPP_ERR_DIR_ENTRY_NOT_FOUND, collections.CopyCollectionNameForType(DPPMWare.DppMWCollectionType.CloudBox, out string cloud));
            // On failure the out name is an empty string, not null.
            Assert.Equal("", cloud);

            // stale reads the names before the rename, so it still holds the old name.
            var stale = new DSFCollectionListManager();
            Assert.Equal(0u, stale.GetCollectionNameList());
            Assert.Equal(0u, collections.RenameCollection(name, renamed));
            var fresh = new DSFCollectionListManager();
            Assert.Equal(0u, fresh.GetCollectionNameList());
            foreach (var names in new[] { collections.CollectionNameList, fresh.CollectionNameList })
            {
                Assert.Contains(renamed, names);
                Assert.DoesNotContain(name, names);
            }

            // A manager refuses a name it knows, with the engine's code, before it asks the engine:
            // even one that is gone since it read the names.
            Assert.Equal(DPPMWare.DPP_ERR_DIR_ENTRY_EXISTS, stale.CreateCollection(name));
            // stale still lists name, so it refuses to rename even a collection that does not
            // exist to that name.
            Assert.Equal(DPPMWare.DPP_ERR_DIR_ENTRY_EXISTS, stale.RenameCollection(missing, name));
            Assert.Equal(0u, collections.RemoveCollection(renamed));
        }
    }
}
