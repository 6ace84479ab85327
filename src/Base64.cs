using System;

namespace SoltaLix
{
    class Base64
    {
        /// <summary>
        /// Encode the given byte[] into a Base64-encoded string that is URL safe
        /// </summary>
        /// <param name="input">the byte[] to encode</param>
        /// <returns>A String containing encoded Base64 characters</returns>
        public static string encodeUrlSafe(byte[] input)
        {
            return Convert.ToBase64String(input).Replace('+', '-').Replace('/', '_');
        }

    }
}
