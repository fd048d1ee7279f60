/*
 * Checks password expiry through IUserDetailsService, using expiration records written by
 * IUserPasswordExpiryDAL. MembershipExpiring inserts a membership row and its user details row for
 * the test's tenant, then writes an expiration record for that membership and returns the
 * membership's id. The test creates one membership that expired a day ago and one that expires in
 * ten days. It then checks CheckPasswordsExpired for each membership, and checks that
 * GetPasswordExpiredUser lists only the expired one, together with its user.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using NorbeVex.DAL;
using NorbeVex.DAL.UserManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.SqlDAL
{
    /// <summary>Password expiry read from the expiration records the DAL writes, through the user service, on the SQL Server stand-in.</summary>
    public class UserPasswordExpiryTests
    {
        /// <summary>
        /// A new tenant for each test instance means the expired-user listing sees only this test's
        /// memberships, which lets the Single call below work.
        /// </summary>
        private readonly string tenantId = Guid.NewGuid().ToString();

        /// <summary>A membership of the tenant with its user, whose password expires on the given date.</summary>
        private string MembershipExpiring(string userName, DateTime expires)
        {
            string membershipId = Guid.NewGuid().ToString();
            // One command inserts the membership and its user. The user's first name is set to the
            // user name, which is why the listing's FirstName is expected to be "olga".
            using (var connection = new SqlConnection(SqlServerStandIn.ConnectionString))
            using (var command = new SqlCommand("INSERT INTO Membership (Membership_ID, Membership_TenantID, Membership_UserName, Membership_EmailID, Membership_Status) VALUES (@id, @tenant, @name, @mail, 1); "
                + "INSERT INTO UserDetails (User_UserID, User_MembershipID, User_TenantId, User_FirstName, User_Status) VALUES (@user, @id, @tenant, @name, 1)", connection))
            {
                command.Parameters.AddWithValue("@id", membershipId);
                command.Parameters.AddWithValue("@tenant", tenantId);
                command.Parameters.AddWithValue("@name", userName);
                command.Parameters.AddWithValue("@mail", userName + "@acme.test");
                command.Parameters.AddWithValue("@user", Guid.NewGuid().ToString());
                connection.Open();
                command.ExecuteNonQuery();
            }

            // The changed date is set 30 days before the expiration date. The assertions depend
            // only on whether ExpirationDate lies before or after now.
            var expiry = new UserPasswordExpiry { MembershipId = membershipId, PasswordChangedDate = expires.AddDays(-30), ExpirationDate = expires, Status = true };
            // The record is wrapped in a DataCreateRequest that carries the test's tenant id.
            DALImplementationFactory.Resolve<IUserPasswordExpiryDAL>().UpdateUserPasswordExpiration(new DataCreateRequest(expiry, tenantId));
            return membershipId;
        }

        [Fact]
        public void APasswordPastItsExpirationDateIsExpiredAndListedWithItsUserForItsTenant()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // An expiration one day in the past must count as expired, and one ten days ahead must
            // not.
            string expired = MembershipExpiring("olga", DateTime.Now.AddDays(-1));
            string current = MembershipExpiring("nina", DateTime.Now.AddDays(10));
            var users = ServiceLocator.Resolve<IUserDetailsService>();

            Assert.True(users.CheckPasswordsExpired(expired));
            Assert.False(users.CheckPasswordsExpired(current));
            UserDetails listed = users.GetPasswordExpiredUser(tenantId).Values.Single();
            // Comparing two tuples checks the membership id, user name, email and first name in a
            // single assertion.
            Assert.Equal(Tuple.Create(expired, "olga", "olga@acme.test", "olga"), Tuple.Create(listed.MembershipDetails.MembershipId, listed.MembershipDetails.UserName, listed.MembershipDetails.EmailId, listed.User.FirstName));
            // A call without a membership is refused.
            Assert.ThrowsAny<ArgumentException>(() => users.CheckPasswordsExpired(string.Empty));
        }
    }
}
