/*
 * Holds the SMTP host, port and sender account credentials for sending mail.
 */
namespace Shared.Contracts.Models.Notifications
{
	public class EmailInfo
	{
		public string Host { get; set; }

		public int Port { get; set; }

		public string Email { get; set; }

		public string Password { get; set; }
	}
}
