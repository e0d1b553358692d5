using Shared.Contracts.Enumerations.Company;
using Shared.Contracts.Enumerations.Quoting;
using System;
using System.Collections.Generic;

namespace Shared.Contracts.Models.Quoting
{
	/// <summary>
	/// UserControl_QuoteInfo is put data into instance of this class.
	/// Then, messages are sent out with this as part of the payload.
	/// </summary>
	public class Rfq
	{
		/// <summary>
		/// Guid.Empty until assigned. Unlike RfqItem.Id, no id is generated here.
		/// </summary>
		public Guid Id { get; set; }

		public int HitsLinkId { get; set; }

		public DateTime DateCreated { get; set; }

		public DateTime RequestDeliveryDate { get; set; }

		public bool Deleted { get; set; }

		public DateTime? ConvertedDate { get; set; }

		/// <summary>
		/// Defaults to 0, which names no company.
		/// </summary>
		public CompanyEnums.RsmdbCompany RapidCompany { get; set; }

		public string ContactId { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string City { get; set; }

		public string State { get; set; }

		public string ZipCode { get; set; }

		public string Email { get; set; }

		public string CustomerCompany { get; set; }

		public string PhoneOffice { get; set; }

		public string PhoneCell { get; set; }

		public bool Expedite { get; set; }

		public bool ITAR { get; set; }

		public string HowDidYouHear { get; set; }

		public bool WasIssueOnRfqPage { get; set; }

		/// <summary>
		/// Item 1 = Exact Custom Quote
		/// Item 2 = Call/Email for Quote with Order Form Request
		/// Item 3 = Call/Email Us
		/// </summary>
		public byte ProcessTypeId { get; set; }

		public int? QuoteId { get; set; }

		public int RfqActionTypeId { get; set; }

		public int? QuoteItemId { get; set; }

		/// <summary>
		/// Defaults to 0, which is not a member. ConvertedRfq, although described as the default,
		/// only applies when set.
		/// </summary>
		public RfqEnums.SubmissionType SubmissionType { get; set; }

		/// <summary>
		/// Use this for paypal
		/// </summary>
		public string CaseNumber { get; set; }

		/// <summary>
		/// useful for data conversion tool
		/// </summary>
		public string ConvertersEmailAddress { get; set; }

		/// <summary>
		/// This is the Outlook email MessageID that makes it easy to find the source email in Outlook.
		/// </summary>
		public string EmailMessageId { get; set; }

		public string ReferralURL { get; set; }

		public string LandingURL { get; set; }

		public string SourceId { get; set; }

		public bool IsConversion { get; set; }

		public bool IsInstantQuote { get; set; }

		/// <summary>
		/// Starts as an empty list so callers can enumerate without a null check, unless it is
		/// later set to null.
		/// </summary>
		public IEnumerable<RfqItem> Items { get; set; } = new List<RfqItem>();

		/// <summary>
		/// No initialiser, so this is null until assigned.
		/// </summary>
		public	Dictionary<string, string> NameValuePairs { get; set; }

		/// <summary>
		/// Shallow copy. Items and NameValuePairs are shared with the original, so changing their
		/// contents changes both.
		/// </summary>
		public Rfq Clone()
		{
			return MemberwiseClone() as Rfq;
		}
	}
}
