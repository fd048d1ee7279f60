using System.Runtime.Serialization;

namespace NorbeVex.Model.MasterDataManagement
{
    /// <summary>
    /// Different Child Types exists in the system 
    /// </summary>
    [DataContract]
    public enum ChildType
    {
        /// <summary>
        /// PickUpList Child Type
        /// </summary>
        [EnumMember]
        PickupList,

        /// <summary>
        /// DropDownList Child Type
        /// </summary>
        [EnumMember]
        DropDownList,

        // The child types the master data service and DAL set.
        [EnumMember]
        Dropdown,

        [EnumMember]
        DBQuery
    }
}
