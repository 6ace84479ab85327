using Windows.Foundation;
using Windows.Foundation.Collections;
using AuthWin;

namespace SoltaLix
{
    public sealed class WLConfig
    {
        private WLConfig()
        {
        }

        public static WLConfig getWLConfig()
        {
            return new WLConfig();
        }

        public
        string getAppId(
        )
        {
            return "YOUR_APP_ID";
        }

        public
        string getApplicationVersion(
        )
        {
            return "1.0.0";
        }

        public
        string getAppURL(
        )
        {
            return null;
        }

        public
        string getContext(
        )
        {
            return WLConfigHelper.CONTEXT;
        }

        public
        string getEnvironment(
        )
        {
            return WLConfigHelper.ENVIRONMENT;
        }

        public
        string getHost(
        )
        {
            return WLConfigHelper.HOST;
        }

        public
        string getPort(
        )
        {
            return WLConfigHelper.PORT;
        }

        public
        string getProtocol(
        )
        {
            return WLConfigHelper.PROTOCOL;
        }

        public
        string getRootURL(
        )
        {
            return null;
        }

        public
        string getTestWebResourceChecksumFlag(
        )
        {
            return WLConfigHelper.TEST_WEB_RESOURCE_CHECKSUM;
        }

        public
        string getWebResourceIgnoredExts(
        )
        {
            return WLConfigHelper.WEB_RESOURCE_IGNORED_EXTENSIONS;
        }
    }
}
