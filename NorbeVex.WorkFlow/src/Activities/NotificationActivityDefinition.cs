/*
 * Defines a DLL task activity whose inherited type and assembly fields are preset, at
 * construction, to point at NotificationActivity.
 */
using System;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Workflow.ComponentModel;

using System.Xml.Serialization;
using System.Runtime.Serialization;

using NorbeVex.Notification;
using NorbeVex.WorkFlow.Model;
using NorbeVex.Library;

namespace NorbeVex.WorkFlow.Activities
{
    [Serializable]
    [DataContract]
    public class NotificationActivityDefinition : DLLTaskActivityDefinition
    {
        public NotificationActivityDefinition()
        {
            FullyQualifiedType = typeof(NotificationActivity).FullName;
            // Name gives the simple assembly name, without version, culture or public key token.
            Assembly = typeof(NotificationActivity).Assembly.GetName().Name;
        }
    }   

}
