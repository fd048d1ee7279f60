/*
 * Turns bytes from an injected RandomNumberGenerator into integers and a decimal string, behind an
 * interface.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace NorbeVex.Library.Helpers
{
    public interface IRandomNumberHelper
    {
        int GetRandomNumber(int length = 8);

        string GetRandomString();

        uint GetUnsignedRandomNumber(int length = 8);
    }

    public class RandomNumberHelper : IRandomNumberHelper
    {
        private readonly RandomNumberGenerator _rng;

        public RandomNumberHelper(RandomNumberGenerator rng)
        {
            _rng = rng;
        }

        public uint GetUnsignedRandomNumber(int length = 8)
        {
            byte[] data = new byte[length];

            _rng.GetBytes(data);
            // Only the first four bytes are read, so any length above 4 fills bytes that are never
            // used, and a length below 4 makes BitConverter throw.
            return BitConverter.ToUInt32(data, 0);
        }

        public int GetRandomNumber(int length = 8)
        {
            byte[] data = new byte[length];

            _rng.GetBytes(data);
            return BitConverter.ToInt32(data, 0);
        }

        public string GetRandomString()
        {
            // The result is the unsigned value in decimal, from 1 to 10 digits, with no padding.
            return GetUnsignedRandomNumber(8).ToString();
        }
    }
}
