/*
 * Names one DFM image, its storage key and optionally its bytes.
 */
namespace Shared.Contracts.Models.DFM
{
	public class DfmImageMetadata
	{
		public string Name { get; set; }

		public string Key { get; set; }

		public byte[] ImageData { get; set; }
	}
}
