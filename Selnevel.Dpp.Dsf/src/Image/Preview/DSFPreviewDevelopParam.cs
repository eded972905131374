using System.Drawing;
using Selnevel.Dpp.Common.Utility;
using Selnevel.Dpp.Dsf.Utility;
using static Selnevel.Dpp.Dsf.DPPMWare;

namespace Selnevel.Dpp.Dsf.Image.Preview
{
	/// <summary>
	/// Layout of a preview, handed to the preview before CreatePreviewImage. The view, source and
	/// destination rects (ViewRect, SrcRect, DstSize) are written back by the preview when it
	/// develops.
	/// </summary>
	public class DSFPreviewDevelopParam
	{
		/// <summary>
		/// Size of the preview area in view pixels.
		/// </summary>
		public Size PreviewAreaSize { get; set; }

		/// <summary>
		/// Part of the image to develop, in view pixels of the zoomed image.
		/// </summary>
		public Rectangle PreviewImageRect { get; set; }

		/// <summary>
		/// Displayed area, in view pixels of the zoomed image.
		/// </summary>
		public Rectangle PreviewDisplayRect { get; set; }

		/// <summary>
		/// Whole zoomed image, in view pixels.
		/// </summary>
		public Rectangle ZoomImageRect { get; set; }

		/// <summary>
		/// True to fit the image to the preview area; PreviewImageRatio is then not used.
		/// </summary>
		public bool PreviewImageFit { get; set; }

		/// <summary>
		/// Zoom ratio (view pixels per image pixel) when not fitting. View pixels are divided by
		/// it, so it starts at 100%.
		/// </summary>
		public float PreviewImageRatio { get; set; } = (float)DPPPreviewRegistryScales.Scale100;

		public DSFPreviewActionType PreviewAction { get; set; }

		/// <summary>
		/// Scroll distance of a Scroll action, in view pixels.
		/// </summary>
		public Point OffsetScroll { get; set; }

		/// <summary>
		/// Side of a split view on which the padding is added.
		/// </summary>
		public DPPSplitPaddingType PaddingType { get; set; } = DPPSplitPaddingType.None;

		public int PaddingSize { get; set; }

		public DppRect ViewRect { get; set; }

		public DppRect SrcRect { get; set; }

		public DppSize DstSize { get; set; }
	}
}
