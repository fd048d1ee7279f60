using System.Runtime.Serialization;
using System.Web;
using System.Xml.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    /// <summary>
    /// Represents relation type.
    /// </summary>
    [DataContract]
    public enum QueryRelationType
    {
        /// <summary>
        /// Entities are just related.
        /// </summary>
        [EnumMember]
        Related = 0,
        /// <summary>
        /// The other entity may be available as a sub-query.
        /// </summary>
        [EnumMember]
        Child = 1,
        // The screens' name for Child.
        ChildQuery = Child
    }
}
