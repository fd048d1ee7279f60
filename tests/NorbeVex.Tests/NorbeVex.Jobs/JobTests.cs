/*
 * Runs each background job straight through Execute and checks its effect: the calls captured by a
 * recording notification or licence service, the mail a local SmtpReceiver got, or the password
 * expiration flags in the database. Each test builds its event from its own tenant id, so rows and
 * calls from other tests don't match. The password expiry test writes rows with plain SqlCommand
 * helpers, runs the job, and reads the flags back on the same open connection.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.Jobs;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Model.UserManagement;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.ServiceContracts;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Services.UserManagement;
using NorbeVex.Tests.EncryptionProvider;
using NorbeVex.Tests.Notification;
using NorbeVex.Tests.ServiceProxies;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.Jobs
{
    /// <summary>
    /// The background jobs' rules. The notification and licence services are recording ones (the
    /// locator's notification service is put back after each test); the password expiry runs
    /// through the user service and its DAL on the SQL Server stand-in.
    /// </summary>
    [Collection("Scheduler and jobs")]
    public class JobTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// tenant id.
        /// </summary>
        private readonly string tenantId = Guid.NewGuid().ToString();

        public void Dispose()
        {
            // With throwOnError true, Type.GetType throws if the notification assembly or type
            // can't be found, instead of registering a null type. The registration name is the
            // interface's short name, the same key the password test uses for the user service.
            ServiceLocator.RegisterType(typeof(INotificationService), Type.GetType("NorbeVex.Notification.Services.NotificationService, NorbeVex.Notification", true), typeof(INotificationService).Name);
        }

        /// <summary>
        /// The recording service returns details with an email destination from
        /// GetNotificationDetails, so a job that reads its destination from those details has an
        /// email destination to fill in.
        /// </summary>
        private static RecordingService<INotificationService> NotificationsWithEmailDestination()
        {
            var notifications = new RecordingService<INotificationService>();
            notifications.Results["GetNotificationDetails"] = new NotificationDetails { NotificationDestination = new EmailDestination() };
            return notifications;
        }

        /// <summary>
        /// Inserts a membership row and its password expiration row in one batch on the open
        /// connection, linked by a new id, and returns that id so the flag can be read back. The
        /// user name and email are built from the id, so every inserted row stays unique.
        /// </summary>
        private static string InsertExpiration(SqlConnection connection, string tenantId, DateTime expirationDate, bool isExpired, bool status)
        {
            string membershipId = Guid.NewGuid().ToString();
            var command = new SqlCommand(
                "INSERT INTO Membership (Membership_ID, Membership_TenantID, Membership_UserName, Membership_EmailID) VALUES (@id, @tenantId, @name, @email); "
                + "INSERT INTO UserPasswordExpiration (Expiration_Id, Expiration_Membership_Id, Expiration_ExpirationDate, Expiration_IsExpired, Expiration_Status) VALUES (NEWID(), @id, @expires, @expired, @status)",
                connection);
            command.Parameters.AddWithValue("@id", membershipId);
            command.Parameters.AddWithValue("@tenantId", tenantId);
            command.Parameters.AddWithValue("@name", "user-" + membershipId);
            command.Parameters.AddWithValue("@email", membershipId + "@acme.test");
            command.Parameters.AddWithValue("@expires", expirationDate);
            command.Parameters.AddWithValue("@expired", isExpired);
            command.Parameters.AddWithValue("@status", status);
            command.ExecuteNonQuery();
            return membershipId;
        }

        /// <summary>
        /// Convert.ToBoolean turns a null scalar, as for a missing row, into false, so an absent
        /// row reads as not expired.
        /// </summary>
        private static bool IsExpired(SqlConnection connection, string membershipId)
        {
            var command = new SqlCommand("SELECT Expiration_IsExpired FROM UserPasswordExpiration WHERE Expiration_Membership_Id = @id", connection);
            command.Parameters.AddWithValue("@id", membershipId);
            return Convert.ToBoolean(command.ExecuteScalar());
        }

        [Fact]
        public void PasswordExpiryMarksOnlyActivePasswordsWhoseExpirationDateHasCome()
        {
            // The product's user service, as the locator finds it (other tests leave recording ones).
            ServiceLocator.RegisterType(typeof(IUserDetailsService), typeof(UserDetailsService), typeof(IUserDetailsService).Name);
            using (var connection = new SqlConnection(SqlServerStandIn.ConnectionString))
            {
                connection.Open();
                // The three rows each differ in one condition: due is a day past and active,
                // notYet is three days ahead, and inactive is a day past but has status false.
                // Only due should come out expired.
                string due = InsertExpiration(connection, tenantId, DateTime.Now.AddDays(-1), false, true);
                string notYet = InsertExpiration(connection, tenantId, DateTime.Now.AddDays(3), false, true);
                string inactive = InsertExpiration(connection, tenantId, DateTime.Now.AddDays(-1), false, false);

                // The job gets no event (null), so it finds the rows to mark without any event
                // data.
                new ExpiryPasswordJob().Execute(null);

                Assert.True(IsExpired(connection, due));
                Assert.False(IsExpired(connection, notYet));
                Assert.False(IsExpired(connection, inactive));
            }
        }

        [Fact]
        public void BillingPeriodResetIsForTheEventsTenant()
        {
            // The licence service records each call with its arguments. The assertion needs
            // exactly one reset call, and that call's first argument must be the event's tenant.
            var licences = new RecordingService<ILicenseService>();

            new ResetBillingPeriodBlockedUsageJob().Execute(new Event { TenantId = tenantId });

            Assert.Equal(tenantId, Assert.Single(licences.Calls, call => call.MethodName == "ResetBillingPeriodBlockedUsageAmount").GetArg(0));
        }

        [Fact]
        public void TenantApprovalAndUserCreationMailTheUsersMembershipAddressAndSkipAUserWithout()
        {
            // One user has a membership address and one has membership details without an address.
            // A third user, with no membership details at all, goes through UserCreationJob.
            var withAddress = new UserDetails { MembershipDetails = new MembershipDetails { EmailId = "ada@acme.test" } };
            var withoutAddress = new UserDetails { MembershipDetails = new MembershipDetails() };

            var notifications = NotificationsWithEmailDestination();
            new TenantApprovalJob().Execute(new Event { TenantId = tenantId, SubjectValue = withoutAddress });
            new UserCreationJob().Execute(new Event { TenantId = tenantId, SubjectValue = new UserDetails() });
            new TenantApprovalJob().Execute(new Event { TenantId = tenantId, SubjectValue = withAddress });
            // Three jobs ran, but exactly one send is expected, so both users without an address
            // are skipped. Argument 1 is the tenant, 3 is the placeholder whose only object is the
            // user, and 4 is the email destination set to the user's membership address.
            var sent = Assert.Single(notifications.Calls, call => call.MethodName == "ProcessAndSendNotification");
            Assert.Equal(tenantId, sent.GetArg(1));
            Assert.Equal("ada@acme.test", ((EmailDestination)sent.GetArg(4)).RecipientAddress);
            Assert.Same(withAddress, ((NotificationPlaceholder)sent.GetArg(3)).ObjectPlaceholders.Single());

            // A fresh recording service means this check counts only the send made by
            // UserCreationJob.
            notifications = NotificationsWithEmailDestination();
            new UserCreationJob().Execute(new Event { TenantId = tenantId, SubjectValue = withAddress });
            Assert.Equal("ada@acme.test", ((EmailDestination)Assert.Single(notifications.Calls, call => call.MethodName == "ProcessAndSendNotification").GetArg(4)).RecipientAddress);
        }

        [Fact]
        public void TenantApprovalSendsTheBaseDataMailToTheUserOfTheEvent()
        {
            // The notification service of the product; the base data's mail server (this machine's port 25) is the
            // test's receiver, and its password is kept under the key store's default tenant key.
            using (var smtp = new SmtpReceiver())
            {
                // The UPDATE has no WHERE clause, so every EmailDispatchDetails row is pointed at
                // the receiver's port.
                SqlServerStandIn.Scalar("UPDATE EmailDispatchDetails SET EmailDispatchDetails_PortNumber = " + smtp.Port);
                // Copies the key of the TenantCryptKey row whose tenant id is null into the
                // in-memory store, under an empty tenant id.
                new MemoryTenantKeyStore().StoreTenantKey(string.Empty, new TenantCryptKey { TenantId = string.Empty, PublicKey = SqlServerStandIn.Scalar("SELECT TenantCryptKey_Key FROM TenantCryptKey WHERE TenantCryptKey_TenantId IS NULL") });

                new TenantApprovalJob().Execute(new Event { TenantId = tenantId, SubjectValue = new UserDetails { User = new User { FirstName = "Ada" }, MembershipDetails = new MembershipDetails { UserName = "ada", EmailId = "ada@acme.test" } } });

                string message;
                // TryTake blocks for up to 20 seconds, so a late send still counts and a missing
                // one fails the test instead of hanging it.
                Assert.True(smtp.Messages.TryTake(out message, TimeSpan.FromSeconds(20)));
                Assert.Contains("RCPT TO:<ada@acme.test>", message);
                // The text is matched after the receiver has decoded the body, so a base64 body
                // still matches as HTML text.
                Assert.Contains("Hello Ada,</p><p>Your user account ada is ready to use.", message);
            }
        }

        [Fact]
        public void UserApprovalTellsTheLinkedUserWhoAnsweredTheRequest()
        {
            var notifications = new RecordingService<INotificationService>();

            // In the first event the admin raised the request, so the expected responder is
            // "User". In the second the user raised it, so the responder is "Admin". The linked
            // user is user-1 in both.
            new UserApprovalJob().Execute(new Event { TenantId = tenantId, UserId = "admin-1", SubjectValue = new LinkedTenantUsers { UserId = "user-1", RequestedBy = "Admin", RequestStatus = RequestStatus.Approved } });
            new UserApprovalJob().Execute(new Event { TenantId = tenantId, UserId = "user-1", SubjectValue = new LinkedTenantUsers { UserId = "user-1", RequestedBy = "User", RequestStatus = RequestStatus.Approved } });

            var sent = notifications.Calls.Where(call => call.MethodName == "ProcessAndSendNotification").ToList();
            Assert.Equal(2, sent.Count);
            // In the first send, MapId is expected to be the linked user and CreatedBy the event's
            // UserId.
            var destination = (SystemNotificationDestination)sent[0].GetArg(4);
            Assert.Equal("user-1", destination.MapId);
            Assert.Equal("admin-1", destination.CreatedBy);
            Assert.Equal("User", ((NotificationPlaceholder)sent[0].GetArg(3)).Keys["Responder"]);
            Assert.Equal("Approved", ((NotificationPlaceholder)sent[0].GetArg(3)).Keys["Status"]);
            Assert.Equal("Admin", ((NotificationPlaceholder)sent[1].GetArg(3)).Keys["Responder"]);
        }
    }
}
