namespace NorbeVex.ServiceContracts.Encryption
{
    /// <summary>
    /// Has no ServiceContract attribute, so implementations are called in process rather than over
    /// WCF. Both operations pick the key by tenant id.
    /// </summary>
    public interface ITenantEncryption
    {
        /// <summary>
        /// Encrypts the data with the tenant specific key
        /// </summary>
        /// <param name="tenantId">Tenant ID for encryption</param>
        /// <param name="data">Data to be encrypted</param>
        /// <returns>Encrypted Data</returns>
        string EncryptData(string tenantId, string data);

        /// <summary>
        /// Decrypts the data with the tenant specific key
        /// </summary>
        /// <param name="tenantId">Tenant ID for decryption</param>
        /// <param name="encryptedData">Data to be decrypted</param>
        /// <returns>Decrypted Data</returns>
        string DecryptData(string tenantId, string encryptedData);
    }
}
