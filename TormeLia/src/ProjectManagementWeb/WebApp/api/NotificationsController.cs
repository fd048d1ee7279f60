/*
 * Sends templated notification emails and searches email notification audits for a tenant, using
 * the notification service and the audit service resolved in the constructor. send_email first
 * validates the to, cc and bcc lists, then loads the stored notification configuration by id or
 * else by name. It overrides the configuration's recipients, sender, placeholders and track id
 * with the request values. The send is then handed to a background task and the request answers
 * 202 at once. Failures inside that task are not reported to the caller.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

using NorbeVex.RestApiSDK;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.ServiceContracts;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.Model.Content;


namespace ProjectManagementWeb.WebApp.api
{
    public class NotificationsController : CelloApiController
    {
        INotificationService service;
        INotificationAuditService auditService;
        public NotificationsController()
        {
            this.service = NorbeVex.Library.ServiceLocator.Resolve<INotificationService>();
            this.auditService = NorbeVex.Library.ServiceLocator.Resolve<INotificationAuditService>();
        }
        [HttpPost]
        public EmailAuditSearchResultDTO search_email_audits(EmailAuditSearchConditionDTO condition)
        {
            if (condition == null) condition = new EmailAuditSearchConditionDTO();
            if (!condition.tenant_id.HasValue) 
                condition.tenant_id = this.TenantId;
            // Paging defaults to page 1 with 100 rows.
            if (condition.page_no <= 0) condition.page_no = 1;
            if (condition.page_size <= 0) condition.page_size = 100;

            // The destination type is fixed to Email, so this endpoint never returns audits for
            // other channels; a missing user_id is passed as null, which leaves that filter off.
            var cond = new NotificationAuditSearchCondition {
                DestinationType = NotificationDestinationType.Email,

                EndDate = condition.end_date,
                StartDate = condition.start_date,
                UserId = condition.user_id.HasValue ? condition.user_id.Value.ToString() : null,
                TenantId = condition.tenant_id.Value.ToString(),
                TrackId = condition.track_id,
                NotificationId = condition.notification_id,
                NotificationName = condition.notification_name,

                PageSize = condition.page_size,
                PageNumber = condition.page_no,
                SetTotalCount = true
            };

            var res = this.auditService.SearchNotificationAuditDetails(cond);

            var ret = new EmailAuditSearchResultDTO
            {
                result = res.Result.ToViewModel(),
                search_condition = condition,
                total_count = res.TotalCount
            };

            return ret;
        }

        [HttpPost]
        public HttpResponseMessage send_email(EmailDTO data)
        {
            if (data.tenant_id == null) data.tenant_id = TenantId;

            // Every address field is checked before any service call, so one bad address fails the
            // request with an ArgumentException and nothing is sent.
            ValidateEmailAddress(data.to, "to");
            ValidateEmailAddress(data.cc, "cc");
            ValidateEmailAddress(data.bcc, "bcc");

            NotificationDetails details = null;
            // notification_id takes precedence over notification_name when both are supplied.
            if (data.notification_id != null)
            {
                details = service.GetNotificationDetails(data.notification_id.Value.ToString(), data.tenant_id.ToString());
            }
            else if (!string.IsNullOrEmpty(data.notification_name))
            {
                details = service.GetNotificationDetailsByName(data.notification_name, data.tenant_id.ToString());

            }
            else
            { 
            }

            // Details are still null here both when the lookup finds nothing and when neither an
            // id nor a name was given.
            if (details == null)
            {
                throw new HttpResponseException(
                    new HttpResponseMessage(HttpStatusCode.NotFound) { 
                        Content = new StringContent("Notification configuration for the given id/name not found"), 
                        ReasonPhrase = "Notification configuration not found" });
            }

            // Notification destination - email
            var notificationDestination = (EmailDestination) details.NotificationDestination; 

            // Notification content
            var textMessageContent = (TextMessageContent) details.NotificationContent;
            // Placeholder keys from the request replace any placeholder on the stored content.
            textMessageContent.Placeholder = new NotificationPlaceholder { Keys = data.placeholders };

            // Set the send destination address
            notificationDestination.RecipientAddress = data.to;
            // cc and bcc are semicolon-separated lists split into arrays, and an empty value sets
            // them to null; the to field is passed on as the raw string.
            notificationDestination.SecondaryRecipientAddress = !string.IsNullOrEmpty(data.cc) ? data.cc.Split(';') : null;
            notificationDestination.Bcc = !string.IsNullOrEmpty(data.bcc) ? data.bcc.Split(';') : null;

            // Set the sender address
            if (!string.IsNullOrEmpty(data.from))
            {
                // Without a from value, the sender stored in the configuration is kept.
                notificationDestination.SenderAddress = data.from;
            }

            notificationDestination.TrackId = data.track_id;

            // Calling async task to invoke the notification process.
            Task.Factory.StartNew(() => {

                // Only NotificationFailedException is caught and logged here; the request has
                // already been answered, so the caller never learns the outcome.
                try
                {
                    this.service.ProcessAndSendNotification(
                        details.NotificationId,
                        data.tenant_id.ToString(),
                        textMessageContent, 
                        notificationDestination);
                }
                catch (NorbeVex.Notification.NotificationManager.NotificationFailedException exfail) 
                {
                    NorbeVex.Library.ExceptionService.HandleException(exfail);
                }

            });

            // 202 means that sending was queued, not that the email was delivered.
            return new HttpResponseMessage(HttpStatusCode.Accepted);
        }

        static void ValidateEmailAddress(string address, string field)
        {
            if (!string.IsNullOrEmpty(address))
            {
                if (address.Contains(';'))
                {
                    foreach (var addr in address.Split(new[] { ';' }))
                    {
                        if (!NorbeVex.Library.Util.ValidateEmailId(addr))
                        {
                            throw new ArgumentException(string.Format("Invalid email address in {0} field", field)); 
                        }
                    }
                }
                else if (!NorbeVex.Library.Util.ValidateEmailId(address))
                {
                    throw new ArgumentException(string.Format("Invalid email address in {0} field", field)); 
                }
            }
        }
    }
}
