using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.User
{
    /// <summary>
    /// The account a user signed in through an external provider is offered on registration:
    /// name, password, access key, phone, roles and the provider's data (e.g. the picture).
    /// </summary>
    public partial class User
    {
        [DataMember] public bool IsSystemUser { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Password { get; set; }
        [DataMember] public string AccessKey { get; set; }
        [DataMember] public string Phone { get; set; }
        [DataMember] public List<string> RoleIds { get; set; }
        [DataMember] public List<MetaDataAttribute> MetaData { get; set; }
    }
}
