/*
 * Internal header helpers backed by HeaderRepository's globalHeaders dictionary. addGlobalHeader
 * stores property-set entries there, applyGlobalHeaders copies them onto an outgoing request, and
 * copyHeaders moves headers between two collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;

namespace SoltaLix
{
    public sealed partial class WLNativeXHRSender
    {
        internal static void addGlobalHeader(IPropertySet headers)
        {
            foreach (var pair in headers)
            {
                // Indexer assignment overwrites an existing key, so a repeated name keeps its
                // latest value. A value that is not a string is stored as null by the as cast.
                HeaderRepository.getInstance().globalHeaders[pair.Key] = pair.Value as string;
            }
        }

        internal static void applyGlobalHeaders(HttpRequestMessage request)
        {
            Collection<KeyValuePair<string, string>> globalHeaders = null;

            if (HeaderRepository.getInstance().globalHeaders != null)
            {
                // ToList snapshots the dictionary, so the loop below walks a copy rather than the
                // live collection.
                globalHeaders = new Collection<KeyValuePair<string, string>>(HeaderRepository.getInstance().globalHeaders.ToList());
            }

            if (globalHeaders != null)
            {
                foreach (KeyValuePair<string, string> header in globalHeaders)
                {
                    if (request != null)
                    {
                        // Add validates names against request headers. There is no try/catch here,
                        // unlike in copyHeaders, so any exception reaches the caller.
                        request.Headers.Add(header.Key, header.Value);
                    }
                }
            }
        }

        internal static void copyHeaders(HttpHeaders sourceHeaders, HttpHeaders destinationHeaders)
        {
            // A null source copies nothing.
            if (sourceHeaders != null)
            {
                foreach (var header in sourceHeaders)
                {
                    try
                    {
                        // Adds every value listed under the key. A header the destination rejects
                        // is logged and skipped, so the remaining headers still copy.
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
