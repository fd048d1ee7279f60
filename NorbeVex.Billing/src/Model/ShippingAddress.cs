/*
 * Holds a postal and contact address as plain strings, with no validation or required fields.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Billing.Model
{
    [DataContract]
    [Serializable]
    public class ShippingAddress
    {        
        [DataMember]
        public string Street { get; set; }
        [DataMember]
        public string State { get; set; }
        [DataMember]
        public string City { get; set; }
        [DataMember]
        public string Country { get; set; }
        [DataMember]
        public string Zip { get; set; }
        [DataMember]
        public string Company { get; set; }
        [DataMember]
        public string Fax { get; set; }
        /// <summary>
        /// The person's name is split into First and Last, separate from Company.
        /// </summary>
        [DataMember]
        public string First { get; set; }
        [DataMember]
        public string Last { get; set; }
        [DataMember]
        public string Phone { get; set; }
    }
}
