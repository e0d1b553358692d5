/*
 * Carries email addresses, flags and a subject line for notifications as plain settable properties
 * with no initializers, so every string is null and every flag false until a caller or a subclass
 * fills them.
 */
namespace Shared.Contracts.Models.Configuration
{
	public class RapidEmailConfiguration
	{
		/// <summary>
		/// Returns the runtime type name, so a subclass reports its own class name rather than
		/// RapidEmailConfiguration.
		/// </summary>
		public virtual string ConfigurationName
		{
			get { return GetType().Name; }
		}

		/// <summary>
		/// Each property is virtual as well as settable, so a value can come either from an
		/// override in a subclass or from direct assignment.
		/// </summary>
		public virtual string AdminEmail { get; set; }

		public virtual bool AddSteveToCC { get; set; }

		public virtual string CustomerServiceRMEmail { get; set; }

		public virtual string CustomerServiceIXREMEXEmail { get; set; }

		public virtual string DevEmail { get; set; }

		public virtual string InvoicesRmEmail { get; set; }

		public virtual string InvoicesIxremexEmail { get; set; }

		public virtual string MailSettingsDevTeamEmail { get; set; }

		public virtual string MailSettingsEmailSender { get; set; }

		public virtual string MailSettingsEmailSender3d { get; set; }

		public virtual string MailSettingsEmailSenderRm { get; set; }

		public virtual string MailSettingsNetworkUserName { get; set; }

		public virtual string MailSettingsRecipient { get; set; }

		public virtual string MailSettingsTestEmailAddress { get; set; }

		public virtual string MikeEmail { get; set; }

		public virtual string ProblemQuoteEmail { get; set; }

		public virtual string RapidQuoteEmail { get; set; }

		public virtual string RapidQuoteRmEmail { get; set; }

		public virtual string SalesforceMail_3ad { get; set; }

		public virtual string SalesforceMail_CEO_RM { get; set; }

		public virtual string SalesforceMail_CEO_IXREMEX { get; set; }

		public virtual string SalesforceMail_Greg { get; set; }

		public virtual string SalesforceMail_HouseAccount { get; set; }

		public virtual string SalesforceMail_Jill { get; set; }

		public virtual string SalesforceMail_Kristen { get; set; }

		public virtual string SalesforceMail_Marketing { get; set; }

		public virtual string SalesforceMail_IXREMEX_eRapidManufacturing { get; set; }

		public virtual string SalesforceMail_Sam { get; set; }

		public virtual string SalesforceMailCC_RGlenn { get; set; }

		public virtual string SalesforceMailCC_SGarron { get; set; }

		public virtual string SalesforceMailCustomerServiceRM { get; set; }

		public virtual string SalesforceMailCustomerServiceIXREMEX { get; set; }

		public virtual string SalesRepEmptyEmail { get; set; }

		public virtual string TylerEmail { get; set; }

		/// <summary>
		/// Holds subject text, not an address, unlike most of the strings here.
		/// </summary>
		public virtual string UserCreatedEmailSubject { get; set; }
	}
}
