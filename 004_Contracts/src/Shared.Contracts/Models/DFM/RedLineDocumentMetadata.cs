/*
 * Records one red-line file stored for a quote item, with its name, storage key and creation time.
 */
using ValmeDex.Contracts.Interfaces;
using System;

namespace Shared.Contracts.Models.DFM
{
	public class RedLineDocumentMetadata : IIdentityData
	{
		public int Id { get; set; }

		public int QuoteItemId { get; set; }

		public string FileName { get; set; }

		public string FileKey { get; set; }

		public DateTime CreatedDate { get; set; }
	}
}
