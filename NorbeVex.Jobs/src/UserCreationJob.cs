/*
 * Sends a user creation e-mail to the user carried in the event. Execute resolves
 * INotificationService, reads the stored notification for UserCreationNotificationId and the
 * event's tenant, and takes its destination as an EmailDestination. It points that destination at
 * the subject user's membership e-mail, passes the user object as template data, and calls
 * ProcessAndSendNotification only when the address is non-empty. Any exception goes to
 * ExceptionService under the GlobalExceptionLogger policy.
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
    public class UserCreationJob : IJob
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
        private const string UserCreationNotificationId = "64f8744c-eed6-4ddc-9987-7f41898b28fc";

        /// <summary>
        /// LocaleId
        /// </summary>
        private string localeId = string.Empty;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public UserCreationJob()
        {
            //Logger Creation
            logger = LogManager.GetLogger(GetType());
            logger.Info("UserCreationJob Job created successfully...");
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~UserCreationJob()
        {
            // The null check covers the case where the constructor threw before logger was set,
            // because the finalizer still runs for that object.
            if (logger != null)
            {
                logger.Info("UserCreationJob Job destroyed...");
            }
        }
        #endregion

        #region Interface Methods

        /// <summary>
        /// Sends the user creation notification
        /// </summary>
        /// <param name="eventDetails">Event</param>
        public void Execute(Event eventDetails)
        {
            logger.Info("Started executing job...");

            try
            {
                INotificationService INotificationService = (INotificationService)ServiceLocator.GetServiceImplementation(typeof(INotificationService));

                //get notification destinations.
                EmailDestination emailDestination = (EmailDestination)INotificationService.GetNotificationDetails(UserCreationNotificationId, eventDetails.TenantId).NotificationDestination;

                
                // The destination lookup above happens before this check, so it can fail with a
                // null reference or invalid cast even when the event carries no user. A subject of
                // another type throws InvalidCastException here, and a null subject skips sending
                // without a log entry.
                UserDetails userDetails = (UserDetails)eventDetails.SubjectValue;

                if (userDetails != null && userDetails.MembershipDetails != null)
                {
                    // The recipient is set before the emptiness check, so the check tests the
                    // user's EmailId; for example, a user whose EmailId is empty or null receives
                    // no message.
                    emailDestination.RecipientAddress = userDetails.MembershipDetails.EmailId;

                    //setup notification placeholder.
                    NotificationPlaceholder placeholder = new NotificationPlaceholder();
                    // The template gets the whole subject object as its data source, not selected
                    // fields.
                    placeholder.ObjectPlaceholders = new object[] { eventDetails.SubjectValue };
                    if (!string.IsNullOrEmpty(emailDestination.RecipientAddress))
                    {
                        //Process notification.
                        INotificationService.ProcessAndSendNotification(UserCreationNotificationId, eventDetails.TenantId, localeId, placeholder, emailDestination);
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
