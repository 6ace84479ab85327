/*
 * Exposes cookie, session id and key operations as static calls that each forward to
 * OAuthUtilsPlugin2. Plain string results pass straight through. The two Task-based calls are
 * wrapped by AsyncInfo.Run into IAsyncOperation so that Windows Runtime callers can await them.
 */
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
            OAuthUtilsPlugin2.deleteCookie(name, url);
        }

        public static string getCookies([In] string url)
        {
            return OAuthUtilsPlugin2.getCookies(url);
        }

        public static IAsyncOperation<PluginResult2> getModulusAndExponent([In] string keyPair)
        {
            // AsyncInfo.Run hands the lambda a cancellation token, but it is not passed to
            // OAuthUtilsPlugin2. The inner task's result becomes the operation's result.
            Func<CancellationToken, Task<PluginResult2>> func = async (token) => await OAuthUtilsPlugin2.getModulusAndExponent(keyPair);
            return AsyncInfo.Run(func);
        }

        public static string getWlSessionId()
        {
            return OAuthUtilsPlugin2.getWlSessionId();
        }

        public static IAsyncOperation<PluginResult2> setCookie([In] string cookieStr, [In] string url)
        {
            // Same wrapping as getModulusAndExponent, so callers await the cookie write instead of
            // receiving a Task.
            Func<CancellationToken, Task<PluginResult2>> func = async (token) => await OAuthUtilsPlugin2.setCookie(cookieStr, url);
            return AsyncInfo.Run(func);
        }
    }
}
