using System;
using System.Collections.Generic;

namespace Shared.Contracts.Services.Storage
{
	/// <summary>
	/// This service will store files that are associated to both an Rfq and an RfqItem
	/// </summary>
	public interface IStorageService
	{
		/// <summary>
		/// UploadData may replace empty Guids with new ones. Files uploaded that way may not be
		/// found under the ids passed in, so keep the returned key.
		/// </summary>
		IEnumerable<string> GetAllKeys(Guid rfqId, Guid rfqItemId);

		/// <summary>
		/// This will get file bytes based on the key given
		/// </summary>
		/// <param name="key">The file could be of any type, this service
		/// won't bother an abstraction because those details don't matter
		/// to the caller.</param>
		byte[] GetData(string key);

		/// <summary>
		/// This will upload file data
		/// </summary>
		/// <param name="rfqId">A new Guid will be created if the one passed in is empty</param>
		/// <param name="rfqItemId">A new Guid will be created if the one passed in is empty,
		/// if the Guid is empty then that will be considered an item for an RFQ</param>
		/// <returns>A key representing where the file is located, the
		/// file could be of any type, this service won't bother an abstraction
		/// because those details don't matter to the caller.</returns>
		string UploadData(Guid rfqId, Guid rfqItemId, byte[] data, string fileName);

		/// <summary>
		/// Takes the same key string that UploadData returns and that GetData accepts.
		/// </summary>
		void DeleteData(string key);
	}
}
