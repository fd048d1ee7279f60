/*
 * Pairs one query field with the direction in which results are sorted by it.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    [DataContract,Serializable]
    public class OrderByClauseModel
    {
        [DataMember]
        public NorbeVex.Model.Reporting.EntityFieldInfo FieldInfo { get; set; }

        [DataMember]
        public SortDirection SortDirection { get; set; }
    }
}
