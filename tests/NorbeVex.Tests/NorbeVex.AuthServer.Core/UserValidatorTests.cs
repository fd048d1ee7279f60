/*
 * Checks the error messages UserValidator.ValidateUserDetails reports when a sign-in is refused,
 * reading the expected text from AuthServerResourceManager by key. On each call, Validator
 * registers fresh fakes for the user details and tenant services, using the ValidateUser body the
 * test supplies. Keep registers do-nothing fakes for the other services only when none is
 * registered, so registrations made elsewhere stay. The validator is constructed after all of
 * these registrations.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Contracts.Claims;
using NorbeVex.AuthServer.Core.Models.Status;
using NorbeVex.AuthServer.Core.Services.Validators;
using NorbeVex.Billing.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using Xunit;

namespace NorbeVex.Tests.AuthServerCore
{
    /// <summary>
    /// The sign-in rules of the user validator: what a refused user name and password is told,
    /// by the membership check's answer.
    /// </summary>
    [Collection("AuthServer")]
    public class UserValidatorTests
    {
        public UserValidatorTests()
        {
            AuthServerFixture.Init();
        }

        /// <summary>A validator over a membership that answers with the given checks; "ann" is a member of acme.</summary>
        private static UserValidator Validator(Func<object[], object> validateUser)
        {
            // GetUserDetailsByName finds only "ann", as a member of the fixture tenant. Every
            // other name gives null.
            AuthServerFixture.Register(Fake<IUserDetailsService>.With(new Dictionary<string, Func<object[], object>>
            {
                { "ValidateUser", validateUser },
                { "GetUserDetailsByName", a => (string)a[0] == "ann" ? new UserDetails { MembershipDetails = new MembershipDetails { TenantCode = AuthServerFixture.TenantId.ToString() } } : null }
            }));
            AuthServerFixture.Register(Fake<ITenantService>.With(new Dictionary<string, Func<object[], object>>
            {
                { "GetTenantIdFromTenantCode", a => (string)a[0] == AuthServerFixture.CompanyCode ? AuthServerFixture.TenantId.ToString() : null }
            }));
            Keep(Fake<ILicenseService>.With());
            Keep(Fake<IRoleService>.With());
            Keep(Fake<IPaymentService>.With());
            Keep(Fake<IUserActivityService>.With());
            Keep(Fake<IRoleMapper>.With());
            return new UserValidator();
        }

        /// <summary>
        /// Any exception from Resolve is taken to mean nothing is registered, and only then is the
        /// fallback registered.
        /// </summary>
        private static void Keep<T>(T fallback) where T : class
        {
            try
            {
                ServiceLocator.Resolve<T>();
            }
            catch (Exception)
            {
                AuthServerFixture.Register(fallback);
            }
        }

        private static string Message(string key)
        {
            // Reads the text through the resource provider that Init registers, so the expected
            // message matches whatever the validator looks up by the same key.
            return AuthServerResourceManager.GetResourceString(key);
        }

        [Fact]
        public async Task ABadPasswordIsRefused()
        {
            // The cases are a member with a wrong password, an unknown user name, an unknown
            // company, and an empty password where ValidateUser itself would answer true.
            var member = await Validator(a => false).ValidateUserDetails("ann", "wrong", AuthServerFixture.CompanyCode, null);
            var stranger = await Validator(a => false).ValidateUserDetails("bob", "wrong", AuthServerFixture.CompanyCode, null);
            var unknownCompany = await Validator(a => false).ValidateUserDetails("ann", "wrong", "nobody", null);
            var noPassword = await Validator(a => true).ValidateUserDetails("ann", "", AuthServerFixture.CompanyCode, null);

            // The wrong password, the unknown company and the empty password all get the same
            // Exception_UserFetch message. The message does not say which part was wrong.
            Assert.Equal(Message("Exception_UserFetch"), member.ErrorMessage);
            // Only the unknown user name gets a different outcome: an error with status
            // RequiresRegistration.
            Assert.Equal(UserStatus.RequiresRegistration, stranger.UserAuthenticationStatus);
            Assert.True(stranger.IsError);
            Assert.Equal(Message("Exception_UserFetch"), unknownCompany.ErrorMessage);
            Assert.Equal(Message("Exception_UserFetch"), noPassword.ErrorMessage);
        }

        [Fact]
        public async Task LockedAccountsAndExpiredPasswordsAreToldSo()
        {
            // Each body throws from ValidateUser. A lockout and an expired password are each
            // expected to produce their own message instead of Exception_UserFetch.
            var locked = await Validator(a => { throw new UserLockedOutException(); }).ValidateUserDetails("ann", "pw", AuthServerFixture.CompanyCode, null);
            var expired = await Validator(a => { throw new UserPasswordExpirationException("expired"); }).ValidateUserDetails("ann", "pw", AuthServerFixture.CompanyCode, null);

            Assert.Equal(Message("Exception_UserAccountLocked"), locked.ErrorMessage);
            Assert.Equal(Message("Exception_UserPasswordExpired"), expired.ErrorMessage);
        }
    }
}
