using System.IO;

namespace Selnevel.Dpp.DWCommon.Image
{
	/// <summary>
	/// Extension methods on BinaryReader.
	/// </summary>
	public static class BinaryReaderExtension
	{
		/// <summary>
		/// True when the reader's stream has no more bytes to read.
		/// </summary>
		public static bool IsFileEOF(this BinaryReader reader)
		{
			return reader.BaseStream.Position >= reader.BaseStream.Length;
		}
	}
}
