namespace NorbeVex.ServiceContracts.SettingsManagement
{
	/// <summary>
	/// Defining constants that will be used in the AttributeClient and AttributeService
	/// </summary>
	public class AttributeConstants
	{
		///<summary>
		///Theme
		///</summary>
		public const string Theme = "Theme";
		///<summary>
		///Logo
		///</summary>
		public const string Logo = "Logo";
		///<summary>
		///Language
		///</summary>
		public const string Language = "Language";
		///<summary>
		///MasterPage
		///</summary>
		public const string MasterPage = "MasterPage";
		/// <summary>
		/// DateFormat String
		/// </summary>
		public const string DateFormat = "DateFormat";
        /// <summary>
        /// JQueryDateFormat String
        /// </summary>
        public const string JQueryDateFormat = "JQueryDateFormat";
		/// <summary>
		/// TenantAuthenticateSetting
		/// </summary>
		public const string TenantAuthenticateSetting = "TenantAuthenticateSetting";
		/// <summary>
		/// MaxPasswordAnswerFailureCount
		/// </summary>
		public const string MaxPasswordAnswerFailureCount = "MaxPasswordAnswerFailureCount";
		///<summary>
		///MaxPasswordFailureCount
		///</summary>
		public const string MaxPasswordFailureCount = "MaxPasswordFailureCount";
		///<summary>
		///CurrencyCulture
		///</summary>
		public const string CurrencyCulture = "CurrencyCulture";
		///<summary>
		///ExpirationDays
		///</summary>
		public const string UserPasswordExpiration = "ExpirationDays";
		///<summary>
		///UserConnectionString
		///</summary>
		public const string UserDetailsConnectionString = "UserConnectionString";
        /// <summary>
        /// WCFSharedKey
        /// </summary>
        public const string WCFSharedKey = "WCFSharedKey";
		///<summary>
		///ProductAnalytics
		///</summary>
		public const string DisableProductAnalytics = "EnableProductAnalytics";
        /// <summary>
        /// HomeRealm
        /// </summary>
        public const string HomeRealm = "HomeRealm";
        /// <summary>
        /// ShareUsers
        /// </summary>
        public const string ShareUsers = "ShareUsers";

		/// <summary>
		/// constant for setting key (tenant setting)
		/// </summary>
		public const string AutoApprovalTenantCreation = "AutoApprovalTenantCreation";

        /// <summary>
        /// ApplicationConnectionString
        /// </summary>
        public const string ApplicationConnectionString = "ApplicationConnectionString";
		/// <summary>
		/// Identity Provider
		/// </summary>
		public const string IdentityProvider = "IdProviders";
		/// <summary>
		/// Is Product Admin Tenant
		/// </summary>
		public const string IsProductAdminTenant = "IsProductAdminTenant";
		/// <summary>
		/// Tenant default authentication type
		/// </summary>
		public const string TenantDefaultAuthenticationType = "DefaultAuthenticationType";
		/// <summary>
		/// ID Providers
		/// </summary>
		public const string IdProviders = "IdProviders";
		/// <summary>
		/// Default Scopes
		/// </summary>
		public const string DefaultScopes = "DefaultScopes";
		/// <summary>
		/// Login Provider
		/// </summary>
		public const string LoginProvider = "LoginProvider";
	}
}
