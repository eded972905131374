/*
 * Gives each file kind its own name while keeping the number that DPPMWare.DppFileExtensionType
 * uses for it. A value can therefore be cast between the two enums without a lookup table.
 */
using Selnevel.Dpp.Dsf;

namespace Selnevel.Dpp.Common.Model.Constants
{
	/// <summary>
	/// File kinds of a thumbnail's extension type (the values of DPPMWare.DppFileExtensionType).
	/// </summary>
	public enum DppExtensionType : int
	{
		/// <summary>
		/// Each member is a compile-time copy of the engine value, so a rebuild picks up any change
		/// to the engine's numbering.
		/// </summary>
		DPP_MWPROC_TYPE_CR2 = (int)DPPMWare.DppFileExtensionType.Cr2,
		DPP_MWPROC_TYPE_CRW = (int)DPPMWare.DppFileExtensionType.Crw,
		DPP_MWPROC_TYPE_TIFF = (int)DPPMWare.DppFileExtensionType.Tiff,
		DPP_MWPROC_TYPE_JPEG = (int)DPPMWare.DppFileExtensionType.Jpeg,
		DPP_MWPROC_TYPE_MOV = (int)DPPMWare.DppFileExtensionType.Mov,
		DPP_MWPROC_TYPE_MP4 = (int)DPPMWare.DppFileExtensionType.Mp4,
		DPP_MWPROC_TYPE_CR3 = (int)DPPMWare.DppFileExtensionType.Cr3,
		DPP_MWPROC_TYPE_HEIF = (int)DPPMWare.DppFileExtensionType.Heif,
		DPP_MWPROC_TYPE_CRM = (int)DPPMWare.DppFileExtensionType.Crm,
	}
}
