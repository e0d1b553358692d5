/*
 * Links an RFQ and one of its items to a quote item, and records part details, the process type,
 * the creation time, error text and a deleted flag.
 */
using System;

namespace Shared.Contracts.Models.Quoting
{
	public class RfqToRfqItem
	{
		public int ID { get; set; }

		public Guid UserId { get; set; }

		public Guid RfqId { get; set; }

		public Guid RfqItemId { get; set; }

		public int QuoteItemId { get; set; }

		public string PartName { get; set; }

		public string PartDescription { get; set; }

		public string PartQuantities { get; set; }

		public int ProcessTypeId { get; set; }

		public DateTime DateCreated { get; set; }

		public string ErrorText { get; set; }

		public bool IsDeleted { get; set; }
	}
}
