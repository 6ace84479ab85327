/*
 * Per-package logger that appends JSON log entries to a text file in the app's local folder.
 * getInstance hands out one cached instance per package string. The level, capture flag and size
 * limit are static and shared by every instance. Each level method compares the global level to
 * its own threshold, serializes a LoggerObject, and appends it with a trailing comma to the
 * current log file. checkFileSize rotates that file into a second one, readFromIsolatedStorage
 * joins both files, and deleteLogData removes both.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using Windows.Storage;
using System.Net.Http;
using System.Net.Http.Headers;
using Windows.Security.Cryptography.Core;
using Windows.Security.Cryptography;
using Windows.Storage.Streams;
using Newtonsoft.Json;
using Windows.Foundation;
using Windows.Foundation.Metadata;
using System.Runtime.InteropServices;
using Windows.ApplicationModel;

namespace SoltaLix
{
    [MarshalingBehavior(MarshalingType.Agile)]
    [Threading(ThreadingModel.Both)]
    [Static(typeof(IWin8LoggerStatic), 0x1000000u)]
    [Version(0x1000000)]
    internal sealed class Win8Logger2 : IWin8LoggerClass
    {

        private const string KEY_filters = "logFilters";
        private const string KEY_logLevel = "logLevel";
        private const string KEY_capture = "logCapture";
        private const string KEY_maxFileSize = "logMaxFileSize";

        /// <summary>
        /// Paths relative to the local folder, written with '\' and converted by getLocalPath.
        /// wl.log.txt receives new entries and wl.log2.txt holds the older, rotated ones.
        /// </summary>
        private const string LOG_FILE_1 = "DataFolder\\wl.log.txt";
        private const string LOG_FILE_2 = "DataFolder\\wl.log2.txt";
        private const string LOG_FILE_SEND_1 = "DataFolder\\wl.log.txt.send";
        private const string LOG_FILE_SEND_2 = "DataFolder\\wl.log2.txt.send";
        private const string ANALYTICS_FILE_1 = "wl.analytics.txt";
        private const string ANALYTICS_FILE_2 = "wl.analytics2.txt";
        private const string FOLDER = "DataFolder";

        /// <summary>
        /// When this is false, writeToLocalAppStorage drops every entry whatever the level.
        /// </summary>
        private static bool captureStuff = true;
        private static bool captureAnalytics = true;
        /// <summary>
        /// Size limit in bytes for the current log file; checkFileSize compares against it.
        /// </summary>
        private static int maxFileSize = 100000;

        /// <summary>
        /// NONE means unset; getLevel then reports DEFAULT_level, which is FATAL.
        /// </summary>
        private static LogLevel level = LogLevel.NONE;
        private static LogLevel DEFAULT_level = LogLevel.FATAL;
        /// <summary>
        /// setFilters stores the caller's dictionary itself, so later changes the caller makes show
        /// through getFilters.
        /// </summary>
        private static IDictionary<string, LogLevel> /* string:Level */ filters = new Dictionary<string, LogLevel>();
        private string package = "NONE";
        /// <summary>
        /// Cache keyed by the raw package string, with null stored under "".
        /// </summary>
        private static IDictionary<string, Win8Logger2> instances = new Dictionary<string, Win8Logger2>();

        /// <summary>
        /// Blank or null names become "NONE" and others are trimmed, so " a" and "a" are separate
        /// cache entries with the same package name.
        /// </summary>
        private Win8Logger2(string pkg)
        {
            package = (pkg == null || pkg.Trim().Equals("")) ? "NONE" : pkg.Trim();
        }

        public static Win8Logger2 getInstance([In]string pkg)
        {
            Win8Logger2 logger = null;

            // A package seen before gets the same instance back; first use creates and caches one.
            if (!instances.TryGetValue(pkg ?? "", out logger))
            {
                 logger = new Win8Logger2(pkg);  
                 instances[pkg ?? ""] = logger;
            }

            return logger;


            
        }

        public static void setFilters([In]IDictionary<string, LogLevel> _filters) /* string:Level */ 
        {
            filters = _filters;
        }

        public static IDictionary<string, LogLevel> /* string:Level */ getFilters()
        {
            return filters;
        }

        public static void setLevel([In]LogLevel desiredLevel)
        {
            level = desiredLevel;
        }

        public static LogLevel getLevel()
        {
                // Example: with the level unset getLevel gives FATAL (50), so only fatal and
                // analytics entries are written. After setLevel(WARN) (200), warn, error, fatal
                // and analytics entries are written and info is not.
                return level.Equals(LogLevel.NONE) ? DEFAULT_level : level;
        }

        public static void setCapture([In]bool capture)
        {
            captureStuff = capture;
        }

        public static bool getCapture()
        {
            return captureStuff;
        }

        public static void setMaxFileSize([In]int fileSize)
        {
            maxFileSize = fileSize;
        }

        public static int getMaxFileSize()
        {
            return maxFileSize;
        }

        private string getTimeStamp()
        {
            string date, month, year, time, result;

            // Produces day-month-year without zero padding, then the time of day with fractional
            // seconds, in the shape D-M-YYYY HH:MM:SS.fffffff.
            date = DateTime.Today.Day.ToString();
            month = DateTime.Today.Month.ToString();
            year = DateTime.Today.Year.ToString();
            time = DateTime.Now.TimeOfDay.ToString();
            result = date + "-" + month + "-" + year + " " + time;

            return result;
        }

        public void trace(string text)
        {
            LogLevel level = getLevel();
            // Each level method writes when the global level is at or above its own threshold;
            // trace needs TRACE (600), the highest.
            if (level >= LogLevel.TRACE)
            {
                LoggerObject loggerObject = new LoggerObject(getTimeStamp(), "trace", package, text, null);
                 string jsonLog = JsonConvert.SerializeObject(loggerObject);
                
                // Every entry is a JSON object followed by a comma, so the file as a whole is not
                // a complete JSON document.
                writeToLocalAppStorage(jsonLog + ",", LOG_FILE_1);
            }
        }

        public void debug(string text)
        {
            LogLevel level = getLevel();
            if (level >= LogLevel.DEBUG)
            {
                LoggerObject loggerObject = new LoggerObject(getTimeStamp(), "debug", package, text, null);
                string jsonLog = JsonConvert.SerializeObject(loggerObject);

                writeToLocalAppStorage(jsonLog + ",", LOG_FILE_1);
            }
        }

        public void log(string text)
        {
            LogLevel level = getLevel();
            if (level >= LogLevel.LOG)
            {
                LoggerObject loggerObject = new LoggerObject(getTimeStamp(), "log", package, text, null);
                string jsonLog = JsonConvert.SerializeObject(loggerObject);
                
                writeToLocalAppStorage(jsonLog + ",", LOG_FILE_1);
            }
        }

        public void info(string text)
        {
            LogLevel level = getLevel();
            if (level >= LogLevel.INFO)
            {
                LoggerObject loggerObject = new LoggerObject(getTimeStamp(), "info", package, text, null);
                string jsonLog = JsonConvert.SerializeObject(loggerObject);

                writeToLocalAppStorage(jsonLog + ",", LOG_FILE_1);
            }
        }

        public void warn(string text)
        {
            LogLevel level = getLevel();
            if (level >= LogLevel.WARN)
            {
                LoggerObject loggerObject = new LoggerObject(getTimeStamp(), "warn", package, text, null);
                string jsonLog = JsonConvert.SerializeObject(loggerObject);

                writeToLocalAppStorage(jsonLog + ",", LOG_FILE_1);
            }
        }

        public void error(string text)
        {
            LogLevel level = getLevel();
            if (level >= LogLevel.ERROR)
            {
                LoggerObject loggerObject = new LoggerObject(getTimeStamp(), "error", package, text, null);
                string jsonLog = JsonConvert.SerializeObject(loggerObject);

                writeToLocalAppStorage(jsonLog + ",", LOG_FILE_1);
            }
        }

        public void fatal(string text)
        {
            LogLevel level = getLevel();
            if (level >= LogLevel.FATAL)
            {
                LoggerObject loggerObject = new LoggerObject(getTimeStamp(), "fatal", package, text, null);
                string jsonLog = JsonConvert.SerializeObject(loggerObject);

                writeToLocalAppStorage(jsonLog + ",", LOG_FILE_1);
            }
        }

        public void analytics(string text)
        {
            LogLevel level = getLevel();
            // getLevel never returns NONE and every other level is at least 25, so analytics
            // entries are written whatever the level, into the same file as the others.
            if (level >= LogLevel._ANALYTICS)
            {
                LoggerObject loggerObject = new LoggerObject(getTimeStamp(), "analytics", package, text, null);
                string jsonLog = JsonConvert.SerializeObject(loggerObject);

                
                writeToLocalAppStorage(jsonLog + ",", LOG_FILE_1);
            }
            }

        private static void writeToLocalAppStorage(string text, string file)
        {
            if (captureStuff)
            {
                // Creates DataFolder if needed before each append, and AppendAllText creates the
                // file on the first write; no size check happens here.
                Directory.CreateDirectory(getLocalPath(FOLDER));
                File.AppendAllText(getLocalPath(file), text);
            }
        }

        /// <summary>
        /// Once the log is past the max size, it becomes the second file, in place of the one before.
        /// </summary>
        public static void checkFileSize()
        {
            // Rotation happens only when this is called. With the default 100000 bytes, a
            // 100001-byte file is moved over wl.log2.txt, and the next write starts a new
            // wl.log.txt.
            if (getFileSize() > maxFileSize)
            {
                File.Move(getLocalPath(LOG_FILE_1), getLocalPath(LOG_FILE_2), true);
            }
        }

        public static string readFromIsolatedStorage()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // The older, rotated file comes first and the current one second, so entries come out
            // oldest first. Missing files are skipped, and with neither present the result is "".
            foreach (string file in new string[] { LOG_FILE_2, LOG_FILE_1 })
            {
                if (File.Exists(getLocalPath(file)))
                {
                    stringBuilder.Append(File.ReadAllText(getLocalPath(file)));
                }
            }
                return stringBuilder.ToString();
        }

        /// <summary>
        /// Size of the current log only, and 0 when it doesn't exist yet.
        /// </summary>
        private static long getFileSize()
        {
            long result = 0; 
            FileInfo logFile = new FileInfo(getLocalPath(LOG_FILE_1));
            if (logFile.Exists)
            {
                result = logFile.Length;
            }

            return result;
        }

        public static void deleteLogData()
        {
            // Removes both log files; a file that doesn't exist is skipped.
            foreach (string file in new string[] { LOG_FILE_1, LOG_FILE_2 })
            {
                if (File.Exists(getLocalPath(file)))
                {
                    File.Delete(getLocalPath(file));
                }
            }
        }

        /// <summary>
        /// The file's path in the app's local folder; the names above use the '\' separator.
        /// </summary>
        private static string getLocalPath(string file)
        {
            // On a system whose separator is '/', DataFolder\wl.log.txt becomes the local folder
            // path followed by /DataFolder/wl.log.txt.
            return Path.Combine(ApplicationData.Current.LocalFolder.Path, file.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Indented JSON in which TypeNameHandling.All adds a "$type" entry naming each object's
        /// type, with short assembly names.
        /// </summary>
        private static string DictToJson(IDictionary<string, object> dict)
        {
            return JsonConvert.SerializeObject(dict, Formatting.Indented,
            new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All,
                TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple
            });
        }
    }
}
