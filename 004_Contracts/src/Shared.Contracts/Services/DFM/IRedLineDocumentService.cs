/*
 * Manages red-line files by quote item and file name: it lists them, reads one or all as bytes,
 * saves them and deletes one or all.
 */
using System;
using System.Collections.Generic;

namespace Shared.Contracts.Services.DFM
{
	public interface IRedLineDocumentService
	{
		IEnumerable<string> GetFileNames(int quoteItemId);

		byte[] GetFile(int quoteItemId, string fileName);

		IEnumerable<Tuple<byte[], string>> GetFiles(int quoteItemId);

		void SaveFile(int quoteItemId, string fileName, byte[] fileData);

		void DeleteFile(int quoteItemId, string fileName);

		void DeleteFiles(int quoteItemId);
	}
}
