/*
 * Holds the key names of exception messages as string members whose values equal their own names,
 * so the compiler catches a misspelled key wherever a member is used instead of a literal. Members
 * are split between const and public static fields. Const values are copied into calling
 * assemblies at compile time. Static fields are read at run time and can be reassigned by any
 * code, which changes the key for every later reader. The class has no instance members but is not
 * static, so it can still be instantiated.
 */
using System;

namespace NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement
{
    using System.Diagnostics;

    [DebuggerStepThrough]
    public class ResourceConstants
    {
        #region Exception Messages
        /// <summary>
        /// Every const here keeps value and name identical; a new key that follows the same pattern
        /// lets the member name alone show which entry it selects.
        /// </summary>
        public const string Exception_TokenValidationFailed = "Exception_TokenValidationFailed";
        public const string Exception_ServerFullyThrottled = "Exception_ServerFullyThrottled";
        /// <summary>
        /// Reusing a member name fails to compile, but two members may silently share one value, so
        /// a new key needs its value checked against the existing ones as well as its name.
        /// </summary>
        public const string Exception_AuthCodeFetchFromStore = "Exception_AuthCodeFetchFromStore";
        public const string Exception_AuthenticationFailed = "Exception_AuthenticationFailed";
        public const string Exception_AuthenticationInfoInvalid = "Exception_AuthenticationInfoInvalid";
        public const string Exception_AuthenticationTypeMismatch = "Exception_AuthenticationTypeMismatch";
        public const string Exception_AuthHeaderNullOrEmpty = "Exception_AuthHeaderNullOrEmpty";
        public const string Exception_AuthProviderFetchFailed = "Exception_AuthProviderFetchFailed";
        public const string Exception_AuthProviderInferenceFailed = "Exception_AuthProviderInferenceFailed";
        public const string Exception_AuthTypesFetchFailed = "Exception_AuthTypesFetchFailed";
        public const string Exception_ClaimMapInvalid = "Exception_ClaimMapInvalid";
        public const string Exception_ClaimsNotReceived = "Exception_ClaimsNotReceived";
        public const string Exception_ClientAddFailed = "Exception_ClientAddFailed";
        public const string Exception_ClientDeleteFailed = "Exception_ClientDeleteFailed";
        public const string Exception_ClientDoesntAllowScopeStorage = "Exception_ClientDoesntAllowScopeStorage";
        public const string Exception_ClientDuplicateNameCheckFailed = "Exception_ClientDuplicateNameCheckFailed";
        public const string Exception_ClientDuplicateUriCheckFailed = "Exception_ClientDuplicateUriCheckFailed";
        public const string Exception_ClientFetchFailed = "Exception_ClientFetchFailed";
        public const string Exception_ClientIdentifierInvalid = "Exception_ClientIdentifierInvalid";
        public const string Exception_ClientNotFound = "Exception_ClientNotFound";
        public const string Exception_ClientRedirectUriEmptyOrInvalid = "Exception_ClientRedirectUriEmptyOrInvalid";        
        public const string Exception_ClientSearchFailed = "Exception_ClientSearchFailed";
        public const string Exception_ClientSubjectParametersNullOrEmpty = "Exception_ClientSubjectParametersNullOrEmpty";
        public const string Exception_ClientUpdateFailed = "Exception_ClientUpdateFailed";
        public const string Exception_CompanyCodeInvalid = "Exception_CompanyCodeInvalid";
        public const string Exception_ConsentInvalidOrNull = "Exception_ConsentInvalidOrNull";
        public const string Exception_DuplicateClientDetails = "Exception_DuplicateClientDetails";
        public const string Exception_DuplicateClientName = "Exception_DuplicateClientName";
        public const string Exception_DuplicateClientUri = "Exception_DuplicateClientUri";
        public const string Exception_ExternalIdentityInvalid = "Exception_ExternalIdentityInvalid";
        public const string Exception_InvalidAuthCode = "Exception_InvalidAuthCode";
        public const string Exception_InvalidAuthInfo = "Exception_InvalidAuthInfo";
        public const string Exception_InvalidLDAPAdminUserInfo = "Exception_InvalidLDAPAdminUserInfo";
        public const string Exception_InvalidLDAPConnectionInfo = "Exception_InvalidLDAPConnectionInfo";
        public const string Exception_InvalidLDAPCredentials = "Exception_InvalidLDAPCredentials";
        public const string Exception_InvalidTenantId = "Exception_InvalidTenantId";
        public const string Exception_InvalidUserInfo = "Exception_InvalidUserInfo";
        public const string Exception_LDAPAuthenticationFailed = "Exception_LDAPAuthenticationFailed";
        public const string Exception_LDAPLoginFailure = "Exception_LDAPLoginFailure";
        public const string Exception_LicenseException = "Exception_LicenseException";

        /// <summary>
        /// From here the members are writable static fields; because they are not const they cannot
        /// appear in switch case labels or attribute arguments, and an assignment anywhere affects
        /// all later readers in the process.
        /// </summary>
        public static string Exception_ErrorGenericMessage = "Exception_ErrorGenericMessage";
        /// <summary>
        /// The value matches the member name character for character, so any resource entry keyed
        /// by it must use the same text.
        /// </summary>
        public static string Exception_AuthHeaderParamertersNullOrEmpty = "Exception_AuthHeaderParamertersNullOrEmpty";
        public static string Exception_RequestorIdentificationFailed = "Exception_RequestorIdentificationFailed";
        public static string Exception_AuthServerCertificateSecretNull = "Exception_AuthServerCertificateSecretNull";
        public static string Exception_CertificateSecretDecryption = "Exception_CertificateSecretDecryption";

