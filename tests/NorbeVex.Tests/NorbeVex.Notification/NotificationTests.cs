using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Notification.Configuration;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.Model.Email;
using NorbeVex.Notification.Model.Ftp;
using NorbeVex.Notification.NotificationManager;
using NorbeVex.Notification.NotificationManager.Content;
using NorbeVex.Notification.ServiceContracts;
using NorbeVex.Notification.ServiceProxies;
using NorbeVex.Tests.EncryptionProvider;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.Notification
{
    /// <summary>
    /// Notifications configured for a tenant and sent through the notification manager as the
    /// services send them, to receivers on 127.0.0.1, on the SQL Server stand-in.
    /// </summary>
    public class NotificationTests : IDisposable
    {
        /// <summary>
        /// Upper bound for waiting on a receiver's queue: a message that never arrives fails the
        /// TryTake instead of blocking the test.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own tenant id. The audit
        /// assertions that expect exactly one record rely on this.
        /// </summary>
        private readonly string tenant = Guid.NewGuid().ToString();

        private readonly string user = Guid.NewGuid().ToString();

        /// <summary>
        /// Listens on the port given by Port; each received message lands in Messages as text that
        /// holds the SMTP commands and headers, which the tests search.
        /// </summary>
        private readonly SmtpReceiver smtp = new SmtpReceiver();

        public NotificationTests()
        {
            // Sets the thread principal to an identity with a null tenant and this test's user.
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity(null, this.user, "notifier"), new string[0]);

            // The notification passwords are encrypted for no tenant: its key, kept encrypted under the store's key.
            var store = new EncryptionKeyStore();
            // 3DES-encrypts the key text with the EncryptionKeyStore's key and sample vector, and
            // stores the result as the PublicKey of the empty tenant id in MemoryTenantKeyStore.
            new MemoryTenantKeyStore().StoreTenantKey(string.Empty, new TenantCryptKey { TenantId = string.Empty, PublicKey = TripleDESCryptoService.EncryptValue(store.GetCryptKey(), store.Get3DESSampleVector(), "notification key of 24 ch") });
            // Fails early when no database connection string is configured, since every test reads
            // or writes the database.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
        }

        public void Dispose()
        {
            this.smtp.Dispose();
        }

        /// <summary>
        /// Configures the master record first and then the email details against it. The SMTP
        /// server is the local receiver. Subject and content keep their {{...}} placeholders so
        /// each test fills them at send time, and the caller reads NotificationId from the returned
        /// object.
        /// </summary>
        private NotificationDetails ConfigureEmail(string name, string subject, string content)
        {
            var details = new NotificationDetails
            {
                NotificationName = name,
                TenantId = this.tenant,
                CreatedBy = this.user,
                NotificationContent = new TextMessageContent { CreatedBy = this.user },
                NotificationDestination = new EmailDestination { CreatedBy = this.user }
            };
            NotificationConfigurationManager.ConfigureNotificationMaster(details);
            NotificationConfigurationManager.ConfigureEmailDetails(details, new EmailDetails
            {
                Sender = "noreply@norbevex.test",
                SmtpAddress = "127.0.0.1",
                PortNumber = this.smtp.Port,
                SmtpUserName = "mailer",
                SmtpPassword = "secret",
                Subject = subject,
                Content = content,
                CreatedBy = this.user
            });
            return details;
        }

        [Fact]
        public void EmailReachesTheSmtpServerWithItsPlaceholdersFilledAndIsAudited()
        {
            string name = "Welcome Mailer " + Guid.NewGuid().ToString("N");
            this.ConfigureEmail(name, "Welcome {{UserName}}", "Hello {{UserName}}, welcome to {{TenantName}}.");

            // As the services' SendEmailHelper.NotifyUser sends a named notification.
            NotificationDetails details = NotificationManagerDetails.GetNotificationDetailsByName(name, this.tenant);
            var destination = (EmailDestination)details.NotificationDestination;
            var content = (TextMessageContent)details.NotificationContent;
            // Keys maps placeholder names without braces to values: {{UserName}} becomes ada in
            // both subject and body, and {{TenantName}} becomes Acme.
            content.Placeholder = new NotificationPlaceholder { Keys = new Dictionary<string, string> { { "UserName", "ada" }, { "TenantName", "Acme" } } };
            destination.RecipientAddress = "ada@acme.test";
            // TrackId is stored with the audit record; the search below finds that record by
            // tenant alone.
            destination.TrackId = this.user;
            NotificationManagerDetails.ProcessAndSendNotification(details.NotificationId, this.tenant, content, destination);

            string message;
            Assert.True(this.smtp.Messages.TryTake(out message, Wait));
            Assert.Contains("RCPT TO:<ada@acme.test>", message);
            Assert.Contains("Welcome ada", message);
            Assert.Contains("Hello ada, welcome to Acme.", message);

            // Single() holds because the tenant is new for this test and one send was made.
            NotificationAudit audit = NotificationAuditManager.SearchNotificationAuditDetails(new NotificationAuditSearchCondition { TenantId = this.tenant }).Result.Single();
            Assert.Equal(NotificationStatus.Success, audit.NotificationStatus);
            Assert.Equal("ada@acme.test", ((EmailDestination)audit.NotificationDestination).RecipientAddress);
            // The audited destination gives back the SMTP password as it was configured.
            Assert.Equal("secret", ((EmailDestination)audit.NotificationDestination).SmtpPassword);
        }
        [Fact]
        public void ATemplateNotificationGoesOutWithTheCallersSubjectAndAttachments()
        {
            // As the tenant screen sends one for the signed-in tenant.
            Thread.CurrentPrincipal = new GenericPrincipal(new SignalRIdentity(this.tenant, this.user, "notifier"), new string[0]);
            string name = "Tenant Created " + Guid.NewGuid().ToString("N");
            // The configured subject is overridden by the subject passed to the send call below.
            this.ConfigureEmail(name, "Configured subject", "Welcome to {{TenantName}}.");
            // The stream's bytes reach the mail base64-encoded, attached under its dictionary key
            // as file name.
            var attachments = new Dictionary<string, Stream> { { "terms.txt", new MemoryStream(Encoding.UTF8.GetBytes("the terms of use")) } };

            // The subject passed here has its own placeholder, and TenantName comes from the
            // NameValueCollection, giving "Tenant Acme created".
            string result = CommunicationServiceProxy.SendNotificationByTemplateName("Tenant {{TenantName}} created", name, "ada@acme.test", "",
                new NameValueCollection { { "TenantName", "Acme" } }, attachments, true, new string[0], new string[0], this.user);

            // An empty string means success; a failure comes back as text, as the unknown-template
            // call below shows.
            Assert.Equal(string.Empty, result);
            string message;
            Assert.True(this.smtp.Messages.TryTake(out message, Wait));
            Assert.Contains("Subject: Tenant Acme created", message);
            Assert.Contains("attachment; filename=terms.txt", message);
            Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("the terms of use")), message);
            // A template name with no notification gives a message starting with this text rather
            // than an exception, here with null arrays in place of the empty ones.
            Assert.StartsWith("No email notification named", CommunicationServiceProxy.SendNotificationByTemplateName("s", "No such template", "ada@acme.test", "", new NameValueCollection(), attachments, true, null, null, this.user));
        }

        [Fact]
        public void TextMessageOfAStoredNotificationIsFilledFromThePlaceholderObjectsAndMailed()
        {
            string name = "User Creation " + Guid.NewGuid().ToString("N");
            // Dotted placeholders are filled from ObjectPlaceholders rather than Keys.
            string notificationId = this.ConfigureEmail(name, "Account for {{Invitee.Name}}", "{{Invitee.Name}} may sign in as {{Invitee.Login}}.").NotificationId;

            // As the jobs' UserCreationJob sends it through the notification service.
            var service = (INotificationService)ServiceLocator.GetServiceImplementation(typeof(INotificationService));
            // Only the stored destination is reused, with a recipient set, since the configured
            // email details have none.
            var destination = (EmailDestination)service.GetNotificationDetails(notificationId, this.tenant).NotificationDestination;
            destination.RecipientAddress = "grace@acme.test";
            // No Keys are given: both placeholders come from the Invitee object, turning the
            // subject into "Account for Grace".
            service.ProcessAndSendNotification(notificationId, this.tenant, null, new NotificationPlaceholder { ObjectPlaceholders = new object[] { new Invitee { Name = "Grace", Login = "grace.h" } } }, destination);

            string message;
            Assert.True(this.smtp.Messages.TryTake(out message, Wait));
            Assert.Contains("RCPT TO:<grace@acme.test>", message);
            Assert.Contains("Subject: Account for Grace", message);
            Assert.Contains("Grace may sign in as grace.h.", message);
        }

        [Fact]
        public void FileIsUploadedToTheFtpServerOfItsNotificationAndQueuedForEachServerOfABatch()
        {
            // A fresh temp folder named by a Guid holds the file that the FTP notification reads
            // through FilePath and FileName.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "invoice-7.txt"), "Invoice 7: 20 EUR");
            using (var ftp = new FtpReceiver())
            {
                var details = new NotificationDetails
                {
                    NotificationName = "Invoice Upload " + Guid.NewGuid().ToString("N"),
                    TenantId = this.tenant,
                    CreatedBy = this.user,
                    NotificationContent = new FileContent { CreatedBy = this.user },
                    NotificationDestination = new FtpDestination { CreatedBy = this.user }
                };
                NotificationConfigurationManager.ConfigureNotificationMaster(details);
                NotificationConfigurationManager.ConfigureFtpDetails(details, new FtpDetails
                {
                    FtpAddress = "ftp://127.0.0.1:" + ftp.Port + "/invoices",
                    FtpUserName = "uploader",
                    FtpPassword = "secret",
                    FilePath = folder,
                    FileName = "invoice-7.txt",
                    CreatedBy = this.user
                });

                // Content and destination both come from the stored configuration; the cast picks
                // the overload that takes a placeholder, since a bare null would be ambiguous.
                NotificationManagerDetails.ProcessAndSendNotification(details.NotificationId, this.tenant, (NotificationPlaceholder)null, null);

                Tuple<string, string> file;
                Assert.True(ftp.Files.TryTake(out file, Wait));
                // TrimStart makes the check hold whether or not the reported path starts with a
                // slash.
                Assert.Equal("invoices/invoice-7.txt", file.Item1.TrimStart('/'));
                Assert.Equal("Invoice 7: 20 EUR", file.Item2);
                // The configured user name was used to log in.
                Assert.Contains("uploader", ftp.Users);

                // The same file stored as a batch notification: one copy is queued for each server of the batch.
                var batch = new NotificationDetails { NotificationName = details.NotificationName + " Batch", TenantId = this.tenant, CreatedBy = this.user, NotificationContent = new BatchFileContent { CreatedBy = this.user }, NotificationDestination = new BatchFtpDestination { CreatedBy = this.user } };
                NotificationConfigurationManager.ConfigureNotificationMaster(batch);
                NotificationConfigurationManager.ConfigureFtpDetails(batch, new FtpDetails { FtpAddress = "ftp://127.0.0.1:" + ftp.Port, FtpUserName = "uploader", FtpPassword = "secret", FilePath = folder, FileName = "invoice-7.txt", CreatedBy = this.user });
                string batchAddress = "ftp://127.0.0.1:" + ftp.Port + "/" + Guid.NewGuid().ToString("N");
                // One placeholder and one destination with a unique address. The file name is not
                // given here, so the stored row's invoice-7.txt comes from the batch's
                // configuration.
                NotificationManagerDetails.ProcessAndSendBatchNotification(batch.NotificationId, this.tenant, new List<NotificationPlaceholder> { new NotificationPlaceholder() },
                    new BatchFtpDestination { CreatedBy = this.user, NotificationDestinations = new List<INotificationDestination> { new FtpDestination { FtpAddress = batchAddress, UserName = "batcher", Password = "secret" } } });
                // The unique address makes the query return exactly this test's queued row.
                Assert.Equal("invoice-7.txt", SqlServerStandIn.Scalar("SELECT FtpDetails_FileName FROM FtpDetails WHERE FtpDetails_FtpAddress = @p", batchAddress));
            }
        }

        [Fact]
        public void SystemNotificationIsStoredForItsMapWithItsPlaceholdersFilled()
        {
            // A fresh map id lets the content query below find only this notification's stored
            // row.
            string map = Guid.NewGuid().ToString();
            var details = new NotificationDetails
            {
                NotificationName = "Task Assigned " + Guid.NewGuid().ToString("N"),
                TenantId = this.tenant,
                CreatedBy = this.user,
                NotificationContent = new SystemNotificationContent { CreatedBy = this.user },
                NotificationDestination = new SystemNotificationDestination { CreatedBy = this.user }
            };
            NotificationConfigurationManager.ConfigureNotificationMaster(details);
            // The map id goes on the destination and the placeholder text goes on the content.
            NotificationConfigurationManager.ConfigureSystemNotificationDetails(details,
                new SystemNotificationDestination { MapId = map, CreatedBy = this.user },
                new SystemNotificationContent { Content = new StringBuilder("Task {{Task}} is yours."), CreatedBy = this.user });

            // No destination is passed, yet the row is found by map id, so the configured
            // destination is used; {{Task}} becomes T-42.
            NotificationManagerDetails.ProcessAndSendNotification(details.NotificationId, this.tenant, new NotificationPlaceholder { Keys = new Dictionary<string, string> { { "Task", "T-42" } } }, null);

            Assert.Equal("Task T-42 is yours.", SqlServerStandIn.Scalar("SELECT SystemNotificationDetails_Content FROM SystemNotificationDetails WHERE SystemNotificationDetails_MapId = @p", map));
        }

        [Fact]
        public void StoredTemplateFillsTheContentInTheRequestedLocaleAndItsBaseTextWhereTheLocaleHasNone()
        {
            // The template and its French locale get fresh ids; at send time the locale id, not
            // the name fr-FR, selects the locale.
            string templateId = Guid.NewGuid().ToString();
            string french = Guid.NewGuid().ToString();
            // Inserts the base template for this tenant with status 1; its text is the one filled
            // when no locale is asked for.
            SqlServerStandIn.Scalar("INSERT INTO Template (Template_Id, Template_TenantId, Template_Name, Template_Content, Template_CreatedOn, Template_Status) VALUES (@p, '" + this.tenant + "', 'Reminder', 'Reminder for {{Name}}', GETDATE(), 1)", templateId);
            NotificationConfigurationManager.ConfigureLocaleTemplate(new LocaleTemplate { TemplateId = templateId, LocaleId = french, LocaleName = "fr-FR", ContentText = new StringBuilder("Rappel pour {{Name}}"), CreatedBy = this.user });

            var details = new NotificationDetails
            {
                NotificationName = "Reminder Mailer " + Guid.NewGuid().ToString("N"),
                TenantId = this.tenant,
                CreatedBy = this.user,
                NotificationContent = new TextMessageContent { CreatedBy = this.user, Template = new TextMessageNotificationTemplate { TemplateId = templateId } },
                NotificationDestination = new EmailDestination { CreatedBy = this.user }
            };
            NotificationConfigurationManager.ConfigureNotificationMaster(details);
            // The recipient is set in the configuration, since no destination is passed when
            // sending; the text comes from the template, as no Content is set here.
            NotificationConfigurationManager.ConfigureEmailDetails(details, new EmailDetails { Sender = "noreply@norbevex.test", Recipient = "ada@acme.test", SmtpAddress = "127.0.0.1", PortNumber = this.smtp.Port, SmtpUserName = "mailer", SmtpPassword = "secret", Subject = "Reminder", CreatedBy = this.user });
            var placeholder = new NotificationPlaceholder { Keys = new Dictionary<string, string> { { "Name", "Ada" } } };

            string message;
            // Passing the French locale id fills the French text.
            NotificationManagerDetails.ProcessAndSendNotification(details.NotificationId, this.tenant, french, placeholder, null);
            Assert.True(this.smtp.Messages.TryTake(out message, Wait));
            Assert.Contains("Rappel pour Ada", message);

            // The overload without a locale fills the template's base text.
            NotificationManagerDetails.ProcessAndSendNotification(details.NotificationId, this.tenant, placeholder, null);
            Assert.True(this.smtp.Messages.TryTake(out message, Wait));
            Assert.Contains("Reminder for Ada", message);
        }

        [Fact]
        public void ContentIsFilledOnlyWhereItHasPlaceholdersAndBatchItemsFallBackToTheBatchText()
        {
            // Without a placeholder object nothing is replaced. ProcessedContent holds the
            // processed body, while Subject is updated in place.
            var single = new TextMessageContent { Content = new StringBuilder("Hi {{Name}}"), Subject = "For {{Name}}" };
            new TextMessageContentManager().ProcessContent(single, this.tenant);
            Assert.Equal("Hi {{Name}}", single.ProcessedContent);
            Assert.Equal("For {{Name}}", single.Subject);

            single.Placeholder = new NotificationPlaceholder { Keys = new Dictionary<string, string> { { "Name", "Ada" } } };
            new TextMessageContentManager().ProcessContent(single, this.tenant);
            Assert.Equal("Hi Ada", single.ProcessedContent);
            Assert.Equal("For Ada", single.Subject);
            // {{ is opened but never closed. The call runs on a task with a 10-second limit, so
            // the test ends even if processing does not, and the text must pass through unchanged.
            var unclosed = new TextMessageContent { Content = new StringBuilder("Hi {{Name, your order has been shipped today."), Placeholder = single.Placeholder };
            Assert.True(Task.Run(() => new TextMessageContentManager().ProcessContent(unclosed, this.tenant)).Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("Hi {{Name, your order has been shipped today.", unclosed.ProcessedContent);

            var own = new TextMessageContent { Content = new StringBuilder("Own text for {{Name}}"), Placeholder = new NotificationPlaceholder { Keys = new Dictionary<string, string> { { "Name", "Bob" } } } };
            var shared = new TextMessageContent { Placeholder = new NotificationPlaceholder { Keys = new Dictionary<string, string> { { "Name", "Eve" } } } };
            // An item with its own Content is filled from that text; an item without Content takes
            // the batch's text and fills it with its own keys. So Bob gets "Own text" and Eve gets
            // "Batch text".
            var batch = new BatchTextMessageContent { Content = new StringBuilder("Batch text for {{Name}}"), NotificationContent = new List<INotificationContent> { own, shared } };
            NotificationContentManager.ProcessContent(batch, this.tenant);
            Assert.Equal("Own text for Bob", own.ProcessedContent);
            Assert.Equal("Batch text for Eve", shared.ProcessedContent);

            // A batch with neither content nor items is refused with NotificationException.
            Assert.Throws<NotificationException>(() => NotificationContentManager.ProcessContent(new BatchTextMessageContent(), this.tenant));
        }

        [Fact]
        public void FailedSendIsAuditedAsFailureWithItsTrackIdAndAnUnknownNotificationIsNotAudited()
        {
            var details = new NotificationDetails
            {
                NotificationName = "Unreachable Upload " + Guid.NewGuid().ToString("N"),
                TenantId = this.tenant,
                CreatedBy = this.user,
                NotificationContent = new FileContent { CreatedBy = this.user },
                NotificationDestination = new FtpDestination { CreatedBy = this.user }
            };
            NotificationConfigurationManager.ConfigureNotificationMaster(details);
            // The FTP address points at the SMTP receiver's port and the file name does not exist,
            // so the upload fails.
            NotificationConfigurationManager.ConfigureFtpDetails(details, new FtpDetails { FtpAddress = "ftp://127.0.0.1:" + this.smtp.Port, FtpUserName = "uploader", FtpPassword = "secret", FilePath = Path.GetTempPath(), FileName = "missing-" + Guid.NewGuid().ToString("N"), CreatedBy = this.user });
            // The destination is read back from the stored notification and given a TrackId, which
            // the audit search below uses.
            var destination = (FtpDestination)NotificationManagerDetails.GetNotificationDetails(details.NotificationId, this.tenant).NotificationDestination;
            destination.TrackId = "order-9";

            // The failure is audited and still reaches the caller as NotificationException.
            Assert.Throws<NotificationException>(() => NotificationManagerDetails.ProcessAndSendNotification(details.NotificationId, this.tenant, (NotificationPlaceholder)null, destination));

            // The record found by TrackId order-9 has status Failure and the configured user name
            // and password.
            NotificationAudit audit = NotificationAuditManager.SearchNotificationAuditDetails(new NotificationAuditSearchCondition { TenantId = this.tenant, TrackId = "order-9" }).Result.Single();
            Assert.Equal(NotificationStatus.Failure, audit.NotificationStatus);
            Assert.Equal("uploader", ((FtpDestination)audit.NotificationDestination).UserName);
            Assert.Equal("secret", ((FtpDestination)audit.NotificationDestination).Password);

            // An unknown notification id also throws but writes no audit, so the tenant still has
            // one record.
            Assert.Throws<NotificationException>(() => NotificationManagerDetails.ProcessAndSendNotification(Guid.NewGuid().ToString(), this.tenant, (NotificationPlaceholder)null, destination));
            Assert.Single(NotificationAuditManager.SearchNotificationAuditDetails(new NotificationAuditSearchCondition { TenantId = this.tenant }).Result);

            // With IsSecured set, the password audited for order-10 still reads back as secret.
            destination.IsSecured = true;
            destination.TrackId = "order-10";
            Assert.Throws<NotificationException>(() => NotificationManagerDetails.ProcessAndSendNotification(details.NotificationId, this.tenant, (NotificationPlaceholder)null, destination));
            Assert.Equal("secret", ((FtpDestination)NotificationAuditManager.SearchNotificationAuditDetails(new NotificationAuditSearchCondition { TenantId = this.tenant, TrackId = "order-10" }).Result.Single().NotificationDestination).Password);
        }

        /// <summary>
        /// Object given as the placeholder source for {{Invitee.Name}} and {{Invitee.Login}}.
        /// </summary>
        public class Invitee
        {
            public string Name { get; set; }

            public string Login { get; set; }
        }
    }
}
