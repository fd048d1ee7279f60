namespace NorbeVex.Library.Encryption
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Service to be used to encrypt and decrypt the incoming data
    /// </summary>
	public static class AsymmetricEncryptionService
	{
		/// <summary>
        /// Key bit strength
        /// </summary>
		private const int bitStrength = 1024;
		
        /// <summary>
        /// Key size in bits
        /// </summary>
		private const int keyWordSize = 2048;
		      
        /// <summary>
        /// Encrypt plain text     
        /// </summary>
        /// <param name="inputValue">Input to be encrypted</param>
        /// <param name="xmlValue">Xml value</param>
        /// <returns>
        /// Encrypted input value
        /// </returns>
		public static string EncryptString(string inputValue, string xmlValue)
		{
            // keyWordSize only sizes a throwaway key. FromXmlString replaces it, so the effective
            // key size is whatever the supplied XML holds.
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(keyWordSize))
            {
                // create the crypto object and load the key from the xml string
                provider.FromXmlString(xmlValue);

                // Convert the plain text string into a byte array
                int bufferSize = provider.KeySize / 8;
                // UTF32 takes 4 bytes per character, and DecryptString must decode with UTF32 as
                // well.
                byte[] bytes = Encoding.UTF32.GetBytes(inputValue);

                // The hash function in use by the .NET RSACryptoServiceProvider is SHA-1
                // which has a maximum size, so we need to make sure that the incoming
                // string isn't too big, so we compute the largest block size as follows
                int maxLength = bufferSize - 42;

                // get the total length of the string
                int dataLength = bytes.Length;

                // iterate through and encrypt the string one block at a time
                // adding to the output string incrementally
                // each encrypted block is reversed before it is appended
                StringBuilder resultStr = new StringBuilder();

                // The loop runs dataLength/maxLength + 1 times. For example, 500 bytes give blocks
                // of 214, 214 and 72. Empty input, or a length that is an exact multiple, ends
                // with an empty block that is still encrypted.
                for (int blockSize = 0; blockSize <= dataLength / maxLength; blockSize++)
                {
                    byte[] bytesBlock = new byte[dataLength - maxLength * blockSize > maxLength ?
                        maxLength : dataLength - maxLength * blockSize];
                    Buffer.BlockCopy(bytes, maxLength * blockSize, bytesBlock, 0, bytesBlock.Length);

                    // true selects OAEP padding, and Decrypt must also pass true.
                    byte[] encValue = provider.Encrypt(bytesBlock, true);

                    // DecryptString has to undo this reversal before it decrypts.
                    Array.Reverse(encValue);
                    resultStr.Append(Convert.ToBase64String(encValue));
                }

                return resultStr.ToString();
            }
		}

        /// <summary>
		/// Decrypt encrypted text
		/// </summary>
        /// <param name="inputValue">Input to be decrypted</param>
        /// <param name="xmlValue">Xml value</param>
        /// <returns>
        /// Decrypted input value
        /// </returns>
		public static string DecryptString(string inputValue, string xmlValue)
		{
            // Decrypt needs the private key parameters, so xmlValue must contain them.
            using (RSACryptoServiceProvider decryptionProvider = new RSACryptoServiceProvider(keyWordSize))
            {
                decryptionProvider.FromXmlString(xmlValue);

                // length of one base64 encoded block
                int incomingBufferSize = ((decryptionProvider.KeySize / 8) + 2) / 3 * 4;
                // Integer division means any trailing characters shorter than a full block are
                // ignored.
                int totalBytes = inputValue.Length / incomingBufferSize;
                ArrayList decryptedBytes = new ArrayList();

                for (int i = 0; i < totalBytes; i++)
                {
                    byte[] bytesValue = Convert.FromBase64String(inputValue.Substring(incomingBufferSize * i, incomingBufferSize));

                    // reverse the bytes prior to decrypt
                    Array.Reverse(bytesValue);

                    // Decrypt the current block and add it to the result collection
                    decryptedBytes.AddRange(decryptionProvider.Decrypt(bytesValue, true));
                }

                // Create a clear text string from the array of bytes computed above
				return System.Text.Encoding.UTF32.GetString(decryptedBytes.ToArray(System.Type.GetType("System.Byte")) as Byte[]);
            }
		}

        /// <summary>
		/// Returns keys(Private and Public) in XML Format
		/// </summary>
		/// <returns>KeyPair XML</returns>
		public static string GenerateKeys()
		{
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(keyWordSize))
            {
                // The XML includes the private parameters, so the same string serves both
                // encryption and decryption.
                return "<BitStrength>" + keyWordSize.ToString(CultureInfo.InvariantCulture) + "</BitStrength>" + provider.ToXmlString(true);
            }
		}	
	}
}