        public static string Exception_ClientIdMissing = "Exception_ClientIdMissing";
        public static string Exception_ClientsTenantFetchFailed = "Exception_ClientsTenantFetchFailed";
        public static string Exception_InvalidRedirectUri = "Exception_InvalidRedirectUri";

        public static string Exception_RedirectUriMismatch = "Exception_RedirectUriMismatch";
        public static string Exception_ScopeResponseTypeMismatch = "Exception_ScopeResponseTypeMismatch";

        public static string Exception_NonceMissing = "Exception_NonceMissing";
        public static string Exception_RequestStale = "Exception_RequestStale";
        public static string Exception_ThrottleConfigNotFound = "Exception_ThrottleConfigNotFound";

        public static string Exception_NoScopes = "Exception_NoScopes";

        /// <summary>
        /// The five FedMeta keys are static and writable like the fields above.
        /// </summary>
        public static string Exception_FedMetaSave_Failed = "Exception_FedMetaSave_Failed";
        public static string Exception_FedMetaGet_Failed = "Exception_FedMetaGet_Failed";
        public static string Exception_FedMetaRefresh_Failed = "Exception_FedMetaRefresh_Failed";
        public static string Exception_FedMeta_Exception = "Exception_FedMeta_Exception";
        public static string Exception_FedMetaDelete_Failed = "Exception_FedMetaDelete_Failed";

        /// <summary>
        /// These two keys use the FedMetadata prefix rather than FedMeta, so a search on one prefix
        /// alone does not find the other group.
        /// </summary>
        public static string Exception_FedMetadata_TokenExpired = "Exception_FedMetadata_TokenExpired";
        public static string Exception_FedMetadata_TokenNotReady = "Exception_FedMetadata_TokenNotReady";
        /// <summary>
        /// Back to const up to the end of the region; these values are fixed inside any assembly
        /// compiled against this one and change there only when that assembly is rebuilt.
        /// </summary>
        public const string Exception_NoMultiAccessClientsFound = "Exception_NoMultiAccessClientsFound";
        public const string Exception_NotImplemented = "Exception_NotImplemented";
        public const string Exception_PasswordInvalid = "Exception_PasswordInvalid";
        public const string Exception_PasswordUpdateFailed = "Exception_PasswordUpdateFailed";
        public const string Exception_ProviderIdInvalid = "Exception_ProviderIdInvalid";
        public const string Exception_RequestProcessing = "Exception_RequestProcessing";
        public const string Exception_ScopeFetchFailed = "Exception_ScopeFetchFailed";
        public const string Exception_SecurityAnswerInvalid = "Exception_SecurityAnswerInvalid";
        public const string Exception_SecurityQuestionInvalid = "Exception_SecurityQuestionInvalid";
        public const string Exception_SettingGetFailed = "Exception_SettingGetFailed";
        public const string Exception_StaleAuthCode = "Exception_StaleAuthCode";
        public const string Exception_SubjectAddFailed = "Exception_SubjectAddFailed";
        public const string Exception_SubjectConsentMappingDuplicate = "Exception_SubjectConsentMappingDuplicate";
        public const string Exception_SubjectDeleteFailed = "Exception_SubjectDeleteFailed";
        public const string Exception_SubjectFetchFailed = "Exception_SubjectFetchFailed";
        public const string Exception_SubjectSaveFailed = "Exception_SubjectSaveFailed";
        public const string Exception_SubjectSearchFailed = "Exception_SubjectSearchFailed";
        public const string Exception_SubjectUpdateFailed = "Exception_SubjectUpdateFailed";
        public const string Exception_TenantIdentifierInvalid = "Exception_TenantIdentifierInvalid";
        public const string Exception_TenantLicenseNotFound = "Exception_TenantLicenseNotFound";
        public const string Exception_UserAccountLocked = "Exception_UserAccountLocked";
        public const string Exception_UserAuthenticationTypeMissing = "Exception_UserAuthenticationTypeMissing";
        public const string Exception_UserAuthTypeInferenceFailed = "Exception_UserAuthTypeInferenceFailed";
        public const string Exception_UserDeactivated = "Exception_UserDeactivated";
        public const string Exception_UserException = "Exception_UserException";
        public const string Exception_UserFetch = "Exception_UserFetch";
        public const string Exception_UserInfoMissing = "Exception_UserInfoMissing";
        public const string Exception_UserNameInvalid = "Exception_UserNameInvalid";
        public const string Exception_UserNotApproved = "Exception_UserNotApproved";
        public const string Exception_UserPasswordExpired = "Exception_UserPasswordExpired";
        public const string Exception_UserPasswordPenultimateAttempt = "Exception_UserPasswordPenultimateAttempt";
        public const string Exception_UserRegistrationFailed = "Exception_UserRegistrationFailed";
        public const string Exception_UserRegistrationInfoInvalid = "Exception_UserRegistrationInfoInvalid";
        public const string Exception_UserSecurityCheckFailed = "Exception_UserSecurityCheckFailed";
        public const string Exception_UserSecurityQuestionWrong = "Exception_UserSecurityQuestionWrong";
        #endregion
    }
}
