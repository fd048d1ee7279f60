#region Namespaces

using System.Runtime.Serialization;

#endregion

namespace NorbeVex.Integration
{
    /// <summary>
    /// Http method used when calling a REST service.
    /// </summary>
    [DataContract]
    public enum HttpRequestMethod
    {
        /// <summary>
        /// GET request.
        /// </summary>
        [EnumMember]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", Target = "#GET", MessageId = "GET")]
        GET = 0,

        /// <summary>
        /// POST request.
        /// </summary>
        [EnumMember]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", Target = "#POST", MessageId = "POST")]
        POST = 1,

        /// <summary>
        /// PUT request.
        /// </summary>
        [EnumMember]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", Target = "#PUT", MessageId = "PUT")]
        PUT = 2,

        /// <summary>
        /// DELETE request.
        /// </summary>
        [EnumMember]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", Target = "#DELETE", MessageId = "DELETE")]
        DELETE = 3,
    }
}
