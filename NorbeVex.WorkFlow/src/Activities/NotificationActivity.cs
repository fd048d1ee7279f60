/*
 * Sends the tenant's notification named by the task, filling e-mail recipients and placeholders
 * from the running workflow instance before the send. Execute looks up the notification and
 * collects To and Cc through Addresses. Those come from the task's fixed list, an XPath over the
 * XML input and a property of the input object. Execute then builds placeholder values through
 * Values and hands everything to the notification manager. Failures inside the try either
 * propagate or are logged, depending on a task flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using NorbeVex.Library;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.NotificationManager;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;

namespace NorbeVex.WorkFlow.Activities
{
    /// <summary>
    /// The activity of a notification task: sends the tenant's notification the task names. The
    /// e-mail's recipients (To) and copies (Cc) are the task's fixed addresses, those an XPath
    /// selects in the workflow's XML input and those a property of its input object holds; the
    /// input's values (the XML root's child elements, or the object's properties) and the task's
    /// Subject are the notification's placeholders. With HandleExceptionInNotificationActivity
    /// true a failed send is logged and the task goes on.
    /// </summary>
    public class NotificationActivity : EmptyDllActivity
    {
        public override List<string> Execute()
        {
            // Read outside the try, so a failure here always propagates whatever the flag says;
            // the catch block also needs the instance for its log line.
            WorkflowInstance instance = TaskInstanceService.WorkflowInstanceService.Instance;
            try
            {
                string name = Property(NotificationActivityConstants.NotificationName);
                NotificationDetails details = NotificationManagerDetails.GetNotificationDetailsByName(name, instance.TenantId);
                if (details == null)
                {
                    throw new WorkFlowException("Notification " + name + " is not configured for the tenant.");
                }

                // For a destination that is not an EmailDestination this is null, and that null is
                // what is passed at the send.
                EmailDestination destination = details.NotificationDestination as EmailDestination;
                if (destination != null)
                {
                    List<string> to = Addresses(instance.WorkflowInput, NotificationActivityConstants.ToStatic, NotificationActivityConstants.ToXpath, NotificationActivityConstants.ToProperty);
                    List<string> cc = Addresses(instance.WorkflowInput, NotificationActivityConstants.CcStatic, NotificationActivityConstants.CcXpath, NotificationActivityConstants.CcProperty);
                    // Configured addresses stay when nothing was collected; otherwise they are
                    // replaced, not merged. For example, to = ["a@x", "b@x"] gives "a@x,b@x".
                    destination.RecipientAddress = to.Count > 0 ? string.Join(",", to) : destination.RecipientAddress;
                    destination.SecondaryRecipientAddress = cc.Count > 0 ? cc.ToArray() : destination.SecondaryRecipientAddress;
                }

                var placeholders = new NotificationPlaceholder { Keys = Values(instance.WorkflowInput), ObjectValues = new Dictionary<string, object>() };
                string subject = Property(NotificationActivityConstants.Subject);
                if (!string.IsNullOrEmpty(subject))
                {
                    // Replaces any input value already stored under the Subject key.
                    placeholders.Keys[NotificationActivityConstants.Subject] = subject;
                }

                NotificationManagerDetails.ProcessAndSendNotification(details.NotificationId, instance.TenantId, placeholders, destination);
            }
            catch (Exception exception)
            {
                bool handle;
                // Only a value that bool.TryParse reads as true, such as "True", swallows the
                // error; a missing, empty or unparsable value rethrows.
                if (!bool.TryParse(Property(NotificationActivityConstants.HandleExceptionInNotificationActivity), out handle) || !handle)
                {
                    // A bare throw keeps the original stack trace.
                    throw;
                }
                LogService.Write("Notification task of workflow instance " + instance.Id + " failed: " + exception);
            }

            // Always empty, whether the send succeeded or was logged as failed.
            return new List<string>();
        }

        private List<string> Addresses(IWorkflowInput input, string fixedProperty, string xpathProperty, string inputProperty)
        {
            var addresses = new List<string>();
            // For example, "a@x; b@x,," gives "a@x" and " b@x"; the trim at the end removes the
            // space.
            addresses.AddRange((Property(fixedProperty) ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries));

            string xpath = Property(xpathProperty);
            WFXmlInput xmlInput = input as WFXmlInput;
            // Malformed XML or an invalid XPath throws here, and Execute's catch handles it.
            if (!string.IsNullOrEmpty(xpath) && xmlInput != null && !string.IsNullOrEmpty(xmlInput.XmlInput))
            {
                var document = new XmlDocument();
                document.LoadXml(xmlInput.XmlInput);
                // Each selected node adds one address from its InnerText, which is not split on
                // separators, unlike the other two sources.
                addresses.AddRange(document.SelectNodes(xpath).Cast<XmlNode>().Select(node => node.InnerText));
            }

            string propertyName = Property(inputProperty);
            // Looked up on the runtime type by exact name; a name with no matching property yields
            // null and adds nothing.
            PropertyInfo property = string.IsNullOrEmpty(propertyName) || input == null ? null : input.GetType().GetProperty(propertyName);
            if (property != null && property.GetValue(input, null) != null)
            {
                addresses.AddRange(property.GetValue(input, null).ToString().Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries));
            }

            // Distinct uses ordinal, case-sensitive comparison, so "A@x" and "a@x" are both kept.
            return addresses.Select(a => a.Trim()).Where(a => a.Length > 0).Distinct().ToList();
        }

        private static Dictionary<string, string> Values(IWorkflowInput input)
        {
            var values = new Dictionary<string, string>();
            WFXmlInput xmlInput = input as WFXmlInput;
            // A WFXmlInput with empty XML fails this test and falls to the reflection branch,
            // which reads its own properties.
            if (xmlInput != null && !string.IsNullOrEmpty(xmlInput.XmlInput))
            {
                var document = new XmlDocument();
                document.LoadXml(xmlInput.XmlInput);
                // Only the root's direct child elements count, and a repeated name keeps its last
                // value: <r><a>1</a><a>2</a></r> gives a = "2".
                foreach (XmlElement element in document.DocumentElement.ChildNodes.OfType<XmlElement>())
                {
                    values[element.Name] = element.InnerText;
                }
            }
            else if (input != null)
            {
                // Indexers are skipped because GetValue with no index arguments would throw for
                // them.
                foreach (PropertyInfo property in input.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
                {
                    object value = property.GetValue(input, null);
                    values[property.Name] = value == null ? string.Empty : value.ToString();
                }
            }
            return values;
        }
    }
}
