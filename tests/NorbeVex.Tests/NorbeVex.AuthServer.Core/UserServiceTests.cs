/*
 * Tests UserService.AuthenticateExternalAsync when the company matches users by their e-mail claim
 * and the e-mail belongs to a user of another tenant. Fakes are registered in ServiceLocator
 * before UserService is constructed: the e-mail lookup returns the other tenant's user, and the
 * tenant service maps "acme" to the fixture tenant. The expected outcome is an error with status
 * RequiresRegistration, so a matching e-mail outside the company counts as no user.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Models.Identity;
using NorbeVex.AuthServer.Core.Models.Status;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.ServiceContracts.Validators;
using NorbeVex.AuthServer.Core.Services;
using NorbeVex.AuthServer.Core.SettingsManagement.Contracts;
using NorbeVex.AuthServer.Core.SettingsManagement.Models;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using Xunit;

namespace NorbeVex.Tests.AuthServerCore
{
    /// <summary>
    /// The external sign-in of the user service: a company that finds its users by e-mail.
    /// </summary>
    [Collection("AuthServer")]
    public class UserServiceTests
    {
        public UserServiceTests()
        {
            AuthServerFixture.Init();
        }

        [Fact]
        public async Task AnEmailOfAnotherTenantsUserIsNotAUserOfTheCompany()
        {
            // A random tenant id that differs from the fixture's TenantId.
            var otherTenant = Guid.NewGuid().ToString();
            // Every e-mail lookup returns a user whose TenantId and membership TenantCode are both
            // the other tenant.
            AuthServerFixture.Register(Fake<IUserDetailsService>.With(new Dictionary<string, Func<object[], object>>
            {
                { "GetUserDetailsByEmailId", a => new UserDetails { User = new User { TenantId = otherTenant, Identifier = Guid.NewGuid().ToString() }, MembershipDetails = new MembershipDetails { TenantCode = otherTenant, UserName = "ann" } } }
            }));
            // Replaces the tenant service Init may have registered, whose every method returns a
            // default. Only "acme" maps to a tenant id here.
            AuthServerFixture.Register(Fake<ITenantService>.With(new Dictionary<string, Func<object[], object>>
            {
                { "GetTenantIdFromTenantCode", a => (string)a[0] == AuthServerFixture.CompanyCode ? AuthServerFixture.TenantId.ToString() : null }
            }));
            // Every settings lookup returns a ClaimMap of "Email", so users are matched on the
            // e-mail claim.
            AuthServerFixture.Register(Fake<IClientSettingsService>.With(new Dictionary<string, Func<object[], object>>
            {
                { "Get", a => new ClientSettings { { "ClaimMap", "Email" } } }
            }));
            // Each of these remaining dependencies returns its type's default from every method.
            AuthServerFixture.Register(Fake<IUserValidator>.With());
            AuthServerFixture.Register(Fake<IConsentService>.With());
            AuthServerFixture.Register(Fake<IUserSettingsService>.With());
            AuthServerFixture.Register(Fake<IRoleService>.With());
            AuthServerFixture.Register(Fake<IPasswordValidationService>.With());

            // The external identity carries only an e-mail claim, which the fake lookup answers
            // with the other tenant's user.
            var result = await new UserService().AuthenticateExternalAsync("google-1", AuthServerFixture.CompanyCode, Guid.NewGuid().ToString(),
                new ExternalIdentity { Provider = "Google", ProviderId = "g-1", Claims = new[] { new Claim(ClaimTypes.Email, "ann@example.com") } });

            Assert.True(result.IsError);
            Assert.Equal(UserStatus.RequiresRegistration, result.UserAuthenticationStatus);
        }
    }
}
