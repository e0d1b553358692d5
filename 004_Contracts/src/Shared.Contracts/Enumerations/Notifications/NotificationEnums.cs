/*
 * Lists the kinds of notification email, each with a fixed integer value from 1 to 9.
 */
namespace Shared.Contracts.Enumerations.Notifications
{
	public class NotificationEnums
	{
		public enum EmailType
		{
			SolidQuote = 1,

			RapidQuote = 2,

			CustomerService = 3,
			
			Development_Notifications = 4,

			Development_Logs = 5,

			Sender = 6,

			Developer = 7,

			Administrator = 8,

			SystemRecipient = 9
		}
	}
}
