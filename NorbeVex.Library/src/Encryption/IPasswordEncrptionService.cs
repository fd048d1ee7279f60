using System.ServiceModel;

namespace NorbeVex.Library.Encryption
{
    /// <summary>
    /// Provides methods to encrypt and decrypt passwords of a tenant.
    /// </summary>
    [ServiceContract]
    public interface IPasswordEncrptionService
    {
        /// <summary>
        /// Encrypts the password.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="passwordToEncrypt">The password to encrypt.</param>
        /// <returns></returns>
        [OperationContract]
        string EncryptPassword(string tenantId, string passwordToEncrypt);

        /// <summary>
        /// Decrypts the password.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="passwordToDecrypt">The password to decrypt.</param>
        /// <returns></returns>
        [OperationContract]
        string DecryptPassword(string tenantId, string passwordToDecrypt);
    }
}
