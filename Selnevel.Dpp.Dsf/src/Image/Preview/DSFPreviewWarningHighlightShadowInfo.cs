using System.Drawing;

namespace Selnevel.Dpp.Dsf.Image.Preview
{
	/// <summary>
	/// Highlight and shadow warning of a preview: whether each is shown, its threshold, the colour
	/// painted over the pixels past it, and the bits per sample of that threshold and colour.
	/// </summary>
	public class DSFPreviewWarningHighlightShadowInfo
	{
		public bool EnableWarning { get; set; }

		public bool HighlightEnable { get; set; }

		public uint HighlightBitsPerSample { get; set; }

		public uint HighlightThreshold { get; set; }

		public Color HighlightColor { get; set; }

		public bool ShadowEnable { get; set; }

		public uint ShadowBitsPerSample { get; set; }

		public uint ShadowThreshold { get; set; }

		public Color ShadowColor { get; set; }
	}
}
