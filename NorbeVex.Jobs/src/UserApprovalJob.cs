/*
 * Posts an in-system notification to a user about the outcome of a tenant link request carried in
 * the event. Execute resolves INotificationService, builds a SystemNotificationDestination mapped
 * to the linked user and attributed to the event's user, and fills template keys with the request
 * status and which side responded. Unlike the e-mail jobs, it looks up no stored destination and
 * sends with no precondition check. Any exception goes to ExceptionService under the
 * GlobalExceptionLogger policy.
 */
#region Namespaces

using System;
using System.Collections.Generic;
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
    public class UserApprovalJob : IJob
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
        ///  User Approval notification Id
        /// </summary>
        private const string UserApprovalNotificationId = "eed0e174-fba1-49e8-b5f9-cc58d910fb88";

        /// <summary>
        /// LocaleId
        /// </summary>
        private string localeId = string.Empty;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public UserApprovalJob()
        {
            //Logger Creation
            logger = LogManager.GetLogger(GetType());
            logger.Info("UserCreationJob Job created successfully...");
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~UserApprovalJob()
        {
            // As in the other jobs, the finalizer may see a null logger if the constructor threw
            // before assigning it.
            if (logger != null)
            {
                logger.Info("UserCreationJob Job destroyed...");
            }
        }
        #endregion

        #region Interface Methods

        /// <summary>
        /// Sends the user approval notification
        /// </summary>
        /// <param name="eventDetails">Event</param>
        public void Execute(Event eventDetails)
        {
            logger.Info("Started executing job...");

            try
            {
                INotificationService INotificationService = (INotificationService)ServiceLocator.GetServiceImplementation(typeof(INotificationService));

                String type = string.Empty;
                SystemNotificationDestination systemNotificationDestination = new SystemNotificationDestination();
                // A subject of another type throws InvalidCastException here, and a null subject
                // throws NullReferenceException on the next line; both reach the general catch,
                // and no notification is sent.
                LinkedTenantUsers linkedTenantUsers = (LinkedTenantUsers)eventDetails.SubjectValue;
                systemNotificationDestination.MapId = linkedTenantUsers.UserId;
                systemNotificationDestination.CreatedBy = eventDetails.UserId;

                // The responder is the party opposite the requester: a RequestedBy of "Admin"
                // gives "User", and any other value gives "Admin", including null or "admin" in
                // lower case, because string == is an ordinal, case-sensitive comparison.
                if (linkedTenantUsers.RequestedBy == "Admin")
                {
                    type = "User";
                }
                else
                {
                    type = "Admin";
                }

                //setup notification placeholder.
                NotificationPlaceholder placeholder = new NotificationPlaceholder();
                placeholder.Keys = new Dictionary<string, string>();
                // The dictionary is freshly created, so the two Add calls cannot hit a duplicate
                // key; Status carries whatever RequestStatus.ToString returns.
                placeholder.Keys.Add("Status", linkedTenantUsers.RequestStatus.ToString());
                placeholder.Keys.Add("Responder", type);
                placeholder.ObjectPlaceholders = new object[] { eventDetails.SubjectValue };

                //Process notification.
                INotificationService.ProcessAndSendNotification(UserApprovalNotificationId, eventDetails.TenantId, localeId, placeholder, systemNotificationDestination);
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
