/*
 * Pairs one selected query field with the aggregate function applied to it in the select list.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    [DataContract,Serializable]
    public class SelectClauseModel
    {
        [DataMember]
        public NorbeVex.Model.Reporting.EntityFieldInfo FieldInfo { get; set; }

        [DataMember]
        public AggregateFunction AggregateFunction { get; set; }
    }
}
