namespace NorbeVex.Library.Encryption
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents tenant crypt key class
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantCryptKey
    {
        /// <summary>
        /// Gets or sets the public key.
        /// </summary>
        /// <value>
        /// The public key value
        /// </value>
        [DataMember]
        public string PublicKey
        {
            // Under data contracts the member name defaults to the property name, so renaming a
            // property changes the serialized form.
            get; set;
        }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        /// <value>
        /// The tenant id value.
        /// </value>
        [DataMember]
        public string TenantId
        {
            get; set;
        }
    }
}
