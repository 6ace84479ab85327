/*
 * Reads server and application settings from the packaged client properties file and composes URLs
 * from them. A single instance, created on the first getWLConfig call, owns a Properties object
 * loaded once, and every getter looks keys up there. Required settings such as protocol, host,
 * port, context, app id, version and environment throw FenmetoException when absent. The web
 * resource checksum settings return null instead. getRootURL and getAppURL build on the required
 * getters, so a missing required key makes them throw as well.
 */
using System;
using Windows.ApplicationModel;
using Windows.Foundation.Metadata;
using Windows.Storage;

namespace SoltaLix
{
    [global::Windows.Foundation.Metadata.MarshalingBehaviorAttribute(global::Windows.Foundation.Metadata.MarshalingType.Agile)]
    [global::Windows.Foundation.Metadata.ThreadingAttribute(Windows.Foundation.Metadata.ThreadingModel.Both)]
    [global::Windows.Foundation.Metadata.VersionAttribute(16777216u)]
    [global::Windows.Foundation.Metadata.StaticAttribute(typeof(IWLConfigStatic), 16777216u)]
    internal sealed class WLConfig2 : IWLConfigClass
    {
        Properties wlProperties;
        private static WLConfig2 wlConfig = null;

        /// <summary>
        /// Loading happens here, so a missing or malformed properties file surfaces as a
        /// FenmetoException from the first getWLConfig call.
        /// </summary>
        private WLConfig2()
        {
            //Initialize the properties object 
            wlProperties = new Properties(WLConsts.WL_CLIENT_PROPS_NAME);
        }

        /**
         * Final WL.Config object
         */
        public static WLConfig2 getWLConfig()
        {
            // If construction throws, wlConfig stays null and the next call tries to load the file
            // again.
            if (wlConfig == null)
            {
                wlConfig = new WLConfig2();
            }
            return wlConfig;
        }

        /**
         * returns the Http protocol being used in fenmeto application eg http or https
         */
        public String getProtocol()
        {
            // This and the other required getters throw with their own not-found code when the key
            // is absent; an empty value is returned as is.
            if (wlProperties.GetValue(WLConsts.WL_SERVER_PROTOCOL) == null)
            {
                throw new FenmetoException(WLConsts.WL_SERVER_PROTOCOL_NOT_FOUND);
            }
            return wlProperties.GetValue(WLConsts.WL_SERVER_PROTOCOL);
        }

        /**
         * returns the host in Fenmeto application eg: localhost
         */
        public String getHost()
        {
            if (wlProperties.GetValue(WLConsts.WL_SERVER_HOST) == null)
            {
                throw new FenmetoException(WLConsts.WLHOST_NOT_FOUND);
            }
            return wlProperties.GetValue(WLConsts.WL_SERVER_HOST);
        }

        /**
         * returns the port number being used in WL application
         */

        public String getPort()
        {
            if (wlProperties.GetValue(WLConsts.WL_SERVER_PORT) == null)
            {
                throw new FenmetoException(WLConsts.WL_SERVER_PORT_NOT_FOUND);
            }
            return wlProperties.GetValue(WLConsts.WL_SERVER_PORT);
        }

        /**
         * returns the context path of WL application
         */
        public String getContext()
        {

            if (wlProperties.GetValue(WLConsts.WL_SERVER_CONTEXT) == null)
            {
                throw new FenmetoException(WLConsts.WL_SERVER_CONTEXT_NOT_FOUND);
            }
            return wlProperties.GetValue(WLConsts.WL_SERVER_CONTEXT);
        }
        /**
         * returns the application Id of the Fenmeto application
         */
        public String getAppId()
        {
            if (wlProperties.GetValue(WLConsts.WL_APP_ID) == null)
            {
                throw new FenmetoException(WLConsts.WL_APP_ID_NOT_FOUND);
            }
            return wlProperties.GetValue(WLConsts.WL_APP_ID);
        }
        /**
             * returns the application version of the application
             */
        public String getApplicationVersion()
        {
            if (wlProperties.GetValue(WLConsts.WL_APP_VERSION) == null)
            {
                throw new FenmetoException(WLConsts.WL_APP_VERSION_NOT_FOUND);
            }
            return wlProperties.GetValue(WLConsts.WL_APP_VERSION);
        }
        /**
             * returns the environment in which application is running eg: Windows 
             */
        public String getEnvironment()
        {
            if (wlProperties.GetValue(WLConsts.WL_ENVIRONMENT) == null)
            {
                throw new FenmetoException(WLConsts.WL_ENVIRONMENT_NOT_FOUND);
            }
            return wlProperties.GetValue(WLConsts.WL_ENVIRONMENT);
        }

