namespace NorbeVex.AuthServer.Core.Models.Tokens
{
    using System.Runtime.Serialization;

    /// <summary>
    /// TokenResponse is always in Json format, so we need to have the DataContract
    /// and DataMemeber attribute
    /// </summary>
    [System.Serializable]
    [DataContract()]
    public class TokenResponse
    {
        [DataMember()]
        public string identity_token { get; set; }
        [DataMember()]
        public string access_token { get; set; }
        /// <summary>
        /// The lifetime is returned in the JSON body as expires_in, and IdTokenLifetime is returned
        /// beside it.
        /// </summary>
        [DataMember()]
        public long expires_in { get; set; }
        [DataMember()]
        public long IdTokenLifetime { get; set; }
        /// <summary>
        /// On Refresh
        /// </summary>
        [DataMember()]
        public string refresh_token { get; set; }
    }
}
