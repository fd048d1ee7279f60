/*
 * Holds one filter condition of a query: the field it tests, a conjunction, an operator, the value
 * with its value type and label, and a position number.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    [DataContract,Serializable]
    public class FilterClauseModel
    {
        [DataMember]
        public NorbeVex.Model.Reporting.EntityFieldInfo FieldInfo { get; set; }

        [DataMember]
        public ConjuctionOperator Conjuction { get; set; }

        [DataMember]
        public FilterOperator Operator { get; set; }

        /// <summary>
        /// Value is kept as a string whatever the field's data type.
        /// </summary>
        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public FilterFieldValueType ValueType { get; set; }
        
        [DataMember]
        public string ValueLabel { get; set; }

        /// <summary>
        /// FilterPositionId is 0 unless set.
        /// </summary>
        [DataMember]
        public int FilterPositionId { get; set; }

    }
}
