/*
 * Lists the operations performed on an entity. Each member carries EnumMember for data contract
 * serialization.
 */
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.Enumerations
{
    public enum EntityAction
    {
        [EnumMember]
        Read,

        [EnumMember]
        Create,

        [EnumMember]
        Update,

        [EnumMember]
        Delete,

        [EnumMember]
        Search,

        [EnumMember]
        DuplicatesCheck
    }
}
