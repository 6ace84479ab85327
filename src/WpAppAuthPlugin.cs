/*
 * Takes the first string of a JSON array, combines it with the configured app id and package
 * family name through ProccessAppAuthClassWP, and returns the resulting text. The work runs on a
 * thread-pool task. WLConfig2 is read again on every call rather than kept in a field.
 */
using Windows.Foundation.Metadata;
using Windows.Foundation;

using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage;
using Windows.ApplicationModel;

using AuthWinRTwp;
using Newtonsoft.Json;

namespace SoltaLix
{
    internal sealed class WpAppAuthPlugin : IWPAppAuthPluginClass
    {
        public IAsyncOperation<PluginResult2> hashData(string parameters)
        {
			return AsyncInfo.Run<PluginResult2>(token => Task.Run<PluginResult2>(() =>
				{
					try
					{
						WLConfig2 wlConfig = WLConfig2.getWLConfig();
						String[] values = JsonConvert.DeserializeObject<String[]>(parameters);
						ProccessAppAuthClassWP hash = new ProccessAppAuthClassWP();
						String familyName = Windows.ApplicationModel.Package.Current.Id.FamilyName;
						String appId = wlConfig.getAppId();
						String hashedData = hash.appAuth(values[0], appId, familyName);


						return new PluginResult2(ResultCode.OK, hashedData);
					}
					catch (Exception e)
					{
						// Bad JSON, an empty array or a hashing failure all end here as ERROR with
						// no message.
						return new PluginResult2(ResultCode.ERROR);
					}
				}, token));
        }
    }
}
