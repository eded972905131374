/*
 * Drives a listed image's recipe through the engine: click white balance, picture style files,
 * property values, tone curves, undo and redo, reverting, copying through serialized bytes, recipe
 * files, and a batch that takes recipes from a file recipe script. Each test lists a fresh folder
 * with an ImageList and changes an image through its setters. It reads the result back through the
 * image's properties, which read null where no value is set.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Selnevel.Dpp.Dsf;
using Selnevel.Dpp.Dsf.Image;
using Selnevel.Dpp.Dsf.Recipe;
using Selnevel.Dpp.Dsf.Utility;
using Xunit;

namespace Selnevel.Tests
{
    [Collection("Engine")]
    public class EditTests
    {
        /// <summary>
        /// Contrast is set and read as a double, and several tests use it as the value whose
        /// changes are tracked.
        /// </summary>
        const uint Contrast = DPPMWare.PropID_Contrast;

        [Fact]
        public void EditsAnImage()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "style.PF2");
            using (var list = new ImageList())
            {
                DSFImage image = list.List(dir)[0];
                DSFRecipe click;
                Point[] curve;

                Assert.True(image.CanClickWhiteBalance());
                // The click at (10, 20) yields a recipe without changing the image; it takes
                // effect only through SetRecipe.
                Assert.Equal(0u, image.GetClickWhiteBalanceRecipe(new Point(10, 20), true, out click));
                Assert.Equal(0u, image.SetRecipe(click));
                Assert.Equal(0u, image.SetPictureStyleFile(Path.Combine(dir, "style.PF2")));
                Assert.Equal(0u, image.SetPropertyDataWithID(Contrast, 2.0));
                Assert.Equal(0u, DSFUtility.CalcToneCurve(new[] { new Point(0, 0), new Point(128, 100) }, DPPMWare.DppToneCurveLineType.CurveLine, out curve));

                Assert.Equal((uint)DPPMWare.DppWhiteBalance.Click, image.WhiteBalance);
                // Once a style file is set, the image reports picture style 0xFF and keeps only
                // the file's name, without its folder.
                Assert.Equal(0xFFu, image.PictureStyle);
                Assert.Equal("style.PF2", image.AdditionalFilePictureStyleString);
                Assert.Equal(2.0, image.Contrast);
                // With two points and CurveLine, the computed curve is those same two points.
                Assert.Equal(new[] { new Point(0, 0), new Point(128, 100) }, curve);
                Assert.True(image.IsRecipeModified);
                Assert.Equal(0u, image.CommitRecipe());
                Assert.False(image.IsRecipeModified);
                // Reverting to the captured recipe drops the style file, so its name reads null
                // again.
                Assert.Equal(0u, image.RevertRecipeToCaptured());
                Assert.Null(image.AdditionalFilePictureStyleString);
            }
        }

        [Fact]
        public void UndoReturnsThePreviousValueAndRedoTheNext()
        {
            using (var list = new ImageList())
            {
                DSFImage image = list.List(EngineFixture.Folder("IMG_0001.CR2"))[0];
                image.SetPropertyDataWithID(Contrast, 2.0);
                image.SetPropertyDataWithID(Contrast, 3.0);

                // Right after two changes there is nothing to redo. Each Undo steps back one
                // value, 3.0 to 2.0 to unset, after which nothing is left to undo.
                Assert.False(image.CanRedo());
                Assert.Equal(0u, image.Undo());
                Assert.Equal(2.0, image.Contrast);
                Assert.Equal(0u, image.Undo());
                Assert.Null(image.Contrast);
                Assert.False(image.CanUndo());
                // Redo replays the same steps forward, from unset to 2.0 to 3.0.
                Assert.Equal(0u, image.Redo());
                Assert.Equal(2.0, image.Contrast);
                Assert.Equal(0u, image.Redo());
                Assert.Equal(3.0, image.Contrast);
            }
        }

        [Fact]
        public void RevertReturnsToTheValuesOpenedWithOrLastSaved()
        {
            using (var list = new ImageList())
            {
                DSFImage image = list.List(EngineFixture.Folder("IMG_0001.CR2"))[0];
                image.SetPropertyDataWithID(Contrast, 2.0);
                image.CommitRecipe();
                image.SetPropertyDataWithID(Contrast, 3.0);

                // CommitRecipe made 2.0 the last saved value, so reverting discards only the later
                // 3.0.
                Assert.Equal(0u, image.RevertRecipeToLastSaved());
                Assert.Equal(2.0, image.Contrast);
                Assert.Equal(0u, image.RevertRecipeToCaptured());
                Assert.Null(image.Contrast);
                // Reverting is itself an undoable step: Undo after reverting to captured brings
                // 2.0 back.
                Assert.Equal(0u, image.Undo());
                Assert.Equal(2.0, image.Contrast);
            }
        }

        [Fact]
        public void AValueSetOnARawReachesItsPairedJpeg()
        {
            using (var list = new ImageList())
            {
                list.List(EngineFixture.Folder("IMG_0001.CR3", "IMG_0001.JPG"));
                // The grouping runs in the worker handed out for a progress dialog, which the
                // application runs to its end.
                List<DSFImage> grouped = list.Await<List<DSFImage>>(handler =>
                {
                    // Each worker handed out is run here. The added DoWork handler follows any
                    // attached before it, and waiting on done keeps the event from returning until
                    // that handler has run.
                    list.Manager.NotifyProgressDialog += worker =>
                    {
                        using (var done = new ManualResetEventSlim())
                        {
                            worker.DoWork += (s, e) => done.Set();
                            worker.RunWorkerAsync();
                            done.Wait();
                        }
                    };
                    // The sorted and filtered images are copied into a new list before being
                    // handed on.
                    list.Manager.NotifySortFilterThumbnailList += images => handler(new List<DSFImage>(images));
                }, () =>
                {
                    // Enabling the raw-and-JPEG filter and applying it shows the pair as a single
                    // entry, the raw, with the JPEG as its Child.
                    list.Manager.SetRJFilterInfoEx(new DSFRJFilterInfo { Enable = true });
                    list.Manager.ApplyFilter();
                });
                DSFImage raw = Assert.Single(grouped);

                Assert.Equal(0u, raw.SetPropertyDataWithID(Contrast, 2.0));
                Assert.Equal("IMG_0001.JPG", raw.Child.Name);
                Assert.Equal(2.0, raw.Child.Contrast);
            }
        }

        [Fact]
        public void CopiesARecipeToAnotherImage()
        {
            using (var list = new ImageList())
            {
                string dir = EngineFixture.Folder("IMG_0001.CR2", "IMG_0002.CR2", "style.PF2");
                var images = list.List(dir);
                images[0].SetPropertyDataWithID(Contrast, 2.0);
                images[0].SetPropertyStateWithID(DPPMWare.PropID_SharpnessMode, true);
                images[0].SetPictureStyleFile(Path.Combine(dir, "style.PF2"));
                DSFRecipe copied, pasted;
                byte[] clipboard;

                Assert.Equal(0u, images[0].GetRecipe(out copied));
                // The recipe travels as bytes, as through a clipboard. Create rebuilds a recipe
                // from them, while four arbitrary bytes are refused with a non-zero result.
                Assert.Equal(0u, copied.GetSerializedData(out clipboard));
                Assert.Equal(0u, DSFRecipe.Create(clipboard, out pasted));
                Assert.NotEqual(0u, DSFRecipe.Create(new byte[] { 1, 2, 3, 4 }, out DSFRecipe notARecipe));
                Assert.Equal(0u, images[1].SetRecipe(pasted));

                // The second image takes all three changes: the value, the sharpness state and the
                // style file's name.
                Assert.Equal(2.0, images[1].Contrast);
                Assert.True(images[1].SharpnessState);
                Assert.Equal("style.PF2", images[1].AdditionalFilePictureStyleString);
            }
        }

        [Fact]
        public void SavesARecipeFileAndLoadsIt()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR2", "IMG_0002.CR2");
            using (var list = new ImageList())
            {
                var images = list.List(dir);
                images[0].SetPropertyDataWithID(Contrast, 2.0);
                DSFRecipe saved, loaded;
                DSFFileRecipeScript script;
                string recipeFile = Path.Combine(dir, "recipe.dr4"), scriptFile = Path.Combine(dir, "files.frs");

                Assert.Equal(0u, images[0].GetRecipe(out saved));
                // The recipe goes out to a file and back into a new empty recipe before it reaches
                // the second image.
                Assert.Equal(0u, saved.WriteFileData(recipeFile));
                Assert.Equal(0u, DSFRecipe.Create(out loaded));
                Assert.Equal(0u, loaded.ReadFileData(recipeFile));
                Assert.Equal(0u, images[1].SetRecipe(loaded));
                Assert.Equal(0u, DSFFileRecipeScript.Create(out script));
                // The file recipe script holds the first image, and its file is what the batch
                // later adapts to.
                Assert.Equal(0u, script.AddFile(images[0]));
                Assert.Equal(0u, script.SaveScriptFile(scriptFile));

                Assert.Equal(2.0, images[1].Contrast);
                Assert.True(File.Exists(scriptFile));

                // A batch takes the recipes of the file recipe script.
                string batchFile = Path.Combine(dir, "batch.dbs");
                Assert.Equal(0u, Selnevel.Dpp.Dsf.Batch.DSFBatchScript.Create(out var batchScript));
                // One source file goes to one JPEG output, and the batch saved here is reopened by
                // path as a process.
                Assert.Equal(0u, batchScript.AddFile(images[0].FullName, Path.Combine(dir, "out.jpg"), DPPMWare.DppImageType.Jpeg, null));
                Assert.Equal(0u, batchScript.SaveScriptFile(batchFile));
                Assert.Equal(0u, Selnevel.Dpp.Dsf.Batch.DSFBatchProcess.Create(batchFile, out var batch));
                // The process is disposed when the block ends; only the success of adapting to the
                // file recipe script is checked.
                using (batch)
                {
                    Assert.Equal(0u, batch.AdaptFileToRecipeScript(scriptFile));
                }
            }
        }
    }
}