        /**
         * returns root url of the application
         */
        public String getRootURL()
        {
            // getProtocol already throws on a missing key, so the http fallback applies only when
            // the stored value is empty or whitespace.
            var protocol = String.IsNullOrWhiteSpace(getProtocol()) ? "http" : getProtocol();
            // A missing port throws inside getPort; an empty port omits the colon, so the URL uses
            // the protocol's default port.
            var port = ((getPort() == null) || (getPort().Equals(""))) ? "" : ":" + getPort();
            // An empty context or exactly "/" contributes nothing. Any other context is joined
            // directly after the host or port, with no separator added.
            var context = ((getContext() == null) || (getContext().Equals("")) || (getContext().CompareTo("/") == 0)) ?
                        "" : getContext();
            if (getHost() == null)
            {
                throw new FenmetoException(WLConsts.WLHOST_NOT_FOUND);
            }

            // E.g. host h, port 9080 and context /app/ give h:9080/app/ after the protocol and
            // ://. The check below trims that to h:9080/app, removing one trailing slash only.
            var rootUrl = protocol + "://" + getHost() + port + context;
            //Remove if "/" at the end of the rootURL 
            if (rootUrl.EndsWith("/"))
            {
                rootUrl = rootUrl.Substring(0, rootUrl.Length - 1);
            }
            return rootUrl;
        }
        /**
         * returns the application url
         */
        public String getAppURL()
        {
            try
            {
                // Appends /apps/services/api/, the app id, a slash, the environment and a closing
                // slash, e.g. app id A and environment E give root/apps/services/api/A/E/.
                var appURL = getRootURL() + "/apps/services/api/" + this.getAppId() + "/" + this.getEnvironment() + "/";
                return appURL;
            }
            catch (Exception e)
            {
                // Any failure, including a FenmetoException from a missing setting, is rewrapped
                // in a new FenmetoException built from it.
                var x = new FenmetoException(e);
                throw x;
            }
        }
        /**
         * returns the value to deciding if web resource checksum should be considered or not
         */
        public String getTestWebResourceChecksumFlag()
        {
            // The key is chosen by platform: WLUtils.isWindowsPhone selects the phone key,
            // otherwise the other key. An absent key gives null rather than an exception.
            if (!WLUtils.isWindowsPhone())
            {
                if (wlProperties.GetValue(WLConsts.WL_WIN8UNI_WEBRESOURCE_CHECKSUM_FLAG) == null)
                {
                    return null;
                }
                else
                {
                    return wlProperties.GetValue(WLConsts.WL_WIN8UNI_WEBRESOURCE_CHECKSUM_FLAG);
                }
            }
            else
            {
                if (wlProperties.GetValue(WLConsts.WL_WP8UNI_WEBRESOURCE_CHECKSUM_FLAG) == null)
                {
                    return null;
                }
                else
                {
                    return wlProperties.GetValue(WLConsts.WL_WP8UNI_WEBRESOURCE_CHECKSUM_FLAG);
                }
            }
        }

        /**
         * Returns the value for extensions which should be ignored for web resource checksum,
         * as a comma seperated list of values.
         */
        public String getWebResourceIgnoredExts()
        {
            // Uses the same platform-dependent key choice as the checksum flag. The value comes
            // back as one unsplit string, or null when absent.
            if (!WLUtils.isWindowsPhone())
            {
                if (wlProperties.GetValue(WLConsts.WL_WIN8UNI_WEBRESOURCE_IGNORED_EXTS) == null)
                {
                    return null;
                }
                else
                {
                    return wlProperties.GetValue(WLConsts.WL_WIN8UNI_WEBRESOURCE_IGNORED_EXTS);
                }
            }
            else
            {
                if (wlProperties.GetValue(WLConsts.WL_WP8UNI_WEBRESOURCE_IGNORED_EXTS) == null)
                {
                    return null;
                }
                else
                {
                    return wlProperties.GetValue(WLConsts.WL_WP8UNI_WEBRESOURCE_IGNORED_EXTS);
                }

            }
        }
    }
}
