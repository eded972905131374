namespace Selnevel.Dpp.Common.Utility
{
	/// <summary>
	/// Side of a split preview on which the padding lies.
	/// </summary>
	public enum DPPSplitPaddingType
	{
		None = 0,
		Left,
		Top,
		Right,
		Bottom,
	}
}
