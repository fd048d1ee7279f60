/*
 * Extends the shared search condition with a total record count.
 */
using System;
using NorbeVex.Model;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    [DataContract,Serializable]
    public class QuerySearchCondition : SearchCondition
    {
        [DataMember]
        public int  TotalCount { get; set; }
    }
}
