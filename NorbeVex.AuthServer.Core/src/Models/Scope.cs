/*
 * Defines scope models for both data-contract and binary serialization: a shared base, a full
 * scope with its claim list, a view model with a selection flag, and the claim entry a scope
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models
{
    [DataContract]
    [Serializable]
    public class BaseScope
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool Required { get; set; }

        [DataMember]
        public bool Emphasize { get; set; }
    }

    [DataContract]
    [Serializable]
    public class Scope : BaseScope
    {
        [DataMember]
        public bool IsOpenIdScope { get; set; }

        [DataMember]
        public List<ScopeClaim> Claims { get; set; }
    }

    [DataContract]
    [Serializable]
    public class ScopeViewModel : BaseScope
    {
        /// <summary>
        /// IsSelected has no DataMember attribute, so data-contract serialization leaves it out
        /// while still writing the inherited base members.
        /// </summary>
        public bool IsSelected { get; set; }
    }

    [DataContract]
    [Serializable]
    public class ScopeClaim
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool AlwaysIncludeInIdToken { get; set; }
    }
}
