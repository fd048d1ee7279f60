/*
 * Sends task-related email notifications and publishes custom events about an employee task. The
 * two send methods build a placeholder dictionary from the task's employee and manager names. They
 * pick one recipient and two bcc addresses, then hand off to NotifyUser with a named notification
 * and the tenant read from UserIdentity. NotifyUser looks up the notification details on the
 * calling thread, then fills in the addresses and dispatches on a background task. SentCustomEvent
 * instead serializes the task to XML and registers it as an event for the current tenant and user.
 */
#region Using Directives

using System.Collections.Generic;
using System.Globalization;

using NorbeVex.Library;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.EventScheduler.ServiceProxies;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.NotificationManager;

using ProjectManagement.Configuration.ViewModel;

using System.Threading.Tasks;

#endregion Using Directives

namespace ProjectManagementWeb.Areas.ProjectManagementApp.Helper
{
    public class ProjectNotificationandEventHelper
    {
        /// <summary>
        /// Emails the assigned employee, with the project owner and manager as bcc, through the
        /// "Task Assigned Mail" notification; the employee and manager names fill the EmployeeName
        /// and ManagerName keys.
        /// </summary>
        internal static void SendTaskAssignedNotification(string employeeEmailId, string managerEmailId,string projectOwnerMailId, EmployeeTaskView employeeTaskView)
        {
            Guard.NullOrEmpty("Employee EmailId", employeeEmailId);
            Guard.Null("EmployeeTaskView", employeeTaskView);
            Guard.NullOrEmpty("ProjectOwner EmailId", projectOwnerMailId);
            Guard.NullOrEmpty("Manager EmailId", managerEmailId);

            string employeeName = employeeTaskView.EmployeeName;
            string managerName = employeeTaskView.ProjectManager;
            string tenantId = UserIdentity.TenantID;
            Dictionary<string, string> dictPlaceholderValues = new Dictionary<string, string>()
                                                               {
                                                                 {"EmployeeName", employeeName},
                                                                 {"ManagerName", managerName}
                                                               };

            // The task view also goes in as an object placeholder, next to the string keys, so the
            // send call receives the whole view as well as the two names.
            NotifyUser(dictPlaceholderValues, employeeEmailId, new string[]{ projectOwnerMailId, managerEmailId} , "Task Assigned Mail", tenantId, new object[] { employeeTaskView });
        }

        private static void NotifyUser(System.Collections.Generic.Dictionary<string, string> dictKeyValues, string recipient, string[] bcc, string notificationName, string tenantId, object[] placeholders)
        {
            // The lookup runs on the caller's thread, so an unknown notification name reaches the
            // caller as a NotificationException instead of failing inside the background task.
            NotificationDetails notificationDetails = NotificationManagerDetails.GetNotificationDetailsByName(notificationName, tenantId);
            if (null == notificationDetails)
            {
                throw new NotificationException(string.Format(CultureInfo.InvariantCulture, "Unable to fetch the notification details for the {0} Notification", notificationName));
            }

            // The task is started and not awaited, so the caller returns before the email is
            // processed, and an exception thrown inside the task does not reach the caller.
            Task.Factory.StartNew(() => {
                // These casts require the configured notification to use an email destination and
                // text content; any other type throws an InvalidCastException inside the task.
                EmailDestination emailDestination = (EmailDestination)notificationDetails.NotificationDestination;
                TextMessageContent messageContent = (TextMessageContent)notificationDetails.NotificationContent;

                // The recipient and bcc are written onto the destination object taken from the
                // looked-up details before it is passed to the send call.
                emailDestination.RecipientAddress = recipient;
                emailDestination.Bcc = bcc;
            
                NotificationManagerDetails.ProcessAndSendNotification(notificationDetails.NotificationId, tenantId, new NotificationPlaceholder() { Keys = dictKeyValues, ObjectPlaceholders = placeholders }, emailDestination);
            });
            
        }

        /// <summary>
        /// Same flow as the assigned notification with the roles swapped: the manager receives the
        /// "Task Status Mail" and the project owner and employee are bcc.
        /// </summary>
        internal static void SendTaskStatusNotification(string employeeEmailId, string managerEmailId, string projectOwnerMailId, EmployeeTaskView employeeTaskView)
        {
            Guard.NullOrEmpty("manager EmailId", managerEmailId);
            Guard.Null("EmployeeTaskView", employeeTaskView);
            Guard.NullOrEmpty("ProjectOwner EmailId", projectOwnerMailId);
            Guard.NullOrEmpty("Manager EmailId", managerEmailId);

            string employeeName = employeeTaskView.EmployeeName;
            string managerName = employeeTaskView.ProjectManager;
            string tenantId = UserIdentity.TenantID;
            Dictionary<string, string> dictPlaceholderValues = new Dictionary<string, string>()
                                                               {
                                                                 {"EmployeeName", employeeName},
                                                                 {"ManagerName", managerName}
                                                               };
            NotifyUser(dictPlaceholderValues, managerEmailId, new string[] { projectOwnerMailId, employeeEmailId }, "Task Status Mail", tenantId, new object[] { employeeTaskView });
        }

        /// <summary>
        /// Publishes a named event whose subject is the task serialized to XML, tagged with the
        /// tenant and user id from UserIdentity, through the event register proxy.
        /// </summary>
        internal static void SentCustomEvent(string eventName, EmployeeTaskView employeeTask)
        {
            Guard.NullOrEmpty("EventName", eventName);
            Guard.Null("EmployeeTaskView", employeeTask);

            Event eventDetail = new Event
            {
                EventName = eventName,
                TenantId = UserIdentity.TenantID,
                SubjectXmlValue = employeeTask.SerializeToXml(),
                UserId = UserIdentity.UserId
            };
            EventRegisterProxy.RegisterEvent(eventDetail);
        }
    }
}
