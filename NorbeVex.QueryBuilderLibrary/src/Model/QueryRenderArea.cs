using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    /// <summary>
    /// Represents the area application renders the query results.
    /// </summary>
    [DataContract]
    public enum QueryRenderArea
    {
        /// <summary>
        /// Window.
        /// </summary>
        [EnumMember]
        Window=0,
        /// <summary>
        /// Modal Window.
        /// </summary>
        [EnumMember]
        Modal=1
    }
}
