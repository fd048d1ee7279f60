using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    /// <summary>
    /// Represents the way the query results has to be shown.
    /// </summary>
    [DataContract]
    public enum QueryRenderMode
    {
        /// <summary>
        /// Both Chart and Table.
        /// </summary>
        [EnumMember]
        Both=0,
        /// <summary>
        /// Table.
        /// </summary>
        [EnumMember]
        Table=1,
        /// <summary>
        /// Chart.
        /// </summary>
        [EnumMember]
        Chart=2,
        // The screens' name for Both: a query that renders either way.
        Default=Both
    }
}
