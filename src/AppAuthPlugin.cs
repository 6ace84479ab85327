/*
 * Hashes the first string of a JSON array of parameters together with the configured app id and
 * the package family name through ProccessAppAuthClass, and returns the resulting text as an OK
 * result. The work runs on a thread-pool task, and any exception becomes a bare ERROR result.
 */
using Windows.Foundation.Metadata;
using Windows.Foundation;

using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage;
using Windows.ApplicationModel;

using AuthWinRT;
using Newtonsoft.Json;

namespace SoltaLix
{
    internal sealed class AppAuthPlugin : IAppAuthPluginClass
    {
        public IAsyncOperation<PluginResult2> hashData(string parameters)
        {
            return AsyncInfo.Run<PluginResult2>(token => Task.Run<PluginResult2>(() =>
			{
				try
				{
					String[] values = JsonConvert.DeserializeObject<String[]>(parameters);
					ProccessAppAuthClass hash = new ProccessAppAuthClass();
					String familyName = Windows.ApplicationModel.Package.Current.Id.FamilyName;
					String appId = wlConfig.getAppId();
					// An empty array throws here and lands in the catch as ERROR.
					String hashedData = hash.appAuth(values[0], appId, familyName);


					return new PluginResult2(ResultCode.OK, hashedData);
				}
				catch (Exception e)
				{
					return new PluginResult2(ResultCode.ERROR);
				}
			}, token));
        }
        private WLConfig2 wlConfig = WLConfig2.getWLConfig();
    }

}
