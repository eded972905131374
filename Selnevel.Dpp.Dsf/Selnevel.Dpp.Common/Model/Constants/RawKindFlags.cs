using Selnevel.Dpp.Dsf;

namespace Selnevel.Dpp.Common.Model.Constants
{
	/// <summary>
	/// RAW kinds that the raw-kind property reports (the values of DPPMWare.DppRawImageSize).
	/// </summary>
	public enum RawKindFlags : uint
	{
		DPP_MWCMN_RAW_BURST = (uint)DPPMWare.DppRawImageSize.kDppRawImageSize_RawBurstMode,
		DPP_MWCMN_RAW_MOVIE = (uint)DPPMWare.DppRawImageSize.kDppRawImageSize_CRM,
	}
}
