/*
 * Handles a user's sign-in, profile claims, password changes and registration for a tenant,
 * passing the real work to services taken from ServiceLocator. Most public flows first turn a
 * company code into a tenant id and then check their inputs one by one. They report failure as a
 * CelloAuthenticationContext built from a resource message. UpdateFirsttimeUser and
 * UpdateUserPassword return null on success. External sign-in picks a claim that identifies the
 * user, checks the user's and the tenant's authentication settings against the incoming claims,
 * and then finds or creates a subject record through ManageSubjects before the final validation.
 * Register and UpdateUserAuthenticationProfile both store a LoginProvider user setting and then
 * ensure that a subject exists.
 */
namespace NorbeVex.AuthServer.Core.Services {
    using NorbeVex.AuthServer.Core.ServiceContracts;
    using NorbeVex.AuthServer.Core.ServiceContracts.Validators;
    using NorbeVex.Library;
    using NorbeVex.ServiceContracts.AccessControlManagement;
    using NorbeVex.ServiceContracts.TenantManagement;
    using NorbeVex.ServiceContracts.UserManagement;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Collections;
    using System.Security;
    using System.Security.Claims;
    using System.Threading.Tasks;
    using System.Transactions;
    using NorbeVex.AuthServer.Core.Ancilliary;
    using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
    using NorbeVex.AuthServer.Core.Extensions;
    using AuthServer.Core.SettingsManagement.Contracts;
    using AuthServer.Core.SettingsManagement.Models;
    using Models;
    using AuthServer.Core.Factories;
    using AuthServer.Core.Models.Authentication;
    using NorbeVex.AuthServer.Core.Models.Consents;
    using NorbeVex.AuthServer.Core.Models.Identity;
    using NorbeVex.AuthServer.Core.Models.Status;
    using NorbeVex.Library.Encryption;
    using NorbeVex.Model.TenantManagement;
    using NorbeVex.Model.UserManagement;
    using Services.User;

    public class UserService : IUserService {
        /// <summary>
        /// These dependencies are filled once by the constructor and held for the object's
        /// lifetime. The static helpers, and the encryption service used by the password flows,
        /// resolve their services from ServiceLocator at call time instead.
        /// </summary>
        private IUserDetailsService _userService;
        private ITenantService _tenantService;
        private IUserValidator _userValidator;
        private ITenantValidator _tenantValidator;
        private IConsentService _consentService;
        private IClientSettingsService _settingsService;
        private IUserSettingsService _userSettingsService;
        private IRoleService _roleService;
        private IPasswordValidationService _passwordValidationService;

        public UserService() {
            _userService = ServiceLocator.Resolve<IUserDetailsService>();
            _tenantService = ServiceLocator.Resolve<ITenantService>();
            _userValidator = ServiceLocator.Resolve<IUserValidator>();
            _tenantValidator = ServiceLocator.Resolve<ITenantValidator>();
            _consentService = ServiceLocator.Resolve<IConsentService>();
            _settingsService = ServiceLocator.Resolve<IClientSettingsService>();
            _userSettingsService = ServiceLocator.Resolve<IUserSettingsService>();
            _roleService = ServiceLocator.Resolve<IRoleService>();
            _passwordValidationService = ServiceLocator.Resolve<IPasswordValidationService>();
        }

