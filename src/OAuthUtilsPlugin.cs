using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace SoltaLix
{
    public sealed class OAuthUtilsPlugin
    {
        public static void deleteCookie([In] string name, [In] string url)
        {
            OAuthCookieHandlerSimple.OAuthCookieHandler.deleteCookie(name, url);
        }

        public static string getCookies([In] string url)
        {
            return OAuthCookieHandlerSimple.OAuthCookieHandler.getCookies(url);
        }

        public static IAsyncOperation<PluginResult> getModulusAndExponent([In] string keyPair)
        {
            Func<CancellationToken, Task<PluginResult>> func = async (token) => await OAuthUtils.getModulusAndExponent(keyPair);
            return AsyncInfo.Run(func);
        }

        public static string getWlSessionId()
        {
            return OAuthCookieHandlerSimple.OAuthCookieHandler.getWlSessionId();
        }

        public static IAsyncOperation<PluginResult> setCookie([In] string cookieStr, [In] string url)
        {
            Func<CancellationToken, Task<PluginResult>> func = async (token) => await OAuthCookieHandlerSimple.OAuthCookieHandler.setCookie(cookieStr, url);
            return AsyncInfo.Run(func);
        }
    }
}
