using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    /// <summary>
    /// Represents the types of query.
    /// </summary>
    [DataContract]
    public enum QueryTypes
    {
        /// <summary>
        /// Tenant level query.
        /// </summary>
        [EnumMember]
        ReportQuery = 0,
        /// <summary>
        /// DataScope level query.
        /// </summary>
        [EnumMember]
        DatascopeQuery = 1
    }
}
