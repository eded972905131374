/*
 * Base save settings for JPEG quality, resolution, ICC embedding and optional resizing, which
 * default to zero, false or an empty 0 by 0 size.
 */
using System.Drawing;

namespace Selnevel.Dpp.Dsf.Common
{
    public class DSFSaveParameter
    {
        public uint JPEGQuality { get; set; }
        public uint ImageResolution { get; set; }
        public bool ICCProfile { get; set; }
        public bool IsChangeImageSize { get; set; }
        public Size OutputImageSize { get; set; }
        public bool FixedAspect { get; set; }

        public DSFSaveParameter()
        {
            JPEGQuality = 0;
            ImageResolution = 0;
            ICCProfile = false;
            IsChangeImageSize = false;
            OutputImageSize = new Size();
            FixedAspect = false;
        }
    }
}
