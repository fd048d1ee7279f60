using System.Runtime.Serialization;

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// Primary key data type; not marked Serializable, unlike most enums here.
    /// </summary>
    [DataContract]
    public enum EFPrimaryKeyDataType
    {
        [EnumMember]
        GUID,

        [EnumMember]
        INT,

        [EnumMember]
        STRING,

        // Other names the DALs use for the same types.
        UniqueIdentifier = GUID,
        Integer = INT
    }
}
