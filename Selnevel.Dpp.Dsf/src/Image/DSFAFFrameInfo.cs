/*
 * Holds one AF frame's geometry: four corner points, a focus flag, and the sizes and rectangles
 * that place it in the full view and in a thumbnail.
 */
using System;
using System.Drawing;

namespace Selnevel.Dpp.Dsf.Image
{
    public class DSFAFFrameInfo : ICloneable
    {
        public Point[] Points { get; set; }
        public bool IsFocus { get; set; }
        public Size FullviewSize { get; set; }
        public Rectangle ImageCropArea { get; set; }
        public Size ThumbnailSize { get; set; }
        public Rectangle ThumbnailDisplayArea { get; set; }
        public DSFAFFrameInfo()
        {
            Points = new Point[4];
            IsFocus = false;
            FullviewSize = new Size();
            ImageCropArea = new Rectangle();
            ThumbnailSize = new Size();
            ThumbnailDisplayArea = new Rectangle();
        }

        public object Clone()
        {
            // MemberwiseClone shares the Points array, so changing a point in a clone also changes
            // the original; the sizes and rectangles are structs and are copied.
            return (DSFAFFrameInfo)MemberwiseClone();
        }
    }
}
