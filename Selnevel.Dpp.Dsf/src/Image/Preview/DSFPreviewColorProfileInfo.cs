namespace Selnevel.Dpp.Dsf.Image.Preview
{
	/// <summary>
	/// Colour profile settings of a preview. The monitor profile itself is kept by DSF
	/// (DSF.ChangeMonitorPrifilePath) and applied through DSF.SetColorProfileImage.
	/// </summary>
	public class DSFPreviewColorProfileInfo
	{
	}
}
