/*
 * Each tool test writes a script from a main ImageList, lists that script in a second ImageList
 * that stands for the tool, and makes a process from a listed image inside the tool list's Run.
 * Where a tool hands a result back, its result script goes to the main list's manager, and the
 * test waits for the notification that follows. ListOf, OpenBurst and Save wrap the recurring
 * steps: waiting for a listing, opening the burst tool on its first image, and waiting for a save
 * to complete. The last test checks how lens-data download IDs of several images are joined into
 * one string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Selnevel.Dpp.Dsf;
using Selnevel.Dpp.Dsf.Composite;
using Selnevel.Dpp.Dsf.Image;
using Selnevel.Dpp.Dsf.Image.Preview;
using Selnevel.Dpp.Dsf.RawBurstMode;
using Selnevel.Dpp.Dsf.Utility;
using Xunit;

namespace Selnevel.Tests
{
    /// <summary>
    /// The tools (focus stacking, RAW burst mode, RAW movie), as the application runs them: a
    /// script made from the main list, the tool's own list of it, the tool's process, and the
    /// result handed back to the main list. Lens-data download IDs.
    /// </summary>
    [Collection("Engine")]
    public class ToolTests
    {
        /// <summary>The images the call lists, as listed.</summary>
        public static List<DSFImage> ListOf(ImageList list, Func<uint> call)
        {
            // The first lambda subscribes to the listing notification and copies the reported
            // images into a new list. The second lambda makes the call and asserts that it
            // returned 0, so a failing call fails the test at once.
            return list.Await<List<DSFImage>>(
                handler => list.Manager.NotifyCompleteThumbnailListBeforeSortFilter += images => handler(new List<DSFImage>(images)),
                () => Assert.Equal(0u, call()));
        }

        /// <summary>A 40x30 preview that fits the image.</summary>
        static DSFPreviewDevelopParam Fit()
        {
            // Area and display rectangle are both 40x30, which is the PreviewSize the preview
            // tests expect back.
            return new DSFPreviewDevelopParam
            {
                PreviewImageFit = true,
                PreviewAreaSize = new Size(40, 30),
                PreviewDisplayRect = new Rectangle(0, 0, 40, 30),
            };
        }

        [Fact]
        public void FocusStackingBatchScriptHoldsThePickedImagesAndItsMaterialIsFound()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0002.JPG", "MVI_0003.MP4");
            string path = Path.Combine(dir, "stacking.script");
            using (var main = new ImageList())
            using (var batch = new ImageList())
            {
                var images = main.List(dir);
                main.Run(() =>
                {
                    var picked = main.Manager.GetImagesForFocusStacking(images, out int complex, out int bokeh, out int smooth, out bool autoBright);
                    // Of the three files, the MP4 movie is left out of the pick.
                    Assert.Equal(new[] { "IMG_0001.CR3", "IMG_0002.JPG" }, picked.Select(i => i.Name));
                    Assert.Equal(0u, picked[0].CanFocusStacking());
                    Assert.Equal(0u, DSFFocusStackingBatchScript.Create(main.Manager, picked, 2, 1, 3, true, out var script));
                    Assert.Equal(0u, script.SaveScriptFile(path));
                    // Re-creating the script from the saved file checks that what was written
                    // reads back with status 0.
                    Assert.Equal(0u, DSFFocusStackingBatchScript.Create(path, out var reopened));

                    // Against the images' own folder, both flags come back true. Against a new,
                    // empty folder, both come back false.
                    Assert.Equal(0u, main.Manager.GetFocusStackingMaterialInfo(images[0].ThumbnailID, dir, out bool sameName, out bool sameSize));
                    Assert.True(sameName && sameSize);
                    Assert.Equal(0u, main.Manager.GetFocusStackingMaterialInfo(images[0].ThumbnailID, EngineFixture.Folder(), out sameName, out sameSize));
                    Assert.False(sameName || sameSize);
                });

                // A separate list opened from the saved script, with the focus-stacking batch
                // attribute, lists the same two picked images.
                var listed = ListOf(batch, () => batch.Manager.CreateThumbnailListWithPathAttribute(path, DPPMWare.DppPathAttribute.FocusStackingBatchScript));

                Assert.Equal(new[] { "IMG_0001.CR3", "IMG_0002.JPG" }, listed.Select(i => i.Name));
            }
        }

        [Fact]
        public void FocusStackingPickOfFewerThanTwoStillImagesIsRefused()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "MVI_0002.MP4");
            using (var list = new ImageList())
            {
                var images = list.List(dir);
                list.Run(() =>
                {
                    // With only one still image and a movie, nothing is picked.
                    Assert.Empty(list.Manager.GetImagesForFocusStacking(images, out _, out _, out _, out _));
                    // The test takes images[1] to be the MP4, and it alone is refused with
                    // NOT_SUPPORTED.
                    Assert.Equal(DPPMWare.DPP_ERR_NOT_SUPPORTED, images[1].CanFocusStacking());
                });
            }
        }

        [Fact]
        public void FocusStackingToolListsItsResultsAndPreviewsOne()
        {
            string main = EngineFixture.Folder("IMG_0001.CR3");
            string results = DSFUtility.GetDPP4FocusStackingBatchTempFolderPath();
            // The GUID name keeps this file apart from anything else in the engine's shared temp
            // folder. Its content is simply its own name.
            string result = "FS_" + Guid.NewGuid().ToString("N") + ".TIF";
            File.WriteAllText(Path.Combine(results, result), result);
            string path = Path.Combine(main, "stacking-tool.script");
            using (var list = new ImageList())
            using (var tool = new ImageList())
            {
                list.List(main);
                list.Run(() =>
                {
                    Assert.Equal(0u, DSFFocusStackingToolScript.Create(list.Manager, results, out var script));
                    Assert.Equal(0u, script.SaveScriptFile(path));
                });

                // The tool's list comes from the script built over the results folder, so the file
                // written above is expected among the names.
                var images = ListOf(tool, () => tool.Manager.CreateThumbnailListForFocusStackingTool(path));

                Assert.Contains(result, images.Select(i => i.Name));
                tool.Run(() =>
                {
                    Assert.Equal(0u, images.First(i => i.Name == result).CreateFocusStackingToolProcess(out var process));
                    process.DevelopmentParameter = Fit();
                    Assert.Equal(0u, process.CreatePreviewImage());
                    Assert.Equal(new Size(40, 30), process.PreviewSize);
                    // The process is disposed inside the same Run in which it was created and
                    // used.
                    process.Dispose();
                });
            }
        }

        /// <summary>The RAW burst mode tool's list of the main list, and a process for its first image.</summary>
        static DSFRBMToolProcess OpenBurst(ImageList main, ImageList tool, string dir, out List<DSFImage> images)
        {
            // The script is written to a fresh folder, not to dir.
            string path = Path.Combine(EngineFixture.Folder(), "burst.script");
            main.List(dir);
            main.Run(() =>
            {
                Assert.Equal(0u, DSFRBMToolScript.Create(main.Manager, out var script));
                Assert.Equal(0u, script.SaveScriptFile(path));
            });
            // A lambda cannot capture an out parameter, so the listing is kept in a local that the
            // Run below captures. The same list is also assigned to images.
            var listed = images = ListOf(tool, () => tool.Manager.CreateThumbnailListForRBMTool(path));
            // Run hands back the process the lambda returns.
            return tool.Run(() =>
            {
                Assert.Equal(0u, listed[0].CreateRBMToolProcess(out var process));
                return process;
            });
        }

        /// <summary>Starts the save and returns the progress reported and the error it ended with.</summary>
        static uint Save(DSFRBMToolProcess process, Func<uint> save, List<string> progress, Action<uint> onProgress = null)
        {
            // uint.MaxValue only marks "not yet completed". If completion never comes, the wait
            // assert below fails before this value is returned.
            uint error = uint.MaxValue;
            using (var completed = new ManualResetEventSlim())
            {
                // Each report is recorded as "file current/count percent%". onProgress then
                // receives the current value, so a caller can act in the middle of a save.
                process.NotifyBatchCurrentProgress += (src, dst, err, current, count, percent) =>
                {
                    progress.Add(Path.GetFileName(dst) + " " + current + "/" + count + " " + percent + "%");
                    onProgress?.Invoke(current);
                };
                // error is assigned before the event is set, so it is visible once Wait returns.
                process.NotifyBatchCompleted += err => { error = err; completed.Set(); };
                // Both handlers are subscribed before the save starts, so no early report or
                // completion is missed.
                Assert.Equal(0u, save());
                Assert.True(completed.Wait(ImageList.Timeout), "the save did not complete");
            }
            return error;
        }

        [Fact]
        public void RawBurstModeToolSavesItsFramesIntoOneFileAndHandsItBack()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0002.JPG");
            string dst = Path.Combine(dir, "IMG_0001_burst.CR3");
            string path = Path.Combine(dir, "burst-result.script");
            using (var main = new ImageList())
            using (var tool = new ImageList())
            {
                var process = OpenBurst(main, tool, dir, out var images);
                Assert.Equal(new[] { "IMG_0001.CR3" }, images.Select(i => i.Name));
                tool.Run(() =>
                {
                    // The range spans frames 2 to 4 of 8, with frame 3 as the current one. The
                    // assert checks that endIndex reads back as set.
                    process.RawBurstModeInfo = new DPPMWare.DppRawBurstModeInfo { frameCount = 8, startIndex = 2, endIndex = 4, currentIndex = 3 };
                    Assert.Equal(4u, process.RawBurstModeInfo.endIndex);
                    // The process answers for the image it was made for.
                    Assert.Equal(DSFFileType.Cr3, process.FileType);
                    Assert.True(process.IsSupportedFile);
                    process.SetWarningHighlightShadowInfo(new DSFPreviewWarningHighlightShadowInfo { EnableWarning = true, HighlightEnable = true, HighlightColor = Color.Red });
                    process.DevelopmentParameter = Fit();
                    Assert.Equal(0u, process.CreatePreviewImage());
                    using (var bitmap = new Bitmap(60, 50))
                    using (var g = Graphics.FromImage(bitmap))
                    {
                        // Drawing into a 60x50 bitmap leaves the preview size at 40x30, as the
                        // next assert checks.
                        process.DrawToControl(g, bitmap.Size);
                    }
                    Assert.Equal(new Size(40, 30), process.PreviewSize);
                });

                var progress = new List<string>();
                // Save blocks until NotifyBatchCompleted, and 0 there means the save finished
                // without an error.
                Assert.Equal(0u, Save(process, () => process.SaveAsFile(dst), progress));

                Assert.True(process.Succeeded);
                tool.Run(() =>
                {
                    // The result script is made from the process after the save, and only then is
                    // the process disposed.
                    Assert.Equal(0u, DSFRBMToolScript.Create(process, out var result));
                    Assert.Equal(0u, result.SaveScriptFile(path));
                    process.Dispose();
                });

                // Handing the result script to the main list adds the saved file, and the name
                // expected is that of dst.
                var added = main.Await<List<Indexed<DSFImage>>>(
                    handler => main.Manager.NotifyAddThumbnailList += handler,
                    () => Assert.Equal(0u, main.Manager.SetRAWBurstModeToolResult(path)));

                Assert.Equal(new[] { "IMG_0001_burst.CR3" }, added.Select(i => i.Data.Name));
            }
        }

        [Fact]
        public void RawBurstModeToolSavesEachFrameSeparately()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3");
            using (var main = new ImageList())
            using (var tool = new ImageList())
            {
                var process = OpenBurst(main, tool, dir, out _);
                // Frames 5 and 6 make two saves, one file each.
                tool.Run(() => process.RawBurstModeInfo = new DPPMWare.DppRawBurstModeInfo { frameCount = 8, startIndex = 5, endIndex = 6 });

                var progress = new List<string>();
                Assert.Equal(0u, Save(process, process.SaveSeparatelyAsFile, progress));

                // Each separate file takes the source name with the frame index appended, as in
                // IMG_0001_5.CR3.
                Assert.True(File.Exists(Path.Combine(dir, "IMG_0001_5.CR3")) && File.Exists(Path.Combine(dir, "IMG_0001_6.CR3")));
                tool.Run(() => process.Dispose());
            }
        }

        [Fact]
        public void RawBurstModeSaveStopsWhereItIsCancelled()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3");
            string dst = Path.Combine(dir, "IMG_0001_burst.CR3");
            using (var main = new ImageList())
            using (var tool = new ImageList())
            {
                var process = OpenBurst(main, tool, dir, out _);
                // Frames 0 to 7 are the whole burst of 8.
                tool.Run(() => process.RawBurstModeInfo = new DPPMWare.DppRawBurstModeInfo { frameCount = 8, startIndex = 0, endIndex = 7 });

                var progress = new List<string>();
                uint error = Save(process, () => process.SaveAsFile(dst), progress, current =>
                {
                    // Cancel is called from inside the progress report whose current is 2.
                    if (current == 2) { process.Cancel(); }
                });

                Assert.Equal(DPPMWare.DPP_ERR_OPERATION_CANCELLED, error);
                // The report with current 2 was recorded and the total is 2, so no report came
                // after the one in which Cancel was called.
                Assert.Equal(2, progress.Count);
                Assert.True(process.Canceled);
                Assert.False(process.Succeeded);
                // A cancelled save leaves no file at dst.
                Assert.False(File.Exists(dst));
                tool.Run(() => process.Dispose());
            }
        }

        [Fact]
        public void RawBurstModeToolKeepsItsOwnEditsAndRevertsThem()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3");
            using (var main = new ImageList())
            using (var tool = new ImageList())
            {
                var process = OpenBurst(main, tool, dir, out var images);
                tool.Run(() =>
                {
                    process.RawBurstModeInfo = new DPPMWare.DppRawBurstModeInfo { frameCount = 8, endIndex = 6 };
                    Assert.Equal(0u, process.SetPropertyDataWithID(DPPMWare.PropID_Contrast, 2.0));
                    // The edit shows on the process but not on images[0], the image the process
                    // was made from.
                    Assert.Equal(2.0, process.Contrast);
                    Assert.Null(images[0].Contrast);

                    // Only the two property IDs listed are reset to their captured values. That
                    // brings endIndex back to 0 and Contrast back to null.
                    Assert.Equal(0u, process.RevertRecipeItemsToCaptured(new[] { DPPMWare.PropID_RAWBurstModeInfo, DPPMWare.PropID_Contrast }));
                    Assert.Equal(0u, process.RawBurstModeInfo.endIndex);
                    Assert.Null(process.Contrast);
                    process.Dispose();
                });
            }
        }

        [Fact]
        public void RawMovieToolEditsComeBackToTheMainList()
        {
            string dir = EngineFixture.Folder("MVI_0001.CRM", "IMG_0002.CR3");
            string path = Path.Combine(dir, "movie.script");
            string resultPath = Path.Combine(dir, "movie-result.script");
            using (var main = new ImageList())
            using (var tool = new ImageList())
            {
                // The movie's entry in the main list is kept, so the notification and the Contrast
                // that come back can be matched against it.
                var listed = main.List(dir).First(i => i.Name == "MVI_0001.CRM");
                main.Run(() =>
                {
                    Assert.Equal(0u, DSFRawMovieToolScript.Create(main.Manager, out var script));
                    Assert.Equal(0u, script.SaveScriptFile(path));
                });
                var movie = ListOf(tool, () => tool.Manager.CreateThumbnailListWithPathAttribute(path, DPPMWare.DppPathAttribute.RawMovieToolScript))[0];
                tool.Run(() =>
                {
                    IntPtr meta = new IntPtr(0x10), frame = new IntPtr(0x20);
                    Assert.Equal(0u, movie.CreateRawMovieParam(meta, frame, 1, 2));
                    Assert.Equal(0u, movie.SetVppRgbData(new IntPtr(0x30)));
                    // Release is given the same pointers and numbers that Create was given.
                    Assert.Equal(0u, movie.ReleaseRawMovieParam(meta, frame, 1, 2));
                    Assert.Equal(0u, movie.SetPropertyDataWithID(DPPMWare.PropID_Contrast, 3.0));
                    Assert.Equal(0u, movie.CreateRawMovieToolResultScript(true, out var result));
                    Assert.Equal(0u, result.SaveScriptFile(resultPath));
                });

                // Await yields the thumbnail ID reported by NotifyImageChangedThumbnail once the
                // result script has been applied.
                ulong changed = main.Await<ulong>(
                    handler => main.Manager.NotifyImageChangedThumbnail += handler,
                    () => Assert.Equal(0u, main.Manager.SetRawMovieToolResult(resultPath)));

                Assert.Equal(listed.ThumbnailID, changed);
                // The contrast of 3.0 set in the tool now shows on the main list's own image.
                Assert.Equal(3.0, main.Run(() => listed.Contrast));
            }
        }

        [Fact]
        public void DualPixelRawToolResultChangesTheImagesItNames()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0002.CR3");
            string path = Path.Combine(dir, "result.script");
            using (var main = new ImageList())
            {
                var images = main.List(dir);
                // A tool's result script that names the second image, with its recipe.
                main.Run(() =>
                {
                    Assert.Equal(0u, DSFHDRCompositeScript.Create(new[] { images[1] }, out var script));
                    Assert.Equal(0u, script.SaveScriptFile(path));
                });

                ulong changed = main.Await<ulong>(
                    handler => main.Manager.NotifyImageChangedThumbnail += handler,
                    () => Assert.Equal(0u, main.Manager.SetDPRAWToolResult(path)));

                Assert.Equal(images[1].ThumbnailID, changed);
                // A missing script is reported as the call's return value, with no notification.
                Assert.Equal(DPPMWare.DPP_ERR_FILE_NOT_FOUND, main.Run(() => main.Manager.SetDPRAWToolResult(path + ".none")));
            }
        }

        [Fact]
        public void LensDownloadIdsAreEachIdOnceInTheOrderSeen()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0002.CR3", "IMG_0003.CR3", "IMG_0004.CR3");
            using (var list = new ImageList())
            {
                var images = list.List(dir);
                string ids = list.Run(() =>
                {
                    // The fourth image has no lens-data ID.
                    foreach (var (image, id) in images.Zip(new uint[] { 34, 12, 34 }, (i, v) => (i, v)))
                    {
                        Assert.Equal(0u, image.SetPropertyDataWithID(DPPMWare.PropID_LensDownloadID, id));
                    }
                    // All four thumbnail IDs are passed in, including the image that has no
                    // lens-data ID.
                    list.Manager.GetLensDownloadID(images.Select(i => i.ThumbnailID).ToList(), out string result);
                    return result;
                });

                // 34, 12, 34 and none give "34 12 ". The repeated 34 is dropped, first-seen order
                // is kept, each ID is followed by a space, and the image without an ID adds
                // nothing.
                Assert.Equal("34 12 ", ids);
                // The same lookup also works directly on a file path, and only its status is
                // checked.
                Assert.Equal(0u, DPPMWare.DppMWGetLensDownloadID(Path.Combine(dir, "IMG_0001.CR3"), out uint fileId));
                Assert.Equal(DPPMWare.DPP_ERR_FILE_NOT_FOUND, DPPMWare.DppMWGetLensDownloadID(Path.Combine(dir, "IMG_0009.CR3"), out _));
            }
        }
    }
}