        /// <summary>
        /// Checks the three inputs, resolves the tenant and hands the credential check to the user
        /// validator. On success it validates the tenant and returns a new context that carries the
        /// subject, user name, redirect claims and provider id. Any failing step returns its own
        /// error context, so callers must inspect IsError rather than expect an exception.
        /// </summary>
        public async Task<CelloAuthenticationContext> AuthenticateUserAsync(string companyCode, string userName, string password) {
            //Validate parameter
            if (string.IsNullOrEmpty(companyCode))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_CompanyCodeInvalid"));
            if (string.IsNullOrEmpty(userName))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserNameInvalid"));
            if (string.IsNullOrEmpty(password))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_PasswordInvalid"));

            // An unknown company code gets the same message as an empty one, so callers cannot
            // tell the two cases apart.
            var tenantId = _tenantService.GetTenantIdFromTenantCode(companyCode);
            if (string.IsNullOrEmpty(tenantId))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_CompanyCodeInvalid"));

            var principal = await _userValidator.ValidateUserDetails(userName, password, companyCode, tenantId);

            if (principal.IsError) {
                // The registration offer survives only when the tenant's client settings hold
                // AllowUserRegistration and it converts to true. For example, a missing key or a
                // value of "false" resets the status to None. Convert.ToBoolean throws on a string
                // that is not a Boolean literal.
                if (principal.UserAuthenticationStatus == UserStatus.RequiresRegistration) {
                    var clientSettings = _settingsService.Get(principal.TenantId);
                    if (clientSettings == null || clientSettings.Count < 1
                        || !clientSettings.ContainsKey(SettingAttributeConstants.AllowUserRegistration)
                        || !Convert.ToBoolean(clientSettings[SettingAttributeConstants.AllowUserRegistration]))
                        principal.UserAuthenticationStatus = UserStatus.None;
                }
                return principal;
            }

            // These values are captured from the validator's result because the tenant check below
            // returns a separate context object.
            var subject = principal.Subject;
            var principalProviderId = principal.ProviderId;
            var redirectClaims = principal.RedirectClaims;

            //Validate the tenant
            var tenantContext = await _tenantValidator.ValidateTenant(companyCode);
            // Redirect claims are attached before the error check, so a failed tenant context
            // still carries them back to the caller.
            tenantContext.RedirectClaims = redirectClaims;
            if (tenantContext.IsError)
                return tenantContext;

            // The tenant's provider id takes precedence. The principal's provider id is used only
            // when the tenant supplies none, and the result is copied to the outgoing context only
            // if it is non-empty.
            if (string.IsNullOrEmpty(tenantContext.ProviderId))
                tenantContext.ProviderId = principalProviderId;

            var authenticationContext = new CelloAuthenticationContext(subject, userName) { RedirectClaims = redirectClaims };
            if (!string.IsNullOrEmpty(tenantContext.ProviderId))
                authenticationContext.ProviderId = tenantContext.ProviderId;

            return authenticationContext;
        }

        /// <summary>
        /// Builds the claim set for a user: sub, email, name, an optional roles claim, given_name
        /// and family_name. It contains no await, so it completes synchronously. Roles are joined
        /// with spaces; for example, roles admin and viewer become "admin viewer". When the user
        /// has no roles, the roles claim is left out entirely.
        /// </summary>
        public async Task<IEnumerable<Claim>> GetProfileDataAsync(string tenantId, string subjectId, List<string> additionalClaims) {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("subjectId", subjectId);

            // A missing user, missing membership details or empty tenant code is raised as
            // UserDetailException here, unlike the authentication flows, which return error
            // contexts.
            var userDetails = _userService.GetUserDetailsByUserId(subjectId, tenantId);

            //Verify the userDetails
            if (userDetails == null || userDetails.MembershipDetails == null || string.IsNullOrEmpty(userDetails.MembershipDetails.TenantCode))
                throw new UserDetailException(AuthServerResourceManager.GetResourceString("Exception_UserFetch"));

            var roles = _roleService.GetUserRolesForTenant(userDetails.User.Identifier, userDetails.MembershipDetails.TenantCode, userDetails.MembershipDetails.TenantCode);

            //Add to Claims
            var claims = new List<Claim>
                         {
                             new Claim("sub", userDetails.User.Identifier),
                             new Claim("email",userDetails.MembershipDetails.EmailId ),
                             new Claim("name",userDetails.MembershipDetails.UserName)
                         };

            if (!roles.IsNullOrEmpty())
                claims.Add(new Claim("roles", string.Join(" ", roles)));

            claims.Add(new Claim("given_name", userDetails.User.FirstName));
            claims.Add(new Claim("family_name", userDetails.User.LastName));

            return claims.ToArray();

        }

        #region Authenticate External User

