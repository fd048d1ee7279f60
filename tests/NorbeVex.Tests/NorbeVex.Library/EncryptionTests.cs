/*
 * Tests the library's symmetric encryption helpers by round trips: what is encrypted with a key
 * and vector decrypts to the same text. Wrong keys or foreign input throw. The salt-based utility
 * falls back to a default key when it has no salt.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using NorbeVex.Library.Encryption;
using NorbeVex.Library.Utilities;
using Xunit;

namespace NorbeVex.Tests.Library
{
    /// <summary>The library's symmetric encryption: what one key encrypts, the same key and vector decrypt.</summary>
    public class EncryptionTests
    {
        /// <summary>
        /// Sixteen bytes, the AES block size; the Triple DES vector below has eight, that cipher's
        /// block size.
        /// </summary>
        private static readonly byte[] AesVector = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
        private static readonly byte[] DesVector = { 1, 2, 3, 4, 5, 6, 7, 8 };
        private const string Key = "0123456789abcdefghijklmnopqrstuv";

        [Fact]
        public void AesRoundTripNeedsTheSameKey()
        {
            string cipher = AESCryptoService.EncryptValue(Key, AesVector, "secret päss");

            // Checks that the cipher is not the plain text, as well as that it decrypts back to
            // it, non-ASCII letter included.
            Assert.NotEqual("secret päss", cipher);
            Assert.Equal("secret päss", AESCryptoService.DecryptValue(Key, AesVector, cipher));
            // Decrypting with another 32-character key fails with CryptographicException instead
            // of returning wrong text.
            Assert.Throws<CryptographicException>(() => AESCryptoService.DecryptValue("another key of thirty-two chars!", AesVector, cipher));
        }

        [Fact]
        public void TripleDesRoundTripAcceptsSpacesForPlusSigns()
        {
            string cipher = TripleDESCryptoService.EncryptValue(Key, DesVector, "a value to keep ~~~~>>>>");

            // The cipher is Base64, and a '+' becomes a space when passed through URL query
            // decoding. DecryptValue is shown to accept the spaced form.
            Assert.Equal("a value to keep ~~~~>>>>", TripleDESCryptoService.DecryptValue(Key, DesVector, cipher.Replace("+", " ")));
        }

        [Fact]
        public void TripleDesEncryptionWithoutASaltTakesTheKeyStoresKeyAndVector()
        {
            string cipher = TripleDESEncryption.Encrypt("value");

            // Encrypt without a salt is shown to use the key and the Triple DES vector that
            // EncryptionKeyStoreHelper returns.
            Assert.Equal("value", TripleDESCryptoService.DecryptValue(EncryptionKeyStoreHelper.GetCryptKey(), EncryptionKeyStoreHelper.Get3DESSampleVector(), cipher));
        }

        [Fact]
        public void XorEncryptionDecryptsOnlyWhatItEncrypted()
        {
            Assert.Equal("42", XOREncryption.Decrypt(XOREncryption.Encrypt("42")));
            // Base64 of bytes that Encrypt did not produce is refused with some exception rather
            // than decoded.
            Assert.ThrowsAny<Exception>(() => XOREncryption.Decrypt(Convert.ToBase64String(Encoding.UTF8.GetBytes("\u0010\u0016"))));
        }

        [Fact]
        public void EncryptionUtilityUsesTheSaltAsKeyAndADefaultWithoutOne()
        {
            string salted = EncryptionUtility.Encrypt("value", Key);

            Assert.Equal("value", EncryptionUtility.Decrypt(salted, Key));
            // With a null salt a default key is used, so the cipher differs from the one made with
            // Key.
            Assert.NotEqual(salted, EncryptionUtility.Encrypt("value", null));
            // An empty salt on decrypt selects the same default key as a null salt on encrypt.
            Assert.Equal("value", EncryptionUtility.Decrypt(EncryptionUtility.Encrypt("value", null), string.Empty));
            // A null value encrypts to an empty string rather than throwing.
            Assert.Equal(string.Empty, EncryptionUtility.Encrypt(null, Key));
        }
    }
}
