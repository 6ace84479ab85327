/*
 * Decides whether the bundled web resources still match a checksum saved in local settings,
 * guarded by a feature flag. calculateChecksum runs on a thread-pool task and wraps the outcome of
 * checksumValidation in a PluginResult2. checksumValidation builds a fresh checksum from the
 * resource folders and compares it with the saved checksum and the saved package version. It
 * rewrites both settings whenever it accepts a new baseline.
 */
using Windows.Foundation.Metadata;
using Windows.Foundation;

using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage;
using Windows.ApplicationModel;
using Newtonsoft.Json;

namespace SoltaLix
{
    internal sealed class ChecksumPlugin : IChecksumPluginClass
    {
        public IAsyncOperation<PluginResult2> calculateChecksum(string parameters)
        {
            return AsyncInfo.Run<PluginResult2>(token => Task.Run<PluginResult2>(async () =>
            {
                try
                {
                    JsonConvert.DeserializeObject<String[]>(parameters);
                    String funcFlag = wlConfig.getTestWebResourceChecksumFlag();
                    // Only a flag equal to "true", in any letter case, turns checking on. Null,
                    // blank or any other value answers "true" without touching settings.
                    if (funcFlag != null && !funcFlag.Trim().Equals("") &&
                                funcFlag.ToLowerInvariant().Equals("true"))
                    {
                        return new PluginResult2(ResultCode.OK, await checksumValidation());
                    }
                    else
                    {
                        return new PluginResult2(ResultCode.OK, "true");
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including unparsable parameters or a settings or file error
                    // during the check, yields an ERROR result with no message.
                    return new PluginResult2(ResultCode.ERROR);
                }
            }, token));
        }

        private WLConfig2 wlConfig = WLConfig2.getWLConfig();

        /// <summary>
        /// On first run (no saved checksum) it stores a baseline and returns true, and it also
        /// returns true when the checksums match. On a mismatch with a changed app version it
        /// stores a new baseline and returns true. It returns false only when the checksum differs
        /// under an unchanged version.
        /// </summary>
        private async Task<bool> checksumValidation()
        {
            string ignoredExtensions = wlConfig.getWebResourceIgnoredExts();
            String resourceChecksum = await WLUtils.listFilesAndFolders(ignoredExtensions);

            ApplicationDataContainer localSettings = Windows.Storage.ApplicationData.Current.LocalSettings;

            Package package = Windows.ApplicationModel.Package.Current;
            PackageId packageId = package.Id;
            PackageVersion packageVersion = packageId.Version;

            Object storedChecksum = localSettings.Values["wlResourceChecksum"];
            Object storedAppVersion = localSettings.Values["wlAppVersion"];
            String currentAppVersion = packageVersion.Major + "." + packageVersion.Minor + "." +
                        packageVersion.Build + "." + packageVersion.Revision;

            if ((storedChecksum == null) || (!storedChecksum.Equals(resourceChecksum)))
            {
                if (storedChecksum == null)
                {
                    localSettings.Values["wlAppVersion"] = currentAppVersion;
                    localSettings.Values["wlResourceChecksum"] = resourceChecksum;
                    return true;
                }
                else
                {
                    // A new package version may ship different resources, so a mismatch after an
                    // update becomes the new baseline instead of a failure.
                    if (storedAppVersion == null || !currentAppVersion.Equals(storedAppVersion))
                    {
                        localSettings.Values["wlAppVersion"] = currentAppVersion;
                        localSettings.Values["wlResourceChecksum"] = resourceChecksum;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return true;
            }
        }
    }
}
