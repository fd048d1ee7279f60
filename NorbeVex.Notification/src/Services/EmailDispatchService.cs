/*
 * Builds one SMTP mail message from an EmailDetails object, sends it, and records the outcome on
 * that same object, which is then returned. Two application settings, read once when the type is
 * first used, control whether sending is skipped and which folder attachments are taken from.
 * Every exception raised inside the send path is caught, logged and turned into a Failure status
 * with the exception text, so callers learn of errors through EmailStatus and StatusMessage. A
 * shared lock makes each send install its own certificate validation callback process-wide and put
 * back the previous one afterwards.
 */
using System;
using System.Configuration;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NorbeVex.Library;
using NorbeVex.Library.Exceptions;
using NorbeVex.Notification.Model.Email;
using NorbeVex.Notification.ServiceContracts;
using System.Net.Security;
using System.Globalization;
using System.IO;

namespace NorbeVex.Notification.Services
{
    /// <summary>
    /// Email dispatch service implementation
    /// </summary>
    public class EmailDispatchService : IEmailDispatchService
    {
        /// <summary>
        /// Recipient mail address separator
        /// </summary>
        public const char MailAddressSeparator = ';';
        /// <summary>
        /// A missing DisableEmail setting counts as "False", so mail is sent unless the setting is
        /// explicitly true.
        /// </summary>
        private static bool DisableEmail = Convert.ToBoolean(ConfigurationManager.AppSettings["DisableEmail"] ?? "False");

        /// <summary>
        /// An empty or missing AttachmentFileFolderPath setting falls back to the application base
        /// directory.
        /// </summary>
        private static string DefaultAttachmentFolder = string.IsNullOrEmpty(ConfigurationManager.AppSettings["AttachmentFileFolderPath"]) ? AppDomain.
                CurrentDomain.BaseDirectory : ConfigurationManager.AppSettings["AttachmentFileFolderPath"];

        /// <summary>
        /// Serialises use of the process wide certificate validation callback between sends.
        /// </summary>
        private static readonly object CertificateCallbackLock = new object();

        #region IEmailDispatchService Members

