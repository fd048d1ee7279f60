// Stand-in for Microsoft.Owin.Security.DataHandler.Encoder: base64url text encoding.
using System;

namespace Microsoft.Owin.Security.DataHandler.Encoder
{
    public interface ITextEncoder
    {
        string Encode(byte[] data);

        byte[] Decode(string text);
    }

    public static class TextEncodings
    {
        private static readonly ITextEncoder Base64UrlEncoder = new Base64UrlTextEncoder();

        public static ITextEncoder Base64Url
        {
            get { return Base64UrlEncoder; }
        }
    }

    public class Base64UrlTextEncoder : ITextEncoder
    {
        public string Encode(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public byte[] Decode(string text)
        {
            var s = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
        }
    }
}
