using System.ServiceModel;
namespace NorbeVex.Library.Encryption
{
    /// <summary>
    /// Interface for keys provided to algorithms
    /// </summary>
    public interface IEncryptionKeyStore
    {
        /// <summary>
        /// Gets the crypt key.
        /// </summary>
        /// <returns>Crypt key loaded from cct configuration.</returns>
        string GetCryptKey();

        /// <summary>
        /// Gets the needed sample vectors.
        /// </summary>
        /// <returns></returns>
        byte[] Get3DESSampleVector();

        /// <summary>
        /// As an IV, AES takes 16 bytes and 3DES 8, so the two vectors aren't interchangeable.
        /// </summary>
        byte[] GetAESSampleVector();

    }
}
