/*
 * Implements the logger plugin's four operations, each of which ignores its parameter string and
 * completes with an OK result carrying the "OK" message. Every method wraps a background Task in
 * AsyncInfo.Run so the result reaches Windows Runtime callers as an IAsyncOperation. The
 * cancellation token from AsyncInfo.Run is passed on to Task.Run, so cancelling before the task
 * starts cancels the operation instead of producing a result.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;

namespace SoltaLix
{
    public sealed class LoggerPlugin : ILoggerPluginClass
    {
        public IAsyncOperation<PluginResult2> log(string parameters)
        {
            // The one-argument PluginResult2 constructor supplies the message from the status
            // code, so callers see the status message serialized as a JSON string.
            return AsyncInfo.Run<PluginResult2>((token) =>
            {
                return Task.Run<PluginResult2>(() =>
                {
                    return new PluginResult2(ResultCode.OK);
                }, token);
            });
        }
        public IAsyncOperation<PluginResult2> setNativeOptions(string parameters)
        {
            return AsyncInfo.Run<PluginResult2>((token) =>
            {
                return Task.Run<PluginResult2>(() =>
                {
                    return new PluginResult2(ResultCode.OK);
                }, token);
            });
        }
        public IAsyncOperation<PluginResult2> send(string parameters)
        {
            return AsyncInfo.Run<PluginResult2>((token) =>
            {
                return Task.Run<PluginResult2>(() =>
                {
                    return new PluginResult2(ResultCode.OK);
                }, token);
            });
        }
        public IAsyncOperation<PluginResult2> sendAnalytics(string parameters)
        {
            return AsyncInfo.Run<PluginResult2>((token) =>
            {
                return Task.Run<PluginResult2>(() =>
                {
                    return new PluginResult2(ResultCode.OK);
                }, token);
            });
        }
    }
}
