/*
 * Mirrors the properties and Send overloads of System.Net.Mail.SmtpClient with the same names and
 * types, so a thin wrapper can forward each call and tests can supply a fake.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;

namespace Shared.Contracts.Services
{
	/// <summary>
	/// Provides an abstraction to the System.Net.Mail.SmtpClient,
	/// allowing for better DI and unit testing
	/// </summary>
	public interface ISmtpClient : IDisposable
	{
		X509CertificateCollection ClientCertificates { get; }

		bool EnableSsl { get; set; }

		string PickupDirectoryLocation { get; set; }

		SmtpDeliveryFormat DeliveryFormat { get; set; }

		SmtpDeliveryMethod DeliveryMethod { get; set; }

		ServicePoint ServicePoint { get; }

		int Timeout { get; set; }

		ICredentialsByHost Credentials { get; set; }

		bool UseDefaultCredentials { get; set; }

		string TargetName { get; set; }

		string Host { get; set; }

		int Port { get; set; }

		void Dispose();

		void Send(MailMessage message);

		/// <summary>
		/// Matches SmtpClient's string overload, where recipients is a single string that can hold
		/// several addresses separated by commas.
		/// </summary>
		void Send(string from, string recipients, string subject, string body);
	}
}
