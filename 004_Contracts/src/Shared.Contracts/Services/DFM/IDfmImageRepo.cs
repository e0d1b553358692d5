/*
 * Lists the DFM image metadata for a quote item, optionally with bytes, and gets, saves or deletes
 * single images by key.
 */
using Shared.Contracts.Models.DFM;
using System.Collections.Generic;

namespace Shared.Contracts.Services.DFM
{
	public interface IDfmImageRepo
	{
		IEnumerable<DfmImageMetadata> GetDfmImageMetadata(int quoteItemId, bool includeImageData = false);

		byte[] GetDfmImageBytes(string imageKey);

		string SaveDfmImage(int quoteItemId, byte[] imageBytes, string fileName);

		void DeleteDfmImage(string imageKey);
	}
}
