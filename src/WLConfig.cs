/*
 * Read-only configuration accessor in which every getter forwards to WLConfig2.getWLConfig() and
 * returns that object's string. The wrapper holds no state, so every instance answers the same
 * way.
 */
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace SoltaLix
{
    public sealed class WLConfig
    {
        /// <summary>
        /// Private, so instances come only from getWLConfig.
        /// </summary>
        private WLConfig()
        {
        }

        /// <summary>
        /// Returns a new instance on every call; with no fields, separate instances are
        /// interchangeable.
        /// </summary>
        public static WLConfig getWLConfig()
        {
            return new WLConfig();
        }

        public
        string getAppId(
        )
        {
            // WLConfig2.getWLConfig() is looked up on each call rather than kept in a field. Each
            // getter therefore reads whatever that method returns at that moment.
            return WLConfig2.getWLConfig().getAppId();
        }

        public
        string getApplicationVersion(
        )
        {
            return WLConfig2.getWLConfig().getApplicationVersion();
        }

        public
        string getAppURL(
        )
        {
            return WLConfig2.getWLConfig().getAppURL();
        }

        public
        string getContext(
        )
        {
            return WLConfig2.getWLConfig().getContext();
        }

        public
        string getEnvironment(
        )
        {
            return WLConfig2.getWLConfig().getEnvironment();
        }

        public
        string getHost(
        )
        {
            return WLConfig2.getWLConfig().getHost();
        }

        public
        string getPort(
        )
        {
            return WLConfig2.getWLConfig().getPort();
        }

        public
        string getProtocol(
        )
        {
            return WLConfig2.getWLConfig().getProtocol();
        }

        public
        string getRootURL(
        )
        {
            return WLConfig2.getWLConfig().getRootURL();
        }

        /// <summary>
        /// Returned as a string as-is; nothing here parses it into a boolean.
        /// </summary>
        public
        string getTestWebResourceChecksumFlag(
        )
        {
            return WLConfig2.getWLConfig().getTestWebResourceChecksumFlag();
        }

        public
        string getWebResourceIgnoredExts(
        )
        {
            // Like the other getters, this returns WLConfig2's raw string without splitting it
            // into a list.
            return WLConfig2.getWLConfig().getWebResourceIgnoredExts();
        }
    }
}
