using System;

namespace Selnevel.Dpp.Dsf.Utility {

	/// <summary>
	/// File Type
	/// </summary>
	public enum DSFFileType : Int32 {
		/// <summary>
		/// CR2
		/// </summary>
		Cr2,
		/// <summary>
		/// CR3
		/// </summary>
		Cr3,
		/// <summary>
		/// CRW
		/// </summary>
		Crw,
		/// <summary>
		/// JPEG
		/// </summary>
		Jpeg,
		/// <summary>
		/// TIFF
		/// </summary>
		Tiff,
		/// <summary>
		/// HEIF
		/// </summary>
		Heif,
		/// <summary>
		/// CRM
		/// </summary>
		Crm,
		/// <summary>
		/// MOV
		/// </summary>
		Mov,
		/// <summary>
		/// MP4
		/// </summary>
		Mp4,
		/// <summary>
		/// 無効
		/// </summary>
		Invalid,
	}
}
