using Selnevel.Dpp.Dsf;

namespace Selnevel.Dpp.Common.Utility
{
	/// <summary>
	/// Error codes of the process objects, on the DPP_ERR_* codes of the engine.
	/// </summary>
	public static class DPPError
	{
		/// <summary>
		/// Success.
		/// </summary>
		public const uint DPP_ERROR_NONE = DPPMWare.DPP_ERR_OK;

		/// <summary>
		/// Failure with no more specific code; also the starting value of a result.
		/// </summary>
		public const uint DPP_ERROR_GENERAL = DPPMWare.DPP_ERR_INTERNAL_ERROR;

		/// <summary>
		/// An argument is not valid.
		/// </summary>
		public const uint DPP_ERROR_PARAM = DPPMWare.DPP_ERR_INVALID_PARAMETER;

		/// <summary>
		/// The property cannot be read because the file's properties are not loaded yet.
		/// </summary>
		public const uint DPP_ERROR_PROPID = DPPMWare.DPP_ERR_PROPERTIES_NOT_LOADED;

		/// <summary>
		/// There is no engine process to ask (no process handle).
		/// </summary>
		public const uint DPP_ERROR_MIDDLEWARE = DPPMWare.DPP_ERR_INVALID_HANDLE;
	}
}
