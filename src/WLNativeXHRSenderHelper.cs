using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;
using Windows.UI.Core;
using Windows.UI.Popups;
using AuthWin;

namespace SoltaLix
{
    public sealed partial class WLNativeXHRSender
    {
        internal static void addGlobalHeader(IPropertySet headers)
        {
            foreach (var pair in headers)
            {
                WLUtils.addHeader(pair.Key, pair.Value as string);
            }
        }

        internal static void applyGlobalHeaders(HttpRequestMessage request)
        {
            Collection<KeyValuePair<string, string>> headersStr = null;

            if (WLUtils.GLOBAL_HEADERS != null)
            {
                headersStr = WLUtils.HTTPHeader.toCollection(WLUtils.GLOBAL_HEADERS);
            }

            if (headersStr != null)
            {
                foreach (KeyValuePair<string, string> header in headersStr)
                {
                    if (request != null)
                    {
                        request.Headers.Add(header.Key, header.Value);
                    }
                }
            }
        }

        internal static void copyHeaders(HttpHeaders sourceHeaders, HttpHeaders destinationHeaders)
        {
            if (sourceHeaders != null)
            {
                foreach (var header in sourceHeaders)
                {
                    try
                    {
                        destinationHeaders.Add(header.Key, header.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("Error in adding: " + header.Key + " : " + e.Message);
                    }
                }
            }
        }

    }
}
