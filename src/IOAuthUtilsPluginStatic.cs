/*
 * Windows Runtime interface, exclusive to OAuthUtilsPlugin, that declares its statics: reading,
 * setting and deleting cookies by URL, a session-id getter, and an asynchronous
 * modulus-and-exponent lookup from a key pair.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.Foundation.Metadata;

namespace SoltaLix {
    [ExclusiveTo(typeof(OAuthUtilsPlugin))]
    [Guid(0x6CC60804u, 0xBB64, 0x50B1, 0x67, 0xC7, 0xD1, 0xBB, 0x4B, 0xC0, 0xCD, 0x4B)]
    [Version(0x1000000)]
    internal interface IOAuthUtilsPluginStatic {
        void deleteCookie([In] string name, [In] string url);
        string getCookies([In] string url);
        IAsyncOperation<PluginResult> getModulusAndExponent([In] string keyPair);
        string getWlSessionId();
        IAsyncOperation<PluginResult> setCookie([In] string cookieStr, [In] string url);
    }
}
