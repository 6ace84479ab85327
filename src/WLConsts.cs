/*
 * Holds the constant strings shared by the client code: property keys read from
 * mfpclient.properties, HTTP header names and values, separator strings and characters, and the
 * error messages reported when that properties file is missing, unreadable or lacks a required
 * key. The separators are kept both as strings, for building text, and as one-element char arrays,
 * which can be passed directly to String.Split. Every member is internal, static and readonly, so
 * the values can be read anywhere in the assembly but never reassigned.
 */
using System;

namespace SoltaLix
{
    class WLConsts
    {
        /// <summary>
        /// File name of the client properties file that the keys and error messages below refer to.
        /// </summary>
        internal static readonly string WL_CLIENT_PROPS_NAME = "mfpclient.properties";
        /// <summary>
        /// Names of request headers carrying the application and platform versions.
        /// </summary>
        internal static readonly string WL_X_VERSION_HEADER = "x-wl-app-version";
        internal static readonly string WL_X_PLATFORM_VERSION = "x-wl-platform-version";

        /// <summary>
        /// Keys looked up in the properties file; each required one has a matching not-found
        /// message further down.
        /// </summary>
        internal static readonly string WL_APP_VERSION = "wlAppVersion";
        internal static readonly string WL_APP_ID = "wlAppId";
        internal static readonly string WL_SERVER_HOST = "wlServerHost";
        internal static readonly string WL_SERVER_PROTOCOL = "wlServerProtocol";
        internal static readonly string WL_SERVER_PORT = "wlServerPort";
        internal static readonly string WL_SERVER_CONTEXT = "wlServerContext";
        internal static readonly string WL_ENVIRONMENT = "wlEnvironment";
        internal static readonly string WL_PLATFORM_VERSION = "wlPlatformVersion";
        internal static readonly string WL_SERVICE_NAME = "wlMPNSServiceName";
        internal static readonly string WL_LANGUAGE_PREFS = "languagePreferences";
        internal static readonly string WL_IS_HIDE_CLOSE_BUTTON = "isHideCloseButtonOnRemoteDisableDialogue";

        /// <summary>
        /// Keys controlling the web-resource checksum test and the comma-separated list of file
        /// extensions to leave out of it, given separately for the two platforms.
        /// </summary>
        internal static readonly string WL_WIN8UNI_WEBRESOURCE_CHECKSUM_FLAG = "wlwin8unitestWebResourcesChecksum";
        internal static readonly string WL_WIN8UNI_WEBRESOURCE_IGNORED_EXTS = "wlwin8uniignoredFileExtensions";
        internal static readonly string WL_WP8UNI_WEBRESOURCE_CHECKSUM_FLAG = "wlwp8unitestWebResourcesChecksum";
        internal static readonly string WL_WP8UNI_WEBRESOURCE_IGNORED_EXTS = "wlwp8uniignoredFileExtensions";

        internal static readonly string PASSWORD = "<PASSWORD>";
        /// <summary>
        /// Header name and value used to recognize gzip-compressed content.
        /// </summary>
        internal static readonly string WL_CONTENT_ENCODING_HDR = "Content-Encoding";
        internal static readonly string WL_GZIP_HDR = "gzip";

        internal static readonly string HASH = "#";
        internal static readonly string AMPERSAND = "&";
        internal static readonly string EQUALS = "=";
        internal static readonly char DOUBLEQUOTES = '"';
        /// <summary>
        /// Arrays rather than single chars so they can be passed straight to String.Split.
        /// </summary>
        internal static readonly char[] COMMA = new char[] { ',' };
        internal static readonly char[] SEMICOLON = new char[] { ';' };
        internal static readonly char[] EQUALSIGN = new char[] { '=' };

        /// <summary>
        /// Messages naming the missing or malformed entry and the property the developer must add
        /// to mfpclient.properties.
        /// </summary>
        internal static readonly String WL_APP_ID_NOT_FOUND = "wlAppId property not found in mfpclient.properties. Add the wlAppId property to the mfpclient.properties file.";
        internal static readonly String WLCLIENT_ERROR = "Unable to load mfpclient.properties file. Add the mfpclient.properties file to your project.";
        internal static readonly String WLCLIENT_PARSE_ERROR = "Error parsing mfpclient.properties.Ensure it is in the correct format having name/value pairs.";
        internal static readonly String WL_SERVER_PROTOCOL_NOT_FOUND = "wlServerProtocol property not found in mfpclient.properties. Add the wlServerProtocol property to the mfpclient.properties file.";
        internal static readonly String WLHOST_NOT_FOUND = "wlServerHost property not found in mfpclient.properties. Add the wlServerHost property to the mfpclient.properties file.";
        internal static readonly String WL_SERVER_PORT_NOT_FOUND = "wlServerPort property not found in mfpclient.properties. Add the wlServerPort property to the mfpclient.properties file.";
        internal static readonly String WL_SERVER_CONTEXT_NOT_FOUND = "wlServerContext property not found in mfpclient.properties. Add the wlServerContext property to the mfpclient.properties file.";
        internal static readonly String WL_APP_VERSION_NOT_FOUND = "wlAppVersion property not found in mfpclient.properties. Add the wlAppVersion property to the mfpclient.properties file.";
        internal static readonly String WL_ENVIRONMENT_NOT_FOUND = "wlEnvironment property not found in mfpclient.properties. Add the wlEnvironment property to the mfpclient.properties file.";
    }
}
