/*
 * Looks up SMTP connection details either by email type and company or directly by email address.
 */
using Shared.Contracts.Enumerations.Company;
using Shared.Contracts.Enumerations.Notifications;
using Shared.Contracts.Models.Notifications;

namespace Shared.Contracts.Services
{
	public interface ISmtpClientConfigService
	{
		EmailInfo GetEmailInfo(NotificationEnums.EmailType emailType, CompanyEnums.RsmdbCompany rapidCompany);

		EmailInfo GetEmailInfo(string email);
	}
}
