/*
 * Drives the file logger through its static settings and reads the written entries back as JSON.
 * The tests cover level filtering, the capture switch and rolling over to a second file.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Windows.Storage;
using Xunit;

namespace SoltaLix.Tests
{
    /// <summary>
    /// Job 14: the file logger through its public shell.
    /// </summary>
    public sealed class LoggerTests
    {
        private readonly Win8Logger logger = Win8Logger.getInstance("app");

        /// <summary>
        /// Level, capture and size are static, so each test resets them and empties the log before
        /// it runs.
        /// </summary>
        public LoggerTests()
        {
            Win8Logger.setCapture(true);
            Win8Logger.setLevel(LEVEL.INFO);
            Win8Logger.setMaxFileSize(100000);
            Win8Logger.deleteLogData();
        }

        private static JArray entries()
        {
            // The stored text is entries each followed by a comma. Dropping the last comma and
            // adding brackets gives a JSON array, so "{a},{b}," becomes "[{a},{b}]".
            return JArray.Parse("[" + Win8Logger.readFromIsolatedStorage().TrimEnd(',') + "]");
        }

        [Fact]
        public void entriesAtOrUnderTheLevelAreWrittenAndReadBack()
        {
            logger.info("hello");
            // Debug ranks below INFO and is dropped, so only two entries remain.
            logger.debug("hidden");
            logger.error("bad");

            JArray logged = entries();
            Assert.Equal(2, logged.Count);
            Assert.Equal("info", (string)logged[0]["level"]);
            Assert.Equal("hello", (string)logged[0]["msg"]);
            Assert.Equal("app", (string)logged[0]["package"]);
            Assert.Equal("bad", (string)logged[1]["msg"]);
            Assert.Equal(LEVEL.INFO, Win8Logger.getLevel());
        }

        [Fact]
        public void nothingIsWrittenWhileCaptureIsOff()
        {
            Win8Logger.setCapture(false);
            logger.fatal("not kept");

            Assert.False(Win8Logger.getCapture());
            Assert.Equal("", Win8Logger.readFromIsolatedStorage());
        }

        [Fact]
        public void logRollsOverPastTheMaxSizeAndIsDeleted()
        {
            logger.warn("first");
            Win8Logger.checkFileSize();
            Assert.False(File.Exists(Path.Combine(ApplicationData.Current.LocalFolder.Path, "DataFolder", "wl.log2.txt")));

            Win8Logger.setMaxFileSize(10);
            // With a 10-byte limit the current log moves to wl.log2.txt and the next entry starts
            // a new file. Reading returns both files, oldest first.
            Win8Logger.checkFileSize();
            logger.warn("second");
            Assert.True(File.Exists(Path.Combine(ApplicationData.Current.LocalFolder.Path, "DataFolder", "wl.log2.txt")));
            Assert.Equal(new[] { "first", "second" }, entries().Select(entry => (string)entry["msg"]));

            Win8Logger.deleteLogData();
            Assert.Equal("", Win8Logger.readFromIsolatedStorage());
        }
    }
}
