/*
 * Collects the names of the application settings the auth server reads, one string constant per
 * setting. They cover general server behaviour, external identity-provider credentials, view
 * placeholders and page locations, and tenancy and redirect options. The values are keys, not the
 * settings themselves. They are the kind of string that IAppSettingsProvider.GetValue<T> takes as
 * propertyName. Because these are const, each value is compiled into every assembly that uses it,
 * so a changed value reaches those callers only after they are rebuilt.
 */
namespace NorbeVex.AuthServer.Core.Ancilliary
{
    /// <summary>
    /// App setting path constants
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public static class AppSettingConstants
    {
        public const string ThrottleWindow = "ThrottleWindow";
        public const string MemoryCacheExpiryTimeDefault = "MemoryCacheExpiryTimeDefault";
        /// <summary>
        /// Several values differ from their constant names. AuthServerPublicCertificateName holds
        /// "PublicCertificateName" and PerfTimerKey holds "EnablePerformanceTimer". Configuration
        /// entries follow the value, not the constant's name.
        /// </summary>
        public const string AuthServerPublicCertificateName = "PublicCertificateName";
        public const string AuthServerPvtCertificateName = "PrivateCertificateName";
        public const string DisableSSLCertificateCheck = "DisableSSLCertificateCheck";
        public const string LogExceptions = "LogExceptions";
        /// <summary>
        /// The constants ending in Key still hold plain setting names; the suffix does not appear
        /// in the values.
        /// </summary>
        public const string PerfTimerKey = "EnablePerformanceTimer";
        public const string LogOffAutoRedirectionKey = "LogOffAutoRedirectionEnabled";
        public const string EventsLoggingKey = "EventsLoggingEnabled";
        public const string DefaultAccessTokenTypeKey = "DefaultAccessTokenType";
        public const string AuthIssuerKey = "AuthIssuer";
        public const string AudienceKey = "Audience";
        public const string StateTokenTtl = "StateTokenTtl";


        /// <summary>
        /// Credential keys come in Id and Secret pairs, one pair per external provider. The MSFT
        /// pair holds "MicrosoftAppId" and "MicrosoftAppSecret", spelled out in full.
        /// </summary>
        public const string LinkedInAppId = "LinkedInAppId";
        public const string LinkedInAppSecret = "LinkedInAppSecret";
        public const string GoogleAppId = "GoogleAppId";
        public const string GoogleAppSecret = "GoogleAppSecret";
        public const string FacebookAppId = "FacebookAppId";
        public const string FacebookAppSecret = "FacebookAppSecret";
        public const string MSFTAppId = "MicrosoftAppId";
        public const string MSFTAppSecret = "MicrosoftAppSecret";
        public const string TwitterAppId = "TwitterAppId";
        public const string TwitterAppSecret = "TwitterAppSecret";
        /// <summary>
        /// IAppSettingsProvider exposes dictionaries with matching names: IdProviderErrorKeys,
        /// AuthenticationTypeClaimMaps and LDAPAttributeClaimMap.
        /// </summary>
        public const string IdProviderErrorKey = "IdProviderErrorKey";
        public const string AuthTypeClaimMap = "AuthenticationTypeClaimMap";
        public const string LDAPAttributeClaimMap = "LDAPAttributeClaimMap";
        /// <summary>
        /// The first six placeholder values spell "PlaceHolder" with a capital H, but
        /// CompanyCodeResult, RegistrationSuccess and Locale use "Placeholder". Copy each value
        /// exactly as written rather than deriving it from the constant name.
        /// </summary>
        public const string ConsentPlaceholder = "ConsentPlaceHolder";
        public const string LoginPlaceholder = "LoginPlaceHolder";
        public const string FirsttimeUserPlaceholder = "FirsttimeUserPlaceHolder";
        public const string PasswordChangePlaceholder = "PasswordChangePlaceHolder";
        public const string RegistrationPlaceholder = "RegistrationPlaceHolder";
        public const string ChangePasswordPlaceholder = "ChangePasswordPlaceHolder";
        /// <summary>
        /// CompanyCodeResult and RegistrationSuccess each have both a placeholder key and a
        /// location key.
        /// </summary>
        public const string CompanyCodeResultPlaceholder = "CompanyCodeResultPlaceholder";
        public const string CompanyCodeResultLocation = "CompanyCodeResultLocation";
        public const string RegistrationSuccessPlaceholder = "RegistrationSuccessPlaceholder";
        public const string RegistrationSuccessLocation = "RegistrationSuccessLocation";
        public const string ConsentViewPageLocation = "ConsentViewPageLocation";
        public const string LoginViewPageLocation = "LoginViewPageLocation";
        public const string LogoutViewPageLocation = "LogoutViewPageLocation";
        public const string ErrorViewPageLocation = "ErrorViewPageLocation";
        public const string FirsttimeUserPageLocation = "FirsttimeUserPageLocation";
        public const string PasswordChangePageLocation = "PasswordChangePageLocation";
        public const string ChangePasswordPageLocation = "ChangePasswordPageLocation";
        public const string RegistrationPageLocation = "RegistrationPageLocation";
        public const string FormPostPageLocation = "FormPostPageLocation";
        /// <summary>
        /// The value is "EnabledTenancyMode", not "TenancyMode". TenancyModes elsewhere in the core
        /// lists MultiTenancy, SingleTenant and TenantCode.
        /// </summary>
        public const string TenancyMode = "EnabledTenancyMode";
        public const string CelloAuthProviderId = "CelloAuthProviderId";
        public const string SocialLoginsProviderId = "SocialLoginsProviderId";
        public const string LDAPAuthProviderId = "LDAPAuthProviderId";
        /// <summary>
        /// Unlike its neighbours, this value is the LDAP attribute name objectCategory itself
        /// rather than a setting name. LDAPConstants.LDAPObjectCategorySearchString filters on the
        /// same attribute.
        /// </summary>
        public const string LDAPObjectCategory = "objectCategory";
        public const string CookieDomain = "CookieDomain";
        
        public const string DefaultUserPassword = "DefaultUserPassword";
        public const string EnableMultiTenantClientLookup = "EnableMultiTenantClientLookup";
        public const string SingleTenantCompanyCode = "SingleTenantCompanyCode";
        public const string ClientApplicationUri = "ClientApplicationUri";
        public const string TenantSelfRegistrationUriSegment = "TenantSelfRegistrationUriSegment";
        public const string RedirectUriFallbackEnabled = "RedirectUriFallbackEnabled";
        public const string AuthorizationCallbackUriSegment = "AuthorizationCallbackUriSegment";
        public const string VirtualDirectoryPath = "VirtualDirectoryPath";
        public const string ClientErrorUriSegments = "ClientErrorUriSegments";
        /// <summary>
        /// The value reads "RedirecttoClientOnError", which does not match the constant's spelling.
        /// </summary>
        public const string Redirect2ClientOnError = "RedirecttoClientOnError";
        public const string EnableLoginRequestStale = "EnableLoginRequestStale";
        public const string LocalePlaceholder = "LocalePlaceholder";
    }
}
