/*
 * Holds the result of creating a preapproval: the key it produced and a return URL.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Billing.Model
{
    [DataContract]
    [Serializable]
    public class PreapprovalResponse
    {
        [DataMember]
        public string ReturnUrl { get; set; }
        [DataMember]
        public string PreapprovalKey { get; set; }
    }
}
