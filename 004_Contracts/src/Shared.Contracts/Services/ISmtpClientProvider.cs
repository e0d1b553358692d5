/*
 * Hands out SMTP clients chosen either by email type and company or by email address; the out
 * overloads also return the EmailInfo used, so callers get the sender details without a second
 * lookup.
 */
using Shared.Contracts.Enumerations.Company;
using Shared.Contracts.Enumerations.Notifications;
using Shared.Contracts.Models.Notifications;

namespace Shared.Contracts.Services
{
	public interface ISmtpClientProvider
	{
		ISmtpClient GetSmtpClient(NotificationEnums.EmailType emailType, CompanyEnums.RsmdbCompany rapidCompany);

		ISmtpClient GetSmtpClient(NotificationEnums.EmailType emailType, CompanyEnums.RsmdbCompany rapidCompany, out EmailInfo emailInfo);

		ISmtpClient GetSmtpClient(string emailAddress);

		ISmtpClient GetSmtpClient(string emailAddress, out EmailInfo emailInfo);

		/// <summary>
		/// Has the same signatures as ISmtpClientConfigService, so callers can get details without
		/// creating a client.
		/// </summary>
		EmailInfo GetEmailInfo(NotificationEnums.EmailType emailType, CompanyEnums.RsmdbCompany rapidCompany);

		EmailInfo GetEmailInfo(string emailAddress);
	}
}
