/*
 * Checks the static configuration service: registering the build configuration sets its container,
 * email configuration comes from whichever ISmtpClientProvider is registered and is cached, and
 * using it before a container is set, or setting a second container, throws. Each fact runs its
 * scenario in a new AppDomain through InFreshDomain, so the static container, RapidConfiguration
 * and the HttpRuntime cache always start empty. A failure comes back to the test domain as text.
 * TestSmtpClientProvider builds each address from its arguments and counts its calls, so the tests
 * can check both which arguments were passed and how often.
 */
using System;
using System.Web;
using Shared.Configurations;
using Shared.Contracts.Models.Configuration;
using Shared.Contracts.Models.Notifications;
using Shared.Contracts.Services;
using SimpleInjector;
using SolidQuoteApplicationConfiguration;
using ValmeDex.Contracts.Enumerations;
using Xunit;
using static Shared.Contracts.Enumerations.Company.CompanyEnums;
using static Shared.Contracts.Enumerations.Notifications.NotificationEnums;

namespace SolidQuote.Tests.Configuration
{
    public class ConfigurationSettingsServiceTests
    {
        // The container, RapidConfiguration and HttpRuntime.Cache are statics of one AppDomain:
        // each scenario runs in a fresh AppDomain (lambdas without captures cross it).
        static void InFreshDomain(Action scenario)
        {
            // The new domain takes this domain's setup information, so it has the same application
            // base and configuration and can load the test and service assemblies.
            var domain = AppDomain.CreateDomain("fresh", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The scenario goes over under the key "scenario", and DoCallBack runs RunScenario
                // inside the new domain, which reads it back from there.
                domain.SetData("scenario", scenario);
                domain.DoCallBack(RunScenario);
                // A null "failure" means the scenario passed; otherwise the assertion's message is
                // the exception text recorded in the other domain.
                var failure = (string)domain.GetData("failure");
                Assert.True(failure == null, failure);
            }
            finally { AppDomain.Unload(domain); }
        }

        /// <summary>
        /// Runs inside the fresh domain and catches every exception, storing its ToString under
        /// "failure" so the result can cross the domain boundary as a string.
        /// </summary>
        static void RunScenario()
        {
            try { ((Action)AppDomain.CurrentDomain.GetData("scenario"))(); }
            catch (Exception e) { AppDomain.CurrentDomain.SetData("failure", e.ToString()); }
        }

        // As the add-in starts: the shared container, then the caller's provider before the first resolve.
        static void StartAsAddIn()
        {
            SolidQuoteConfigurator.RegisterTypesForBuildConfiguration();
            ConfigurationSettingsService.Register<ISmtpClientProvider, TestSmtpClientProvider>(Lifestyle.Singleton);
        }

        [Fact]
        public void AddInStartAnswersTheRegisteredConfiguration() => InFreshDomain(() =>
        {
            SolidQuoteConfigurator.RegisterTypesForBuildConfiguration();
            var config = ConfigurationSettingsService.RapidConfiguration;
            Assert.Same(ConfigurationSettingsService.GetContainer().GetInstance<RapidConfiguration>(), config);
            // The test expects a freshly registered configuration to default its log level to
            // Information.
            Assert.Equal(LoggingType.Information, config.RapidLogLevel);
        });

        [Fact]
        public void EmailConfigurationTakesAddressesFromTheRegisteredProvider() => InFreshDomain(() =>
        {
            StartAsAddIn();
            var mail = ConfigurationSettingsService.RapidEmailConfiguration;
            // Every expected address is an email type and a company joined as
            // TestSmtpClientProvider builds them, so each assertion shows which pair the email
            // configuration asked the provider for.
            Assert.Equal("Sender.RM@test", mail.AdminEmail);
            Assert.Equal("CustomerService.IXREMEX@test", mail.CustomerServiceIXREMEXEmail);
            Assert.Equal("SystemRecipient.IXREMEX@test", mail.MailSettingsRecipient);
        });

