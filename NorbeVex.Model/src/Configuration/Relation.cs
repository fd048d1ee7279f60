using System;

namespace NorbeVex.Model.Configuration
{
    using System.Runtime.Serialization;
    /// <summary>
    /// Parent or child side of a configuration relation; implicit values 0, 1 and 2.
    /// </summary>
    [DataContract]
    [Serializable]
    public enum Relation
    {
        [EnumMember]
        Parent,
        [EnumMember]
        Child,
        [EnumMember]
        ParentChild
    }
}
