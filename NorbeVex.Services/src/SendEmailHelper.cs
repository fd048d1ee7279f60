/*
 * Builds and sends tenant and user notification e-mails. Each entry point reads values from the
 * tenant or user records into placeholder keys, adds the product support defaults and passes the
 * keys to the notification manager. The template is looked up by name and tenant on the calling
 * thread, so a missing template is logged or thrown there. Filling the template's content and
 * destination and sending run in a task from Task.Factory.StartNew, so the caller returns before
 * the mail goes out and errors inside the task do not reach it. Most user mails go through
 * NotifyUser; the welcome/rejected and activation mails build their placeholders themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using NorbeVex.EL.Common;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.NotificationManager;
using NotificationManager = NorbeVex.Notification.NotificationManager;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Services.UserManagement;

namespace NorbeVex.Services
{
    static class SendEmailHelper
    {
        /// <summary>
        /// Notification template names, looked up per tenant through
        /// NotificationManagerDetails.GetNotificationDetailsByName in NotifyUser.
        /// </summary>
        private const string UserPasswordNotificationName = "User Password Mailer";
        private const string UserConfirmationNotificationName = "User Confirmation Mailer";
        private const string TenantIntimationNotificationName = "Tenant Intimation Mailer";
        private const string UserApprovedNotificationName = "User Approved Mailer";
        private const string UserRegistrationNotificationName = "User Registration Mailer";
        private const string UserForgetPasswordNotificationName = "Forgot Password Mailer";
        private const string ResetPasswordNotificationName = "Reset Password Mail";

        /// <summary>
        /// Sends the welcome mail, or the rejected mail when rejected is true, to the tenant's
        /// contact address. The template is looked up under the parent tenant, and the parent
        /// tenant's contact address is copied in when it has one.
        /// </summary>
        internal static void SendWelcomeRejectedMail(Tenant tenant, TenantLicense tenantLicense, bool rejected = false)
        {
            // Without a contact e-mail there is no recipient, so the mail is logged as not
            // sendable and skipped instead of failing.
            if (tenant.ContactDetail == null || string.IsNullOrEmpty(tenant.ContactDetail.Email))
            {
                LogService.Write(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unable to send welcome/rejected email to the tenant {0}. Does not have valid contact email!", tenant.TenantDetails.TenantCode));
                return;
            }

            var templateName = rejected
                ? ConfigHelper.TenantRejectedMail
                : ConfigHelper.TenantWelcomeMail;

            // The parent tenant supplies both the template scope and the extra placeholder object
            // and copy recipient used below.
            var parentTenantId = tenant.TenantDetails.ParentTenantId;
            var parentInfo = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(parentTenantId);

            var notificationDetails = NotificationManager.NotificationManagerDetails.GetNotificationDetailsByName(
                templateName, parentTenantId);
            // Unlike SendActivationMail and NotifyUser, a missing template here is only logged, so
            // tenant approval or rejection goes on without the mail.
            if (notificationDetails == null)
            {
                LogService.Write(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unable to fetch the notification details for the {0} Notification", templateName));
                return;
            }

            Task.Factory.StartNew(() => {
                var destination = (EmailDestination)notificationDetails.NotificationDestination;
                var notificationContent = (TextMessageContent)notificationDetails.NotificationContent;
                // Placeholders can come from object properties (tenant, license, parent) and from
                // named string keys.
                var notificationPlaceHolders = new NotificationPlaceholder
                {
                    ObjectPlaceholders = new object[] { tenant, tenantLicense, parentInfo },
                    Keys = new Dictionary<string, string>()
                };

                notificationPlaceHolders.Keys.Add("TenantName", tenant.TenantDetails.TenantName);
                notificationPlaceHolders.Keys.Add("TenantURL", tenant.TenantDetails.URL);
                notificationPlaceHolders.Keys.Add("ContactEmail", tenant.ContactDetail.Email);
                notificationPlaceHolders.Keys.Add("CompanyCode", tenant.TenantDetails.TenantCodeString);
                // These keys hold bool.ToString() values, "True" or "False", telling the template
                // whether the license has a trial end or validity end date.
                notificationPlaceHolders.Keys.Add("HasTrialEnd", tenantLicense.TrialEndDate.HasValue.ToString());
                notificationPlaceHolders.Keys.Add("HasValidityEnd", tenantLicense.ValidityEnd.HasValue.ToString());

                // Adds Skype, Email, WebSite and SignatureName; none of them clashes with the keys
                // added above, which matters because Dictionary.Add throws on a duplicate key.
                IncludeNotificationDefaults(notificationPlaceHolders);
                notificationContent.Placeholder = notificationPlaceHolders;

                destination.TrackId = tenant.TenantDetails.TenantCode;
                destination.RecipientAddress = tenant.ContactDetail.Email;

                // The parent tenant gets a copy only when it has a non-empty contact e-mail;
                // otherwise no secondary recipient is set.
                if (parentInfo.ContactDetail != null && !string.IsNullOrEmpty(parentInfo.ContactDetail.Email))
                {
                    destination.SecondaryRecipientAddress = new string[] { parentInfo.ContactDetail.Email };
                }

                NotificationManager.NotificationManagerDetails.ProcessAndSendNotification(
                    notificationDetails.NotificationId, parentTenantId,
                    notificationContent, destination);
            });
        }

        /// <summary>
        /// Appends the four product support values from ConfigHelper to the placeholder's key
        /// dictionary. The caller must already have created Keys, and must not have used any of
        /// these four key names.
        /// </summary>
        private static void IncludeNotificationDefaults(NotificationPlaceholder notificationPlaceHolder)
        {
            if (notificationPlaceHolder == null)
            {
                notificationPlaceHolder = new NotificationPlaceholder();
            }

            notificationPlaceHolder.Keys.Add("Skype", ConfigHelper.ProductSupportSkypeName);
            notificationPlaceHolder.Keys.Add("Email", ConfigHelper.ProductSupportEmail);
            notificationPlaceHolder.Keys.Add("WebSite", ConfigHelper.ProductWebSite);
            notificationPlaceHolder.Keys.Add("SignatureName", ConfigHelper.ProductSupportSignatureName);
        }

        /// <summary>
        /// Dictionary form of the defaults, used by the user mails that pass a plain key dictionary
        /// to NotifyUser. The default comparer is case-sensitive, so an existing lowercase "email"
        /// key and the added "Email" key are separate entries.
        /// </summary>
        private static void IncludeNotificationDefaults(Dictionary<string, string> notificationPlaceHolder)
        {
            if (notificationPlaceHolder == null)
            {
                notificationPlaceHolder = new Dictionary<string, string>();
            }

            notificationPlaceHolder.Add("Skype", ConfigHelper.ProductSupportSkypeName);
            notificationPlaceHolder.Add("Email", ConfigHelper.ProductSupportEmail);
            notificationPlaceHolder.Add("WebSite", ConfigHelper.ProductWebSite);
            notificationPlaceHolder.Add("SignatureName", ConfigHelper.ProductSupportSignatureName);
        }

        /// <summary>
        /// Sends the tenant activation mail with the given activation link. The template is looked
        /// up under the current user's tenant, which is read before the task starts; the task uses
        /// that value.
        /// </summary>
        internal static void SendActivationMail(Tenant tenant, string password, string link)
        {
            var templateName = ConfigHelper.TenantActivationMail;
            var tenantId = UserIdentity.TenantID;

            var notificationDetails = NotificationManager.NotificationManagerDetails.GetNotificationDetailsByName(templateName, tenantId);
            // A missing template throws a TenantException to the caller, so activation does not go
            // on silently without the mail.
            if (notificationDetails == null)
            {
                throw new TenantException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unable to fetch the notification details for the {0} Notification", templateName));
            }

            Task.Factory.StartNew(() =>
            {
                var destination = (EmailDestination)notificationDetails.NotificationDestination;
                var notificationContent = (TextMessageContent)notificationDetails.NotificationContent;
                var notificationPlaceHolders = new NotificationPlaceholder
                {
                    ObjectPlaceholders = new object[] { tenant },
                    Keys = new Dictionary<string, string>()
                };

                notificationPlaceHolders.Keys.Add("ActivationLink", link);
                notificationPlaceHolders.Keys.Add("CompanyCode", tenant.TenantDetails.TenantCodeString);
                notificationPlaceHolders.Keys.Add("UserName", tenant.TenantAdminMembershipdetail.UserName);

                // With a temporary pin, the Password key holds a full sentence that contains it.
                // Without a pin the key is still added as an empty string, so the template always
                // finds a value for it.
                if (!string.IsNullOrEmpty(password))
                {

                    notificationPlaceHolders.Keys.Add("Password",
                        string.Format("You can use the temporary pin {0} to activate your account", password));

                }
                else
                {
                    notificationPlaceHolders.Keys.Add("Password", string.Empty);
                }

                IncludeNotificationDefaults(notificationPlaceHolders);
                notificationContent.Placeholder = notificationPlaceHolders;

                destination.TrackId = tenant.TenantDetails.TenantCode;
                destination.RecipientAddress = tenant.ContactDetail.Email;
                NotificationManager.NotificationManagerDetails.ProcessAndSendNotification(notificationDetails.NotificationId, tenantId,
                    notificationContent, destination);
            });
        }

        /// <summary>
        /// Sends the user password mail with an invite link. The template is looked up under
        /// parentTenantId, while the tenant code inside the activation key comes from the user's
        /// membership.
        /// </summary>
        internal static void SendPasswordMail(string parentTenantId, Tenant tenant, UserDetails userDetails, string password)
        {
            string recipient = userDetails.MembershipDetails.EmailId;
            string username = userDetails.MembershipDetails.UserName;
            string firstName = userDetails.User.FirstName;
            string lastname = userDetails.User.LastName;
            string tenantCode = userDetails.MembershipDetails.TenantCode;

            string companyCode = tenant.TenantDetails.TenantCode;
            string companyName = tenant.TenantDetails.TenantName;
            // An empty or missing tenant URL falls back to the configured application URL.
            string URL = !string.IsNullOrEmpty(tenant.TenantDetails.URL) ? tenant.TenantDetails.URL : ConfigHelper.ApplicationUrl;

            // A freshly generated random value is placed in the key, so two keys for the same user
            // and password differ.
            string salt = new PasswordGenerator().GeneratePassword();
            // The key plaintext is "tenantCode~salt~username~password", joined with tildes. It is
            // encrypted under the product admin tenant rather than the user's tenant.
            string cipherContent = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}~{1}~{2}~{3}", tenantCode, salt, username, password);
            var passwordEncSer = ServiceLocator.Resolve<IPasswordEncrptionService>();
            var key = passwordEncSer.EncryptPassword(ProductAdminConstants.ProductAdminTenantId, cipherContent);
            // The trailing slash is trimmed so the path joins with a single slash, and the key is
            // URL-encoded because the encrypted text can contain characters that are not allowed
            // in a query string.
            var activationLink = URL.TrimEnd('/') + "/Account/InviteLogOn?activationKey=" + HttpUtility.UrlEncode(key);

            var keyValues = new Dictionary<string, string> {               
                { "tenantcode", companyCode},
                { "tenantname" , companyName },
                { "tenanturl", URL },
                { "username" , username },
                { "firstname", firstName},            
                { "lastname" , lastname },
                { "password" , password },
                { "activationKey", key},
                { "activationLink", activationLink }
            };

            IncludeNotificationDefaults(keyValues);
            NotifyUser(keyValues, recipient, UserPasswordNotificationName, parentTenantId,
                new object[] { userDetails, tenant }, userDetails.User.UserId);

        }

        /// <summary>
        /// Sends the confirmation mail with the user's credentials. The template is looked up under
        /// the tenant code from the user's membership, not under the passed tenant object.
        /// </summary>
        internal static void SendConfirmationMail(UserDetails userDetails, Tenant tenant, string password)
        {
            string recipient = userDetails.MembershipDetails.EmailId;
            string username = userDetails.MembershipDetails.UserName;
            string tenantCode = userDetails.MembershipDetails.TenantCode;
            string firstName = userDetails.User.FirstName;
            string lastname = userDetails.User.LastName;
            string URL = !string.IsNullOrEmpty(tenant.TenantDetails.URL)
                ? tenant.TenantDetails.URL : ConfigHelper.ApplicationUrl;
            string companyCode = tenant.TenantDetails.TenantCode;
            string companyName = tenant.TenantDetails.TenantName;

            var keyValues = new Dictionary<string, string> {               
                { "tenantcode", companyCode},
                { "tenantname" , companyName },
                { "tenanturl", URL },
                { "username" , username },
                { "firstname", firstName},            
                { "lastname" , lastname }, 
                { "password" , password }, 
                { "email", recipient}  
            };

            IncludeNotificationDefaults(keyValues);
            NotifyUser(keyValues, recipient, UserConfirmationNotificationName, tenantCode,
                new object[] { userDetails, tenant }, userDetails.User.UserId);
        }

        /// <summary>
        /// Sends the registration mail to the registering user. No placeholder objects are passed,
        /// so the template can use only the named keys.
        /// </summary>
        internal static void SendRegistrationMail(UserDetails userDetails)
        {
            string recipient = userDetails.MembershipDetails.EmailId;
            string username = userDetails.MembershipDetails.UserName;
            string tenantCode = userDetails.MembershipDetails.TenantCode;

            var keyValues = new Dictionary<string, string> {               
                { "UserName", username},
                { "ApplicationName" , ConfigHelper.ApplicationName }
            };

            IncludeNotificationDefaults(keyValues);
            NotifyUser(keyValues, recipient, UserRegistrationNotificationName, tenantCode, null, userDetails.User.UserId);
        }

        /// <summary>
        /// Tells approvers that a user is waiting for approval. The first approver is the main
        /// recipient and the whole array goes in as secondary recipients, so the first approver
        /// appears in both. With an empty array the main recipient is null and no secondary list is
        /// set.
        /// </summary>
        internal static void SendIntimationMail(UserDetails userDetails, Tenant tenant, string[] approverEmails)
        {
            string username = userDetails.MembershipDetails.UserName;
            string tenantCode = userDetails.MembershipDetails.TenantCode;
            string tenantName = tenant.TenantDetails.TenantCodeString;
            // Only a null URL falls back here; an empty URL is kept, unlike the empty check in
            // SendPasswordMail and SendConfirmationMail.
            string applicationUrl = tenant.TenantDetails.URL ?? ConfigHelper.ApplicationUrl;

            var keyValues = new Dictionary<string, string> {               
                { "UserName", username},
                { "ApplicationName" , ConfigHelper.ApplicationName },
                { "TenantName", tenantName },
                { "ApplicationUrl" , applicationUrl}
            };

            IncludeNotificationDefaults(keyValues);
            NotifyUser(keyValues, approverEmails.FirstOrDefault(), TenantIntimationNotificationName, tenantCode, null, userDetails.User.UserId, approverEmails);
        }

        /// <summary>
        /// Tells the user the account was approved, with a login link that defaults to the
        /// configured application URL when loginUri is null.
        /// </summary>
        internal static void NotifyUserOfApproval(UserDetails userDetails, string loginUri)
        {
            string recipient = userDetails.MembershipDetails.EmailId;
            string username = userDetails.MembershipDetails.UserName;
            string tenantCode = userDetails.MembershipDetails.TenantCode;

            loginUri = loginUri ?? ConfigHelper.ApplicationUrl;

            var keyValues = new Dictionary<string, string> {               
                { "UserName", username},
                { "ApplicationName" , ConfigHelper.ApplicationName },
                { "ApplicationUrl" , loginUri}
            };

            IncludeNotificationDefaults(keyValues);
            NotifyUser(keyValues, recipient, UserApprovedNotificationName, tenantCode, null, userDetails.User.UserId);
        }

        /// <summary>
        /// Sends the forgot-password mail. The tenant is reloaded from the user's tenant code to
        /// get its URL, code and name.
        /// </summary>
        internal static void ForgotPasswordMail(UserDetails userDetails)
        {
            string recipient = userDetails.MembershipDetails.EmailId;
            string username = userDetails.MembershipDetails.UserName;
            string password = userDetails.MembershipDetails.Password;
            string tenantCode = userDetails.MembershipDetails.TenantCode;
            string firstName = userDetails.User.FirstName;
            string lastname = userDetails.User.LastName;

            var tenant = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantCode);
            var URL = tenant.TenantDetails.URL;
            var companyCode = tenant.TenantDetails.TenantCode;
            var companyName = tenant.TenantDetails.TenantName;

            var keyValues = new Dictionary<string, string> {               
                { "tenantcode", companyCode},
                { "tenantname" , companyName },
                { "tenanturl", URL },
                { "firstname", firstName},            
                { "lastname" , lastname }, 
                { "username" , username },  
                { "email", recipient}  
            };

            IncludeNotificationDefaults(keyValues);
            // A "password" key is added only when passwords are stored encrypted and one is
            // present. It is decrypted under the tenant's code; otherwise the template gets no
            // password key.
            if (ConfigHelper.GetPasswordFormat().Equals(MembershipPasswordFormat.Encrypted)
                && !string.IsNullOrEmpty(password))
            {
                password = ServiceLocator.Resolve<IPasswordEncrptionService>().DecryptPassword(companyCode, password);
                keyValues.Add("password", password);
            }

            NotifyUser(keyValues, recipient, UserForgetPasswordNotificationName, tenantCode,
                new object[] { userDetails, tenant }, userDetails.User.UserId);
        }

        /// <summary>
        /// Sends the reset-password mail the same way ForgotPasswordMail does, with a different
        /// template name. Here the stored password is decrypted under the tenant code from the
        /// user's membership.
        /// </summary>
        internal static void ResetPasswordMail(UserDetails userDetails)
        {
            string recipient = userDetails.MembershipDetails.EmailId;
            string username = userDetails.MembershipDetails.UserName;
            string password = userDetails.MembershipDetails.Password;
            string tenantCode = userDetails.MembershipDetails.TenantCode;
            string firstName = userDetails.User.FirstName;
            string lastname = userDetails.User.LastName;

            var tenant = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantCode);
            var URL = tenant.TenantDetails.URL;
            var companyCode = tenant.TenantDetails.TenantCode;
            var companyName = tenant.TenantDetails.TenantName;

            var keyValues = new Dictionary<string, string> {               
                { "tenantcode", companyCode},
                { "tenantname" , companyName },
                { "tenanturl", URL },
                { "username" , username},
                { "firstname", firstName},            
                { "lastname" , lastname }, 
                { "email", recipient}  
            };

            IncludeNotificationDefaults(keyValues);
            if (ConfigHelper.GetPasswordFormat().Equals(MembershipPasswordFormat.Encrypted)
                && !string.IsNullOrEmpty(password))
            {
                password = ServiceLocator.Resolve<IPasswordEncrptionService>().DecryptPassword(tenantCode, password);
                keyValues.Add("password", password);
            }

            NotifyUser(keyValues, recipient, ResetPasswordNotificationName, tenantCode,
                new object[] { userDetails, tenant }, userDetails.User.UserId);
        }

        /// <summary>
        /// Shared send path for the user mails. It looks up the template under tenantId, throwing
        /// UserDetailException if it is missing, then in a task sets the placeholders, recipient
        /// and track id and sends.
        /// </summary>
        private static void NotifyUser(Dictionary<string, string> dictKeyValues, string recipient, string notificationName, string tenantId, object[] placeholders, string trackId, string[] approvers = null)
        {
            var notificationDetails = NotificationManager.NotificationManagerDetails.GetNotificationDetailsByName(notificationName, tenantId);
            if (notificationDetails == null)
            {
                throw new UserDetailException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unable to fetch the notification details for the {0} Notification", notificationName));
            }

            Task.Factory.StartNew(() =>
            {
                var destination = (EmailDestination)notificationDetails.NotificationDestination;
                var notificationContent = (TextMessageContent)notificationDetails.NotificationContent;

                // The caller's dictionary is attached directly as the keys, so it must be complete
                // before this call, including the defaults.
                notificationContent.Placeholder = new NotificationPlaceholder
                {
                    Keys = dictKeyValues,
                    ObjectPlaceholders = placeholders
                };

                destination.RecipientAddress = recipient;
                // The track id is the user id the callers pass, which ties the sent notification
                // to that user.
                destination.TrackId = trackId;

                // Copy recipients are set only for a non-empty approver list, so callers that pass
                // no approvers leave the template's secondary recipients as they are.
                if (approvers != null && approvers.Length > 0)
                {
                    destination.SecondaryRecipientAddress = approvers;
                }

                NotificationManager.NotificationManagerDetails.ProcessAndSendNotification(notificationDetails.NotificationId, tenantId,
                    notificationContent, destination);
            });
        }
    }
}
