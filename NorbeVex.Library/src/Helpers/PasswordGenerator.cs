using System.Security.Cryptography;
using System.Text;

namespace NorbeVex.Library.Helpers
{
    /// <summary>
    /// Makes the passwords of new and reset accounts and the salts of activation keys: random
    /// upper and lower case letters, digits and a symbol.
    /// </summary>
    public class PasswordGenerator
    {
        private const string Upper = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private const string Lower = "abcdefghijkmnpqrstuvwxyz";
        private const string Digits = "23456789";
        private const string Symbols = "!@#$%*";

        /// <summary>
        /// A password of the given length (at least four), holding each kind of character.
        /// </summary>
        public string GeneratePassword(int length = 10)
        {
            string[] sets = { Upper, Lower, Digits, Symbols };
            if (length < sets.Length)
            {
                length = sets.Length;
            }

            byte[] random = new byte[length * 2];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(random);
            }

            StringBuilder password = new StringBuilder(length);
            string all = Upper + Lower + Digits + Symbols;
            for (int i = 0; i < length; i++)
            {
                string set = i < sets.Length ? sets[i] : all;
                password.Append(set[random[i] % set.Length]);
            }

            // The kinds are placed first above; the second half of the random bytes shuffles them.
            char[] chars = password.ToString().ToCharArray();
            for (int i = chars.Length - 1; i > 0; i--)
            {
                int j = random[length + i] % (i + 1);
                char c = chars[i];
                chars[i] = chars[j];
                chars[j] = c;
            }
            return new string(chars);
        }
    }
}
