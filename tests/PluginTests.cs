/*
 * Calls the checksum, secure-random, app-authenticity and logger plugins in this process. One
 * checksum test instead runs the host example twice on a fresh app with one local-state folder.
 * The other checksum test edits the shared sample app's files and manifest, so its steps depend on
 * their order.
 */
using System.IO;
using System.Text.RegularExpressions;
using AuthWinRT;
using AuthWinRTwp;
using Newtonsoft.Json;
using Windows.ApplicationModel;
using Windows.Storage;
using Xunit;

namespace SoltaLix.Tests
{
    /// <summary>
    /// Jobs 11, 12, 13 and 15: the web-resource checksum, secure random, the app authenticity hash
    /// and the logger plugin's calls.
    /// </summary>
    public sealed class PluginTests
    {
        private static string checksum(string parameters = "[]")
        {
            // Joins the status and the raw value into one string, such as "OK true", so a whole
            // answer is compared at once.
            PluginResult2 result = TestHost.wait(new ChecksumPlugin().calculateChecksum(parameters));
            return result.statusCode + " " + result.value;
        }

        [Fact]
        public void checksumKeepsABaselineAndFailsOnAChangedFileUnderTheSameVersion()
        {
            // With no stored baseline, the first call records one and succeeds.
            ApplicationData.Current.LocalSettings.Values.Remove("wlResourceChecksum");
            string www = Path.Combine(TestHost.AppFolder, "www");
            string manifest = Path.Combine(TestHost.AppFolder, "AppxManifest.xml");

            Assert.Equal("OK true", checksum());
            Assert.Equal("OK true", checksum());
            // png is among the sample app's ignored extensions, so a new png file leaves the
            // checksum as it was.
            File.WriteAllText(Path.Combine(www, "logo.png"), "ignored");
            Assert.Equal("OK true", checksum());

            File.AppendAllText(Path.Combine(www, "js", "main.js"), "// changed\n");
            Assert.Equal("OK false", checksum());

            File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("Version=\"1.0.0.0\"", "Version=\"1.0.1.0\""));
            // A new manifest version replaces the baseline instead of being compared with it, and
            // the version is saved under wlAppVersion.
            Assert.Equal("OK true", checksum());
            Assert.Equal("1.0.1.0", ApplicationData.Current.LocalSettings.Values["wlAppVersion"]);
            Assert.Equal("OK true", checksum());

            Assert.Equal("ERROR \"Error\"", checksum("not an array"));
        }

        [Fact]
        public void checksumIsTrueWithoutTheFlag()
        {
            string app = TestHost.newApp();
            // These properties have no checksum flag key, so the second run answers true although
            // index.html changed.
            File.WriteAllText(Path.Combine(app, "mfpclient.properties"), "wlAppId = a\n");
            string localState = TestHost.newFolder();
            string call = "[\"ChecksumPlugin\",\"calculateChecksum\",\"[]\"]";

            TestHost.runExample(app, localState, null, call);
            File.AppendAllText(Path.Combine(app, "www", "index.html"), "changed");

            Assert.Equal(new[] { "OK \"true\"" }, TestHost.runExample(app, localState, null, call));
        }

        /// <summary>
        /// Two hex digits per byte: "4" gives 8, no count gives 40 (20 bytes), "100" gives 128
        /// (capped at 64 bytes), and "0" gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("4", 8)]
        [InlineData(null, 40)]
        [InlineData("100", 128)]
        [InlineData("0", 0)]
        public void srandomGivesTwoHexCharactersAByte(string bytes, int length)
        {
            PluginResult2 result = TestHost.wait(new SecureRandom().srandom(bytes));

            Assert.Equal(ResultCode.OK, result.statusCode);
            Assert.Matches(new Regex("^[0-9a-f]{" + length + "}$"), JsonConvert.DeserializeObject<string>(result.value));
        }

        /// <summary>
        /// Text that is not a number fails, and so does a negative count.
        /// </summary>
        [Theory]
        [InlineData("x")]
        [InlineData("-1")]
        public void srandomOfTextThatIsNotACountIsAnError(string bytes)
        {
            Assert.Equal(ResultCode.ERROR, TestHost.wait(new SecureRandom().srandom(bytes)).statusCode);
        }

        [Fact]
        public void hashDataGivesTheHashersAnswerForTheFirstStringAppIdAndFamilyName()
        {
            string familyName = Package.Current.Id.FamilyName;

            // Only the first array element is hashed, together with the configured app id and the
            // package family name. The extra "x" is ignored.
            Assert.Equal(new ProccessAppAuthClass().appAuth("abc", "com.example.sampleapp", familyName),
                JsonConvert.DeserializeObject<string>(TestHost.wait(new AppAuthPlugin().hashData("[\"abc\",\"x\"]")).value));
            Assert.Equal(new ProccessAppAuthClassWP().appAuth("abc", "com.example.sampleapp", familyName),
                JsonConvert.DeserializeObject<string>(TestHost.wait(new WpAppAuthPlugin().hashData("[\"abc\"]")).value));
            // An empty array has no string to hash, so both plugins fail.
            Assert.Equal(ResultCode.ERROR, TestHost.wait(new AppAuthPlugin().hashData("[]")).statusCode);
            Assert.Equal(ResultCode.ERROR, TestHost.wait(new WpAppAuthPlugin().hashData("[]")).statusCode);
        }

        [Fact]
        public void loggerPluginCallsAnswerOk()
        {
            LoggerPlugin plugin = new LoggerPlugin();

            // All four calls start while the array is built, before any of them is waited on.
            foreach (var call in new[] { plugin.log("[]"), plugin.setNativeOptions("{}"), plugin.send("[]"), plugin.sendAnalytics("[]") })
            {
                Assert.Equal(ResultCode.OK, TestHost.wait(call).statusCode);
            }
        }
    }
}
