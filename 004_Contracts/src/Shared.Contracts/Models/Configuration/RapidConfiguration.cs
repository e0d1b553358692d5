/*
 * Holds application settings as virtual properties, most of them get-only with built-in defaults,
 * so an environment supplies its own values by subclassing and overriding rather than by
 * assignment; a few properties have setters or are not virtual.
 */
using ValmeDex.Contracts.Enumerations;

namespace Shared.Contracts.Models.Configuration
{
	public class RapidConfiguration
	{
		/// <summary>
		/// Returns the runtime type name, so a subclass reports its own class name and an instance
		/// of the base class reports RapidConfiguration.
		/// </summary>
		public virtual string ConfigurationName
		{
			get { return GetType().Name; }
		}

		/// <summary>
		/// Get-only with no initializer, so it is false unless a subclass overrides it.
		/// </summary>
		public virtual bool RequireSSL { get; }

		public virtual bool UseUnsecureBinding { get; set; }

		public virtual bool Logging_EnableHeaders { get; set; }

		/// <summary>
		/// Defaults to true; unlike most settings here it has a setter, so callers can change it at
		/// run time as well as override it.
		/// </summary>
		public virtual bool EnableTls { get; set; } = true;
		
		public virtual string Braintree_Environment { get; } = "PRODUCTION";
		
		public virtual string Braintree_MerchantId { get; } = "<BRAINTREE_MERCHANT_ID>";
		
		public virtual string Braintree_PublicKey { get; } = "<BRAINTREE_PUBLIC_KEY>";
		
		public virtual string Braintree_PrivateKey { get; } = "<BRAINTREE_PRIVATE_KEY>";
		
		public virtual LoggingType RapidLogLevel { get; } = LoggingType.Information;

		public virtual string ApplicationPublicURL { get; } = "https://portal.example:443";

		public virtual string AuthorizeNetApiLoginID { get; } = "<AUTHORIZE_NET_API_LOGIN_ID>";

		public virtual string AuthorizeNetApiTransactionKey { get; } = "<AUTHORIZE_NET_TRANSACTION_KEY>";

		public virtual string AWS_BucketName { get; } = "solid-quote-files";

		public virtual string AWS_QuotesFolder { get; } = "CadQuote";

		public virtual string AwsAuthKey { get; } = "<AWS_AUTH_KEY>";
		
		public virtual string CloudDdmBaseAddress { get; } = "https://api.partner.example/frapi/";

		public virtual string DefaultPONumber { get; } = "SQ#00123";

		public virtual string FTP_InvalidItemsPath { get; } = "ftp://ftp.group.example/IXREMEX_NoInstantQuote/";

		public virtual string FTP_Password { get; } = "<FTP_PASSWORD>";

		public virtual string FTP_UserName { get; } = "quoteuser";

		public virtual string FTP_ValidItemsPath { get; } = "ftp://ftp.group.example/IXREMEX_Release1/";

		/// <summary>
		/// Not virtual, so a subclass cannot override it; it starts false and changes only by
		/// assignment, as do EnableRequestCapture and Logging_EnableFormParameters, which start
		/// true.
		/// </summary>
		public bool EnableVerboseLogging { get; set; }

		public virtual string LoginPagePath { get; } = "~/Account/Login.aspx";

		public virtual string LogOutRedirectionURL { get; } = "https://www.company.example";

		public virtual string NotificationLogRestUrl { get; } = "http://intranet.corp.example:19892/";

		public virtual string PasswordPlaceholder { get; } = "{password}";

		public virtual string PaypalApiUserNameRM { get; } = "invoices_api1.shop.example";

		public virtual string PaypalApiUserNameIXREMEX { get; } = "invoices_api1.corp.example";

		public virtual string PaypalPaymentCancelPath { get; } = "/Customer/Payment/Cancel.aspx";

		public virtual string PaypalPaymentReturnPath { get; } = "/Customer/Payment/Success.aspx";

		public virtual string RMS_RestUrl_RfqSubmissionsMicroservice { get; } = "http://apollo.corp.example:27546";

		public virtual string IXREMEXConnectionString { get; } = "Data Source=sqlserver.corp.example;Initial Catalog=RSMDB;Persist Security Info=True;User ID=quoteuser;Password=<DB_PASSWORD>";

		/// <summary>
		/// Holds a {0} format item inside the provider connection string, so it is not a complete
		/// connection string as stored and must be filled with one, for example through
		/// string.Format, before use.
		/// </summary>
		public virtual string IXREMEXEntitiesConnectionString { get; } = "metadata=res://*/RSMDB.csdl|res://*/RSMDB.ssdl|res://*/RSMDB.msl;provider=System.Data.SqlClient;provider connection string=';{0};multipleactiveresultsets=True;App=EntityFramework';";

		/// <summary>
		/// Port values here are strings, not numbers, so code that needs an int must parse them.
		/// </summary>
		public virtual string Server_EditQuoteItemServicePort { get; } = "444";

		public virtual string Server_ServerIp { get; } = "portal.example";

		public virtual string Server_ServicePort { get; } = "443";

		public virtual string Server_ServiceProtocol { get; } = "https://";

		/// <summary>
		/// A separate literal that is not built from Server_ServiceProtocol, Server_ServerIp and
		/// Server_ServicePort, so overriding those parts leaves this and ApplicationPublicURL
		/// unchanged.
		/// </summary>
		public virtual string Server_SiteAddress { get; } = "https://portal.example:443/";

		public virtual string SslPort { get; } = "443";

		public virtual string TRGIntranetRestUrl { get; } = "http://intranet.corp.example:19892/api";
		
		public virtual string EmailServiceProxyBaseUrl { get; } = "http://intranet.corp.example:19892/api";

		public virtual string UrlPlaceholder { get; } = "{url}";

		public virtual bool UseAutoQuote { get; } = true;

		public virtual bool UseCustomerInfoSevice { get; } = true;

		public virtual string UserNamePlaceholder { get; } = "{userName}";

		public virtual bool UseSalesforceService { get; } = true;

		public bool EnableRequestCapture { get; set; } = true;

		public bool Logging_EnableFormParameters { get; set; } = true;

		/// <summary>
		/// Both virtual and settable, so a subclass can override it and callers can also assign it;
		/// it defaults to true.
		/// </summary>
		public virtual bool Logging_EnableRequestParameters { get; set; } = true;
	}
}
