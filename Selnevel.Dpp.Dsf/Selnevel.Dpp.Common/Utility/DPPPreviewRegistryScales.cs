namespace Selnevel.Dpp.Common.Utility
{
	/// <summary>
	/// Zoom ratios of the preview presets (DPPMWare.DppPreviewRatio.Ratio_12_5 to Ratio_400), as
	/// compared with the preview zoom ratio: 1.0 is 100%.
	/// </summary>
	public static class DPPPreviewRegistryScales
	{
		public const float Scale12_5 = 0.125f;
		public const float Scale25 = 0.25f;
		public const float Scale50 = 0.5f;
		public const float Scale100 = 1.0f;
		public const float Scale200 = 2.0f;
		public const float Scale300 = 3.0f;
		public const float Scale400 = 4.0f;
	}
}
