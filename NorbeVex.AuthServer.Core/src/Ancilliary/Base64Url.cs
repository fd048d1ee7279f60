using System;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    using System.Diagnostics;

    /// <summary>
    /// Converts between bytes and the URL-safe Base64 alphabet, which has no padding.
    /// </summary>
    [DebuggerStepThrough]
    public static class Base64Url
    {
        /// <summary>
        /// Example: bytes {0xFB, 0xFF} encode to "+/8=", then become "-_8" once the '=' is dropped
        /// and the characters are swapped.
        /// </summary>
        public static string Encode(byte[] arg)
        {
            string s = Convert.ToBase64String(arg); // Regular base64 encoder
            s = s.Split('=')[0]; // Remove any trailing '='s
            s = s.Replace('+', '-'); // 62nd char of encoding
            s = s.Replace('/', '_'); // 63rd char of encoding
            return s;
        }

        public static byte[] Decode(string arg)
        {
            string s = arg;
            s = s.Replace('-', '+'); // 62nd char of encoding
            s = s.Replace('_', '/'); // 63rd char of encoding

            // A length that leaves remainder 1 cannot come from any byte count, so it is rejected.
            // Remainders 2 and 3 put back the padding that Encode dropped.
            switch (s.Length % 4) // Pad with trailing '='s
            {
                case 0:
                    break; // No pad chars in this case
                case 2:
                    s += "==";
                    break; // Two pad chars
                case 3:
                    s += "=";
                    break; // One pad char
                default:
                    throw new Exception("Illegal base64url string!");
            }

            return Convert.FromBase64String(s);
        }
    }
}
