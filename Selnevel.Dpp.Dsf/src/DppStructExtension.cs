using System.Drawing;

namespace Selnevel.Dpp.Dsf
{
    /// <summary>
    /// Conversions between the engine's geometry structs and System.Drawing. DppRect holds its
    /// origin (point.x, point.y) and its size (size.width, size.height), like Rectangle.
    /// </summary>
    public static class DppStructExtension
    {
        public static Rectangle ConvertToRectangle(this DPPMWare.DppRect rect)
        {
            return new Rectangle(rect.point.x, rect.point.y, rect.size.width, rect.size.height);
        }

        public static Size ConvertToSize(this DPPMWare.DppSize size)
        {
            return new Size(size.width, size.height);
        }

        public static Point ConvertToPoint(this DPPMWare.DppPoint point)
        {
            return new Point(point.x, point.y);
        }

        public static DPPMWare.DppRect ConvertToDppRect(this Rectangle rect)
        {
            return new DPPMWare.DppRect
            {
                point = rect.Location.ConvertToDppPoint(),
                size = rect.Size.ConvertToDppSize(),
            };
        }

        public static DPPMWare.DppSize ConvertToDppSize(this Size size)
        {
            return new DPPMWare.DppSize { width = size.Width, height = size.Height };
        }

        public static DPPMWare.DppPoint ConvertToDppPoint(this Point point)
        {
            return new DPPMWare.DppPoint { x = point.X, y = point.Y };
        }

        /// <summary>
        /// True when width and height are both 0, as Size.IsEmpty.
        /// </summary>
        public static bool IsEmpty(this DPPMWare.DppSize size)
        {
            return size.width == 0 && size.height == 0;
        }

        /// <summary>
        /// True when origin and size are all 0, as Rectangle.IsEmpty.
        /// </summary>
        public static bool IsEmpty(this DPPMWare.DppRect rect)
        {
            return rect.point.x == 0 && rect.point.y == 0 && rect.size.IsEmpty();
        }

        /// <summary>
        /// Grows the size by dx on the left and on the right and by dy at the top and at the
        /// bottom, as Rectangle.Inflate; negative values shrink it. 100x80 with (-5, -5) gives
        /// 90x70.
        /// </summary>
        public static DPPMWare.DppSize Infrate(this DPPMWare.DppSize size, int dx, int dy)
        {
            return new DPPMWare.DppSize { width = size.width + 2 * dx, height = size.height + 2 * dy };
        }
    }
}
