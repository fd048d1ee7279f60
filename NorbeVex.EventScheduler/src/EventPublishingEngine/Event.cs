using System;
using System.Runtime.Serialization;

namespace NorbeVex.EventScheduler.EventPublishingEngine
{
    /// <summary>
    /// An application event: what happened (event id), to which subject, in which context and for
    /// which target, as the event register receives it and the event audit stores it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Event
    {
        [DataMember]
        public string Identifier { get; set; }
        [DataMember]
        public string EventId { get; set; }
        [DataMember]
        public string EventName { get; set; }
        [DataMember]
        public string EventDescription { get; set; }
        [DataMember]
        public string TransformedDescription { get; set; }
        [DataMember]
        public string TemplateId { get; set; }
        [DataMember]
        public string TenantId { get; set; }
        [DataMember]
        public string TenantCode { get; set; }
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string SubjectId { get; set; }
        [DataMember]
        public string SubjectType { get; set; }
        [DataMember]
        public object SubjectValue { get; set; }
        [DataMember]
        public string SubjectXmlValue { get; set; }
        [DataMember]
        public string ContextId { get; set; }
        [DataMember]
        public string ContextType { get; set; }
        [DataMember]
        public object ContextValue { get; set; }
        [DataMember]
        public string ContextXmlValue { get; set; }
        [DataMember]
        public string TargetId { get; set; }
        [DataMember]
        public string TargetType { get; set; }
        [DataMember]
        public object TargetValue { get; set; }
        [DataMember]
        public string TargetXmlValue { get; set; }
        [DataMember]
        public string EventParameterXml { get; set; }
        [DataMember]
        public IEventParameter NotificationEventParameter { get; set; }
        [DataMember]
        public EventStatus EventStatus { get; set; }
        [DataMember]
        public EventPriority Priority { get; set; }
        [DataMember]
        public DateTime CreatedOn { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// The event as XML: its data contract with the types of its values, as a workflow started
        /// for the event reads its map id from it.
        /// </summary>
        public string Serialize()
        {
            return NorbeVex.Library.CelloXmlSerializer.SerializeUsingNetDataContractSerializer(this);
        }
    }
}
