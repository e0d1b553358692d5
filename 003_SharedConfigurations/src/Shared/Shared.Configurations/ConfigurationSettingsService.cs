namespace Shared.Configurations
{
  using System;
  using System.Web;
  using Shared.Contracts.Enumerations.Company;
  using Shared.Contracts.Enumerations.Notifications;
  using Shared.Contracts.Models.Configuration;
  using Shared.Contracts.Models.Notifications;
  using Shared.Contracts.Services;
  using SimpleInjector;

  public class ConfigurationSettingsService
  {
    /// <summary>
    /// HttpRuntime.Cache is shared by the whole application, so this key must stay unique within
    /// it.
    /// </summary>
    private const string EmailConfigCacheKey = "Shared.Configurations.ConfigurationSettingsService.EmailConfig";
    private const int EmailConfigCacheDurationMinutes = 60;

    private static Container _container;
    private static RapidConfiguration rapidConfiguration;

    //Note: If you want to share this Container Creation with another library or project you can do so by
    //1)Make the Container static and able to be called (public)
    //2)calling SetContainer in unshared project to initialize the same container under the hood.
    //3)Use GetInstance to obtain a static on the entry shared by both (in this case RapidConfiguration)
    public static void CreateUnsharedConainterAndInitialize()
    {
      // SetContainer must run first because the Register calls below go through _container.
      SetContainer(new Container());
      _container.Register<RapidEmailConfiguration, RapidEmailConfiguration>(Lifestyle.Singleton);
      _container.RegisterSingleton<RapidConfiguration, RapidConfiguration>();
    }

    // Used by consumers that want to register services in the container
    public static void Register<TService, TImplementation>(Lifestyle lifestyle)
        where TService : class
        where TImplementation : class, TService
    {
      // Fails with NullReferenceException before SetContainer. Simple Injector locks the container
      // after its first resolve, so registrations must come before any configuration is read.
      _container.Register<TService, TImplementation>(lifestyle);
    }

    // Used by Async notifications service to register the container. Without registration an 
    // empty container is given to the config service and no conigurations are loaded
    public static void SetContainer(Container container)
    {
      if (container == null)
      {
        throw new ArgumentNullException("container");
      }

      // Only one container per process, so CreateUnsharedConainterAndInitialize also throws if
      // SetContainer already ran or if it is called twice.
      if (_container != null)
      {
        throw new InvalidOperationException("SetContainer was called more than once, this can result in lost registrations");
      }

      _container = container;
    }

    public static Container GetContainer()
    {
      // Returns null until SetContainer has been called.
      return _container;
    }

    public static RapidConfiguration RapidConfiguration
    {
      get
      {
        if (_container == null)
        {
          throw new InvalidOperationException("ConfigService was used before SetContainer was called");
        }
        // Unlike the email config, this stays in a static field for the life of the process and is
        // never refreshed. With no locking, concurrent first reads may each resolve an instance
        // before one is kept.
        return rapidConfiguration ?? (rapidConfiguration = _container.GetInstance<RapidConfiguration>());
      }
    }

    public static RapidEmailConfiguration RapidEmailConfiguration
    {
      get
      {
        if (_container == null)
        {
          throw new InvalidOperationException("ConfigService was used before SetContainer was called");
        }

        // A miss or expiry rebuilds the config. With the singleton registration in
        // CreateUnsharedConainterAndInitialize, GetInstance hands back the same object, so
        // Initialize rewrites that shared instance every hour.
        var rapidEmailConfiguration = GetEmailConfigFromCache();
        if (rapidEmailConfiguration == null)
        {
          rapidEmailConfiguration = _container.GetInstance<RapidEmailConfiguration>();
          if (rapidEmailConfiguration == null)
          {
            throw new Exception(string.Format("Type {0} must be registered before it can be instantiated", typeof(RapidEmailConfiguration)));
          }

          // Initialize must finish before StoreIntoCache. If any provider lookup throws, nothing
          // is cached and the next access tries again.
          Initialize(rapidEmailConfiguration);
          StoreIntoCache(rapidEmailConfiguration);
        }

        return rapidEmailConfiguration;
      }
    }

    // Convenience method to get email info from smtpclient provider
    public static EmailInfo GetEmailInfo(NotificationEnums.EmailType emailType, CompanyEnums.RsmdbCompany rapidCompany)
    {
      return GetInstance<ISmtpClientProvider>().GetEmailInfo(emailType, rapidCompany);
    }

    // Returns an instance of a given registered service
    public static TService GetInstance<TService>() where TService : class
    {
      if (_container == null)
      {
        throw new InvalidOperationException("ConfigService was used before SetContainer was called");
      }
      return _container.GetInstance<TService>();
    }

    // Because we want an instance of RapidEmailConfiguration to be shared in the cache, but wish to have general object 
    // services removed for testability and workflow, this ConfigService holds the logic about email addresses. Here we expose
    // those email addresses from the smtpclient provider.
    private static void Initialize(RapidEmailConfiguration emailConfig)
    {
      // Every GetEmailInfo call resolves ISmtpClientProvider from the container, so that service
      // must be registered before this property is first read.
      emailConfig.AdminEmail = GetEmailInfo(NotificationEnums.EmailType.Sender, CompanyEnums.RsmdbCompany.RM).Email;
      emailConfig.AddSteveToCC = false;
      emailConfig.CustomerServiceRMEmail = GetEmailInfo(NotificationEnums.EmailType.CustomerService, CompanyEnums.RsmdbCompany.RM).Email;
      emailConfig.CustomerServiceIXREMEXEmail = GetEmailInfo(NotificationEnums.EmailType.CustomerService, CompanyEnums.RsmdbCompany.IXREMEX).Email;
      emailConfig.DevEmail = GetEmailInfo(NotificationEnums.EmailType.Developer, CompanyEnums.RsmdbCompany.IXREMEX).Email;
      emailConfig.InvoicesRmEmail = "rm-invoices@company.example";
      emailConfig.InvoicesIxremexEmail = "ixremex-invoices@company.example";
      emailConfig.MailSettingsDevTeamEmail = GetEmailInfo(NotificationEnums.EmailType.Developer, CompanyEnums.RsmdbCompany.IXREMEX).Email;
      emailConfig.MailSettingsEmailSender = GetEmailInfo(NotificationEnums.EmailType.Sender, CompanyEnums.RsmdbCompany.IXREMEX).Email;
      emailConfig.MailSettingsEmailSender3d = "3dprint@company.example";
      emailConfig.MailSettingsEmailSenderRm = GetEmailInfo(NotificationEnums.EmailType.Sender, CompanyEnums.RsmdbCompany.RM).Email;
      emailConfig.MailSettingsNetworkUserName = GetEmailInfo(NotificationEnums.EmailType.Administrator, CompanyEnums.RsmdbCompany.IXREMEX).Email;
      emailConfig.MailSettingsRecipient = GetEmailInfo(NotificationEnums.EmailType.SystemRecipient, CompanyEnums.RsmdbCompany.IXREMEX).Email;
      emailConfig.MailSettingsTestEmailAddress = "test@test.test";
      emailConfig.MikeEmail = "person.a@company.example";
      emailConfig.ProblemQuoteEmail = GetEmailInfo(NotificationEnums.EmailType.Sender, CompanyEnums.RsmdbCompany.IXREMEX).Email;
      emailConfig.RapidQuoteEmail = GetEmailInfo(NotificationEnums.EmailType.Sender, CompanyEnums.RsmdbCompany.IXREMEX).Email;
      emailConfig.RapidQuoteRmEmail = GetEmailInfo(NotificationEnums.EmailType.Sender, CompanyEnums.RsmdbCompany.RM).Email;
      emailConfig.SalesforceMail_3ad = "agent.b@mail.example";
      emailConfig.SalesforceMail_CEO_RM = "nh-rm-ceo@company.example";
      emailConfig.SalesforceMail_CEO_IXREMEX = "nh-ixremex-ceo@company.example";
      emailConfig.SalesforceMail_Greg = "person.c@agency.example";
      emailConfig.SalesforceMail_HouseAccount = "api@manufacturing.example";
      emailConfig.SalesforceMail_Jill = "person.d@company.example";
      emailConfig.SalesforceMail_Kristen = "person.e@agency.example";
      emailConfig.SalesforceMail_Marketing = "nh-marketing@company.example";
      emailConfig.SalesforceMail_IXREMEX_eRapidManufacturing = GetEmailInfo(NotificationEnums.EmailType.Sender, CompanyEnums.RsmdbCompany.IXREMEX).Email;
      emailConfig.SalesforceMail_Sam = "person.f@partner.example";
      emailConfig.SalesforceMailCC_RGlenn = "person.g@company.example";
      emailConfig.SalesforceMailCC_SGarron = "person.h@company.example;";
      emailConfig.SalesforceMailCustomerServiceRM = GetEmailInfo(NotificationEnums.EmailType.CustomerService, CompanyEnums.RsmdbCompany.RM).Email;
      emailConfig.SalesforceMailCustomerServiceIXREMEX = GetEmailInfo(NotificationEnums.EmailType.CustomerService, CompanyEnums.RsmdbCompany.IXREMEX).Email;
      emailConfig.SalesRepEmptyEmail = "person.i@company.example";
      emailConfig.TylerEmail = "person.i@company.example";
      emailConfig.UserCreatedEmailSubject = "Action Required! Confirm myRapid User Creation ";
    }

    // Caching of email config on the web server for a limited time.
    private static void StoreIntoCache(RapidEmailConfiguration rapidEmailConfiguration)
    {
      // Cache.Add never replaces an entry that is already present, so when two requests rebuild at
      // once the first stored object stays cached. Expiry is absolute, 60 minutes after storing,
      // and reads do not extend it.
      HttpRuntime.Cache.Add(EmailConfigCacheKey, rapidEmailConfiguration, null,
        DateTime.Now.AddMinutes(EmailConfigCacheDurationMinutes), System.Web.Caching.Cache.NoSlidingExpiration,
        System.Web.Caching.CacheItemPriority.Normal, null);
    }

    private static RapidEmailConfiguration GetEmailConfigFromCache()
    {
      // The "as" cast gives null when the entry is missing, expired or of another type, and any of
      // these triggers a rebuild.
      return HttpRuntime.Cache.Get(EmailConfigCacheKey) as RapidEmailConfiguration;
    }
  }
}
