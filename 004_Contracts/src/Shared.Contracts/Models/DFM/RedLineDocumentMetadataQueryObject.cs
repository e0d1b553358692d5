/*
 * Mirrors the red-line metadata fields for queries, with nullable QuoteItemId and CreatedDate so
 * either can be left unset.
 */
using ValmeDex.Contracts.Interfaces;
using ValmeDex.Contracts.Models;
using System;

namespace Shared.Contracts.Models.DFM
{
	public class RedLineDocumentMetadataQueryObject : BaseQueryObject, IQueryObject
	{
		public int? QuoteItemId { get; set; }

		public string FileName { get; set; }

		public string FileKey { get; set; }

		public DateTime? CreatedDate { get; set; }
	}
}
