/*
 * Sends requests through the native XHR sender to an HttpListener that this class starts on a free
 * loopback port. It then checks what the sender reports: status, text, headers, redirects, gzip
 * and connection failures. Each answer echoes the method and the X-A and Cookie headers received,
 * so a test can see which global headers and cookies actually went out.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SoltaLix.Tests
{
    /// <summary>
    /// Jobs 1 to 4: requests to a server of the test's own on 127.0.0.1, which answers each path
    /// with the X-A header and the cookies it was sent.
    /// </summary>
    public sealed class HttpTests : IDisposable
    {
        private readonly HttpListener server = new HttpListener();
        private readonly string root;

        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own listener and port, closed
        /// again by Dispose.
        /// </summary>
        public HttpTests()
        {
            root = "http://127.0.0.1:" + freePort() + "/";
            server.Prefixes.Add(root);
            server.Start();
            // The serve loop runs in the background without being awaited, and closing the
            // listener ends it.
            Task.Run(serve);
        }

        public void Dispose()
        {
            server.Close();
        }

        private static int freePort()
        {
            // Binding to port 0 lets the operating system pick a free port, which is read and then
            // released for reuse.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private async Task serve()
        {
            while (server.IsListening)
            {
                HttpListenerContext context = await server.GetContextAsync();
                HttpListenerResponse response = context.Response;
                // Missing headers read as null and concatenate as empty, so a GET without X-A or
                // cookies yields "GET X-A= Cookie=".
                byte[] body = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " X-A=" + context.Request.Headers["X-A"] +
                    " Cookie=" + context.Request.Headers["Cookie"]);
                if (context.Request.Url.AbsolutePath == "/redirect")
                {
                    response.StatusCode = 307;
                    response.RedirectLocation = root + "elsewhere";
                    body = new byte[0];
                }
                else if (context.Request.Url.AbsolutePath == "/gzip")
                {
                    MemoryStream compressed = new MemoryStream();
                    // The gzip stream must be disposed before ToArray, so that its final block and
                    // footer reach the memory stream.
                    using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress))
                    {
                        gzip.Write(body);
                    }
                    body = compressed.ToArray();
                    response.AddHeader("Content-Encoding", "gzip");
                }
                // Every answer carries X-Test and an HttpOnly cookie, redirect and gzip included,
                // and the cookie test relies on this.
                response.AddHeader("X-Test", "yes");
                response.AddHeader("Set-Cookie", "fromServer=1; Path=/; HttpOnly");
                response.OutputStream.Write(body);
                response.Close();
            }
        }

        private static JObject send(string options)
        {
            PluginResult2 result = TestHost.wait(NativeXHRSender.getInstance().send(options));
            Assert.Equal(ResultCode.OK, result.statusCode);
            // The value is a JSON string whose content is itself JSON, so it is decoded twice.
            return JObject.Parse(JsonConvert.DeserializeObject<string>(result.value));
        }

        private JObject get(string path)
        {
            return send(new JObject { { "url", root + path }, { "method", "GET" }, { "headers", new JObject() }, { "timeout", "5000" } }.ToString());
        }

        [Fact]
        public void sendGivesStatusBodyAndHeadersWithoutSetCookie()
        {
            JObject response = send(new JObject
            {
                { "url", root + "post" }, { "method", "POST" }, { "body", "a=1" }, { "timeout", "5000" },
                { "headers", new JObject { { "Content-Type", "application/x-www-form-urlencoded" } } }
            }.ToString());

            Assert.Equal(200, (int)response["status"]);
            Assert.Equal("OK", (string)response["statusText"]);
            Assert.StartsWith("POST", (string)response["responseText"]);
            Assert.Equal("yes", (string)response["headers"]["X-Test"]);
            // The server did send Set-Cookie, so its absence shows the sender drops it from the
            // reported headers.
            Assert.Null(response["headers"]["Set-Cookie"]);

            JObject deleted = send(new JObject { { "url", root + "item" }, { "method", "DELETE" }, { "headers", new JObject() } }.ToString());
            Assert.StartsWith("DELETE", (string)deleted["responseText"]);
        }

        [Fact]
        public void sendDecodesGzipReportsRedirectAndFailures()
        {
            Assert.StartsWith("GET X-A=", (string)get("gzip")["responseText"]);

            JObject redirect = get("redirect");
            // The 307 is not followed: it is reported with status 222 and the Location target in
            // wlFailureStatus.
            Assert.Equal(222, (int)redirect["status"]);
            Assert.Equal(root + "elsewhere", (string)redirect["wlFailureStatus"]);

            // Nothing listens on a port just released, so the connection fails. The sender reports
            // this as status 0 with a message, not as an ERROR result.
            JObject unreachable = send(new JObject { { "url", "http://127.0.0.1:" + freePort() + "/" }, { "method", "GET" }, { "headers", new JObject() } }.ToString());
            Assert.Equal(0, (int)unreachable["status"]);
            Assert.NotEmpty((string)unreachable["statusText"]);

            PluginResult2 bad = TestHost.wait(NativeXHRSender.getInstance().send("not json"));
            Assert.Equal(ResultCode.ERROR, bad.statusCode);
            // Options that are not JSON fail in the JSON parser, whose message is passed through.
            Assert.Contains("Unexpected character", bad.value);
        }

        [Fact]
        public void globalHeadersAreListedSentAndRemoved()
        {
            WLNativeXHRSender sender = WLNativeXHRSender.getInstance();
            sender.addGlobalHeader("{\"headerName\":\"X-A\",\"headerValue\":\"1\"}");

            Assert.Equal("1", (string)JObject.Parse(sender.getGlobalHeaders())["X-A"]);
            // The trailing space marks the end of the header value in the echoed text, so a longer
            // value could not match.
            Assert.Contains("X-A=1 ", (string)get("plain")["responseText"]);

            sender.removeGlobalHeader("{\"headerName\":\"X-A\"}");
            Assert.Null(JObject.Parse(sender.getGlobalHeaders())["X-A"]);
            Assert.Contains("X-A= ", (string)get("plain")["responseText"]);
        }

        [Fact]
        public void sessionIdIsNewEachCallAndSentAsHeader()
        {
            string first = OAuthUtilsPlugin.getWlSessionId();
            string second = OAuthUtilsPlugin.getWlSessionId();

            Assert.True(Guid.TryParse(second, out _));
            Assert.NotEqual(first, second);
            // Each call also stores the newest id as the X-WL-Session global header, so it goes
            // out on later requests.
            Assert.Equal(second, (string)JObject.Parse(WLNativeXHRSender.getInstance().getGlobalHeaders())["X-WL-Session"]);
        }

        [Fact]
        public void cookieIsListedSentAndExpiredButHttpOnlyOnesAreNotListed()
        {
            PluginResult2 set = TestHost.wait(OAuthUtilsPlugin.setCookie("{\"name\":\"c1\",\"value\":\"v1\",\"domain\":\"127.0.0.1\",\"path\":\"/\"}", root));
            Assert.Equal(ResultCode.OK, set.statusCode);

            Assert.Equal("v1", (string)JArray.Parse(OAuthUtilsPlugin.getCookies(root))[0]["value"]);
            Assert.Contains("c1=v1", (string)get("plain")["responseText"]);
            // The previous get received the server's cookie, so this request sends it back.
            Assert.Contains("fromServer=1", (string)get("plain")["responseText"]);
            // HttpOnly cookies are sent on requests but left out of getCookies.
            Assert.DoesNotContain("fromServer", OAuthUtilsPlugin.getCookies(root));

            OAuthUtilsPlugin.deleteCookie("c1", root);
            Assert.DoesNotContain("c1", OAuthUtilsPlugin.getCookies(root));

            // A cookie given with only a name is refused with the fixed error value.
            PluginResult2 refused = TestHost.wait(OAuthUtilsPlugin.setCookie("{\"name\":\"c2\"}", root));
            Assert.Equal(ResultCode.ERROR, refused.statusCode);
            Assert.Equal("result:error", JsonConvert.DeserializeObject<string>(refused.value));
        }
    }
}
