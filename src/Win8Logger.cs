/*
 * Wraps Win8Logger2 for Windows Runtime callers. Static members forward capture, file size, level
 * and filter settings, converting between LEVEL and LogLevel by numeric cast. Each instance holds
 * one Win8Logger2 obtained for a package name and forwards message calls to it.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Net.Http;
using Windows.Foundation;
using System.Collections;
using System.Linq;
using Windows.Foundation.Collections;
using Newtonsoft.Json.Linq;

namespace SoltaLix
{
    public sealed partial class Win8Logger
    {
        /// <summary>
        /// Set once by the constructor; every instance message method forwards to it.
        /// </summary>
        private Win8Logger2 logger;

        /// <summary>
        /// Private, so instances come only from getInstance.
        /// </summary>
        private Win8Logger(Win8Logger2 logger)
        {
            this.logger = logger;
        }

        public static bool getCapture()
        {
            return Win8Logger2.getCapture();
        }

        public static string readFromIsolatedStorage()
        {
            return Win8Logger2.readFromIsolatedStorage();
        }

        public static void setCapture([In] bool capture)
        {
            Win8Logger2.setCapture(capture);
        }

        public static void checkFileSize()
        {
            Win8Logger2.checkFileSize();
        }

        public static void deleteLogData()
        {
            Win8Logger2.deleteLogData();
        }

        public static IDictionary<string, LEVEL> getFilters()
        {
            // Builds a new dictionary, casting each LogLevel to LEVEL by number. A value with no
            // named LEVEL member still converts without error.
            return Win8Logger2.getFilters().ToDictionary(item => item.Key, item => (LEVEL)item.Value);
        }

        public static SoltaLix.Win8Logger getInstance([In] string pkg)
        {
            // Wraps whatever Win8Logger2.getInstance returns for pkg in a new object on every
            // call.
            return new Win8Logger(Win8Logger2.getInstance(pkg));
        }

        public static LEVEL getLevel()
        {
            // The cast keeps the number, so a LogLevel of 300 comes back as LEVEL.INFO.
            return (LEVEL)Win8Logger2.getLevel();
        }

        public static int getMaxFileSize()
        {
            return Win8Logger2.getMaxFileSize();
        }

        public static void setFilters([In] IDictionary<string, LEVEL> _filters)
        {
            // Copies the caller's dictionary, casting each LEVEL to LogLevel. A null _filters
            // makes ToDictionary throw ArgumentNullException.
            Win8Logger2.setFilters(_filters.ToDictionary(item => item.Key, item => (LogLevel)item.Value));
        }

        public static void setLevel([In] LEVEL desiredLevel)
        {
            // Numeric cast, for example WARN (200) becomes the LogLevel whose value is 200.
            Win8Logger2.setLevel((LogLevel)desiredLevel);
        }

        public static void setMaxFileSize([In] int fileSize)
        {
            Win8Logger2.setMaxFileSize(fileSize);
        }

        public void analytics([In] string text)
        {
            // Message methods pass the text unchanged to the wrapped logger chosen in getInstance.
            logger.analytics(text);
        }

        public void debug([In] string text)
        {
            logger.debug(text);
        }

        public void error([In] string text)
        {
            logger.error(text);
        }

        public void fatal([In] string text)
        {
            logger.fatal(text);
        }

        public void info([In] string text)
        {
            logger.info(text);
        }

        public void log([In] string text)
        {
            logger.log(text);
        }

        public void trace([In] string text)
        {
            logger.trace(text);
        }

        public void warn([In] string text)
        {
            logger.warn(text);
        }
    }
}
