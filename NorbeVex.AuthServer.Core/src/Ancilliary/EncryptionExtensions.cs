/*
 * Decrypts a string with the password encryption service under the product admin tenant, then
 * deserializes the plaintext into T. The serializer is resolved by name, JsonStringSerializer by
 * default. The encryption service is resolved once, in the static constructor, and shared.
 */
using System.Diagnostics;
using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.AuthServer.Core.Services.Serializers;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.ServiceContracts.AccessControlManagement;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    [DebuggerStepThrough]
    public static class EncryptionExtensions
    {
        private static IPasswordEncrptionService _encryptService;

        static EncryptionExtensions()
        {
            _encryptService = ServiceLocator.Resolve<IPasswordEncrptionService>();
        }

        public static T DecryptString<T>(this string input, string serializerType = "JsonStringSerializer")
        {
            // A null or empty input returns default(T) without calling the encryption service.
            if (string.IsNullOrEmpty(input))
                return default(T);

            var serializedPayload = _encryptService.DecryptPassword(ProductAdminConstants.ProductAdminTenantId, input);
            
            // The serializer is resolved by name on every call. It must support string input,
            // because BinarySerializer throws NotSupportedException from DeserializeFromString.
            var serializer = ServiceLocator.Resolve<ISerializer>(serializerType);
            
            return serializer.DeserializeFromString<T>(serializedPayload);
        }
    }
}
