using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Net.Http;
using Windows.Foundation;
using Windows.UI.Popups;
using System.Collections;
using Windows.Foundation.Collections;
using Newtonsoft.Json.Linq;

namespace SoltaLix
{
    public sealed partial class Win8Logger
    {
        private Win8Logger()
        {
        }

        public static bool getCapture()
        {
            return Win8Logger.isCaptureLogs();
        }

        public static string readFromIsolatedStorage()
        {
            return Win8Logger.getLogData();
        }

        public static void setCapture([In] bool capture)
        {
            Win8Logger.setCaptureLogs(capture);
        }

        public static void checkFileSize()
        {
            Win8Logger.checkMaxLogSize();
        }

        public static void deleteLogData()
        {
            Win8Logger.clearLogFile();
        }

        public static IDictionary<string, LEVEL> getFilters()
        {
            return new Dictionary<string, LEVEL>();
        }

        public static SoltaLix.Win8Logger getInstance([In] string pkg)
        {
            return new Win8Logger();
        }

        public static LEVEL getLevel()
        {
            return LEVEL._ANALYTICS;
        }

        public static int getMaxFileSize()
        {
            return Win8Logger.getMaxLogSize();
        }

        public static void setFilters([In] IDictionary<string, LEVEL> _filters)
        {
            foreach (var item in _filters)
            {
                Win8Logger.setLogLevel(item.Key, (int)item.Value);
            }
        }

        public static void setLevel([In] LEVEL desiredLevel)
        {
            Win8Logger.setLogLevel(Win8Logger.ALL_LOGGERS_STRING, (int)desiredLevel);
        }

        public static void setMaxFileSize([In] int fileSize)
        {
            Win8Logger.setMaxLogSize(fileSize);
        }

        public void analytics([In] string text)
        {
            Win8Logger.writeLog(LEVEL._ANALYTICS, text);
        }

        public void debug([In] string text)
        {
            Win8Logger.writeLog(LEVEL.DEBUG, text);
        }

        public void error([In] string text)
        {
            Win8Logger.writeLog(LEVEL.ERROR, text);
        }

        public void fatal([In] string text)
        {
            Win8Logger.writeLog(LEVEL.FATAL, text);
        }

        public void info([In] string text)
        {
            Win8Logger.writeLog(LEVEL.INFO, text);
        }

        public void log([In] string text)
        {
            Win8Logger.writeLog(LEVEL.LOG, text);
        }

        public void trace([In] string text)
        {
            Win8Logger.writeLog(LEVEL.TRACE, text);
        }

        public void warn([In] string text)
        {
            Win8Logger.writeLog(LEVEL.WARN, text);
        }
    }
}
