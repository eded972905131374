/*
 * Builds composite scripts from the images of a folder, saves each to a file and reopens it. It
 * then checks what the file holds, either through the reopened script's getters or by searching
 * its bytes with Holds. The HDR, HDR PQ and multiple-exposure scripts are made inside list.Run
 * from an ImageList's images or manager. The DL tool script is built both from explicit input and
 * output paths and from a list, and is then run with Execute. EngineFixture.Folder writes each
 * file with its own name as its text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Selnevel.Dpp.Dsf;
using Selnevel.Dpp.Dsf.Composite;
using Xunit;

namespace Selnevel.Tests
{
    /// <summary>
    /// The composite scripts (HDR, HDR PQ, multiple exposure) and the extension DL tool: made from
    /// the images of a list, saved, and reopened.
    /// </summary>
    [Collection("Engine")]
    public class CompositeTests
    {
        [Fact]
        public void HdrCompositeScriptHoldsItsImagesAndReopens()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0002.CR3");
            string path = Path.Combine(dir, "hdr.script");
            using (var list = new ImageList())
            {
                var images = list.List(dir);
                list.Run(() =>
                {
                    // The engine's calls answer 0 on success, as each assert here expects. The
                    // script is made from the array of listed images and written to path.
                    Assert.Equal(0u, DSFHDRCompositeScript.Create(images.ToArray(), out var script));
                    Assert.Equal(0u, script.SaveScriptFile(path));

                    Assert.Equal(0u, DSFHDRCompositeScript.Create(path, out var reopened));
                    // Reopening a path with no file behind it answers DPP_ERR_FILE_NOT_FOUND.
                    Assert.Equal(DPPMWare.DPP_ERR_FILE_NOT_FOUND, DSFHDRCompositeScript.Create(path + ".none", out _));
                });

                // Checked after Run has returned: the saved file must contain the full path of
                // each listed image, as UTF-16 text.
                Assert.True(images.All(i => Holds(path, i.FullName)));
            }
        }

        [Fact]
        public void HdrPqCompositeScriptReopensWithItsOptions()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0002.CR3");
            string path = Path.Combine(dir, "hdrpq.script");
            string dst = Path.Combine(dir, "IMG_0001_HDR.TIF");
            using (var list = new ImageList())
            {
                var images = list.List(dir);
                list.Run(() =>
                {
                    Assert.Equal(0u, DSFHDRPQCompositeScript.Create(images.ToArray(), out var script));
                    Assert.Equal(0u, script.SetbAutoAlign(true));
                    Assert.Equal(0u, script.SetDstFilePath(dst));
                    Assert.Equal(0u, script.SaveScriptFile(path));
                    // Disposed before reopening, so the reopened script is made from the file
                    // alone and its options show that they were saved.
                    script.Dispose();

                    Assert.Equal(0u, DSFHDRPQCompositeScript.Create(path, out var reopened));
                    Assert.Equal(0u, reopened.GetbAutoAlign(out bool autoAlign));
                    Assert.Equal(0u, reopened.GetDstFilePath(out string dstFilePath));
                    Assert.True(autoAlign);
                    // The destination must come back exactly as it was set.
                    Assert.Equal(dst, dstFilePath);
                });
            }
        }

        [Fact]
        public void MultipleExposureScriptListsTheImagesItWasMadeFrom()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0002.JPG");
            string path = Path.Combine(dir, "exp.script");
            using (var main = new ImageList())
            using (var composite = new ImageList())
            {
                main.List(dir);
                main.Run(() =>
                {
                    // Made from the list's manager rather than from an image array, so the script
                    // takes its images from the manager; the test later expects both files of the
                    // folder.
                    Assert.Equal(0u, DSFExpCompositeScript.Create(main.Manager, out var script));
                    Assert.Equal(0u, script.SaveScriptFile(path));
                    Assert.Equal(0u, DSFExpCompositeScript.Create(path, out var reopened));
                });

                // A second, separate list opens the saved script as a thumbnail source, and the
                // images it yields are the ones the script was made from.
                var images = ToolTests.ListOf(composite, () => composite.Manager.CreateThumbnailList(path, true));

                // Both files appear, the JPEG included, in this order.
                Assert.Equal(new[] { "IMG_0001.CR3", "IMG_0002.JPG" }, images.Select(i => i.Name));
            }
        }

        [Fact]
        public void ExtensionToolScriptReopensWithItsImagesAndPropertiesAndRuns()
        {
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0002.CR3");
            string path = Path.Combine(dir, "dl.script");
            var inputs = new List<string> { Path.Combine(dir, "IMG_0001.CR3"), Path.Combine(dir, "IMG_0002.CR3") };
            var outputs = new List<string> { Path.Combine(dir, "A.CRN"), Path.Combine(dir, "B.CRN") };

            // Built without any list: inputs and outputs are paired by position, so the first
            // input writes A.CRN and the second writes B.CRN.
            Assert.Equal(0u, DSFExtensionDLToolScript.Create(out var script));
            Assert.Equal(0u, script.AddImage(inputs, outputs));
            Assert.Equal(0u, script.SetPropertyData(DPPMWare.PropID_DLOutputImageType, 2u));
            Assert.Equal(0u, script.SetPropertyStringData(DPPMWare.PropID_DL_DataPath, dir));
            Assert.Equal(0u, script.SaveScriptFile(path));
            script.Dispose();

            Assert.Equal(0u, DSFExtensionDLToolScript.Create(path, out var reopened));
            // After reopening, the count, the second input (index 1, counted from zero), both
            // properties and the out-of-range index 2 are all checked against what was set before
            // saving.
            Assert.Equal(0u, reopened.GetSelectFileCount(out int count));
            Assert.Equal(0u, reopened.GetInputFileName(1, out string second));
            Assert.Equal(0u, reopened.GetPropertyData(DPPMWare.PropID_DLOutputImageType, out uint outputType));
            Assert.Equal(0u, reopened.GetPropertyStringData(DPPMWare.PropID_DL_DataPath, out string dataPath));
            Assert.Equal(2, count);
            Assert.Equal(inputs[1], second);
            Assert.Equal(2u, outputType);
            Assert.Equal(dir, dataPath);
            Assert.Equal(DPPMWare.DPP_ERR_INVALID_INDEX, reopened.GetInputFileName(2, out _));

            // Run, the saved script reports each image it processed through the list view.
            var reported = new List<KeyValuePair<string, string>>();
            // Each progress event carries a source and destination pair, collected in the order
            // the events are raised.
            reopened.NotifyListViewProgress += (src, dst) => reported.Add(new KeyValuePair<string, string>(src, dst));
            Assert.Equal(0u, reopened.Execute(path));
            // Zip pairs inputs[i] with outputs[i], so the expected sequence is (IMG_0001.CR3,
            // A.CRN) then (IMG_0002.CR3, B.CRN), in that order.
            Assert.Equal(inputs.Zip(outputs, (i, o) => new KeyValuePair<string, string>(i, o)), reported);
        }

        [Fact]
        public void ExtensionToolNamesEachOutputAfterItsInputAndTheOutputsBeforeIt()
        {
            // IMG_0002 has two outputs already; the script made from the list names a third.
            string dir = EngineFixture.Folder("IMG_0001.CR3", "IMG_0002.CR3", "IMG_0002_Nn.CRN", "IMG_0002_Nn(2).CRN");
            string path = Path.Combine(dir, "dl.script");
            using (var list = new ImageList())
            {
                var images = list.List(dir);
                list.Run(() =>
                {
                    // Made from the manager and the listed images, so the engine chooses each
                    // output name. IMG_0002_Nn.CRN and IMG_0002_Nn(2).CRN are taken, so IMG_0002
                    // gets IMG_0002_Nn(3).CRN. IMG_0001 has no output yet and gets the plain
                    // IMG_0001_Nn.CRN.
                    Assert.Equal(0u, DSFExtensionDLToolScript.Create(list.Manager, images.ToArray(), out var script));
                    Assert.Equal(0u, script.SaveScriptFile(path));
                    Assert.Equal(0u, script.Execute(path));
                });
            }

            // The engine keeps the names it is handed: the saved script holds them.
            Assert.True(Holds(path, dir + @"\IMG_0001_Nn.CRN"));
            Assert.True(Holds(path, dir + @"\IMG_0002_Nn(3).CRN"));
            // The taken name with (2) must not be handed out again.
            Assert.False(Holds(path, dir + @"\IMG_0002_Nn(2).CRN"));
            // Run, its outputs land in the folder beside their sources.
            Assert.True(File.Exists(Path.Combine(dir, "IMG_0002_Nn(3).CRN")));
        }

        /// <summary>
        /// Encodes text as UTF-16 little-endian and slides a window of that many bytes over the
        /// file: a 4-byte pattern in a 10-byte file is tried at starts 0 to 6. A file shorter than
        /// the pattern makes the range count negative, which Enumerable.Range rejects by throwing.
        /// </summary>
        static bool Holds(string file, string text)
        {
            byte[] data = File.ReadAllBytes(file), want = Encoding.Unicode.GetBytes(text);
            return Enumerable.Range(0, data.Length - want.Length + 1).Any(i => data.Skip(i).Take(want.Length).SequenceEqual(want));
        }
    }
}
