/*
 * Sends HTTP requests described by JSON option strings and returns each outcome as a JSON string
 * wrapped in a PluginResult2. send runs sendRequest on a worker task. sendRequest builds a fresh
 * HttpClient per call, applies the per-request headers and then merges the global headers kept in
 * the shared HeaderRepository. buildResponseJSON turns the response or the network failure into
 * JSON. Global headers added through addGlobalHeader apply to every later request, even after
 * resetInstance replaces the sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Windows.Foundation.Metadata;
using System.Net;
using System.Net.Http;
using System.IO;
using System.Net.Http.Headers;

namespace SoltaLix
{
    [Windows.Foundation.Metadata.ActivatableAttribute(16777216u)]
    [global::Windows.Foundation.Metadata.MarshalingBehaviorAttribute(global::Windows.Foundation.Metadata.MarshalingType.Agile)]
    [global::Windows.Foundation.Metadata.ThreadingAttribute(Windows.Foundation.Metadata.ThreadingModel.Both)]
    [global::Windows.Foundation.Metadata.VersionAttribute(16777216u)]
    [global::Windows.Foundation.Metadata.StaticAttribute(typeof(IWLNativeXHRSenderStatic), 16777216u)]
    internal sealed class NativeXHRSender : IWLNativeXHRSenderClass
    {
        private static NativeXHRSender wlNativeXHRSender;
        /// <summary>
        /// Creates the sender lazily on first use; later calls return the same object until
        /// resetInstance swaps it.
        /// </summary>
        public static NativeXHRSender getInstance()
        {
            if (wlNativeXHRSender == null)
            {
                wlNativeXHRSender = new NativeXHRSender();
            }
            return wlNativeXHRSender;
        }
        /// <summary>
        /// Global headers survive this replacement because they live in HeaderRepository, not in
        /// the sender.
        /// </summary>
        public static void resetInstance()
        {
            wlNativeXHRSender = new NativeXHRSender();
        }
        /// <summary>
        /// Expects JSON such as {"headerName":"X-A","headerValue":"1"}; an existing entry with the
        /// same name is overwritten rather than duplicated.
        /// </summary>
        public void addGlobalHeader(String headerString)
        {
            JObject jsonHeaderParam = JObject.Parse(headerString);
            String headerName = (String)jsonHeaderParam.GetValue("headerName");
            String headerValue = (String)jsonHeaderParam.GetValue("headerValue");
            HeaderRepository.getInstance().globalHeaders[headerName] = headerValue;
        }
        /// <summary>
        /// Only headerName is read from the JSON; removing a name that is not stored leaves the
        /// dictionary unchanged.
        /// </summary>
        public void removeGlobalHeader(String headerString)
        {
            JObject jsonHeaderParam = JObject.Parse(headerString);
            String headerName = (String)jsonHeaderParam.GetValue("headerName");
            if (HeaderRepository.getInstance().globalHeaders.ContainsKey(headerName))
            {
                HeaderRepository.getInstance().globalHeaders.Remove(headerName);
            }
        }
        /// <summary>
        /// Serializes the global headers as one JSON object mapping name to value, e.g. {"X-A":
        /// "1"}.
        /// </summary>
        public String getGlobalHeaders()
        {
            JObject globalHeaders = new JObject();
            foreach (KeyValuePair<String, String> kvp in HeaderRepository.getInstance().globalHeaders)
            {
                globalHeaders.Add(kvp.Key, kvp.Value);
            }
            return globalHeaders.ToString();
        }
        /// <summary>
        /// Appends each global header unless the request already carries exactly that value under
        /// the same name. If the name is present with a different value, Add appends the global
        /// value as an extra value, so both are sent.
        /// </summary>
        private void addGlobalHeadersToRequestHeaders(HttpHeaders headers)
        {
            foreach (KeyValuePair<String, String> kvp in HeaderRepository.getInstance().globalHeaders)
            {
                Boolean isValidHeader = true;
                String headerName = kvp.Key;
                String headerValue = kvp.Value.ToString();
                if (headers.Contains(headerName))
                {
                    var headerValues = headers.GetValues(headerName);

                    for (var i = 0; Enumerable.Count(headerValues) > i; i++)
                    {

                        //if it's a perfect match set isValid flag to false,
                        if (Enumerable.ElementAt(headerValues, i).Equals(headerValue))
                        {
                            isValidHeader = false;
                            break;
                        }
                    }
                }

                if (isValidHeader)
                {
                    headers.Add(headerName, headerValue);
                }
            }
        }
        /// <summary>
        /// Parses options and runs sendRequest on the thread pool as a WinRT async operation. A
        /// parse error or any exception escaping sendRequest becomes an ERROR result carrying the
        /// inner exception's message when there is one. HttpRequestException is handled inside
        /// sendRequest, so network failures still come back as OK, with status 0 in the JSON.
        /// </summary>
        public global::Windows.Foundation.IAsyncOperation<PluginResult2> send(String options)
        {
            return System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run<PluginResult2>(token => Task.Run(async () =>
            {
                PluginResult2 jsonResult;

                try
                {
                    JObject jsonRequest = JObject.Parse(options);
                    String response = await sendRequest(jsonRequest);
                    jsonResult = new PluginResult2(ResultCode.OK, response);
                }
                catch (Exception e)
                {
                    var msg = "";
                    /**
                        WP8 platform has sender exception as inner exceptions
                        for WP8 platform we need to get the inner exception to retrive
                        the message from the platform.

                        Win8 works fine with a straight e.Message
                    **/
                    if (e.InnerException != null)
                    {
                        msg = e.InnerException.Message;
                    }
                    else
                    {
                        msg = e.Message;
                    }
                    jsonResult = new PluginResult2(ResultCode.ERROR, msg);
                }
                return jsonResult;
            }, token));
        }
        /// <summary>
        /// Exceptions other than HttpRequestException are not caught here and reach send as an
        /// ERROR result. Examples are the cancellation HttpClient raises when its Timeout elapses
        /// and a FormatException from a malformed header.
        /// </summary>
        async private Task<String> sendRequest(JObject jsonRequest)
        {
            HttpResponseMessage response = null;
            JObject responseJSON = new JObject();
            String responseBody = null;
            String contentTypeVal = null;
            HttpHeaders responseHeaders;

            // Retrieve neccessary request parameters
            var resourceUrl = (String)jsonRequest.GetValue("url");

            var dataStr = (String)jsonRequest.GetValue("body");

            var requestHeaders = (JObject)jsonRequest.GetValue("headers");

            // A missing timeout converts to 0, which leaves HttpClient's default timeout in place;
            // the value is in milliseconds.
            var timeOut = Convert.ToInt32((String)jsonRequest.GetValue("timeout"));

            var httpMethod = (String)jsonRequest.GetValue("method");

            var isResourceRequest = Convert.ToBoolean((String)jsonRequest.GetValue("isResourceRequest"));


            HttpClientHandler handler = new HttpClientHandler();

            // Needed to be able to intercept redirection statuses
            handler.AllowAutoRedirect = false;

            handler.UseDefaultCredentials = true;

            //loading the cookies from the cookie manager component
            handler.CookieContainer = WLCookieManager.cookieContainer;
            // The cookie container is a static member, so cookies set by one response are sent on
            // later requests made through any sender.
            handler.UseCookies = true;

            var httpClient = new HttpClient(handler);

            var httpHeaders = httpClient.DefaultRequestHeaders;

            // Authorization is added without validation, and only when non-empty. Content-Type is
            // held back for the body, because HttpClient rejects content headers on request
            // headers. Every other header goes through the validating Add.
            foreach (KeyValuePair<String, JToken> header in requestHeaders)
            {
                var key = header.Key;
                var val = (JToken)(String)header.Value;

                if (key.Equals("Authorization"))
                {
                    if (!val.ToString().Equals(""))
                    {
                        httpHeaders.TryAddWithoutValidation(key, val.ToString());
                    }
                }
                else if (key.Equals("Content-type") || key.Equals("Content-Type"))
                {
                    contentTypeVal = val.ToString();
                }
                else
                {
                    httpHeaders.Add(key, val.ToString());
                }
            }

            // The timeout is always sent as a header named timeout, e.g. 30000 becomes "timeout:
            // 30000", even when it is 0.
            httpHeaders.Add("timeout", "" + timeOut);
            if (timeOut > 0)
            {
                httpClient.Timeout = TimeSpan.FromMilliseconds(timeOut);
            }

            // Merged after the per-request headers so that a global header with the same name and
            // value as one already set is not sent twice.
            addGlobalHeadersToRequestHeaders(httpHeaders);

            try
            {
                // Case with no body
                if (((JToken)httpMethod).ToString().ToUpper().Equals("GET"))
                {
                    // GET is matched case-insensitively and sent without a body even if one was
                    // supplied.
                    response = await httpClient.GetAsync(resourceUrl);
                }
                else
                { // POST & PUT requests
                    // Prepare content
                    HttpContent httpContent = (dataStr == null) ? null : new StringContent(dataStr);
                    // Content-Type is applied only when there is a body; with no body the captured
                    // type is dropped.
                    if (httpContent != null && contentTypeVal != null)
                    {
                        httpContent.Headers.ContentType =
                                MediaTypeHeaderValue.Parse(contentTypeVal);
                    }
                    var httpRequestMessage =
                    new HttpRequestMessage(
                            new HttpMethod(httpMethod),
                            resourceUrl);
                    // Disabling Expect: 100-continue sends the body at once instead of waiting for
                    // an interim response from the server.
                    httpRequestMessage.Headers.ExpectContinue = false;
                    httpRequestMessage.Content = httpContent;
                    response = await httpClient.SendAsync(httpRequestMessage);
                }

                if ((response.Content.Headers.ContentEncoding != null) &&
                         response.Content.Headers.ContentEncoding.Count > 0 && response.Content.Headers.ContentEncoding.First<String>().ToLower().Equals(SoltaLix.WLConsts.WL_GZIP_HDR))
                {
                    // Only the first content encoding is checked, lowercased, against the gzip
                    // header constant. A matching body is decompressed with SharpCompress and read
                    // as text, and Wait blocks until that finishes.
                    Task t = response.Content.ReadAsStreamAsync().ContinueWith(x =>
                    {
                        using var temp = x.Result;
                        using Stream gzipStream = new SharpCompress.Compressors.Deflate.GZipStream(temp, SharpCompress.Compressors.CompressionMode.Decompress);
                        using StreamReader reader = new StreamReader(gzipStream);

                        responseBody = reader.ReadToEnd();
                    });
                    t.Wait();
                }
                else
                {
                    responseBody = await response.Content.ReadAsStringAsync();
                }

                // Only response headers are reported; content headers such as Content-Type sit in
                // response.Content.Headers and are not included.
                responseHeaders = response.Headers;

                // Check if redirect status code is 307 (interceped status)
                if (response.StatusCode == HttpStatusCode.TemporaryRedirect)
                {
                    // Because redirects are not followed, a 307 is reported with status 222,
                    // statusText wl-oauth-prevent-redirect and the first Location value as
                    // wlFailureStatus. Other statuses, including other redirects, pass through
                    // unchanged.
                    responseJSON = buildResponseJSON(
                            222,
                            "wl-oauth-prevent-redirect",
                            responseBody,
                            responseHeaders,
                            responseHeaders.GetValues("Location").ElementAt(0));
                }
                else
                {
                    responseJSON = buildResponseJSON(
                            (int)response.StatusCode,
                            response.ReasonPhrase,
                            responseBody,
                            responseHeaders,
                            null);
                }

                WLUtils.LOG(responseBody);
            }
            catch (HttpRequestException e)
            {
                WLUtils.LOG("\nException Caught!");
                WLUtils.LOG("Message :{0} ", e);
                String innerMessage = null;
                if (e.InnerException != null)
                {
                    innerMessage = e.InnerException.Message;
                }
                // A transport failure becomes status 0 with the exception message as statusText,
                // empty responseText, no headers, and the inner message, if any, as
                // wlFailureStatus.
                responseJSON = buildResponseJSON(0, e.Message, "", null, innerMessage);
            }
            finally
            {
                // Client and handler are created per request and disposed here whether or not
                // sending succeeded.
                handler.Dispose();
                httpClient.Dispose();
            }
            return responseJSON.ToString();

        }
        /// <summary>
        /// Builds e.g. {"status":200,"statusText":"OK","responseText":"...","headers":{...}};
        /// wlFailureStatus is added only when non-null.
        /// </summary>
        private JObject buildResponseJSON(int statusCode, String statusText, String responseText, HttpHeaders responseHeaders, String wlFailureStatus)
        {
            JObject response = new JObject();
            JObject headers = new JObject();

            response.Add("status", statusCode);
            response.Add("statusText", statusText);
            response.Add("responseText", responseText);

            // Parse headers
            if (responseHeaders != null)
            {
                // Each header contributes only its first value, and any header whose name contains
                // set-cookie, ignoring case, is left out.
                for (var i = 0; i < responseHeaders.ToArray().Length; i++)
                {
                    var h = Enumerable.ElementAt(responseHeaders, i);
                    var key = h.Key;

                    if (!key.ToLower().Contains("set-cookie"))
                    {
                        var val = Enumerable.ElementAt(h.Value, 0);
                        headers.Add(key, val);
                    }
                }
            }
            response.Add("headers", headers);

            if (wlFailureStatus != null)
            {
                response.Add("wlFailureStatus", wlFailureStatus);
            }

            return response;
        }
    }
}