        /// <summary>
        /// Authenticates a user who has signed in through an external identity provider. After the
        /// parameter checks it maps the claims to a local user. The auth_type_id claim must then
        /// equal the user's or the tenant's authentication type, and the ext_provider_id claim must
        /// equal the tenant's IdentityProviders setting. It then resolves an authentication type,
        /// ensures a subject exists and passes the result to ValidateExternalUser. Each failed
        /// check returns a context with its own message.
        /// </summary>
        public async Task<CelloAuthenticationContext> AuthenticateExternalAsync(string providerId, string companyCode, string clientId, ExternalIdentity externalIdentity) {
            var authenticationContext = ValidateUserAuthParameters(companyCode, clientId, providerId, externalIdentity);
            if (authenticationContext != null)
                return authenticationContext;

            // ValidateUserAuthParameters also resolves this tenant id but returns only a context,
            // so the lookup is repeated here to obtain the value.
            var tenantId = _tenantService.GetTenantIdFromTenantCode(companyCode);
            if (string.IsNullOrEmpty(tenantId))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_TenantIdentifierInvalid"));

            var tenantSettings = _settingsService.Get(tenantId);
            // GetClaimMap decides whether the user is found by name or by email. TryGetUserDetails
            // returns a non-null context on failure, including the RequiresRegistration case when
            // no user matches.
            var collection = GetClaimMap(externalIdentity, tenantSettings);
            UserDetails userDetails;
            authenticationContext = TryGetUserDetails(collection, externalIdentity.Claims, tenantId, out userDetails);

            if (authenticationContext != null)
                return authenticationContext;

            //Verify the Authentication Type
            var userSettings = _userSettingsService.Get(userDetails.User.Identifier);

            //default to the tenant's default authentication type
            var userAuthType = userSettings.GetValue(SettingAttributeConstants.LoginProvider);
            // The user's own LoginProvider setting wins over the tenant's
            // DefaultAuthenticationType. For example, user "x" with tenant default "y" yields "x".
            // With neither setting present, the sign-in fails.
            if (string.IsNullOrEmpty(userAuthType))
                userAuthType = tenantSettings.GetValue(SettingAttributeConstants.DefaultAuthenticationType);

            if (string.IsNullOrEmpty(userAuthType))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserAuthenticationTypeMissing"));

            // The provider-supplied auth type is compared with the effective type ignoring case,
            // so "ABC" matches a setting of "abc".
            var authClaim = externalIdentity.Claims.FirstOrDefault(x => x.Type.EqualsIgnoreCase("auth_type_id"));
            if (authClaim == null || string.IsNullOrEmpty(authClaim.Value))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserAuthenticationTypeMissing"));

            if (!authClaim.Value.EqualsIgnoreCase(userAuthType))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserAuthTypeInferenceFailed"));

            var provider = externalIdentity.Provider;
            if (string.IsNullOrEmpty(provider))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_AuthProviderInferenceFailed"));

            // Verify the Authentication Provider

            var providerIdClaim = externalIdentity.Claims.FirstOrDefault(c => c.Type.Equals("ext_provider_id"));
            // The claim type ext_provider_id is matched exactly, unlike auth_type_id above. The
            // value must then equal the whole IdentityProviders setting, ignoring case.
            if (providerIdClaim == null || string.IsNullOrEmpty(providerIdClaim.Value))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_AuthProviderInferenceFailed"));

            var tenantProvider = tenantSettings.GetValue(SettingAttributeConstants.IdentityProviders);
            if (!string.Equals(tenantProvider, providerIdClaim.Value, StringComparison.OrdinalIgnoreCase))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_AuthenticationTypeMismatch"));

            var authTypes = await _consentService.GetAuthenticationTypesAsync(new[] { providerIdClaim.Value });
            if (authTypes.IsNullOrEmpty())
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_AuthTypesFetchFailed"));

            // From the types returned for the provider id, the code picks the first one whose Name
            // equals externalIdentity.Provider, ignoring case.
            var authType = authTypes.Values.Where(at => at.Name.Equals(provider, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

            //Manage Subject
            if (authType == null) {
                // When nothing matches, the code fetches the types registered under the
                // CelloAuthProviderId app setting and uses the entry stored under that same key.
                // If that entry is absent, the sign-in fails as a fetch error.
                var allProviders = await _consentService.GetAuthenticationTypesAsync(new[] { AppSettingHelpers.GetValue<string>("CelloAuthProviderId") });

                if (allProviders == null || allProviders.Count < 1 || !allProviders.ContainsKey(AppSettingHelpers.GetValue<string>("CelloAuthProviderId")))
                    return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_AuthTypesFetchFailed"));

                authType = allProviders[AppSettingHelpers.GetValue<string>("CelloAuthProviderId")];
            }

            // The subject is keyed by the providerId argument, not by the ext_provider_id claim.
            // It also carries the user, the membership and the resolved auth type id as a string.
            var subjectDetail = await ManageSubjects(providerId, clientId, tenantId, userDetails.User.Identifier, userDetails.MembershipDetails.UserName, userDetails.MembershipDetails.Identifier, authType.Id.ToString());

            //On Local authentication
            authenticationContext = await _userValidator.ValidateExternalUser(subjectDetail.UserId.ToString(), companyCode, tenantId);

            // The validator's context is the final result. Provider details and the full incoming
            // claim list are written over it, replacing any redirect claims it held.
            authenticationContext.Provider = externalIdentity.Provider;
            authenticationContext.ProviderId = externalIdentity.ProviderId;
            authenticationContext.RedirectClaims = externalIdentity.Claims.ToList();

            return authenticationContext;

        }

        #endregion

        #region FirstTimeLoginFlow

        /// <summary>
        /// Completes a first-time login by setting a new password and a security question and
        /// answer. It contains no await, so it runs synchronously. It returns null on success and
        /// an error context on invalid input or an unknown user. A user whose TenantId differs from
        /// the resolved tenant raises SecurityException instead of returning an error context.
        /// </summary>
        public async Task<CelloAuthenticationContext> UpdateFirsttimeUser(AuthenticationInfo authenticationInfo) {
            var authenticationContext = ValidateFirsttimeUserInputs(authenticationInfo);
            if (authenticationContext != null)
                return authenticationContext;

            //validate password
            var passValidate = _passwordValidationService.ValidateUserPassword(authenticationInfo.NewPassword, authenticationInfo.ConfirmPassword);
            if (!passValidate.IsPasswordValid)
                return new CelloAuthenticationContext(passValidate.Message);

            var tenantId = _tenantService.GetTenantIdFromTenantCode(authenticationInfo.CompanyCode);
            if (string.IsNullOrEmpty(tenantId))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_CompanyCodeInvalid"));

            var userDetails = _userService.GetUserDetailsByName(authenticationInfo.UserName, tenantId);

            if (userDetails == null || userDetails.MembershipDetails == null || string.IsNullOrEmpty(userDetails.MembershipDetails.Identifier))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_InvalidUserInfo"));

            if (userDetails.User.TenantId != tenantId)
                throw new SecurityException(AuthServerResourceManager.GetResourceString("Exception_UserSecurityCheckFailed"));

            // The encrypted answer, keyed by the membership's tenant code, replaces SecurityAnswer
            // on the caller's own object, so the caller sees the encrypted value afterwards.
            authenticationInfo.SecurityAnswer = ServiceLocator.Resolve<IPasswordEncrptionService>().EncryptPassword(userDetails.MembershipDetails.TenantCode,
                authenticationInfo.SecurityAnswer);

            // ConfirmPassword is stored as the new password, which is acceptable because
            // ValidateUserPassword has already checked it against NewPassword. The Boolean flag is
            // true here and false in ChangePasswordWithSecurityCheck, which sends no question or
            // answer.
            _userService.UpdateFirstTimeLogOn(userDetails.MembershipDetails.Identifier
                , authenticationInfo.ConfirmPassword, authenticationInfo.SecurityQuestion, authenticationInfo.SecurityAnswer, true, userDetails.MembershipDetails.TenantCode);

            return null;

        }

        #endregion

        #region Changepassword
        /// <summary>
        /// Changes the password of a user identified by company code and user name, checking the
        /// current password through the user details service. It returns null on success. Only
        /// UserDetailException and InvalidUserNameException are logged and turned into messages;
        /// any other exception propagates to the caller.
        /// </summary>
        public async Task<CelloAuthenticationContext> UpdateUserPassword(AuthenticationInfo authenticationInfo) {
            //Validate the input
            var authenticationContext = ValidePasswordChangeInputs(authenticationInfo);
            if (authenticationContext != null)
                return authenticationContext;

            var tenantId = _tenantService.GetTenantIdFromTenantCode(authenticationInfo.CompanyCode);
            if (string.IsNullOrEmpty(tenantId))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_CompanyCodeInvalid"));

            // passwordStatus stays false unless ChangePassword reports success. A false result
            // becomes the generic PasswordUpdateFailed message.
            var passwordStatus = false;

            try {

                //Validate Password
                var passValidate = _passwordValidationService.ValidateUserPassword(authenticationInfo.NewPassword, authenticationInfo.ConfirmPassword);
                if (!passValidate.IsPasswordValid)
                    return new CelloAuthenticationContext(passValidate.Message);

                passwordStatus = _userService.ChangePassword(authenticationInfo.UserName, tenantId, authenticationInfo.Password, authenticationInfo.NewPassword);
            }
            catch (UserDetailException umex) {
                ExceptionLogger.Log(umex);
                return new CelloAuthenticationContext(umex.Message);
            }
            catch (InvalidUserNameException inex) {
                ExceptionLogger.Log(inex);
                return new CelloAuthenticationContext(inex.Message);
            }

            if (!passwordStatus)
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_PasswordUpdateFailed"));

            return null;
        }


        #endregion

        #region Public Registration

        /// <summary>
        /// Registers a new user when Identifier is empty, or completes an existing user's record
        /// when Identifier is set. In both branches the user name falls back to the email id when
        /// UserName is null. The listed exception types become error contexts carrying the
        /// exception's message. On success the method stores the LoginProvider setting, ensures a
        /// subject and returns a context holding the authentication type id, the subject id and the
        /// name.
        /// </summary>
        public async Task<CelloAuthenticationContext> Register(UserRegistrationInfo registrationInfo) {
            if (registrationInfo == null)
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserRegistrationInfoInvalid"));
            var subjectId = default(string);
            try {
                if (string.IsNullOrEmpty(registrationInfo.Identifier))
                    subjectId = _userService.RegisterUser(new UserRegistrationDTO {
                        UserName = registrationInfo.UserName ?? registrationInfo.EmailId,
                        Email = registrationInfo.EmailId,
                        FirstName = registrationInfo.FirstName,
                        LastName = registrationInfo.LastName,
                        TenantId = registrationInfo.TenantId,
                        Password = registrationInfo.Password,
                        IdentityProvider = registrationInfo.ProviderId
                    });
                else {
                    // The existing record is loaded within registrationInfo.TenantId. Name, email,
                    // first and last name, and password are then overwritten from the registration
                    // data.
                    var userDetails = _userService.GetUserDetailsByUserId(registrationInfo.Identifier, registrationInfo.TenantId);
                    userDetails.MembershipDetails.UserName = registrationInfo.UserName ?? registrationInfo.EmailId;
                    userDetails.MembershipDetails.EmailId = registrationInfo.EmailId;
                    userDetails.User.FirstName = registrationInfo.FirstName;
                    userDetails.User.LastName = registrationInfo.LastName;
                    userDetails.MembershipDetails.Password = registrationInfo.Password;

                    //Empty address will cause constraint violation.
                    if (string.IsNullOrWhiteSpace(userDetails.Address.Address1)
                        && string.IsNullOrWhiteSpace(userDetails.Address.City)
                        && string.IsNullOrWhiteSpace(userDetails.Address.State)
                        && string.IsNullOrWhiteSpace(userDetails.Address.CountryId)
                        && string.IsNullOrWhiteSpace(userDetails.Address.PostalCode)) {
                        userDetails.Address = null;
                    }

                    subjectId = _userService.UpdateUser(userDetails);
                    subjectId = registrationInfo.Identifier;
                }

            }
            catch (ArgumentException ex) {
                return new CelloAuthenticationContext(ex.Message);
            }
            catch (UserDetailException ex) {
                return new CelloAuthenticationContext(ex.Message);
            }
            catch (UnauthorizedAccessException ex) {
                return new CelloAuthenticationContext(ex.Message);
            }
            catch (AccessControlException ex) {
                return new CelloAuthenticationContext(ex.Message);
            }
            catch (TenantException ex) {
                return new CelloAuthenticationContext(ex.Message);
            }
            catch (InvalidEmailIDException ex) {
                return new CelloAuthenticationContext(ex.Message);
            }
            catch (InvalidUserNameException ex) {
                return new CelloAuthenticationContext(ex.Message);
            }
            catch (DuplicateEmailIDException ex) {
                return new CelloAuthenticationContext(ex.Message);
            }
            catch (DuplicateUserNameException ex) {
                return new CelloAuthenticationContext(ex.Message);
            }
            catch (LicenseLimitException ex) {
                return new CelloAuthenticationContext(ex.Message);
            }
            catch (SendMailException ex) {
                return new CelloAuthenticationContext(ex.Message);
            }
            catch (DataException ex) {
                return new CelloAuthenticationContext(ex.Message);
            }
            catch (NorbeVex.Rules.Core.BusinessRuleException ex) {
                // All messages in Data are concatenated with no separator. Each entry's value must
                // be a sequence of strings, or the cast throws; for example, values ["A","B"] and
                // ["C"] produce "ABC".
                if (ex.Data != null) {
                    // join all the messages into a single string;
                    var message = default(string);
                    foreach (DictionaryEntry entry in ex.Data) {
                        foreach (var val in (IEnumerable<string>)entry.Value) {
                            message += val;
                        }
                    }

                    return new CelloAuthenticationContext(message);
                }
            }


            // An empty subject id means neither branch produced a user. Past this check, the
            // LoginProvider setting is written and a subject is found or created with
            // ProviderUserId and no membership id.
            if (string.IsNullOrEmpty(subjectId))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserRegistrationFailed"));

            //Assign setting
            _userSettingsService.Add(subjectId, new UserSettings {
                { SettingAttributeConstants.LoginProvider, registrationInfo.AuthenticationTypeId }
            });

            //Manage Subject
            await ManageSubjects(providerId: registrationInfo.ProviderUserId,
                clientId: registrationInfo.ClientId,
                tenantId: registrationInfo.TenantId,
                userId: subjectId,
                name: registrationInfo.UserName ?? registrationInfo.EmailId,
                membershipId: null,
                authTypeId: registrationInfo.AuthenticationTypeId);


            // Unlike the password updates, success returns a populated context: the auth type id,
            // the subject id and the same name fallback used above.
            return new CelloAuthenticationContext(registrationInfo.AuthenticationTypeId, subjectId, registrationInfo.UserName ?? registrationInfo.EmailId);
        }

        //Special case for users having security questions to reset password.
        public async Task<CelloAuthenticationContext> ChangePasswordWithSecurityCheck(AuthenticationInfo authenticationInfo) {
            // The method checks that the question, the answer and a matching new and confirm
            // password are present, and then applies the password policy. Next it checks the
            // encrypted answer and the stored question before the password is replaced. On success
            // it returns a context with the user's identifier and user name.
            if (authenticationInfo == null)
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_AuthenticationInfoInvalid"));

            if (string.IsNullOrEmpty(authenticationInfo.SecurityQuestion) || string.IsNullOrEmpty(authenticationInfo.SecurityAnswer))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_AuthenticationInfoInvalid"));

            // The new and confirm passwords are compared ignoring case before the stricter
            // ValidateUserPassword check runs.
            if (string.IsNullOrEmpty(authenticationInfo.NewPassword) || string.IsNullOrEmpty(authenticationInfo.ConfirmPassword)
                || !authenticationInfo.NewPassword.EqualsIgnoreCase(authenticationInfo.ConfirmPassword))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_PasswordInvalid"));

            //Validate Password
            var passValidate = _passwordValidationService.ValidateUserPassword(authenticationInfo.NewPassword, authenticationInfo.ConfirmPassword);
            if (!passValidate.IsPasswordValid)
                return new CelloAuthenticationContext(passValidate.Message);

            // An explicit TenantId wins. Only when it is empty is the tenant resolved from
            // CompanyCode.
            var tenantId = !string.IsNullOrEmpty(authenticationInfo.TenantId) ? authenticationInfo.TenantId
                : _tenantService.GetTenantIdFromTenantCode(authenticationInfo.CompanyCode);

            // The answer is encrypted with the tenant id, and the encrypted form replaces
            // SecurityAnswer on the caller's object before it is handed to ValidateSecurityAnswer.
            authenticationInfo.SecurityAnswer = ServiceLocator.Resolve<IPasswordEncrptionService>().EncryptPassword(tenantId,
                authenticationInfo.SecurityAnswer);

            if (!_userService.ValidateSecurityAnswer(authenticationInfo.CompanyCode, authenticationInfo.UserName, authenticationInfo.SecurityAnswer))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_SecurityAnswerInvalid"));

            var userDetails = _userService.GetUserDetailsByName(authenticationInfo.UserName, tenantId);

            // Even with a correct answer, the stored PasswordQuestion must also match the one
            // supplied, ignoring case.
            if (!userDetails.MembershipDetails.PasswordQuestion.EqualsIgnoreCase(authenticationInfo.SecurityQuestion))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserSecurityQuestionWrong"));

            // The question and answer are passed as null with the flag false, and the user's own
            // TenantId is sent as the last argument.
            _userService.UpdateFirstTimeLogOn(userDetails.MembershipDetails.Identifier
              , authenticationInfo.ConfirmPassword, null, null, false, userDetails.User.TenantId);

            return new CelloAuthenticationContext(userDetails.User.Identifier, userDetails.MembershipDetails.UserName);

        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the first failing check as an error context, or null when all checks pass. The
        /// checks run in order: company code, client id, provider id, external identity, tenant,
        /// then claims. Because the method is static, it resolves ITenantService itself rather than
        /// using the instance field.
        /// </summary>
        private static CelloAuthenticationContext ValidateUserAuthParameters(string companyCode, string clientId, string providerId, ExternalIdentity externalIdentity) {
            if (string.IsNullOrEmpty(companyCode))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_CompanyCodeInvalid"));

            if (string.IsNullOrEmpty(clientId))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_ClientIdentifierInvalid"));

            if (string.IsNullOrEmpty(providerId))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_ProviderIdInvalid"));

            if (externalIdentity == null)
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_ExternalIdentityInvalid"));

            var tenantId = ServiceLocator.Resolve<ITenantService>().GetTenantIdFromTenantCode(companyCode);
            if (string.IsNullOrEmpty(tenantId))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_TenantIdentifierInvalid"));

            var claims = externalIdentity.Claims;

            if (claims == null)
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_ClaimsNotReceived"));

            return null;
        }

        /// <summary>
        /// Returns the first missing field as an error context, or null when all are present. The
        /// two password fields are checked only for emptiness here; ValidateUserPassword decides
        /// whether they match and meet the policy.
        /// </summary>
        private static CelloAuthenticationContext ValidateFirsttimeUserInputs(AuthenticationInfo authenticationInfo) {
            if (authenticationInfo == null)
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_InvalidAuthInfo"));

            if (string.IsNullOrEmpty(authenticationInfo.CompanyCode))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_CompanyCodeInvalid"));

            if (string.IsNullOrEmpty(authenticationInfo.UserName))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserNameInvalid"));

            if (string.IsNullOrEmpty(authenticationInfo.SecurityQuestion))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_SecurityQuestionInvalid"));

            if (string.IsNullOrEmpty(authenticationInfo.SecurityAnswer))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_SecurityAnswerInvalid"));

            if (string.IsNullOrEmpty(authenticationInfo.NewPassword))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_PasswordInvalid"));

            if (string.IsNullOrEmpty(authenticationInfo.ConfirmPassword))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_PasswordInvalid"));
            return null;
        }

        /// <summary>
        /// Returns null only when every field is present, the new and confirm passwords match
        /// ignoring case, and the new password differs from the current one ignoring case. For
        /// example, current "Secret1" with new "SECRET1" is rejected.
        /// </summary>
        private static CelloAuthenticationContext ValidePasswordChangeInputs(AuthenticationInfo authenticationInfo) {
            if (authenticationInfo == null)
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_InvalidAuthInfo"));

            if (string.IsNullOrEmpty(authenticationInfo.CompanyCode))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_CompanyCodeInvalid"));

            if (string.IsNullOrEmpty(authenticationInfo.UserName))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_UserNameInvalid"));

            if (string.IsNullOrEmpty(authenticationInfo.Password))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_PasswordInvalid"));

            if (string.IsNullOrEmpty(authenticationInfo.NewPassword) || string.IsNullOrEmpty(authenticationInfo.ConfirmPassword) || !authenticationInfo.NewPassword.EqualsIgnoreCase(authenticationInfo.ConfirmPassword)
                || authenticationInfo.Password.EqualsIgnoreCase(authenticationInfo.NewPassword))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_PasswordInvalid"));

            return null;
        }

        /// <summary>
        /// Looks up a subject by user name, provider id, client id, tenant id and user id, and
        /// creates one when none matches. A new subject gets a fresh Guid and converts the string
        /// ids with ToGuid. It records the current UserIdentity as creator and the UTC time, is
        /// active, and has no consents. The subject is stored as a one-item list, and either the
        /// found or the new subject is returned.
        /// </summary>
        private async Task<SubjectDetail> ManageSubjects(string providerId, string clientId, string tenantId, string userId, string name, string membershipId, string authTypeId) {
            var subject = await _consentService.SearchAsync(new SubjectDetailSearchCondition {
                UserName = name,
                ProviderId = providerId,
                ClientId = clientId,
                TenantId = tenantId,
                UserId = userId
            });

            if (subject == null) {
                subject = new SubjectDetail {
                    Id = Guid.NewGuid(),
                    UserId = userId.ToGuid(),
                    AuthenticationType = authTypeId.ToGuid(),
                    ClientId = clientId.ToGuid(),
                    CreatedBy = UserIdentity.UserId.ToGuid(),
                    CreatedOn = DateTime.UtcNow,
                    MembershipId = membershipId.ToGuid(),
                    Name = name,
                    ProviderId = providerId,
                    Status = true,
                    TenantId = tenantId.ToGuid(),
                    UserConsents = null
                };

                await _consentService.AddSubjects(new List<SubjectDetail> {
                    subject
                });
            }
            return subject;
        }

        /// <summary>
        /// Chooses the mapping used to find the local user, starting from UserName. Without a
        /// ClaimMap client setting, the auth_type_id claim is looked up in the app-wide
        /// AuthenticationTypeClaimMaps. A JSON ClaimMap maps auth type ids to mapping names; any
        /// other ClaimMap is parsed directly as a mapping name. For example, {"t1":"Email"} with
        /// claim t1 gives Email, while claim t2 keeps UserName. Enum.TryParse ignores case, and on
        /// a failed parse it leaves the enum's zero value in authType.
        /// </summary>
        private static UserIdentificationClaimMapping GetClaimMap(ExternalIdentity externalIdentity, ClientSettings clientSettings) {

            var authType = UserIdentificationClaimMapping.UserName;

            // Get the Authentication Type
            var authTypeClaim = externalIdentity.Claims.FirstOrDefault(c => c.Type.EqualsIgnoreCase("auth_type_id"));

            // Without a client claim map, use the configured map for the authentication type
            if (!clientSettings.ContainsKey(SettingAttributeConstants.ClaimMap)) {
                var authMaps = AppSettingHelpers.AuthenticationTypeClaimMaps;


                if (authMaps != null && authMaps.Count > 0 && authTypeClaim != null && !string.IsNullOrEmpty(authTypeClaim.Value) && authMaps.ContainsKey(authTypeClaim.Value))
                    Enum.TryParse<UserIdentificationClaimMapping>(authMaps[authTypeClaim.Value], true, out authType);

                return authType;
            }

            var map = clientSettings[SettingAttributeConstants.ClaimMap];
            if (map.IsJson()) {
                // a json map holds the claim mapping per authentication type
                var seriMap = JsonSerializerFactory.DeserializeFromString<Dictionary<string, string>>(map);

                if (authTypeClaim != null && !string.IsNullOrEmpty(authTypeClaim.Value) && seriMap.ContainsKey(authTypeClaim.Value)) {
                    Enum.TryParse<UserIdentificationClaimMapping>(seriMap[authTypeClaim.Value], true, out authType);
                }

            }
            else {
                Enum.TryParse<UserIdentificationClaimMapping>(map, true, out authType);
            }

            return authType;
        }

        /// <summary>
        /// Resolves the local user from the external claims and returns null on success, with
        /// userDetails set. A missing or empty identifying claim yields ClaimMapInvalid. A user who
        /// is not found, or who lacks membership details or a tenant code, yields an
        /// AuthenticationFailed context flagged RequiresRegistration.
        /// </summary>
        private CelloAuthenticationContext TryGetUserDetails(UserIdentificationClaimMapping claimMapName, IEnumerable<Claim> claims, string tenantId, out UserDetails userDetails) {
            userDetails = default(UserDetails);
            var claim = default(Claim);

            switch (claimMapName) {
                case UserIdentificationClaimMapping.UserName:
                    // When several name claims are present, the last one is used; the email branch
                    // below takes the first email claim instead.
                    claim = claims.LastOrDefault(x => x.Type == ClaimTypes.Name || x.Type == "name");
                    if (claim == null || string.IsNullOrEmpty(claim.Value))
                        return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_ClaimMapInvalid"));

                    userDetails = _userService.GetUserDetailsByName(claim.Value, tenantId);
                    break;
                case UserIdentificationClaimMapping.Email:
                default:
                    claim = claims.FirstOrDefault(x => x.Type == ClaimTypes.Email || x.Type == "email");
                    if (claim == null || string.IsNullOrEmpty(claim.Value))
                        return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_ClaimMapInvalid"));

                    // An email lookup is not limited to the tenant, so a user found in another
                    // tenant is discarded. For example, an email registered under tenant B while
                    // signing in to tenant A ends as RequiresRegistration.
                    userDetails = _userService.GetUserDetailsByEmailId(claim.Value);
                    if (userDetails != null && userDetails.User != null && !tenantId.EqualsIgnoreCase(userDetails.User.TenantId))
                        userDetails = null;
                    break;
            }

            if (userDetails == null || userDetails.MembershipDetails == null || string.IsNullOrEmpty(userDetails.MembershipDetails.TenantCode))
                return new CelloAuthenticationContext(AuthServerResourceManager.GetResourceString("Exception_AuthenticationFailed")) {
                    UserAuthenticationStatus = UserStatus.RequiresRegistration
                };

            return null;

        }

        #endregion

        #region Account Management

        /// <summary>
        /// Returns the user's details paired with a null second item. It returns null when the id
        /// is empty or no tenant is found for it. The tenant comes from a dictionary keyed by user
        /// id, returned by CelloUserService, and that tenant then scopes the details lookup.
        /// </summary>
        public async Task<Tuple<UserDetails, List<string>>> Get(string Id) {

            if (string.IsNullOrEmpty(Id))
                return null;

            var tenantId = default(string);

            var userDetail = (await
                (new CelloUserService().GetUserTenantAsync(Id))
                );

            if (userDetail == null || userDetail.Count < 1)
                return null;

            tenantId = userDetail[Id];

            return new Tuple<UserDetails, List<string>>(_userService.GetUserDetailsByUserId(Id, tenantId),
                null);
        }



        /// <summary>
        /// Repeats the closing steps of Register for an existing user: it stores the LoginProvider
        /// setting, ensures a subject with no membership id and returns the same kind of context.
        /// It validates nothing about userInfo first.
        /// </summary>
        public async Task<CelloAuthenticationContext> UpdateUserAuthenticationProfile(UserRegistrationInfo userInfo) {

            _userSettingsService.Add(userInfo.Identifier, new UserSettings {
                { SettingAttributeConstants.LoginProvider, userInfo.AuthenticationTypeId }
            });

            await ManageSubjects(providerId: userInfo.ProviderUserId,
                clientId: userInfo.ClientId,
                tenantId: userInfo.TenantId,
                userId: userInfo.Identifier,
                name: userInfo.UserName ?? userInfo.EmailId,
                membershipId: null,
                authTypeId: userInfo.AuthenticationTypeId);

            return new CelloAuthenticationContext(userInfo.AuthenticationTypeId, userInfo.Identifier, userInfo.UserName ?? userInfo.EmailId);

        }
        #endregion
    }
}
