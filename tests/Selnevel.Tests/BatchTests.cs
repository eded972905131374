/*
 * Tests the batch outputs through the library's public calls: script-driven conversion and its
 * cancel, rename and rename scripts, save as, recipe batch tasks, print scripts and lists, and RAW
 * movie cutting. Each test makes its input files with EngineFixture.Folder. Run attaches to a
 * process's progress and completion events and then starts it. Manager calls that report through
 * events go through ImageList.Await, which takes the subscription and the call and returns the
 * value passed to the handler. The xUnit collection "Engine" keeps these tests from running in
 * parallel with the others in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Selnevel.Dpp.Dsf;
using Selnevel.Dpp.Dsf.Batch;
using Selnevel.Dpp.Dsf.BatchWrapper;
using Selnevel.Dpp.Dsf.Image;
using Selnevel.Dpp.Dsf.Print;
using Selnevel.Dpp.Dsf.Utility;
using Xunit;

namespace Selnevel.Tests
{
    /// <summary>Batch output: rename, batch convert, save as, batch task, print, RAW movie cut.</summary>
    [Collection("Engine")]
    public class BatchTests
    {
        /// <summary>Runs the process to its completion and returns the progress it reported.</summary>
        static List<(string src, string dst, uint count)> Run(DSFBatchObject process, Func<uint> execute, Action<DSFBatchObject> onProgress = null)
        {
            var progress = new List<(string, string, uint)>();
            using (var done = new ManualResetEventSlim())
            {
                // The handlers are attached before execute runs, so that no event raised during
                // the run is missed. onProgress is called from inside each progress event, which
                // lets a test act on the process part way through, as the cancel test does.
                process.NotifyBatchCurrentProgress += (src, dst, error, current, count, percent) =>
                {
                    progress.Add((src, dst, count));
                    onProgress?.Invoke(process);
                };
                process.NotifyBatchCompleted += () => done.Set();
                // The start call must return 0. The run's end is known only from
                // NotifyBatchCompleted, not from this return.
                Assert.Equal(0u, execute());
                // The wait is bounded by ImageList.Timeout, so a process that never raises
                // completion fails the test instead of hanging it.
                Assert.True(done.Wait(ImageList.Timeout), "the process did not complete");
            }
            return progress;
        }

        static DSFBatchScript Script(params (string src, string dst)[] files)
        {
            // The caller owns the returned script and disposes it. Every file is added as a JPEG
            // output, and each AddFile must return 0.
            Assert.Equal(0u, DSFBatchScript.Create(out DSFBatchScript script));
            foreach (var (src, dst) in files)
            {
                Assert.Equal(0u, script.AddFile(src, dst, DPPMWare.DppImageType.Jpeg, null));
            }
            return script;
        }

        /// <summary>The images of a folder, a RAW with its JPEG as its child.</summary>
        static List<DSFImage> Grouped(ImageList list, string dir)
        {
            list.List(dir);
            // Filters are cleared first, so the RAW+JPEG filter below starts from the whole
            // folder.
            list.Run(() => list.Manager.ApplyNoFilter());
            // The handler receives a copy of the event's list, so the test works on its own list.
            // The filter is applied only after the subscription is in place.
            return list.Await<List<DSFImage>>(
                handler => list.Manager.NotifySortFilterThumbnailList += images => handler(new List<DSFImage>(images)),
                () =>
                {
                    list.Manager.SetRJFilterInfoEx(new DSFRJFilterInfo { Enable = true });
                    list.Manager.ApplyRJFilter();
                });
        }

        [Fact]
        public void BatchWritesEachDestinationOfASavedScript()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0002.CR2");
            string[] dst = { Path.Combine(dir, "out", "IMG_0001.JPG"), Path.Combine(dir, "out", "IMG_0002.JPG") };
            string path = Path.Combine(dir, "batch.script");
            using (var script = Script((Path.Combine(dir, "IMG_0001.CR3"), dst[0]), (Path.Combine(dir, "IMG_0002.CR2"), dst[1])))
            {
                // The script is saved to a file and disposed before the process opens it. The
                // process then depends only on the file, including this JPEG quality of 8.
                Assert.Equal(0u, script.SetJpegQuality(8));
                Assert.Equal(0u, script.SaveScriptFile(path));
            }

            Assert.Equal(0u, DSFBatchProcess.Create(path, out DSFBatchProcess process));
            using (process)
            {
                var progress = Run(process, () => process.Execute(true));

                Assert.True(process.Succeeded);
                // The progress destinations must be in the order the files were added to the
                // script.
                Assert.Equal(dst, progress.Select(p => p.dst));
                Assert.All(dst, d => Assert.True(File.Exists(d), d));
                // Running a script file deletes that file, so the same path cannot be executed
                // twice.
                Assert.False(File.Exists(path), "the used script is deleted");
            }
        }

        [Fact]
        public void CancelEndsTheBatchWithItsCancelledCompletion()
        {
            string dir = EngineFixture.Folder("A.CR3", "B.CR3", "C.CR3");
            string[] names = { "A", "B", "C" };
            string path = Path.Combine(dir, "batch.script");
            using (var script = Script(names.Select(n => (Path.Combine(dir, n + ".CR3"), Path.Combine(dir, n + ".JPG"))).ToArray()))
            {
                Assert.Equal(0u, script.SaveScriptFile(path));
            }

            Assert.Equal(0u, DSFBatchProcess.Create(path, out DSFBatchProcess process));
            using (process)
            {
                // Cancel is called inside the first progress event, so A is reported and B and C
                // are not. Completion is still raised, so Run returns.
                var progress = Run(process, () => process.Execute(), p => p.Cancel());

                Assert.True(process.Canceled);
                Assert.False(process.Succeeded);
                Assert.Equal(5u, process.Error); // DPP_ERR_OPERATION_CANCELLED
                Assert.Single(progress);
                // No output is written for an image after the cancel, which is why C.JPG is
                // absent.
                Assert.False(File.Exists(Path.Combine(dir, "C.JPG")));
            }
        }

        [Fact]
        public void DestinationsThatAreTakenAreReported()
        {
            string dir = EngineFixture.Folder("A.CR3", "A.JPG");
            string src = Path.Combine(dir, "A.CR3"), existing = Path.Combine(dir, "A.JPG");

            // A.JPG is in the list of paths to check against, so exists is set even though src is
            // the CR3.
            Assert.Equal(0u, DSFUtility.ExistBatchDestFilePath(src, new[] { existing }, DSFUtility.GetExistBatchScriptFile(), out bool exists));
            Assert.True(exists);
        }

        [Fact]
        public void RenameMovesTheFilesAndReportsIt()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0001.JPG");
            using (var list = new ImageList())
            {
                var images = list.List(dir);
                var newPaths = new List<string> { Path.Combine(dir, "Trip_1.CR3"), Path.Combine(dir, "Trip_1.JPG") };

                // The subscription to NotifyRenameCompleted is made before Rename is called. Await
                // returns the true that the handler passes on.
                Assert.True(list.Await<bool>(
                    handler => list.Manager.NotifyRenameCompleted += () => handler(true),
                    () => Assert.Equal(0u, list.Manager.Rename(images.Select(i => i.ThumbnailID).ToList(), newPaths))));

                // The DSFImage objects listed before the rename report the new names, not only the
                // files on disk.
                Assert.Equal(new[] { "Trip_1.CR3", "Trip_1.JPG" }, images.Select(i => i.Name));
                // Directory.GetFiles does not promise an order, so the names are sorted before
                // they are compared.
                Assert.Equal(new[] { "Trip_1.CR3", "Trip_1.JPG" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
            }
        }

        [Fact]
        public void SavedRenameScriptIsTheRenameResult()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0001.JPG");
            string path = Path.Combine(dir, "rename.script");
            using (var list = new ImageList())
            {
                var images = list.List(dir);
                list.Run(() =>
                {
                    // Only the first image's id goes into the script. The script is disposed once
                    // saved, and only the file is used afterwards.
                    Assert.Equal(0u, list.Manager.CreateRenameScript(new List<ulong> { images[0].ThumbnailID }, true, out var script));
                    using (script)
                    {
                        Assert.Equal(0u, script.SaveRenameScriptFile(path));
                    }
                });

                Assert.True(list.Await<bool>(
                    handler => list.Manager.NotifyRenameCompleted += () => handler(true),
                    () => Assert.Equal(0u, list.Manager.SetRenameResult(path))));
            }
        }

        [Fact]
        public void SaveAsWritesTheImageToThePath()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3");
            using (var list = new ImageList())
            {
                DSFImage image = list.List(dir).Single();

                Assert.Equal(0u, image.SaveAs(Path.Combine(dir, "copy.CR3")));
                // The copy holds the same text, "IMG_0001.CR3", as the source file.
                Assert.Equal("IMG_0001.CR3", File.ReadAllText(Path.Combine(dir, "copy.CR3")));
                // A destination in a folder that does not exist gives a nonzero code.
                Assert.NotEqual(0u, image.SaveAs(Path.Combine(dir, "missing", "copy.CR3")));
                // A path that reaches the source through "." is the source itself. Saving onto it
                // returns 0 and leaves the content as it was.
                Assert.Equal(0u, image.SaveAs(Path.Combine(dir, ".", "IMG_0001.CR3")));
                Assert.Equal("IMG_0001.CR3", File.ReadAllText(Path.Combine(dir, "IMG_0001.CR3")));
            }
        }

        [Fact]
        public void BatchTaskAppliesTheRecipeToEachImageAndARawJpegPairAsOne()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0001.JPG", "IMG_0002.CR2");
            using (var list = new ImageList())
            {
                var images = Grouped(list, dir);
                // After grouping, IMG_0001.JPG is the child of IMG_0001.CR3 and not an entry of
                // its own, so images holds two entries: IMG_0001.CR3 and IMG_0002.CR2.
                Assert.Equal("IMG_0001.JPG", images[0].Child.Name);
                Assert.Equal(0u, DSFRecipe.Create(out DSFRecipe recipe));
                Assert.Equal(0u, recipe.SetPropertyDataWithID(DPPMWare.PropID.BasicWB, 3u));

                using (recipe)
                using (var task = new DSFBatchTaskProcess(images.ToArray(), recipe))
                {
                    Assert.True(task.NeedBatchTaskProgressWindow());
                    var progress = Run(task, task.Execute);

                    Assert.True(task.Succeeded);
                    // Progress is reported once for each group and never for the child JPEG.
                    Assert.Equal(new[] { "IMG_0001.CR3", "IMG_0002.CR2" }, progress.Select(p => Path.GetFileName(p.src)));
                    // Count is 2 in every event: the number of entries, not the three files.
                    Assert.All(progress, p => Assert.Equal(2u, p.count));
                }
                // The recipe's white balance of 3 must reach the child as well, though the child
                // had no progress event of its own.
                foreach (DSFImage image in new[] { images[0], images[0].Child, images[1] })
                {
                    Assert.Equal(0u, image.GetPropertyDataWithID(DPPMWare.PropID.BasicWB, out uint wb));
                    Assert.Equal(3u, wb);
                }
            }
        }

        [Fact]
        public void PrintScriptReopensWithItsSettings()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3");
            string path = Path.Combine(dir, "print.script");
            using (var list = new ImageList())
            {
                var images = list.List(dir);
                list.Run(() =>
                {
                    Assert.Equal(0u, list.Manager.CreatePrintScript(new[] { images[0].ThumbnailID }, 0, DPPMWare.DppPrintMode.NormalPrint, out DSFPrintScript script));
                    using (script)
                    {
                        Assert.Equal(0u, script.SetSelectedPrintProfilePath("/profiles/printer.icc"));
                        Assert.Equal(0u, script.SetRenderingIntentOfPrintProfile(DPPMWare.DppRenderingIntent.Perceptual));
                        Assert.Equal(0u, script.SaveScriptFile(path));
                    }
                });

                // The reopened script is built only from the saved file, so both settings must
                // have been written to it.
                Assert.Equal(0u, DSFPrintScript.Create(path, out DSFPrintScript reopened));
                using (reopened)
                {
                    Assert.Equal(0u, reopened.GetSelectedPrintProfilePath(out string profile));
                    Assert.Equal("/profiles/printer.icc", profile);
                    Assert.Equal(0u, reopened.GetSelectedRenderingIntentOfPrintProfile(out var intent));
                    Assert.Equal(DPPMWare.DppRenderingIntent.Perceptual, intent);
                }
            }
        }

        [Fact]
        public void PrintListsComeFromTheirFoldersAndTheTaskRuns()
        {
            string profiles = EngineFixture.Folder("Glossy.icc", "Matte.ICM", "readme.txt");
            string plugin = Path.Combine(DSFUtility.GetDPP4DataFolderPath(), "PrintPlugins", "5");
            Directory.CreateDirectory(plugin);
            File.WriteAllText(Path.Combine(plugin, "plugin.exe"), "");
            try
            {
                Assert.Equal(0u, DSFUtility.EnumPrintProfile(profiles, out var printProfiles));
                // Files ending in .icc or .ICM are listed and readme.txt is not, so extension case
                // does not matter. Item2 is the file name without its extension.
                Assert.Equal(new[] { ("Glossy.icc", "Glossy"), ("Matte.ICM", "Matte") }, printProfiles.Select(p => (Path.GetFileName(p.Item1), p.Item2)));
                Assert.Equal(0u, DSFUtility.EnumCMYKProfile(profiles, out var cmykProfiles));
                Assert.Equal(2, cmykProfiles.Count);
                Assert.Equal(0u, DSFUtility.EnumPrintPluginInfo(out var plugins));
                // The plugin's folder name, 5, becomes the id paired with the plugin.exe found
                // inside it.
                Assert.Equal(Tuple.Create(5u, Path.Combine(plugin, "plugin.exe")), plugins.Single());
            }
            finally
            {
                // The whole PrintPlugins folder is removed, even when an assert fails, so the
                // plugin created here is not left behind in the data folder.
                Directory.Delete(Path.GetDirectoryName(plugin), true);
            }

            string dir = EngineFixture.Folder("IMG_0001.CR3");
            using (var list = new ImageList())
            using (var task = new DSFPrintBatchTaskProcess(list.List(dir).ToArray(), DPPMWare.BatchPropID_Print))
            {
                Assert.Equal(0u, task.SetPrintMode((uint)DPPMWare.DppPrintMode.DetailedSettingPrint));
                Run(task, task.Execute);
                Assert.True(task.Succeeded);
            }
        }

        [Fact]
        public void RawMovieCutWritesTheCut()
        {
            string dir = EngineFixture.Folder("MVI_0001.CRM", "IMG_0001.CR3");
            string dst = Path.Combine(dir, "MVI_0001_cut.CRM");
            using (var list = new ImageList())
            {
                var images = list.List(dir);
                using (var cutter = DSFRawMovieCutter.Create(DPPMWare.DppMWBatchWrapperType.CutRawMovieCurrent, images.Single(i => i.Name == "MVI_0001.CRM"), dst))
                {
                    var percents = new List<uint>();
                    cutter.ProgressUpdated += (s, e) => percents.Add(e.Value);
                    Run(cutter, cutter.Execute);

                    // The cutter reports progress once, at 100.
                    Assert.Equal(new[] { 100u }, percents);
                    Assert.True(File.Exists(dst));
                }
                // Create returns null for an image that is not a RAW movie.
                Assert.Null(DSFRawMovieCutter.Create(DPPMWare.DppMWBatchWrapperType.CutRawMovieCurrent, images.Single(i => i.Name == "IMG_0001.CR3"), dst + "2"));
            }
        }
    }
}
