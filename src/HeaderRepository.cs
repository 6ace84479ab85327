/*
 * Holds one process-wide dictionary of global header names and values, created lazily on the first
 * getInstance call and shared by every caller that reads or edits it.
 */
using System;
using System.Collections.Generic;

namespace SoltaLix
{
    class HeaderRepository
    {
        private static HeaderRepository headerRepository;

        // map to store the global headers
        internal Dictionary<String, String> globalHeaders;

        private HeaderRepository()
        {
            globalHeaders = new Dictionary<string, string>();
        }

        public static HeaderRepository getInstance()
        {
            if (headerRepository == null)
            {
                headerRepository = new HeaderRepository();
            }
            return headerRepository;
        }
    }
}
