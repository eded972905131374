using Selnevel.Dpp.Dsf;

namespace Selnevel.Dpp.Common.Model.Constants
{
	/// <summary>
	/// Flags of the set-property parameter word.
	/// </summary>
	public enum SetPropertyOption : int
	{
		/// <summary>
		/// The value is still being changed (DPPMWare.DppParam.eDdpPropertyChanging).
		/// </summary>
		DPP_SET_PROPERTY_CHANGING = (int)DPPMWare.DppParam.eDdpPropertyChanging,
	}
}