        /// <summary>
        /// It Dispatches the mail to recipients
        /// </summary>
        /// <param name="email">email details</param>
        /// <returns>Status of the mail message. TRUE if it sends successfully, FALSE if it fails to send.</returns>
        /// <exception cref="NorbeVex.Library.Exceptions.SSLPolicyException">The exception is thrown when the Strict Secured Layer policy fails, that is when the certificate has errors or when the certificate woes not exist.</exception>
        public EmailDetails Dispatch(EmailDetails email)
        {
            // When sending is disabled the email is reported as successful without building or
            // sending anything.
            if (DisableEmail)
            {
                email.EmailStatus = EmailStatus.Success;
                return email;
            }

            SmtpClient smtpClient = null;
            RemoteCertificateValidationCallback certValidationCallback = null;
            try
            {
                MailMessage mailMessage = new MailMessage();
                mailMessage.From = new MailAddress(email.Sender);
                string[] recipients = email.Recipient.Split(MailAddressSeparator);
                foreach (string recipient in recipients)
                {
                    if (!string.IsNullOrWhiteSpace(recipient))
                        mailMessage.To.Add(new MailAddress(recipient));
                }
                mailMessage.IsBodyHtml = true;
                mailMessage.BodyEncoding = Encoding.UTF8;
                mailMessage.Subject = email.Subject;
                mailMessage.Body = email.Content;

                // Requests a delivery status notification only when delivery fails.
                mailMessage.DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure;

                // Setting CC recipients
                if (email.SecondaryRecipient != null && email.SecondaryRecipient.Length != 0)
                {
                    // CC and BCC entries are added as given, with no blank-entry filtering, so an
                    // invalid address throws and marks the email as failed.
                    foreach (string cc in email.SecondaryRecipient)
                    {
                        mailMessage.CC.Add(cc);
                    }
                }

                // Setting bcc recipients
                if (email.Bcc != null && email.Bcc.Length != 0)
                {
                    foreach (string bcc in email.Bcc)
                    {
                        mailMessage.Bcc.Add(bcc);
                    }
                }


                // Setting attachments
                if (email.AttachmentFiles != null && email.AttachmentFiles.Length != 0)
                {
                    // A folder set on the email itself takes priority over the configured default.
                    string attachmentFolder = string.IsNullOrEmpty(email.AttachmentFileFolderPath) ? DefaultAttachmentFolder : email.AttachmentFileFolderPath;
                    foreach (string attachmentFile in email.AttachmentFiles)
                    {
                        // Path.Combine returns attachmentFile unchanged when it is already a
                        // rooted path, so absolute paths bypass the folder.
                        string attachmentFilePath = Path.Combine(attachmentFolder, attachmentFile);
                        if (File.Exists(attachmentFilePath))
                        {
                            mailMessage.Attachments.Add(new Attachment(attachmentFilePath));
                        }
                        else
                        {
                            // A single missing file aborts the whole send; the catch block records
                            // this as Failure.
                            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The File path in attachment does not exist. File Path : {0}", attachmentFilePath));
                        }
                    }
                }


                smtpClient = new SmtpClient(email.SmtpAddress);
                // Zero or a negative port leaves SmtpClient on its default port.
                if (email.PortNumber > 0)
                {
                    smtpClient.Port = email.PortNumber;
                }

                smtpClient.EnableSsl = email.EnableSSL;
                smtpClient.UseDefaultCredentials = false;

                // Credentials are set only when both user name and password are non-empty;
                // otherwise the client sends without credentials, since default credentials are
                // turned off above.
                if (!string.IsNullOrEmpty(email.SmtpUserName) && !string.IsNullOrEmpty(email.SmtpPassword))
                {
                    smtpClient.Credentials = new System.Net.NetworkCredential(email.SmtpUserName, email.SmtpPassword);
                }

                // Add the Lambda delegate method to Callback. This is defined inside 
                // so that it has access to the SmtpServer. 
                certValidationCallback = new RemoteCertificateValidationCallback(
                    (s, certificate, chain, sslPolicyErrors) =>
                    {
                        // Each check compares the whole flag value, so only a single error kind
                        // throws; a combination such as a name mismatch together with chain errors
                        // falls through to the final return and yields false.
                        if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateNameMismatch)
                        {
                            throw new SSLPolicyException(string.Format(CultureInfo.InvariantCulture,
                                "The Remote Certificate Name has a mismatch encountered when sending email at {0} for the host {1}",
                                DateTime.Now, smtpClient.Host));
                        }
                        if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
                        {
                            throw new SSLPolicyException(string.Format(CultureInfo.InvariantCulture,
                                "The Remote Certificate's ChainStatus has returned a non empty array at {0} for the host {1}",
                                DateTime.Now, smtpClient.Host));
                        }
                        if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateNotAvailable)
                        {
                            throw new SSLPolicyException(string.Format(CultureInfo.InvariantCulture,
                                "The Remote Certificate is not available ChainStatus for the host {0}",
                                smtpClient.Host));
                        }
                        // Returning true only for None accepts a certificate solely when no policy
                        // error was reported.
                        return sslPolicyErrors == SslPolicyErrors.None;
                    });

                // This callback is process wide, so any other TLS traffic in the process is
                // validated by it while it is set; sends take turns and restore the previous one.
                lock (CertificateCallbackLock)
                {
                    // The previous callback is saved so it can be restored even if Send throws,
                    // leaving other TLS users of the process as they were.
                    RemoteCertificateValidationCallback previousCallback = System.Net.ServicePointManager.ServerCertificateValidationCallback;
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = certValidationCallback;
                    try
                    {
                        smtpClient.Send(mailMessage);
                    }
                    finally
                    {
                        System.Net.ServicePointManager.ServerCertificateValidationCallback = previousCallback;
                    }
                }

                // Reached only when Send returned without an exception.
                email.EmailStatus = EmailStatus.Success;
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is logged at Information
                // level and copied into StatusMessage below.
                LogService.Write("Notification", Convert.ToString(ex, CultureInfo.InvariantCulture), System.Diagnostics.TraceEventType.Information);
                email.EmailStatus = EmailStatus.Failure;
                email.StatusMessage = Convert.ToString(ex, CultureInfo.InvariantCulture);
            }
            finally
            {
                // smtpClient stays null when the failure happened before the client was created,
                // e.g. on a missing attachment.
                if (smtpClient != null)
                {
                    smtpClient.Dispose();
                }
            }
            // The same instance passed in is returned, with EmailStatus and on failure
            // StatusMessage updated.
            return email;
        }
        #endregion
    }
}
