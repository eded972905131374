using System.Drawing;

namespace Selnevel.Dpp.Common.Utility
{
	/// <summary>
	/// Extension methods on strings and drawing types.
	/// </summary>
	public static class DPPExtension
	{
		/// <summary>
		/// Resolution in dots per inch at which a drawing size is taken as is.
		/// </summary>
		private const float DefaultDpi = 96f;

		public static bool IsNullOrEmpty(this string value)
		{
			return string.IsNullOrEmpty(value);
		}

		/// <summary>
		/// Cuts the rectangle to the part that lies inside the bounds moved by the offset. A
		/// rectangle wholly outside gives Rectangle.Empty.
		/// </summary>
		public static Rectangle CorrectInRect(this Rectangle rect, Rectangle bounds, Point offset)
		{
			Rectangle area = bounds;
			area.Offset(offset);
			return Rectangle.Intersect(rect, area);
		}

		/// <summary>
		/// The value divided by the divisor, with the fraction cut off: 200 at 0.5 gives 400.
		/// </summary>
		public static int Division(this int value, float divisor)
		{
			return (int)(value / divisor);
		}

		/// <summary>
		/// The size enlarged by the padding on the padded side: Left and Right add to the width, Top
		/// and Bottom to the height, None adds nothing.
		/// </summary>
		public static Size Padded(this Size size, DPPSplitPaddingType paddingType, int paddingSize)
		{
			switch (paddingType)
			{
			case DPPSplitPaddingType.Left:
			case DPPSplitPaddingType.Right:
				return new Size(size.Width + paddingSize, size.Height);
			case DPPSplitPaddingType.Top:
			case DPPSplitPaddingType.Bottom:
				return new Size(size.Width, size.Height + paddingSize);
			default:
				return size;
			}
		}

		/// <summary>
		/// The rectangle scaled from 96 dpi to the given resolution; at 96 it stays as it is.
		/// </summary>
		public static Rectangle Scale(this Rectangle rect, float dpi)
		{
			float ratio = dpi / DefaultDpi;
			return new Rectangle((int)(rect.X * ratio), (int)(rect.Y * ratio), (int)(rect.Width * ratio), (int)(rect.Height * ratio));
		}

		/// <summary>
		/// Width of the bitmap drawn at 96 dpi, taking its own horizontal resolution into account.
		/// </summary>
		public static int ScaledWidth(this Bitmap bitmap)
		{
			return (int)(bitmap.Width * DefaultDpi / bitmap.HorizontalResolution);
		}

		/// <summary>
		/// Height of the bitmap drawn at 96 dpi, taking its own vertical resolution into account.
		/// </summary>
		public static int ScaledHeight(this Bitmap bitmap)
		{
			return (int)(bitmap.Height * DefaultDpi / bitmap.VerticalResolution);
		}
	}
}
