using System.Drawing;

namespace Selnevel.Dpp.Dsf.Image
{
    /// <summary>
    /// The crop the user set on an image, with the full-view and thumbnail sizes and areas used to
    /// place it on a full view or a thumbnail.
    /// </summary>
    public class DSFUserSetImageCropInfo
    {
        public bool IsImageCropped { get; set; }
        public Rectangle ImageCropArea { get; set; }
        public Size FullviewSize { get; set; }
        public Size ThumbnailSize { get; set; }
        public Rectangle ThumbnailDisplayArea { get; set; }
        public DSFUserSetImageCropInfo()
        {
            IsImageCropped = false;
            ImageCropArea = new Rectangle();
            FullviewSize = new Size();
            ThumbnailSize = new Size();
            ThumbnailDisplayArea = new Rectangle();
        }
    }
}
