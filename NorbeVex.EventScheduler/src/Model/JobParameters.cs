/*
 * Serializable records of the parameters a job needs for one event and tenant, with WFJobParameter
 * as one concrete parameter shape that fits the interface-typed EventJobParameter.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using NorbeVex.EventScheduler.EventPublishingEngine;

namespace NorbeVex.EventScheduler.Model
{
    [Serializable]
    [DataContract]
   public class JobParameters
    {
        [DataMember]
        public string JobParameterId { get; set; }
        [DataMember]
        public string EventId { get; set; }
        [DataMember]
       public string TenantId { get; set; }
        [DataMember]
        public string JobId { get; set; }
        [DataMember]
        public string ParameterXML { get; set; }
        /// <summary>
        /// Typed as the IEventParameter interface; with DataContractSerializer the concrete type
        /// stored here, such as WFJobParameter, must be known to the serializer to round-trip.
        /// </summary>
        [DataMember]
        public IEventParameter EventJobParameter { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public DateTime CreatedOn { get; set; }
        [DataMember]
        public string UpdatedBy { get; set; }
        [DataMember]
        public DateTime UpdatedOn { get; set; }
        [DataMember]
        public Boolean Status { get; set; }
    }

   /// <summary>
   /// Implements IEventParameter with four string settings, so it can be stored in
   /// JobParameters.EventJobParameter.
   /// </summary>
   [Serializable]
   [DataContract]
   public class WFJobParameter : IEventParameter
   {
       [DataMember]
       public string WFName { get; set; }

       [DataMember]
       public string ServiceEndpointId { get; set; }

       [DataMember]
       public string XSLString { get; set; }

       [DataMember]
       public string MapIdXPath { get; set; }
   }
}
