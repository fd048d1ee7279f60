/*
 * Gathers workflow search criteria as a data contract: workflow, map, task, instance, actor and
 * tenant filters, instance and task status filters, a record window, sort strings and total-count
 * fields. Several filters come as a single value plus a list of the same kind, such as MapId and
 * MapIds. The class has no logic, so the code that reads it decides how they combine.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class WfSearchParameter
    {
        [DataMember]
        public string WFId
        {
            set;
            get;
        }

        [DataMember]
        public string WFName
        {
            set;
            get;
        }

        [DataMember]
        public string MapId
        {
            set;
            get;
        }

        /// <summary>
        /// This is the only property without DataMember, so data contract serialization skips it
        /// and it arrives null on the receiving side. Binary serialization under [Serializable]
        /// still keeps it.
        /// </summary>
        public string StartsWithMapId
        {
            set;
            get;
        }

        

        /// <summary>
        /// List properties are not initialized here and stay null until assigned.
        /// </summary>
        [DataMember]
        public List<string> MapIds
        {
            get;
            set;
        }

        [DataMember]
        public string TaskCode
        {
            set;
            get;
        }

        [DataMember]
        public List<string> TaskCodes
        {
            set;
            get;
        }

        [DataMember]
        public string WFInstanceStatus
        {
            set;
            get;
        }

        [DataMember]
        public List<string> WFInstanceStatusDetails
        {
            set;
            get;
        }

        [DataMember]
        public string WFInstanceId
        {
            set;
            get;
        }

        [DataMember]
        public List<string> WFInstanceIds
        {
            set;
            get;
        }

        [DataMember]
        public string TenantId
        {
            set;
            get;
        }

        [DataMember]
        public List<string> TaskCurrentExecutionStatusDetails
        {
            set;
            get;
        }

        [DataMember]
        public string TaskCurrentExecutionStatus
        {
            set;
            get;
        }

        [DataMember]
        public string TaskInstanceId
        {
            set;
            get;
        }

        [DataMember]
        public List<string> TaskInstanceIds
        {
            set;
            get;
        }


        [DataMember]
        public string ActorId
        {
            set;
            get;
        }

        [DataMember]
        public List<string> ActorIds
        {
            set;
            get;
        }

        /// <summary>
        /// RecordStart and RecordEnd default to 0 and carry no range check.
        /// </summary>
        [DataMember]
        public int RecordStart
        {
            set;
            get;
        }

        [DataMember]
        public int RecordEnd
        {
            set;
            get;
        }

        [DataMember]
        public string SortString
        {
            set;
            get;
        }

        [DataMember]
        public string SortExpression
        {
            set;
            get;
        }

        /// <summary>
        /// Nullable, so an unset flag or count stays null rather than false or 0.
        /// </summary>
        [DataMember]
        public bool? SetTotalCount
        {
            set;
            get;
        }

        [DataMember]
        public int? TotalCount
        {
            set;
            get;
        }
    }
}