        [Fact]
        public void UnsharedContainerServesItsEmailConfigurationSingleton() => InFreshDomain(() =>
        {
            // This path skips RegisterTypesForBuildConfiguration; the provider is registered after
            // the unshared container exists and before the first resolve.
            ConfigurationSettingsService.CreateUnsharedConainterAndInitialize();
            ConfigurationSettingsService.Register<ISmtpClientProvider, TestSmtpClientProvider>(Lifestyle.Singleton);
            var mail = ConfigurationSettingsService.RapidEmailConfiguration;
            Assert.Same(ConfigurationSettingsService.GetInstance<RapidEmailConfiguration>(), mail);
            Assert.Equal("Developer.IXREMEX@test", mail.DevEmail);
            Assert.NotNull(ConfigurationSettingsService.RapidConfiguration);
        });

        [Fact]
        public void UseBeforeSetContainerFails() => InFreshDomain(() =>
        {
            // No container has been set in this fresh domain, so all three accessors are expected
            // to throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => ConfigurationSettingsService.RapidConfiguration);
            Assert.Throws<InvalidOperationException>(() => ConfigurationSettingsService.RapidEmailConfiguration);
            Assert.Throws<InvalidOperationException>(() => ConfigurationSettingsService.GetEmailInfo(EmailType.Sender, RsmdbCompany.RM));
        });

        [Fact]
        public void SecondSetContainerFailsAndKeepsTheFirst() => InFreshDomain(() =>
        {
            // A null container is refused with ArgumentNullException and does not count as set,
            // because the registration that follows still succeeds.
            Assert.Throws<ArgumentNullException>(() => ConfigurationSettingsService.SetContainer(null));
            SolidQuoteConfigurator.RegisterTypesForBuildConfiguration();
            var first = ConfigurationSettingsService.GetContainer();
            Assert.Throws<InvalidOperationException>(() => SolidQuoteConfigurator.RegisterTypesForBuildConfiguration());
            Assert.Same(first, ConfigurationSettingsService.GetContainer());
        });

        [Fact]
        public void EmailConfigurationIsTakenFromTheCacheTheSecondTime() => InFreshDomain(() =>
        {
            StartAsAddIn();
            var first = ConfigurationSettingsService.RapidEmailConfiguration;
            // Calls is read after the first read, so an unchanged count after the second read
            // shows the provider was not asked again.
            var calls = TestSmtpClientProvider.Calls;
            Assert.Same(first, ConfigurationSettingsService.RapidEmailConfiguration);
            Assert.Equal(calls, TestSmtpClientProvider.Calls);
            // The cache key is written out here, so this test breaks if the service ever stores
            // the email configuration under another key.
            Assert.Same(first, HttpRuntime.Cache.Get("Shared.Configurations.ConfigurationSettingsService.EmailConfig"));
        });

        [Fact]
        public void GetEmailInfoPassesTypeAndCompanyToTheProvider() => InFreshDomain(() =>
        {
            StartAsAddIn();
            Assert.Equal("RapidQuote.RM@test", ConfigurationSettingsService.GetEmailInfo(EmailType.RapidQuote, RsmdbCompany.RM).Email);
            Assert.Equal("Development_Logs.CloudDDM@test", ConfigurationSettingsService.GetEmailInfo(EmailType.Development_Logs, RsmdbCompany.CloudDDM).Email);
        });

        public class TestSmtpClientProvider : ISmtpClientProvider
        {
            /// <summary>
            /// Static, so it counts calls from every instance, and it starts at zero in each fresh
            /// domain.
            /// </summary>
            public static int Calls;

            public EmailInfo GetEmailInfo(EmailType emailType, RsmdbCompany rapidCompany)
            {
                Calls++;
                // For example, Development_Logs with CloudDDM gives
                // "Development_Logs.CloudDDM@test".
                return new EmailInfo { Email = emailType + "." + rapidCompany + "@test" };
            }

            /// <summary>
            /// The remaining members throw NotSupportedException, so a scenario that reaches any of
            /// them fails.
            /// </summary>
            public EmailInfo GetEmailInfo(string emailAddress) => throw new NotSupportedException();
            public ISmtpClient GetSmtpClient(EmailType emailType, RsmdbCompany rapidCompany) => throw new NotSupportedException();
            public ISmtpClient GetSmtpClient(EmailType emailType, RsmdbCompany rapidCompany, out EmailInfo emailInfo) => throw new NotSupportedException();
            public ISmtpClient GetSmtpClient(string emailAddress) => throw new NotSupportedException();
            public ISmtpClient GetSmtpClient(string emailAddress, out EmailInfo emailInfo) => throw new NotSupportedException();
        }
    }
}
