using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Selnevel.Dpp.Dsf;
using Selnevel.Dpp.Dsf.Image;
using Selnevel.Dpp.Dsf.Image.Preview;
using Selnevel.Dpp.Dsf.Utility;
using Xunit;

namespace Selnevel.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, never in parallel, so they can share
    /// the one engine.
    /// </summary>
    [Collection("Engine")]
    public class PreviewTests
    {
        /// <summary>The image of a new folder: a JPEG of 400 x 300, as its frame header (SOF0) says.</summary>
        static DSFImage Image(ImageList list)
        {
            string dir = EngineFixture.Folder();
            File.WriteAllBytes(Path.Combine(dir, "IMG_0001.JPG"), new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, 1, 44, 1, 144, 1, 1, 0x11, 0 });
            return list.List(dir)[0];
        }

        /// <summary>A preview of the image, made on the list's dispatcher as the application does.</summary>
        static DSFPreviewProcess Open(ImageList list, DSFImage image, DSFPreviewProcessType type, bool fit = true)
        {
            DSFPreviewProcess preview = null;
            // The out variable is set inside the lambda, so Run has to return only after the call
            // has run, or preview would still be null on the next line.
            list.Run(() => Assert.Equal(0u, image.CreatePreviewProcess(out preview)));
            preview.ProcessType = type;
            // An area of 220 x 170 leaves 200 x 150 inside its margins.
            preview.DevelopmentParameter = new DSFPreviewDevelopParam { PreviewAreaSize = new Size(220, 170), PreviewImageFit = fit, PreviewImageRect = new Rectangle(0, 0, 200, 150) };
            return preview;
        }

        [Fact]
        public void PreviewsAnImage()
        {
            using (var list = new ImageList())
            {
                DSFPreviewProcess preview = Open(list, Image(list), DSFPreviewProcessType.Normal);
                DPPMWare.DppRGB rgb;
                IntPtr layers;

                list.Await<bool>(handler => preview.EventPreviewSetupCompleted.Notify += () => handler(true), () => Assert.Equal(0u, preview.RequestPreviewSetup()));
                // Only the asynchronous ready notice ends the wait; one raised with isAsync false
                // is passed over.
                list.Await<bool>(handler => preview.EventPreviewReadyImage.Notify += (quality, isAsync) => { if (isAsync) handler(true); }, () => Assert.Equal(0u, preview.CreatePreviewImage()));

                // The preview takes the size of PreviewImageRect, which is the area less its
                // margins.
                Assert.Equal(new Size(200, 150), preview.PreviewSize);
                using (var screen = new Bitmap(220, 170))
                using (Graphics g = Graphics.FromImage(screen))
                {
                    g.Clear(Color.White);
                    preview.Draw(g, new Rectangle(0, 0, 220, 170));
                    // (199, 149) is the last pixel inside the 200 x 150 preview and (200, 150) the
                    // first outside it, so the drawing has to stop exactly at the preview's edge.
                    Assert.Equal(Color.Black.ToArgb(), screen.GetPixel(199, 149).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), screen.GetPixel(200, 150).ToArgb());
                }
                Assert.Equal(0u, preview.GetFullviewRGB(new Point(3, 4), out rgb));
                Assert.Equal(0u, preview.GetLayerCount(out layers));
                // The preview is closed on the dispatcher it was made on.
                list.Run(() => preview.Dispose());
            }
        }

        [Fact]
        public void ComparesTheImageWithACopyAsShot()
        {
            using (var list = new ImageList())
            {
                DSFImage image = Image(list);
                DSFPreviewProcess after = Open(list, image, DSFPreviewProcessType.Multi), before = null;
                image.SetPropertyDataWithID(DPPMWare.PropID_Contrast, 2.0);
                List<uint> different;

                // The copy is made after Contrast is set, yet it holds the values as shot, so it
                // differs in both Contrast and ColorTone.
                list.Run(() => Assert.Equal(0u, after.CopyPreviewProcess(out before)));
                image.SetPropertyDataWithID(DPPMWare.PropID_ColorTone, 1.0);

                Assert.Equal(0u, after.GetDifferentPropertyID(before, out different));
                // The result is sorted before the compare, so the expected IDs have to be listed
                // in ascending order.
                Assert.Equal(new[] { DPPMWare.PropID_Contrast, DPPMWare.PropID_ColorTone }, different.OrderBy(id => id));
                Assert.Null(before.Contrast);
                Assert.Equal(2.0, after.Contrast);
                // The copy has no develop parameters of its own and needs some before it can make
                // an image.
                before.DevelopmentParameter = after.DevelopmentParameter;
                list.Run(() => Assert.Equal(0u, before.CreatePreviewImage()));
                Assert.Equal(new Size(200, 150), before.PreviewSize);
                list.Run(() => before.Dispose());
                // A closed copy has nothing left to compare.
                Assert.Equal(0u, after.GetDifferentPropertyID(before, out different));
                Assert.Empty(different);
                list.Run(() => after.Dispose());
            }
        }

        [Fact]
        public void APreviewIsRefusedWithoutDevelopParametersOrWhenNotVisible()
        {
            using (var list = new ImageList())
            {
                DSFPreviewProcess preview = Open(list, Image(list), DSFPreviewProcessType.Normal);
                DSFPreviewDevelopParam parameters = preview.DevelopmentParameter;
                // With no develop parameters, the preview is refused.
                preview.DevelopmentParameter = null;

                Assert.Equal(97u, preview.CreatePreviewImage());
                // The parameters are restored first, so the second refusal comes from visibility
                // alone.
                preview.DevelopmentParameter = parameters;
                preview.IsPreviewVisible += () => false;
                // A visibility handler that answers false refuses the preview, and no preview is
                // kept.
                Assert.Equal(2u, preview.CreatePreviewImage());
                Assert.False(preview.HasPreview);
                list.Run(() => preview.Dispose());
            }
        }

        [Fact]
        public void CropsAndRotates()
        {
            using (var list = new ImageList())
            {
                // Crop and rotate work on a real CR3 sample, not on the bare JPEG header used
                // elsewhere.
                DSFImage image = list.List(EngineFixture.Folder("IMG_0001.CR3"))[0];
                DSFPreviewProcess crop = Open(list, image, DSFPreviewProcessType.CropRotate);
                Rectangle cropRect, valid, adjusted;
                Size fullview;
                bool isUserCrop;

                // The view size has to be given before processing; the preview then takes exactly
                // that size.
                Assert.Equal(0u, crop.CropRotateNotifyImageViewSize(new Size(300, 200)));
                Assert.Equal(0u, crop.CropRotateProcessCropRotateImage(1.5, out cropRect, out isUserCrop));
                Assert.Equal(new Size(300, 200), crop.PreviewSize);
                // No crop has been set yet, so the crop is not the user's.
                Assert.False(isUserCrop);
                Assert.Equal(0u, crop.SetCropRectangle(new Rectangle(10, 20, 100, 50)));
                // Setting the crop rectangle writes it through to the image's crop area.
                Assert.Equal(new Rectangle(10, 20, 100, 50), image.ImageCropArea);
                Assert.Equal(0u, crop.CropRotateGetCropRotateInfo(out fullview, out valid, out isUserCrop));
                Assert.Equal(new Rectangle(10, 20, 100, 50), valid);
                Assert.True(isUserCrop);
                Assert.Equal(0u, crop.CropRotateAdjustWH(valid, new Rectangle(10, 20, 120, 60), out adjusted));
                Assert.Equal(new Rectangle(10, 20, 120, 60), adjusted);
                Assert.Equal(0u, crop.CropRotateAdjustRatio((uint)DPPMWare.DppImageCropRatioList.Ratio_1_1, 1, 1, new Rectangle(30, 40, 200, 120), out adjusted));
                // A 1:1 crop of 200 x 120 at (30, 40) keeps the shorter side, 120, and centres it
                // along the longer one: x = 30 + (200 - 120) / 2 = 70, y stays 40.
                Assert.Equal(new Rectangle(70, 40, 120, 120), adjusted);
                Assert.Equal(0u, crop.CropRotateClearCropInfo());
                // Clearing resets the crop to the whole full view reported above.
                Assert.Equal(new Rectangle(Point.Empty, fullview), image.ImageCropArea);
                list.Run(() => crop.Dispose());
            }
        }

        [Fact]
        public void StampsAndCommitsToTheImage()
        {
            using (var list = new ImageList())
            {
                DSFImage image = Image(list);
                DSFPreviewProcess stamp = Open(list, image, DSFPreviewProcessType.CopyStamp);
                bool canDDD, canRevert, canUndo, canRedo, canApplyAll;

                Assert.Equal(0u, stamp.CopyStampSetMask(true, 5));
                Assert.Equal(0u, stamp.CopyStampApply(new Point(1, 2), new Point(3, 4)));
                Assert.Equal(0u, stamp.CopyStampApply(new Point(5, 6), new Point(7, 8)));
                Assert.Equal(new Size(200, 150), stamp.PreviewSize);
                // After two applies and one undo there is one step to undo, one to redo and
                // something to revert.
                Assert.Equal(0u, stamp.CopyStampUndo());
                Assert.Equal(0u, stamp.CopyStampGetCapability(out canDDD, out canRevert, out canUndo, out canRedo, out canApplyAll));
                Assert.True(canUndo && canRedo && canRevert);
                Assert.Equal(0u, stamp.CopyStampApplyDustReduction(true, new Point(9, 9)));
                Assert.Equal(0u, stamp.CopyStampCommit());

                // Committing moves the stamp and dust data from the process onto the image.
                Assert.Equal(1u, image.CopyStampData);
                Assert.Equal(1u, image.DustDeleteData);
                // Undo on the image removes the stamp data again.
                Assert.Equal(0u, image.Undo());
                Assert.Null(image.CopyStampData);
                list.Run(() => stamp.Dispose());
            }
        }
    }
}
