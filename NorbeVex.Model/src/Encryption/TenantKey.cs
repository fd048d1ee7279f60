#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.Encryption
{
    /// <summary>
    /// The keys of a tenant's data encryption
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantKey
    {
        /// <summary>
        /// Gets or sets the encryption key, itself encrypted with the key pair.
        /// </summary>
        [DataMember]
        public string EncryptionKey { get; set; }

        /// <summary>
        /// Gets or sets the public key.
        /// </summary>
        [DataMember]
        public string PublicKey { get; set; }

        /// <summary>
        /// Gets or sets the private key.
        /// </summary>
        [DataMember]
        public string PrivateKey { get; set; }

        /// <summary>
        /// Gets or sets the key pair as XML.
        /// </summary>
        [DataMember]
        public string PublicPrivateKeyXML { get; set; }
    }
}
