/*
 * Serializable holder for workflow state as a string-keyed dictionary of arbitrary object values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
   public class WFState
    {

        [DataMember]
        public Dictionary<string, object> WFStateDetails { get; set; }
    }
}
