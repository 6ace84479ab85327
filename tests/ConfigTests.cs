/*
 * Checks the configuration read from mfpclient.properties. One test reads it in this process on
 * the shared sample app. The others use separate runs of the host example on app folders written
 * for that one test, so their settings never reach other tests. The last test gives one
 * local-state folder to two runs, so what the first process saves must be read back by the second.
 */
using System.IO;
using Xunit;

namespace SoltaLix.Tests
{
    /// <summary>
    /// Job 10, and the saved data of job 7 across runs: the host example on app folders of the
    /// test's own.
    /// </summary>
    public sealed class ConfigTests
    {
        /// <summary>
        /// Copies the whole sample app and then replaces only its properties file, so the
        /// configuration comes from the given text alone.
        /// </summary>
        private static string appWith(string properties)
        {
            string app = TestHost.newApp();
            File.WriteAllText(Path.Combine(app, "mfpclient.properties"), properties);
            return app;
        }

        [Fact]
        public void configurationIsTheSampleAppsThroughTheShell()
        {
            WLConfig config = WLConfig.getWLConfig();

            Assert.Equal("com.example.sampleapp", config.getAppId());
            Assert.Equal("1.0", config.getApplicationVersion());
            Assert.Equal("http://localhost:10080/mfp", config.getRootURL());
            Assert.Equal("http://localhost:10080/mfp/apps/services/api/com.example.sampleapp/windows8/", config.getAppURL());
            Assert.Equal("png,jpg", config.getWebResourceIgnoredExts());
        }

        [Fact]
        public void rootUrlTakesHttpNoPortAndNoContextWhenTheyAreBlank()
        {
            string app = appWith("wlServerProtocol =\nwlServerHost = example.org\nwlServerPort =\nwlServerContext = /\n" +
                "wlAppId = other\nwlEnvironment = windows8\n");

            // Each input line names a class and a method, and the example prints one output line
            // per input line in the same order.
            string[] output = TestHost.runExample(app, TestHost.newFolder(), null,
                "[\"WLConfig\",\"getRootURL\"]", "[\"WLConfig\",\"getAppURL\"]");

            Assert.Equal(new[] { "\"http://example.org\"", "\"http://example.org/apps/services/api/other/windows8/\"" }, output);
        }

        [Fact]
        public void missingKeyOrFileGivesTheFenmetoExceptionAndThePhoneReadsItsOwnKeys()
        {
            string app = appWith("wlServerHost = h\nwlwin8unitestWebResourcesChecksum = win\nwlwp8unitestWebResourcesChecksum = phone\n");
            string noFile = TestHost.newApp();
            File.Delete(Path.Combine(noFile, "mfpclient.properties"));

            // A file without wlAppId fails with WL_APP_ID_NOT_FOUND. With no operating system
            // given, the win8 checksum key is the one read.
            Assert.Equal(new[] { "FenmetoException: " + WLConsts.WL_APP_ID_NOT_FOUND, "\"win\"" },
                TestHost.runExample(app, TestHost.newFolder(), null, "[\"WLConfig\",\"getAppId\"]", "[\"WLConfig\",\"getTestWebResourceChecksumFlag\"]"));
            // Naming WindowsPhone as the operating system makes the same file answer from the wp8
            // key instead.
            Assert.Equal(new[] { "\"phone\"" },
                TestHost.runExample(app, TestHost.newFolder(), "WindowsPhone", "[\"WLConfig\",\"getTestWebResourceChecksumFlag\"]"));
            // A missing file gives WLCLIENT_ERROR instead, so the two failures can be told apart.
            Assert.Equal(new[] { "FenmetoException: " + WLConsts.WLCLIENT_ERROR },
                TestHost.runExample(noFile, TestHost.newFolder(), null, "[\"WLConfig\",\"getHost\"]"));
        }

        [Fact]
        public void savedCertificateOutlivesTheProcess()
        {
            string localState = TestHost.newFolder();

            TestHost.runExample(TestHost.AppFolder, localState, null, "[\"DeviceAuthPlugin\",\"saveCertificate\",\"application\",\"CERT\",\"realm\"]");

            Assert.Equal(new[] { "OK \"true\"" },
                TestHost.runExample(TestHost.AppFolder, localState, null, "[\"DeviceAuthPlugin\",\"isCertificateExists\",\"application\"]"));
        }
    }
}
