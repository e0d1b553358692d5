/*
 * Console program that prints the shared configuration and e-mail settings after putting its own
 * SMTP client provider into the shared container. Main sets the provider's static domain first. It
 * then registers the build-configuration types and the provider, and only after that reads the
 * configuration properties. ExampleSmtpClientProvider derives every address and host from that
 * static Domain, so the domain has to be set before any lookup reaches it. Its GetSmtpClient
 * overloads all throw, so this program can read addresses but cannot send mail.
 */
using System;
using Shared.Configurations;
using Shared.Contracts.Enumerations.Company;
using Shared.Contracts.Enumerations.Notifications;
using Shared.Contracts.Models.Notifications;
using Shared.Contracts.Services;
using SimpleInjector;
using SolidQuoteApplicationConfiguration;

namespace ConfigurationExample
{
    // What the add-in does at start: build the shared container, hand in its own SMTP client provider,
    // then read the configuration and the e-mail addresses through ConfigurationSettingsService.
    // Usage: ConfigurationExample.exe [mail domain]   (default: mail.example)
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Set before anything else, because every address the provider builds ends in this
            // static field; with no argument the domain is mail.example.
            ExampleSmtpClientProvider.Domain = args.Length > 0 ? args[0] : "mail.example";

            SolidQuoteConfigurator.RegisterTypesForBuildConfiguration();
            // before the first resolve: SimpleInjector locks the container then
            ConfigurationSettingsService.Register<ISmtpClientProvider, ExampleSmtpClientProvider>(Lifestyle.Singleton);

            var config = ConfigurationSettingsService.RapidConfiguration;
            Console.WriteLine("RapidConfiguration: " + config.ConfigurationName);
            Console.WriteLine("  RapidLogLevel         = " + config.RapidLogLevel);
            Console.WriteLine("  ApplicationPublicURL  = " + config.ApplicationPublicURL);
            Console.WriteLine("  AWS_BucketName        = " + config.AWS_BucketName);
            Console.WriteLine("  EnableTls             = " + config.EnableTls);

            var mail = ConfigurationSettingsService.RapidEmailConfiguration;
            Console.WriteLine("RapidEmailConfiguration: " + mail.ConfigurationName);
            Console.WriteLine("  AdminEmail                  = " + mail.AdminEmail);
            Console.WriteLine("  CustomerServiceRMEmail      = " + mail.CustomerServiceRMEmail);
            Console.WriteLine("  CustomerServiceIXREMEXEmail = " + mail.CustomerServiceIXREMEXEmail);
            Console.WriteLine("  DevEmail                    = " + mail.DevEmail);
            Console.WriteLine("  MailSettingsEmailSender     = " + mail.MailSettingsEmailSender);
            Console.WriteLine("  MailSettingsNetworkUserName = " + mail.MailSettingsNetworkUserName);
            Console.WriteLine("  MailSettingsRecipient       = " + mail.MailSettingsRecipient);
            Console.WriteLine("  InvoicesRmEmail (fixed)     = " + mail.InvoicesRmEmail);

            // If the service passes this call on to ExampleSmtpClientProvider, RapidQuote and RM
            // give the mailbox rapidquote.rm@ plus the domain, the host smtp. plus the domain, and
            // port 587.
            var info = ConfigurationSettingsService.GetEmailInfo(NotificationEnums.EmailType.RapidQuote, CompanyEnums.RsmdbCompany.RM);
            Console.WriteLine("GetEmailInfo(RapidQuote, RM) = " + info.Email + " via " + info.Host + ":" + info.Port);
        }
    }

    // The caller's provider: one mailbox per e-mail type and company, under the given domain.
    public class ExampleSmtpClientProvider : ISmtpClientProvider
    {
        /// <summary>
        /// Static, so the instance the container creates sees the value Main set; while it is still
        /// null, the concatenation below gives addresses that end in "@".
        /// </summary>
        public static string Domain;

        public EmailInfo GetEmailInfo(NotificationEnums.EmailType emailType, CompanyEnums.RsmdbCompany rapidCompany)
        {
            return GetEmailInfo((emailType + "." + rapidCompany).ToLowerInvariant() + "@" + Domain);
        }

        /// <summary>
        /// The host is "smtp." followed by everything after the first '@'. An address without '@'
        /// makes IndexOf return -1, so the whole address follows "smtp.". The port is always 587.
        /// </summary>
        public EmailInfo GetEmailInfo(string emailAddress)
        {
            return new EmailInfo { Email = emailAddress, Host = "smtp." + emailAddress.Substring(emailAddress.IndexOf('@') + 1), Port = 587 };
        }

        // This example only reads addresses; it sends no mail.
        public ISmtpClient GetSmtpClient(NotificationEnums.EmailType emailType, CompanyEnums.RsmdbCompany rapidCompany) { throw new NotSupportedException(); }

        public ISmtpClient GetSmtpClient(NotificationEnums.EmailType emailType, CompanyEnums.RsmdbCompany rapidCompany, out EmailInfo emailInfo) { throw new NotSupportedException(); }

        public ISmtpClient GetSmtpClient(string emailAddress) { throw new NotSupportedException(); }

        public ISmtpClient GetSmtpClient(string emailAddress, out EmailInfo emailInfo) { throw new NotSupportedException(); }
    }
}
