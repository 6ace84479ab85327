// Stand-in for the two outside app-authenticity hashers (see README.md), for Windows and for
// Windows Phone: each answers the SHA-256, in upper-case hex, of the data, the app id and the
// package family name, one after the other in UTF-8.
using System;
using System.Security.Cryptography;
using System.Text;

namespace AuthWinRT
{
    public sealed class ProccessAppAuthClass
    {
        public string appAuth(string data, string appId, string familyName)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(data + appId + familyName)));
        }
    }
}

namespace AuthWinRTwp
{
    public sealed class ProccessAppAuthClassWP
    {
        public string appAuth(string data, string appId, string familyName)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(data + appId + familyName)));
        }
    }
}
