/*
 * Sends a tenant approval e-mail to the user carried in the event. Execute resolves
 * INotificationService, fetches the stored notification for TenantApprovalNotificationId and the
 * event's tenant, and reuses its destination as an EmailDestination. The recipient is then
 * replaced with the subject user's membership e-mail, the user object becomes the template data,
 * and ProcessAndSendNotification runs only when that address is non-empty. Failures at any step go
 * to ExceptionService under the GlobalExceptionLogger policy.
 */
#region Namespaces

using System;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.Library;
using NorbeVex.Model.UserManagement;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.NotificationManager;
using NorbeVex.Notification.ServiceContracts;
using Common.Logging;

#endregion

namespace NorbeVex.Jobs
{
    public class TenantApprovalJob : IJob
    {
        #region Constants

        /// <summary>
        /// Policy name
        /// </summary>
        private const string policyName = "GlobalExceptionLogger";

        #endregion

        #region Private Variables

        /// <summary>
        /// Logger Instance
        /// </summary>
        private readonly ILog logger;

        /// <summary>
        ///  User Creation notification Id
        /// </summary>
        private const string TenantApprovalNotificationId = "64f8744c-eed6-4ddc-9987-7f41898b28fc";

        /// <summary>
        /// LocaleId
        /// </summary>
        private string localeId = string.Empty;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public TenantApprovalJob()
        {
            //Logger Creation
            logger = LogManager.GetLogger(GetType());
            logger.Info("TenantApprovalJob Job created successfully...");
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~TenantApprovalJob()
        {
            // The finalizer still runs if the constructor threw before logger was assigned, so
            // logger can be null here.
            if (logger != null)
            {
                logger.Info("TenantApprovalJob Job destroyed...");
            }
        }
        #endregion

        #region Interface Methods

        /// <summary>
        /// Sends the tenant approval notification
        /// </summary>
        /// <param name="eventDetails">Event</param>
        public void Execute(Event eventDetails)
        {
            logger.Info("Started executing job...");

            try
            {
                INotificationService INotificationService = (INotificationService)ServiceLocator.GetServiceImplementation(typeof(INotificationService));

                //get notification destinations.
                EmailDestination emailDestination = (EmailDestination)INotificationService.GetNotificationDetails(TenantApprovalNotificationId, eventDetails.TenantId).NotificationDestination;

                // The destination is fetched before the subject is checked, so a missing
                // notification record or a non-email destination fails with a null reference or
                // invalid cast even when no user is present. A subject of another type throws
                // InvalidCastException here, while a null subject passes through to the check
                // below.
                UserDetails userDetails = (UserDetails)eventDetails.SubjectValue;

                if (userDetails != null && userDetails.MembershipDetails != null)
                {
                    // Writing the address before the emptiness check means that check tests the
                    // user's EmailId, not the stored default address; a user without an e-mail is
                    // skipped with no log entry.
                    emailDestination.RecipientAddress = userDetails.MembershipDetails.EmailId;

                    //setup notification placeholder.
                    NotificationPlaceholder placeholder = new NotificationPlaceholder();
                    // The whole subject object, not selected fields, is given to the template as
                    // its data source.
                    placeholder.ObjectPlaceholders = new object[] { eventDetails.SubjectValue };
                    if (!string.IsNullOrEmpty(emailDestination.RecipientAddress))
                    {
                        //Process notification.
                        INotificationService.ProcessAndSendNotification(TenantApprovalNotificationId, eventDetails.TenantId, localeId, placeholder, emailDestination);
                    }
                }
            }
            catch (NotificationException notificationException)
            {
                ExceptionService.HandleException(notificationException, policyName);
            }
            catch (ArgumentException argumentException)
            {
                ExceptionService.HandleException(argumentException, policyName);
            }
            catch (Exception exp)
            {
                ExceptionService.HandleException(exp, policyName);
            }
        }
        #endregion
    }
}
